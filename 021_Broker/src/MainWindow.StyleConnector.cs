namespace Broker
{
    using Broker.CommonControls;
    using Broker.Spr;
    using BrokerDataClasses;
    using BrokerDataClasses.Spr;
    using Cat.Desktop.SDK;
    using Cat.Desktop.SDK.Dtos;
    using ClosedXML.Excel;
    using ClosedXML.Utils;
    using CommonLib;
    using CommonLib.Notifications;
    using Core;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Ribbon;
    using Ionic.Zip;
    using Microsoft.Win32;
    using RepoLibrary;
    using Sector;
    using Sector.Account;
    using Sector.Core;
    using Sender;
    using Spr;
    using STS.Info;
    using STS;
    using System;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Threading;
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments, System.Windows.Markup.IStyleConnector
    {
        private bool IsKdtTotalGoodyOutOfList(GTDGoody s)
        {
            return ((BrokerDataClasses.GTD)(this.fKDT)).ListToOutofList.Any(d => d == s.TotalGoodyID);
        }

        private bool IsKdtOutOfListTotalGoody(GTDGoody s)
        {
            return (s.IsTotalGoody && ((BrokerDataClasses.GTD)(this.fKDT)).ListToOutofList.Any(d => (d == s.ID)));
        }

        private bool IsKdtktsTotalGoodyOutOfList(GTDGoody s)
        {
            return ((BrokerDataClasses.GTD)(this.fKdtkts)).ListToOutofList.Any(d => d == s.TotalGoodyID);
        }

        private bool IsKdtktsOutOfListTotalGoody(GTDGoody s)
        {
            return (s.IsTotalGoody && ((BrokerDataClasses.GTD)(this.fKdtkts)).ListToOutofList.Any(d => (d == s.ID)));
        }

        //COLLED BY XAML
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 125:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.bScale_Click);
                    break;
                case 126:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.menuItemScale75_Click);
                    break;
                case 127:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.menuItemScale100_Click);
                    break;
                case 128:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.menuItemScale150_Click);
                    break;
                case 129:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.menuItemScale200_Click);
                    break;
                case 130:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.menuItemAutoWidth_Click);
                    break;
                case 131:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.bScaleMinus_Click);
                    break;
                case 132:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.bScaleAdd_Click);
                    break;
                case 143:
                    ((System.Windows.Documents.Run)(target)).Loaded += new System.Windows.RoutedEventHandler(this.tKeyInfo_Loaded);
                    break;
                case 135:
                    ((System.Windows.Controls.ProgressBar)(target)).Loaded += new System.Windows.RoutedEventHandler(this.progressBar_Loaded);
                    break;
                case 136:
                    ((System.Windows.Controls.TextBlock)(target)).Loaded += new System.Windows.RoutedEventHandler(this.textBar_Loaded);
                    break;
                case 138:
                    ((System.Windows.Controls.TextBlock)(target)).Loaded += new System.Windows.RoutedEventHandler(this.tG47RecalcInfo_Loaded);
                    break;
                case 140:
                    ((System.Windows.Controls.TextBlock)(target)).Loaded += new System.Windows.RoutedEventHandler(this.tSqlInfo_Loaded);
                    break;
                case 142:
                    ((System.Windows.Controls.TextBlock)(target)).PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.tKeyInfo_PreviewMouseDown);
                    break;
            }
        }
    }
}

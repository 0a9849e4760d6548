/*
 * Builds the control from XAML, then gives the cDocumentDate grid column a date editor whose null
 * value is DateTime.MinValue, matching the editor set up in ePrDocumentDate_Loaded.
 */
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Transit;
using Sector.Core;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Broker.Transit
{
    /// <summary>
    /// Логика взаимодействия для eG44.xaml
    /// </summary>
    public partial class eG44 : UserControl
    {
        public eG44()
        {
            InitializeComponent();

            DevExpress.Xpf.Editors.Settings.DateEditSettings editSettings = new DevExpress.Xpf.Editors.Settings.DateEditSettings();
            editSettings.NullValue = DateTime.MinValue;
            this.cDocumentDate.EditSettings = editSettings;
        }

    }
}

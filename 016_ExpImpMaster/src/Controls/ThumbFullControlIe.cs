#pragma warning disable 1591

namespace ExpImpMaster.Controls
{
    using static Isdoc_lib.ExClasses;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    
    
    /// <summary>
    /// ThumbFullControlIe
    /// </summary>
    public class ThumbFullControlIe : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        
        internal ExpImpMaster.Controls.ThumbFullControlIe XThumbFullControl;
        
        internal System.Windows.Controls.TextBlock Title;
        
        internal System.Windows.Controls.TextBlock XBackupType;
        
        internal System.Windows.Controls.TextBlock XBackupDate;
        
        internal System.Windows.Controls.TextBlock XBackupTime;
        
        internal System.Windows.Controls.TextBlock LBackupDatabaseName;
        
        internal System.Windows.Controls.TextBlock XBackupDatabaseName;
        
        internal System.Windows.Controls.TextBlock LBackupDatabaseVer;
        
        internal System.Windows.Controls.TextBlock XBackupDatabaseVer;
        
        internal System.Windows.Controls.TextBlock LBackupSqlVer;
        
        internal System.Windows.Controls.TextBlock XBackupSqlVer;
        
        internal System.Windows.Controls.TextBlock LBackupProgramVer;
        
        internal System.Windows.Controls.TextBlock XBackupProgramVer;
        
        internal System.Windows.Controls.TextBlock XBackupProgId;
        
        internal System.Windows.Controls.TextBlock XBackupConnectionString;
        
        internal System.Windows.Controls.TextBlock XBackupThisZipPath;
        
        internal System.Windows.Controls.TextBlock LBackupProgramName;
        
        internal System.Windows.Controls.TextBlock XBackupProgramName;
        
        private bool _contentLoaded;
        
        public ThumbFullControlIe()
        {
            InitializeComponent();
        }
        
        public void FillControl(IBackupInfo obj, bool isExport)
        {
            XBackupProgramName.Text = obj.ProgramName;
            XBackupSqlVer.Text = obj.SqlServerVersion;
            XBackupProgramVer.Text = obj.ProgramVersion;
            XBackupDatabaseVer.Text = obj.DatabaseVersion;
            XBackupDatabaseName.Text = obj.DatabaseName;
            if (isExport)
            {
                XBackupTime.Text = DateTime.Now.ToShortTimeString();
                XBackupDate.Text = DateTime.Now.ToShortDateString();
                Title.Text = "БАЗА ДАННЫХ";
                return;
            }
            XBackupDate.Text = Convert.ToDateTime(obj.XmlGenerationDate.Substring(0, 10)).ToString("dd-MM-yyyy");
            XBackupTime.Text = obj.XmlGenerationDate.Substring(11).Replace('-', ':');
            Title.Text = "РЕЗЕРВНАЯ КОПИЯ";
        }
        
        public void ClearControl()
        {
            XBackupProgramName.Text = "";
            XBackupSqlVer.Text = "";
            XBackupProgramVer.Text = "";
            XBackupDatabaseVer.Text = "";
            XBackupDatabaseName.Text = "";
            XBackupTime.Text = "";
            XBackupDate.Text = "";
            Title.Text = "ФАЙЛ НЕ ВЫБРАН";
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ExpImpMaster;component/controls/thumbfullcontrolie.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\Controls\ThumbFullControlIe.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                this.XThumbFullControl = ((ExpImpMaster.Controls.ThumbFullControlIe)(target));
                return;
            case 2:
                this.Title = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 3:
                this.XBackupType = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 4:
                this.XBackupDate = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 5:
                this.XBackupTime = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 6:
                this.LBackupDatabaseName = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 7:
                this.XBackupDatabaseName = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 8:
                this.LBackupDatabaseVer = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 9:
                this.XBackupDatabaseVer = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 10:
                this.LBackupSqlVer = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 11:
                this.XBackupSqlVer = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 12:
                this.LBackupProgramVer = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 13:
                this.XBackupProgramVer = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 14:
                this.XBackupProgId = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 15:
                this.XBackupConnectionString = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 16:
                this.XBackupThisZipPath = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 17:
                this.LBackupProgramName = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 18:
                this.XBackupProgramName = ((System.Windows.Controls.TextBlock)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591

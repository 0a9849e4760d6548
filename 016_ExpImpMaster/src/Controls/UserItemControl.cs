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
    /// UserItemControl
    /// </summary>
    public class UserItemControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        
        internal System.Windows.Controls.TextBox JsonUser;
        
        internal System.Windows.Controls.Image CancelBtn;
        
        internal System.Windows.Controls.Image OkBtn;
        
        internal System.Windows.Controls.ComboBox SqlUser;
        
        private bool _contentLoaded;
        
        public IUsersExtendedModel exUser;
        
        public IUsers selectedUser;
        
        public string oldUserName = "";
        
        public UserItemControl()
        {
            InitializeComponent();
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
            System.Uri resourceLocater = new System.Uri("/ExpImpMaster;component/controls/useritemcontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\Controls\UserItemControl.xaml"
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
                this.JsonUser = ((System.Windows.Controls.TextBox)(target));
                return;
            case 2:
                this.CancelBtn = ((System.Windows.Controls.Image)(target));
                return;
            case 3:
                this.OkBtn = ((System.Windows.Controls.Image)(target));
                return;
            case 4:
                this.SqlUser = ((System.Windows.Controls.ComboBox)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591

#pragma warning disable 1591

namespace ExpImpMaster.Controls
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// Preloader
    /// </summary>
    public class Preloader : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        
        internal ExpImpMaster.Controls.Preloader xPreloaderWindow;
        
        internal System.Windows.Controls.TextBlock Notification;
        
        internal System.Windows.Controls.Canvas xPreloader;
        
        internal System.Windows.Controls.Canvas canvasBusy;
        
        internal System.Windows.Media.RotateTransform angle;
        
        internal System.Windows.Media.ScaleTransform scaleTransform;
        
        internal System.Windows.Controls.Canvas content;
        
        private bool _contentLoaded;
        
        public Preloader()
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
            System.Uri resourceLocater = new System.Uri("/ExpImpMaster;component/controls/preloader.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\Controls\Preloader.xaml"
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
                this.xPreloaderWindow = ((ExpImpMaster.Controls.Preloader)(target));
                return;
            case 2:
                this.Notification = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 3:
                this.xPreloader = ((System.Windows.Controls.Canvas)(target));
                return;
            case 4:
                this.canvasBusy = ((System.Windows.Controls.Canvas)(target));
                return;
            case 5:
                this.angle = ((System.Windows.Media.RotateTransform)(target));
                return;
            case 6:
                this.scaleTransform = ((System.Windows.Media.ScaleTransform)(target));
                return;
            case 7:
                this.content = ((System.Windows.Controls.Canvas)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591

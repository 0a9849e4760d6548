/*
 * A compact launcher control for G44 data: its buttons open a detailed editor as a new layer
 * through the LayerManager stored in Tag. The editor type depends on the owning GTD's Resolution,
 * found by following DataSource.MainObject to a GTDGoody and then to its MainObject. A value of 2
 * opens eG44_R2; anything else, including a missing GTD, opens eG44_. While the control holds
 * focus, canvasOsn2 acts as a focus scope with cyclic arrow navigation. On load, focus goes back
 * to that scope's remembered element, or to button_1 if there is none.
 */
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using System.Windows.Input;
using AppData = BrokerDataClasses.AppData;
using Broker.GTD.R2.G44Components;

namespace Broker.GTD
{
    public partial class eG44 : UserControl
    {
        public eG44()
        {
            InitializeComponent();
            // These handlers keep canvasOsn2's focus scope in step with this control's focus and
            // restore focus when the control loads.
            Loaded += UserControl_Loaded;
            GotFocus += UserControl_GotFocus;
            LostFocus += UserControl_LostFocus;
        }

        #region Fields
        /// <summary>
        /// Зависимое свойство
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        #endregion

        static eG44()
        {
            PropertyMetadata met = new PropertyMetadata(
                new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register(
                "DataSource", typeof(G44), typeof(eG44), met);
        }

        #region Properties

        public G44 DataSource
        {
            get
            {
                // Returns null while no value has been assigned.
                return GetValue(DataSourceProperty) as G44;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets focus on load when canvasOsn2 has no remembered focused element.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return button_1;
            }
        }

        #endregion

        /// <summary>
        /// Does nothing: DataSource is read only when a button opens an editor.
        /// </summary>
        static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        #region Events way

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }
        private void button_1_Click(object sender, RoutedEventArgs e)
        {
            buttonExec(e.Source);
        }
        /// <summary>
        /// F2 on the button does the same as a click. e.Source is passed on so buttonExec can tell
        /// which button fired.
        /// </summary>
        private void button_1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.F2)
                return;

            buttonExec(e.Source);
        }

        #endregion

        #region Private

        /// <summary>
        /// The scope's focused element is remembered only while canvasOsn2 is a focus scope (see
        /// UserControl_GotFocus). Otherwise the lookup yields null and DefaultElement is focused.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DependencyObject scope = FocusManager.GetFocusScope(canvasOsn2);
            IInputElement element = FocusManager.GetFocusedElement(scope);

            if (element == null)
                Keyboard.Focus(DefaultElement);
            else
                Keyboard.Focus(element);
        }

        /// <summary>
        /// Does nothing while the LayerManager's DoBack is true. DataSource must be set, or reading
        /// MainObject fails. For example, if MainObject is not a GTDGoody, gtd stays null and the
        /// first-resolution editor opens.
        /// </summary>
        private void buttonExec(object sender)
        {
            if ((this.Tag as LayerManager).DoBack == true)
                return;

            BrokerDataClasses.GTDGoody goody = DataSource.MainObject as BrokerDataClasses.GTDGoody;
            BrokerDataClasses.GTD gtd = goody != null ? goody.MainObject as BrokerDataClasses.GTD : null;

            if (gtd != null && gtd.Resolution == 2)
                OpenG44ResolutionTwo(sender);
            else
                OpenG44ResolutionOne(sender);            
        }

        private void OpenG44ResolutionOne(object sender)
        {
            eG44_ ucG44 = new eG44_();
            ucG44.DataSource = this.DataSource;

            // Opening from button_2 expands expMDP and from button_6 expands expDocument; other
            // senders leave both collapsed. AddLayer receives 80 and this control's Canvas top
            // plus 30.
            if (sender == this.button_2)
                ucG44.expMDP.IsExpanded = true;
            else if (sender == this.button_6)
                ucG44.expDocument.IsExpanded = true;

            (this.Tag as LayerManager).AddLayer(80, (int)Canvas.GetTop(this) + 30, ucG44, sender as FrameworkElement);

            // Marks ePresentedDocumentModeCode as focused inside the new editor's own focus scope.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(ucG44), ucG44.ePresentedDocumentModeCode);
        }

        /// <summary>
        /// Mirrors OpenG44ResolutionOne for eG44_R2, so both editors must expose expMDP,
        /// expDocument and ePresentedDocumentModeCode.
        /// </summary>
        private void OpenG44ResolutionTwo(object sender)
        {
            eG44_R2 ucG44 = new eG44_R2();
            ucG44.DataSource = this.DataSource;

            if (sender == this.button_2)
                ucG44.expMDP.IsExpanded = true;
            else if (sender == this.button_6)
                ucG44.expDocument.IsExpanded = true;

            (this.Tag as LayerManager).AddLayer(80, (int)Canvas.GetTop(this) + 30, ucG44, sender as FrameworkElement);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(ucG44), ucG44.ePresentedDocumentModeCode);
        }
        #endregion

        #region Area of focus

        /// <summary>
        /// GotFocus bubbles, so this runs whenever any child receives focus. Cycle makes arrow
        /// navigation wrap around inside canvasOsn2 instead of leaving it.
        /// </summary>
        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            FocusManager.SetIsFocusScope(canvasOsn2, true);
            KeyboardNavigation.SetDirectionalNavigation(canvasOsn2, KeyboardNavigationMode.Cycle);
        }

        /// <summary>
        /// Undoes GotFocus in the reverse order, first turning off cyclic navigation and then
        /// dropping the focus scope.
        /// </summary>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            KeyboardNavigation.SetDirectionalNavigation(canvasOsn2, KeyboardNavigationMode.None);
            FocusManager.SetIsFocusScope(canvasOsn2, false);
        }
        #endregion
    }
}

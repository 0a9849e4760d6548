/*
 * Runs a small popup of actions for one TN VED code, held in the nested view model set as
 * DataContext. The actions are: copy the code, open its tree page or notations page in the
 * browser, or push the code, date, country and direction into a ucProductInfo tab passed in
 * through Tag. Most actions close the popup once done. When the mouse leaves, the popup raises
 * NeedResubscribeEvent before closing so its owner can hook up again.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Core;
using STS.Info;
using Service = BrokerDataClasses.Service;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для tnvedTreeActionsPopupWindowxaml.xaml
    /// </summary>
    public partial class tnvedTreeActionsPopupWindowxaml : Window
    {
        /// <summary>
        /// View model that carries the code and its context between the caller and the popup
        /// actions.
        /// </summary>
        public sealed class ucTnvedTreeActionsPopupViewModel : INotifyPropertyChanged
        {
            public BrokerDataClasses.Spr.sprTnved Tnved { get; set; }

            /// <summary>
            /// Код ТН ВЭД
            /// </summary>
            private string data;
            public string Data
            {
                get { return data; }
                set
                {
                    // Equal values are ignored, so no change notice is raised when nothing
                    // changed.
                    if (data == value) return;
                    data = value; OnPropertyChanged("Data");
                }
            }

            private DateTime date;
            public DateTime Date
            {
                get { return date; }
                set
                {
                    if (date == value) return;
                    date = value; OnPropertyChanged("Date");
                }
            }

            private sprCountryRec country;
            public sprCountryRec Country
            {
                get { return country; }
                set
                {
                    if (country == value) return;
                    country = value; OnPropertyChanged("Country");
                }
            }
            
            private Service.GoodsHelpDirection direction;
            public Service.GoodsHelpDirection Direction
            {
                get
                {
                    return direction;
                }
                // Unlike the other setters, this one raises the notice on every assignment, even
                // when the value is the same.
                set
                {
                    direction = value; OnPropertyChanged("Direction");
                }
            }

            /// <summary>
            /// длина кода тнвэд = 10
            /// </summary>
            public bool Is10
            {
                get
                {
                    return Data?.Length == 10;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                // The property name comes from each setter, not from CallerMemberName.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// must resubscribe user controls on events
        /// </summary>
        public event EventHandler NeedResubscribeEvent;
        protected void OnNeedResubscribeEvent()
        {
            // The handler is copied first, so the null check and the call use the same delegate.
            var handler = NeedResubscribeEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public tnvedTreeActionsPopupWindowxaml()
        {
            InitializeComponent();
        }
        

        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            // The global cursor override turns to a hand over an icon, and the leave handler
            // clears it.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void iCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A missing DataContext or a null code gives an empty string, and then nothing is
            // copied.
            string text = ((ucTnvedTreeActionsPopupViewModel) DataContext)?.Data ?? "";
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    Clipboard.SetText(text);
                }
            }
            catch
            {
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string text = ((ucTnvedTreeActionsPopupViewModel) DataContext).Data;
            if (text == null)
            {
                return;
            }

            bool isCode10 = false;
            // Any letter in the code sets isCode10, and then the whole text goes into the path.
            foreach (var t in text)
            {
                if (char.IsLetter(t))
                {
                    isCode10 = true;
                    break;
                }
            }

            // For the digits-only code 8471300000 the path is "84" plus the image Tag, and because
            // the length is at least 9 it ends with "?code=8471300000". Codes shorter than 9 get
            // no query.
            string urlWeb = string.Format(
                "{0}/ExpTree/{1}{2}{3}",
                Urls.TnvedUrl,
                isCode10 ? text : text.Substring(0, 2),
                !isCode10 && (sender as Image).Tag != null ? (sender as Image).Tag : "",
                text.Length < 9 ? "" : "?code=" + text);

            Uri result;
            // An invalid absolute URI is reported to the user instead of being started, and the
            // popup closes either way.
            if (Uri.TryCreate(urlWeb, UriKind.Absolute, out result))
            {
                Process.Start(result.AbsoluteUri);
            }
            else
            {
                DXMessageBox.Show("Внимание!", "Неверный формат ссылки:\r\n" + urlWeb, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            Close();
        }

        /// <summary>
        /// открыть детальную информацию
        /// here: TAG contains provider ucProductInfo (TabItem)
        /// must be assigned from client
        /// </summary>
        private void iInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The owner must put a DXTabItem in Tag. A missing Tag, or one of another type,
            // throws.
            if (Tag == null)
            {
                throw new Exception("tag must not be null and be of typ DXTabItem expected");
            }
            else
            {
                DXTabItem tabTarget = Tag as DXTabItem;
                if (tabTarget == null)
                {
                    throw new Exception("tag must be of typ DXTabItem, instead provided: " + Tag.GetType().FullName);
                }
                Grid tabTargetContentGrid = tabTarget.Content as Grid;
                // The target is used only when the tab content is a Grid with exactly one child
                // that is a ucProductInfo. Otherwise nothing happens and the popup stays open.
                var uc = tabTargetContentGrid != null
                    && tabTargetContentGrid.Children.Count == 1 ? tabTargetContentGrid.Children[0] as ucProductInfo : null;
                var ucProductInfo = (uc) as ucProductInfo;
                if (ucProductInfo != null)
                {
                    ucTnvedTreeActionsPopupViewModel data = (ucTnvedTreeActionsPopupViewModel) DataContext;
                    ucProductInfo.Data.Date = data.Date;
                    // NonDetected keeps the direction the target already has.
                    if (data.Direction != Service.GoodsHelpDirection.NonDetected)
                    {
                        ucProductInfo.Data.Direction = data.Direction;
                    }

                    ucProductInfo.Data.Country = data.Country;
                    ucProductInfo.Data.Tnved = ((ucTnvedTreeActionsPopupViewModel) DataContext).Data;
                    
                    // Queued at ApplicationIdle, so the tab switch runs after ShowProductInfo and
                    // Close have finished. Tag holds true only while IsSelected is being set.
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
                    {
                        ucProductInfo.Tag = true;
                        tabTarget.IsSelected = true;
                        /*обратно сбрасываем (было true) что бы за сбросить выбор на объекте*/
                        ucProductInfo.Tag = null;
                    }));

                    ucProductInfo.ShowProductInfo(false);
                    Close();
                }
            }
        }
        

        private void ContextPopup3__MouseLeave(object sender, MouseEventArgs e)
        {
            OnNeedResubscribeEvent();
            Close();
        }

        /// <summary>
        /// открыть примечаниея
        /// </summary>
        private void iNotations_popup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = ((ucTnvedTreeActionsPopupViewModel) DataContext);
            if (item != null)
            {
                var tnved = item.Tnved;
                if (tnved == null)
                {
                    throw new Exception("sprTnved might not be null");
                }

                // Both the directory and the code are required, and a missing one throws instead
                // of failing quietly.
                if (item.Data == null)
                {
                    throw new Exception("tnved code might not be null");
                }

                // The code is trimmed before lookup.
                var notationsCodeRec = tnved.GetTnvedRecByCode(item.Data.Trim(), false);
                // get ID notations
                for (; notationsCodeRec.ParentRec != null; notationsCodeRec = notationsCodeRec.ParentRec) ;
                // The notations ID is the code of the root's first child. If Next is null, so is
                // the ID, and it throws below.
                string notationsId = notationsCodeRec.Next?[0].Code;
                if (notationsId == null)
                {
                    throw new Exception("null tnved code");
                }

                string url = Urls.TnvedUrl + "/Notations/" + notationsId;
                Uri result;
                if (Uri.TryCreate(url, UriKind.Absolute, out result))
                {
                    // The URL is built from the shared TN VED base address, and the popup closes
                    // whether or not it opened.
                    Process.Start(result.AbsoluteUri);
                }
                else
                {
                    DXMessageBox.Show("Внимание!", "Неверный формат ссылки:\r\n" + url,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }

                Close();
            }
        }
    }
}

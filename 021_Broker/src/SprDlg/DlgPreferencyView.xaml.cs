/*
 * Shows preference dictionary records in one grid that moves between four tabs; each tab loads its
 * own dictionary of kind 37, chosen by a category code plus the second dictionary parameter. The
 * constructor picks the starting tab from the first parameter and calls the tab-changing handler
 * itself, which moves the grid into that tab and binds it to the loaded list. When modal, the
 * window acts as a picker: tabs are locked and OK confirms the focused row and raises the OK
 * event. Otherwise it is a browser with add, edit and delete, and edits go through a dialog type
 * built by reflection from the dictionary's TypeEditDlg.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

using BaseDict;

using Sector.Core ;

using BrokerDataClasses;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;
using MessageBox = System.Windows.MessageBox;


namespace Broker.SprDlg
{
    public partial class DlgPreferencyView : BaseDictWindow
    {
        /// <summary>
        /// The dictionary passed to the constructor, cast to sprPreferency; its Parameters give the
        /// filter value for tab loads, and its OriginalList receives edited copies.
        /// </summary>
        private sprPreferency dict ;
        /// <summary>
        /// Backing field for IsModal; it stays false until a caller sets it, so the constructor's
        /// tab switch runs before modal locking applies.
        /// </summary>
        private bool fIsModal = false ;
        public DlgPreferencyView ()
            : base ()
        {
            InitializeComponent ();
        }

        public DlgPreferencyView (BaseDictionary aDict)
            : base (aDict)
        {
            dict = (sprPreferency)aDict;
            InitializeComponent();
            view.ShowFilterPanelMode = DevExpress.Xpf.Grid.ShowFilterPanelMode.Never;
            // Only an int first parameter selects a tab. Codes map to tabs as 4 to tab 0, and 1,
            // 2, 3 to tabs 1, 2, 3; any other int falls back to tab 0. For example, a parameter of
            // 2 selects tab 2.
            if (aDict.Parameters != null && aDict.Parameters.Length > 0 && aDict.Parameters[0] is int)
            {
                switch ((int)aDict.Parameters[0])
                {
                    case 4: Tabs.SelectedIndex = 0; break;
                    case 1: Tabs.SelectedIndex = 1; break;
                    case 2: Tabs.SelectedIndex = 2; break;
                    case 3: Tabs.SelectedIndex = 3; break;
                    default: Tabs.SelectedIndex = 0; break;
                }
                // Calling the handler directly with old index 0 detaches the grid from tab 0,
                // attaches it to the selected tab and loads that tab's list. When tab 0 is
                // selected, old and new are both 0, so the grid ends up back in tab 0.
                Tabs_SelectionChanging(Tabs, new DevExpress.Xpf.Core.TabControlSelectionChangingEventArgs(0, Tabs.SelectedIndex, null, null));
            }
        }

        /// <summary>
        /// Returns the list currently bound to the grid, which changes with each tab; assignments
        /// are ignored.
        /// </summary>
        public override IBindingList DataSource
        {
            get
            {
                return grid.ItemsSource as IBindingList;
            }

            set
            {
            }
        }

        public override object SelectedRow
        {
            get
            {
                return grid.GetFocusedRow ();
            }
            set
            {
                view.FocusedRow = value;
                // The record is looked up in the dictionary list and turned into a grid row
                // handle. Focus is then stepped down and back up a row before being set on that
                // row again.
                int ind = fDict.List.IndexOf (value);
                view.FocusedRow = grid.GetRowByListIndex (ind);
                view.MoveNextRow ();
                view.MovePrevRow ();
                view.FocusedRow = grid.GetRowByListIndex (ind);
            }
        }

        public override bool IsModal
        {
            get
            {
                return fIsModal;
            }

            set
            {
                fIsModal = value;
                // Modal mode shows OK, captions the close button as cancel, and hides the header
                // canvas and the payment-specific column. Both modes set the header row to zero
                // height and hide the edit button.
                if (fIsModal)
                {
                    bOK.Visibility = Visibility.Visible;
                    bCancel.Content = "Отмена";
                    rowHeader.Height = new GridLength (0 );
                    cnvHeader.Visibility = Visibility.Hidden ;
                    clmPaymentSpecific.Visible = false;
                    
                }
                else
                {
                    bOK.Visibility = Visibility.Hidden;
                    bCancel.Content = "Закрыть";
                    rowHeader.Height = new GridLength (0 ) ;
                    cnvHeader.Visibility = Visibility.Collapsed;
                    clmPaymentSpecific.Visible = true;
                }
                bEdit.Visibility = Visibility.Collapsed;
            }
        }

        private void bOK_Click (object sender, RoutedEventArgs e)
        {
            // OK needs a focused row; without one a warning is shown and the window stays open.
            if (grid.GetFocusedRow () == null) 
            {
                MessageBox.Show ("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk );
                return;
            }
            // The OK event is raised before Close, so listeners run while the window and its
            // focused row still exist.
            OnOkClicked(EventArgs.Empty);
            Close ();          
        }
        
        


        private void bCancel_Click (object sender, RoutedEventArgs e)
        {
            Close ();
        }

        private void view_MouseDoubleClick (object sender, MouseButtonEventArgs e)
        {
            // Double-clicking acts like OK; the handler does not use its arguments, so nulls are
            // passed.
            bOK_Click(null, null);
        }

        private void bEdit_Click (object sender, RoutedEventArgs e)
        {
            object focRow = grid.GetFocusedRow() ;
            if (focRow == null)
            {
                return;
            }
            // A shallow copy is edited, so cancelling the dialog leaves the record in the grid
            // unchanged.
            SaveObject par = ((SaveObject )focRow).ShallowCopy ();
            bool? res = DoEditForm (par);
            if (res != null && res == true)
            {
                // On success, every occurrence of the original record in OriginalList is replaced
                // by the copy, repeating IndexOf until it returns -1. The copy is then saved.
                int ind = dict.OriginalList.IndexOf (focRow);
                while (ind > -1)
                {
                    dict.OriginalList[ind] = par;
                    ind = dict.OriginalList.IndexOf(focRow);
                }
                par.Save();
            }
          
         }

        
        /// <summary>
        /// Builds the edit dialog from the dictionary's TypeEditDlg through its constructor that
        /// takes one SaveObject, and passes the record to it. Returns ShowDialog's result: true
        /// means confirmed. Throws if the type is unset or lacks that constructor.
        /// </summary>
        protected bool? DoEditForm(object par)
        {
            if (fDict.TypeEditDlg == null )
            {
                throw new Exception("Класс " + fDict.GetType().FullName + ". Не заданна TypeEditDlg. (DoEditForm)");
            }
            else
            {
                System.Reflection.ConstructorInfo ci;
                ci = fDict.TypeEditDlg.GetConstructor(new Type[] { typeof(SaveObject) });
                if (ci == null)
                {
                    throw new Exception("Класс " + GetType().FullName + " у класса " + fDict.TypeEditDlg.FullName + " не найден конструктор с параметром - (SaveObject). (DoEditForm)");
                }
                else
                {
                    Window d = ci.Invoke(new object[] { par }) as Window;
                    return d.ShowDialog();
                }
            }
        }



        private void Tabs_SelectionChanging (object sender, DevExpress.Xpf.Core.TabControlSelectionChangingEventArgs e)
        {
            // In modal mode tab switches are cancelled, so a picker stays on the category it
            // opened with.
            if (IsModal)
            {
                e.Cancel = true;
                return;
            }

            // A negative old index means there was no previous tab, and the handler does nothing.
            if (e.OldSelectedIndex < 0)
            {
                return;
            }

            ((DevExpress.Xpf.Core.DXTabItem)Tabs.Items[e.OldSelectedIndex]).Content = null;
            ((DevExpress.Xpf.Core.DXTabItem)Tabs.Items[e.NewSelectedIndex]).Content = grid;

            sprPreferency dp = null;
            // Maps the tab index back to a category code: tab 0 loads code 4 and tabs 1 to 3 load
            // codes 1 to 3, each with the second dictionary parameter. Any other index returns
            // with the grid already moved but no new list bound.
            switch (e.NewSelectedIndex)
            {
                case 0:
                    dp = (sprPreferency)BrokerDataClasses.AppData.Dictionarys.GetDictionary(37, 4, ((object[])dict.Parameters)[1]);
                    break;
                case 1:
                    dp = (sprPreferency)BrokerDataClasses.AppData.Dictionarys.GetDictionary(37, 1, ((object[])dict.Parameters)[1]);
                    break;
                case 2:
                    dp = (sprPreferency)BrokerDataClasses.AppData.Dictionarys.GetDictionary(37, 2, ((object[])dict.Parameters)[1]);
                    break;
                case 3:
                    dp = (sprPreferency)BrokerDataClasses.AppData.Dictionarys.GetDictionary(37, 3, ((object[])dict.Parameters)[1]);
                    break;
                default:
                    return;
            }
            grid.ItemsSource = dp.List;

            // After the list is swapped, focus is stepped down and back up, then set again on the
            // row that was focused.
            if (view.FocusedRow != null)
            {
                object row = view.FocusedRow;
                view.MoveNextRow();
                view.MovePrevRow();
                view.FocusedRow = row;
            }
            grid.Focus();
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
                // The new record goes into the grid's current list before the edit dialog opens.
                // Cancelling or an exception removes it again.
                object nr = DataSource.AddNew();
                view.FocusedRow = nr;

                try
                {
                    bool? res = DoEditForm(nr);
                    if (res == null || res == false)
                        DataSource.Remove(nr);
                    else
                    {
                        ((BaseDictionaryRecord)nr).Lang = fDict.Language;
                        ((Sector.Core.SaveObject)nr).Save();
                        //reload
                        sprPreferency sp = (sprPreferency)fDict;
                        // After saving, the dictionary is reloaded; its Parameters array is
                        // captured before Load and assigned back afterwards.
                        object[] param = sp.Parameters;
                        sp.Load("Preferency");
                        sp.Parameters = param;
                    }
                }
                catch (System.Exception ex)
                {
                    // The unsaved row is removed before the exception is passed on.
                    DataSource.Remove(nr);
                    throw ex;
                }
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            SaveObject t = grid.GetFocusedRow() as SaveObject;
            if (t == null)
            {
                return;
            }
            // Deletion runs only after a Yes answer, and it goes through the dictionary rather
            // than the grid list.
            if (MessageBox.Show("Удалить выбранную запись?", "Внимание!",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                fDict.Delete(t);
            }
        }

        private delegate void ScrollRowDelegate();

        private void BaseDictWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Queued on the dispatcher, so ScrollRow runs after the current Loaded handling has
            // finished.
            Dispatcher.BeginInvoke(new ScrollRowDelegate(ScrollRow));
        }

        /// <summary>
        /// Uses the same down-and-up step as after a tab change, then gives the grid keyboard
        /// focus.
        /// </summary>
        private void ScrollRow()
        {
            if (view.FocusedRow != null)
            {
                object row = view.FocusedRow;
                view.MoveNextRow();
                view.MovePrevRow();
                view.FocusedRow = row;
            }
            grid.Focus();
        }
    }


}

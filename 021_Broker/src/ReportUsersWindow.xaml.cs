/*
 * Lets the user tick which users a report covers. It edits the ReportUserList passed in, in place,
 * and keeps a "select all" box in step with the items. The box starts checked only if every user
 * is checked, and it is re-evaluated whenever an item's Checked property changes. Toggling the box
 * sets every user. OK is accepted only when at least one user is checked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses.Reports;
using System.ComponentModel;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для ReportUsersWindow.xaml
    /// </summary>
    public partial class ReportUsersWindow : Window
    {
        public ReportUserList UserList { get; private set; }

        public ReportUsersWindow(ReportUserList source)
        {
            if (source == null)
                throw new ArgumentNullException("source", "Source is null.");
            InitializeComponent();

            // UserList is the same object passed in, so ticks change it directly. A caller that
            // wants Cancel to discard edits must pass a copy.
            this.UserList = source;

            grid.ItemsSource = source;

            // An empty list leaves chkAll true, so the box starts checked.
            bool chkAll = true;
            foreach (var u in UserList)
            {
                if (!u.Checked)
                {
                    chkAll = false;
                    break;
                }
            }
            chkSelectAll.IsChecked = chkAll;
            // Handlers are attached after the initial IsChecked is set, so setting it does not
            // check or uncheck every user.
            chkSelectAll.Checked += new RoutedEventHandler(chkSelectAll_Checked);
            chkSelectAll.Unchecked += new RoutedEventHandler(chkSelectAll_Unchecked);

            source.ListChanged += new ListChangedEventHandler(source_ListChanged);
        }

        void source_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only changes to an item's Checked property trigger a recount; other list changes are
            // ignored.
            if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null && e.PropertyDescriptor.Name == "Checked")
            {
                bool chkAll = true;
                foreach (var u in UserList)
                {
                    if (!u.Checked)
                    {
                        chkAll = false;
                        break;
                    }
                }
                // Detaches the handlers while syncing the box. Otherwise, unticking one of five
                // users would uncheck the box, and the Unchecked handler would then untick all
                // five.
                chkSelectAll.Checked -= new RoutedEventHandler(chkSelectAll_Checked);
                chkSelectAll.Unchecked -= new RoutedEventHandler(chkSelectAll_Unchecked);
                chkSelectAll.IsChecked = chkAll;
                chkSelectAll.Checked += new RoutedEventHandler(chkSelectAll_Checked);
                chkSelectAll.Unchecked += new RoutedEventHandler(chkSelectAll_Unchecked);
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            // chk stays true when no user is checked, including when the list is empty. The
            // warning is then shown and the dialog stays open.
            bool chk = true;
            foreach (var u in UserList)
            {
                if (u.Checked)
                {
                    chk = false;
                    break;
                }
            }
            if (chk)
            {
                MessageBox.Show(this, "Выберите пользователей, данные которых должны попасть в отчет.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            this.DialogResult = true;
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var u in UserList)
            {
                u.Checked = true;
            }
        }
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var u in UserList)
            {
                u.Checked = false;
            }
        }
    }
}

/*
 * Connects to the database through the Repository's static connection before anything else. If
 * that fails, the window is disabled and neither the form nor the list is loaded. Otherwise every
 * action follows the same cycle: it changes data through the view model or the Repository and then
 * reloads the whole user list from the database. The new-user form is rebuilt after each
 * successful add, and because PasswordBox text cannot be bound, the two password boxes are copied
 * into the view model by hand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sector.Core;
using UsersMGR.Model;
using UsersMGR.ViewModels;

namespace UsersMGR.Views
{
    /// <summary>
    /// The user manager the launcher opens for an administrator: the users of table users, blocking
    /// and unblocking one, and a new user through NewUserViewModel, over the program's database.
    /// </summary>
    public partial class MainWindow : Window
    {
        private NewUserViewModel fNewUser;

        public MainWindow()
        {
            InitializeComponent();
            // When this fails, the constructor returns with the window disabled, so no view model
            // is created and the list stays empty.
            if (!Repository.Repository.InitConnection(MSSQLUtils.ConnectionString))
            {
                MessageBox.Show("Нет соединения с базой данных.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                IsEnabled = false;
                return;
            }
            NewUserForm();
            RefreshUsers();
        }

        /// <summary>
        /// Each call replaces the view model and rebinds the form, so the fields of the previous
        /// entry disappear. The password boxes are cleared separately because they are not bound to
        /// the view model.
        /// </summary>
        private void NewUserForm()
        {
            fNewUser = new NewUserViewModel();
            gNewUser.DataContext = fNewUser;
            ePassword1.Clear();
            ePassword2.Clear();
        }

        private void RefreshUsers()
        {
            lUsers.ItemsSource = Repository.Repository.GetUsers();
        }

        /// <summary>
        /// Both boxes share this handler, so every keystroke in either box copies both passwords
        /// into the view model.
        /// </summary>
        private void ePassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            fNewUser.nPas1 = ePassword1.Password;
            fNewUser.nPas2 = ePassword2.Password;
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // A form with no changes is ignored. Otherwise the add command runs, the form is reset
            // and the list is reloaded.
            if (!fNewUser.Havechanges)
                return;
            fNewUser.Applycmd.Execute(null);
            NewUserForm();
            RefreshUsers();
        }

        private void bBlock_Click(object sender, RoutedEventArgs e)
        {
            if (!(lUsers.SelectedItem is User user))
                return;
            // Toggles the flag, so the same button blocks an unblocked user and unblocks a blocked
            // one. The change is saved at once and the list is reloaded from the database.
            user.Isblocked = !user.Isblocked;
            Repository.Repository.Update(user);
            RefreshUsers();
        }

        private void bRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshUsers();
        }
    }
}

/*
 * Login dialog that checks a user name and password against the users table. It prefills the last
 * used login and focuses the password box. On OK it looks up the user and refuses a blocked
 * account. On success it saves the login as the new default, sets the application's current user
 * and closes with DialogResult true. A failed lookup keeps the dialog open.
 */
using DevExpress.Xpf.Core;
using System;
using System.Data;
using System.Windows;

namespace CommonLib
{
    public partial class dlgLogin : Window
    {
        public dlgLogin()
        {
            this.InitializeComponent();
            this.eLogin.Text = Properties.Settings.Default.LastUserName;
            // Focus goes to the password box because the login is usually already filled in.
            System.Windows.Input.FocusManager.SetFocusedElement((DependencyObject)System.Windows.Input.FocusManager.GetFocusScope((DependencyObject)this), (IInputElement)this.ePassword);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes the dialog with DialogResult false.
            this.DialogResult = new bool?(false);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            System.Data.SqlClient.SqlCommand command;
            // An empty password only matches users whose stored Password is NULL; otherwise the
            // encoded input is compared with the stored value.
            if (string.IsNullOrEmpty(this.ePassword.Text))
            {
                command = new System.Data.SqlClient.SqlCommand("select ID,Name from users where Login=@Login and Password is null", Sector.Core.MSSQLUtils.Connection);
            }
            else
            {
                command = new System.Data.SqlClient.SqlCommand("select ID,Name from users where Login=@Login and Password = @Password", Sector.Core.MSSQLUtils.Connection);
                command.Parameters.Add("Password", SqlDbType.NVarChar).Value = NewLogin.UserPassword.Encode(this.ePassword.Text);
            }
            command.Parameters.Add("Login", SqlDbType.NVarChar).Value = this.eLogin.Text;
            string username = "";
            Guid useriD = Guid.Empty;
            bool found = false;
            using (System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    // Only the first matching row is read.
                    reader.Read();
                    // A NULL Name leaves the user name as an empty string.
                    if (reader["Name"] != DBNull.Value)
                    {
                        username = (string)reader["Name"];
                    }
                    useriD = (Guid)reader["ID"];
                    found = true;
                }
                else
                {
                    DXMessageBox.Show(this, "Не верное имя пользователя или пароль", "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.None, FloatingMode.Adorner);
                }
            }
            // After a failed lookup the dialog stays open for another try.
            if (!found)
            {
                return;
            }
            // A user blocked in the users manager does not sign in.
            if (Convert.ToBoolean(Sector.Core.MSSQLUtils.GetSingleValue("select blocked from users where ID = @ID",
                    new System.Collections.Generic.Dictionary<string, object> { { "@ID", useriD } }) ?? false))
            {
                // For a blocked user the message comes from NewLogin.UserPassword.Blocked, and the
                // dialog stays open.
                DXMessageBox.Show(this, NewLogin.UserPassword.Blocked, "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.None, FloatingMode.Adorner);
                return;
            }
            // The login is remembered only after a successful, unblocked sign-in.
            Properties.Settings.Default.LastUserName = this.eLogin.Text;
            Properties.Settings.Default.Save();
            BrokerDataClasses.AppData.SetUser(useriD, username);
            this.DialogResult = new bool?(true);
        }
    }

}

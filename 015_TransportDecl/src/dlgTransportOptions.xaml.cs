/*
 * Shows a transport record's creation date, author name and comment in a dialog and saves the
 * edited comment. DataSource must be set before the button is clicked so the record's ID is known.
 * Clicking the button then writes the comment to the TDTransport table and closes the dialog with
 * DialogResult true.
 */
using BrokerDataClasses.TDTransport;
using DevExpress.Xpf.Grid;
using RepoLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using System.Data.SqlClient;
using Sector.Core;

namespace TransportDecl
{
    public partial class dlgTransportOptions : Window
    {
        /// <summary>
        /// Holds the ID of the record given to DataSource and stays Guid.Empty until a non-null
        /// record is assigned.
        /// </summary>
        Guid _id = Guid.Empty;
        public dlgTransportOptions()
        {
            InitializeComponent();
        }
        public TDTransportMain DataSource
        {
            set
            {
                // A null record leaves the editors unbound and _id unchanged.
                if (value == null) return;
                _id = value.ID;

                // One-way binding, so the creation date is display-only.
                var bind = new System.Windows.Data.Binding("CreateDateStr") 
                { 
                    Source = value,
                    Mode = System.Windows.Data.BindingMode.OneWay
                };
                this.eDateCreate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, bind);

                this.eUser.Text = AppUsers.GetUserName(value.UserID);

                // Two-way binding, so edits in eComment also flow back into the record's Comment
                // property.
                bind = new System.Windows.Data.Binding("Comment")
                {
                    Source = value,
                    Mode = System.Windows.Data.BindingMode.TwoWay
                };
                this.eComment.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, bind);
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // With no record assigned, no update runs, but the dialog still closes as confirmed.
            if (_id != Guid.Empty)
            {
                try
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = MSSQLUtils.Connection;
                    // Updates only the Comment column of the row whose id matches _id, using the
                    // editor's current text.
                    cmd.CommandText = "update dbo.TDTransport set Comment = @cmt where id = @idgtd";
                    cmd.Parameters.AddWithValue("cmt", this.eComment.Text);
                    cmd.Parameters.AddWithValue("idgtd", _id);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                    }


                }
                catch (Exception) { }
            }

            this.DialogResult = true;
            this.Close();
        }
    }
}

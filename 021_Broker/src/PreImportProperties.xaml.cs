/*
 * Reads a four-character setting from the DB_PROPERTY row named 'PreImportProperties' when the
 * window loads and sets four combo boxes from it. On the button, it either writes the current
 * choices back or deletes the row. needcreate records whether a usable row was found, and
 * SaveProps uses it to choose between insert and update. chk_propssaver chooses between saving and
 * deleting. Both writes run on a background task with exceptions swallowed, so the window closes
 * without waiting for them.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для PreImportProperties.xaml
    /// </summary>
    public partial class PreImportProperties : Window
    {

        /// <summary>
        /// True when no row was read or its value was not four characters long; SaveProps then
        /// inserts instead of updating.
        /// </summary>
        private bool needcreate;
        private string patern = "0001";
        /// <summary>
        /// Built on the UI thread in ButtonBase_OnClick and read by the background task in
        /// SaveProps.
        /// </summary>
        private volatile string savepatern = "";
        public PreImportProperties()
        {
            InitializeComponent();
            // Deferred to Loaded so the combo boxes and checkbox exist before ParsResp sets them.
            Loaded += LoadProps;
        }

        private void LoadProps(object sender, RoutedEventArgs e)
        {
            using (var selectcmd = new System.Data.SqlClient.SqlCommand()
                {
                    Connection = BrokerDataClasses.AppData.Connection,
                    CommandText = "select [Value] from [DB_PROPERTY] where [Name] = 'PreImportProperties'"
                })
                {
                    var s = selectcmd.ExecuteScalar();
                    if (s != null && string.IsNullOrEmpty((string)s) == false)
                    {
                      needcreate =  ParsResp((string) s);
                    }
                    else
                    {
                        needcreate = true;   
                    }
                }
            // The checkbox starts checked only when stored settings were parsed.
            chk_propssaver.IsChecked = !needcreate;
        }

        private bool ParsResp(string s)
        {
            // For example, "1010" selects indices 1, 0, 1, 0 and returns false. A value of any
            // other length returns true and leaves the combo boxes unchanged.
            if (s.Length != 4) return true;
            patern = s;
            char[] splitedstr = s.ToCharArray();
            cb_g2.SelectedIndex = splitedstr[0] == '1' ? 1 : 0;
            cb_g18.SelectedIndex = splitedstr[1] == '1' ? 1 : 0;
            cb_g29.SelectedIndex = splitedstr[2] == '1' ? 1 : 0;
            // Unlike the first three, any character other than '0' selects index 1 here.
            cb_g44.SelectedIndex = splitedstr[3] == '0' ? 0 : 1;
            return false;
        }
        private string GetPropsToSave()
        {
            // Concatenates the four indices, so indices 1, 0, 1, 0 give "1010". An index of -1
            // would add "-1" and make a string that ParsResp rejects on the next load.
            return cb_g2.SelectedIndex.ToString() + cb_g18.SelectedIndex.ToString() + cb_g29.SelectedIndex.ToString() + cb_g44.SelectedIndex.ToString();
        }
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Checked saves the choices; unchecked deletes the row only if one was loaded;
            // otherwise nothing is written.
            if (chk_propssaver.IsChecked == true)
            {
                savepatern = GetPropsToSave();
                SaveProps();
            }else if (needcreate == false)
            {
                ResetProps();
            }
            // Closes straight away; the database work started above may still be running.
            Close();
        }
        private void ResetProps()
        {
            // Fire-and-forget: the caller gets no completion signal, and any error is discarded.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    using (var selectcmd = new System.Data.SqlClient.SqlCommand())
                    {
                        selectcmd.Connection = BrokerDataClasses.AppData.Connection;
                        selectcmd.CommandText =
                                    "delete from [DB_PROPERTY] where [Name] = 'PreImportProperties'";
                        selectcmd.ExecuteScalar();
                    }
                }
                catch  { }
            });

        }
        private void SaveProps()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (needcreate)
                    {
                        // Cleared before the insert, so a later save in this window issues an
                        // update.
                        needcreate = false;
                        using (var selectcmd = new System.Data.SqlClient.SqlCommand())
                        {
                            selectcmd.Connection = BrokerDataClasses.AppData.Connection;
                            selectcmd.CommandText =
                                        "insert [DB_PROPERTY]([Name],[Value]) values('PreImportProperties', @xml)";
                            selectcmd.Parameters.AddWithValue("@xml", savepatern);
                            selectcmd.ExecuteScalar();
                        }
                    }
                    else
                    {
                        using (var selectcmd = new System.Data.SqlClient.SqlCommand())
                        {
                            selectcmd.Connection = BrokerDataClasses.AppData.Connection;
                            selectcmd.CommandText =
                                        "update [DB_PROPERTY] set [Value]=@xml   where [Name] = 'PreImportProperties'";
                            selectcmd.Parameters.AddWithValue("@xml", savepatern);
                            selectcmd.ExecuteScalar();
                        }
                    }
                }
                catch (Exception)
                {
                }
            });

        }
    }
}

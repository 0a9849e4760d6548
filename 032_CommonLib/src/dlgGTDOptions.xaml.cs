/*
 * Dialog for the options of one GTD record. Assigning DataSource binds the editors to that object:
 * creation date one-way, and comment, report date and flags two-way, so edits go straight into the
 * object. The OK button writes the report date and flags to dbo.gtd. It then clears the stored
 * record and closes with DialogResult true, whether or not the update ran or failed.
 */
using DevExpress.Xpf.Editors;
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CommonLib
{
    public partial class dlgGTDOptions : Window
    {
        Guid _id = Guid.Empty;
        BrokerDataClasses.GTD gtd;

        public dlgGTDOptions()
        {
            InitializeComponent();
        }

        public BrokerDataClasses.GTD DataSource
        {
            set
            {
                // A null assignment is ignored, leaving any earlier record and bindings in place.
                if (value == null) return;
                gtd = value;
                _id = value.ID;
                Binding b = new Binding("CreateDateStr");
                b.Source = value;
                b.Mode = BindingMode.OneWay;
                eDateCreate.SetBinding(TextEdit.EditValueProperty, b);
                // The user name is copied once as plain text, not bound.
                eUser.Text = BrokerDataClasses.AppUsers.GetUserName(value.UserID);
                b = new Binding("Comment");
                b.Source = value;
                b.Mode = BindingMode.TwoWay;
                eComment.SetBinding(TextEdit.EditValueProperty, b);
                b = new Binding("ReportDate");
                b.Source = value;
                b.Mode = BindingMode.TwoWay;
                DateReport.SetBinding(DateEdit.EditValueProperty, b);
                b = new Binding("DT_uslovnijvipusk");
                b.Source = value;
                b.Mode = BindingMode.TwoWay;
                CheckEdit_con.SetBinding(CheckEdit.IsCheckedProperty, b);

                b = new Binding("DT_KDTforReport");
                b.Source = value;
                b.Mode = BindingMode.TwoWay;
                CheckEdit_kdt.SetBinding(CheckEdit.IsCheckedProperty, b);

                b = new Binding("DT_Anylirovana");
                b.Source = value;
                b.Mode = BindingMode.TwoWay;
                checkedit_Anulirovat.SetBinding(CheckEdit.IsCheckedProperty, b);

                b = new Binding("ExcludeFromForeignGoodsReport");
                b.Source = value;
                b.Mode = BindingMode.TwoWay;
                checkedit_ExcludeFromForeignGoodsReport.SetBinding(CheckEdit.IsCheckedProperty, b);
            }
            get { return gtd; }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The database update needs a record with a non-empty ID and a chosen report date.
            // Without them the dialog still closes with DialogResult true and writes nothing.
            if (gtd != null && _id != Guid.Empty && (DateReport.DateTime != DateTime.MinValue))
                try
                {
                    // The first statement sets KDTReport only on this record's row. The second
                    // updates every row whose NumID starts with the same 13 characters, so related
                    // rows share the report date and flags.
                    var cmDTUpdate = new SqlCommand()
                    {
                        Connection = Sector.Core.MSSQLUtils.Connection,
                        CommandText =
                            @"update dbo.gtd set KDTReport = @priznak2 where id =@DtID
update dbo.gtd set ReportDate = @reportdate, DTuslovnijvipusk = @priznak, DT_Anylirovana = @DT_Anylirovana, ExcludeFromForeignGoodsReport = @ExcludeFromForeignGoodsReport where substring(NumID,1,13) = @NumIdDt"
                    };
                    cmDTUpdate.Parameters.AddWithValue("reportdate", DateReport.DateTime.Date);
                    // The conditional-release and KDT flags come from the check boxes, while the
                    // annulment and exclusion flags come from the bound object, where two-way
                    // binding has already pushed them.
                    cmDTUpdate.Parameters.AddWithValue("priznak", CheckEdit_con.IsChecked == true ? 1 : 0);
                    cmDTUpdate.Parameters.AddWithValue("priznak2", CheckEdit_kdt.IsChecked == true ? 1 : 0);
                    cmDTUpdate.Parameters.AddWithValue("DtID", _id);
                    // A NumID shorter than 13 characters or null throws here; the catch below
                    // shows the message and nothing is written.
                    cmDTUpdate.Parameters.AddWithValue("NumIdDt", DataSource.NumID.Substring(0, 13));
                    cmDTUpdate.Parameters.AddWithValue("DT_Anylirovana", DataSource.DT_Anylirovana ? 1 : 0);
                    cmDTUpdate.Parameters.AddWithValue("ExcludeFromForeignGoodsReport", DataSource.ExcludeFromForeignGoodsReport ? 1 : 0);
                    cmDTUpdate.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка: " + ex.Message);
                }
            // After OK the DataSource getter returns null.
            gtd = null;
            DialogResult = true;
            Close();
        }
    }
}

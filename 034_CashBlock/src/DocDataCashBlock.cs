/*
 * Holds one act row whose two flags write straight back to ActDoc whenever they change. While
 * BeginLoad is in effect, the setters only store the value and skip the write, which lets the list
 * loader fill the stored flags without issuing UPDATE statements.
 */
using BrokerDataClasses;
using System.Data.SqlClient;

namespace CashBlock
{
    public class DocDataCashBlock : DocData
    {
        private bool isLoading;

        public void BeginLoad()
        {
            isLoading = true;
        }

        public void EndLoad()
        {
            isLoading = false;
        }

        public override bool Logical2
        {
            get { return base.Logical2; }
            set
            {
                // The base value is stored before the loading check, so values set during loading
                // are still kept.
                base.Logical2 = value;

                if (isLoading)
                    return;

                // The UPDATE is keyed on ID, so ID must be set before either flag is changed
                // outside loading.
                SetIsReport(value);
            }
        }
        public override bool Logical1
        {
            get { return base.Logical1; }
            set
            {
                base.Logical1 = value;

                if (isLoading)
                    return;

                SetIsInvoice(value);
            }
        }


        void SetIsReport(bool isReport)
        {
            SqlCommand Command = new SqlCommand();
            // Updates use AppData.Connection, not the MSSQLUtils.Connection used for loading, and
            // ExecuteNonQuery needs it to be open.
            Command.Connection = AppData.Connection;
            Command.CommandText = "update [ActDoc] set [IsReport] = @IsReport where [ID] = @ID";
            Command.Parameters.AddWithValue("@IsReport", isReport);
            Command.Parameters.AddWithValue("@ID", ID);
            Command.ExecuteNonQuery();
        }

        void SetIsInvoice(bool isInvoice)
        {
            SqlCommand Command = new SqlCommand();
            Command.Connection = AppData.Connection;
            Command.CommandText = "update [ActDoc] set [IsInvoice] = @IsInvoice where [ID] = @ID";
            Command.Parameters.AddWithValue("@IsInvoice", isInvoice);
            Command.Parameters.AddWithValue("@ID", ID);
            Command.ExecuteNonQuery();
        }
    }
}

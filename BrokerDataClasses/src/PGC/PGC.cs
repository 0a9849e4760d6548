using System;
using Sector.Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    /// <summary>
    /// Расчёт обеспечения уплаты таможенных платежей (ПГЦ): заголовок документа в таблице PGC;
    /// само содержимое документа - в XmlProperties.
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "PGC", IsHistoryTable = false)]
    public partial class PGC : BrokerSaveObject
    {
        private string fComment;

        [NeedSave]
        public Guid ID { get; set; }

        [NeedSave]
        public Guid UserID { get; set; }

        [NeedSave]
        public DateTime CreateDate { get; set; }

        [NeedSave]
        public string Comment
        {
            get { return fComment; }
            set { fComment = value; DoPropertyChanged(nameof(Comment)); }
        }

        [NeedSave]
        public string XmlProperties { get; set; }

        /// <summary>
        /// Сохраняет документ как новый: новый ключ, автор - текущий пользователь.
        /// </summary>
        public void SaveAs()
        {
            ID = Guid.Empty;
            UserID = AppData.UserID;
            Save();
        }

        public override void Save()
        {
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
                CreateDate = DateTime.Now;
                if (UserID == Guid.Empty)
                    UserID = AppData.UserID;
                IsStored = false;
            }
            base.Save();
        }
    }
}

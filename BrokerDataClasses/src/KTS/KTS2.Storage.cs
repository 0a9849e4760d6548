using System;
using Sector.Core;

namespace BrokerDataClasses.KTS
{
    /// <summary>
    /// КТС в таблице KTS: декларация-владелец (Owner, OwnerID), автор, дата создания и содержимое документа (XmlProperties).
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "KTS", IsHistoryTable = false)]
    public partial class KTS2
    {
        /// <summary>
        /// Вид документа-владельца (КТС этой программы составляется к ДТ).
        /// </summary>
        [NeedSave]
        [System.Xml.Serialization.XmlIgnore]
        public int Owner { get; set; } = (int)DocumentType.GTD;

        [NeedSave]
        public Guid UserID { get; set; }

        [NeedSave]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Новая КТС получает ключ, дату создания и автора; содержимое пишется в XmlProperties.
        /// </summary>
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
            BuilXmlProperties();
            base.Save();
        }
    }
}

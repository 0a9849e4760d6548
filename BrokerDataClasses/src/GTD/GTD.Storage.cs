using System;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// ДТ в таблице GTD: заголовок (автор, дата, вид документа, номер, сведения реестра) и содержимое документа (XmlProperties).
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "GTD", IsHistoryTable = false)]
    public partial class GTD
    {
        /// <summary>
        /// Новый документ получает ключ, дату создания и автора; содержимое пишется в XmlProperties.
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
            BuildXmlProperties();
            base.Save();
        }
    }
}

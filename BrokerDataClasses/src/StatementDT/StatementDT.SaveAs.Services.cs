using System;

namespace BrokerDataClasses.StatementDT
{
    public partial class StatementDT
    {
        /// <summary>
        /// Сохраняет заявление как новое: новый ключ, автор - вошедший пользователь.
        /// </summary>
        public void SaveAs()
        {
            ID = Guid.NewGuid();
            UserID = AppData.UserID;
            CreateDate = DateTime.Now;
            IsStored = false;
            Save();
        }
    }
}

using System;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Сохраняет документ как новый: новый ключ, автор - вошедший пользователь (КДТ и КДТ/КТС - так же).
        /// </summary>
        public void SaveAs()
        {
            ID = Guid.NewGuid();
            UserID = AppData.UserID;
            IsStored = false;
            Save();
        }
    }
}

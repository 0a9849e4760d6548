using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Функция ФЛК: набор проверок одного вида документа. ID - номер, по которому её ищет FLKFunctions.
    /// </summary>
    public abstract class BaseFLK
    {
        protected BaseFLK()
        {
            Result = new List<FLKResult>();
        }

        public int ID { get; protected set; }

        public List<FLKResult> Result { get; }

        public abstract List<FLKResult> Exec(object obj);
    }
}

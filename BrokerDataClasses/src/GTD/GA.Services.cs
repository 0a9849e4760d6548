using System.Reflection;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class GA
    {
        public GA()
        {
        }

        /// <summary>
        /// Графа А документа owner (владелец графе не нужен: копия для эл. копии документа).
        /// </summary>
        public GA(SaveObject owner)
            : this()
        {
        }

        /// <summary>
        /// Копирует значения графы (все изменяемые свойства).
        /// </summary>
        public void Assign(GA source)
        {
            foreach (PropertyInfo property in typeof(GA).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(this, property.GetValue(source, null), null);
                }
            }
        }
    }
}

using System;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Графа 51 ТД по решению 2 (раздел «Подпись»): дата, лицо, заполнившее ТД, его контакты и
    /// документ о полномочиях.
    /// </summary>
    public class G51 : SaveObject
    {
        public DateTime ExecutionDate { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        /// <summary>Должность.</summary>
        public string Post { get; set; }

        public ContactsClass Contacts { get; set; } = new ContactsClass();

        /// <summary>Вид документа о полномочиях (код).</summary>
        public string PowerDocCode { get; set; }

        public string PowerDocNumber { get; set; }

        public DateTime PowerDocDate { get; set; }

        public DateTime PowerDocEndDate { get; set; }

        /// <summary>Графа одной строкой для формы.</summary>
        public string StringValue { get; set; }

        public void ReCalcStringValue()
        {
            StringValue = TDText.Join(LastName, FirstName, MiddleName, Post,
                ExecutionDate == DateTime.MinValue ? null : ExecutionDate.ToString("dd.MM.yyyy"));
            DoPropertyChanged(nameof(StringValue));
        }
    }
}

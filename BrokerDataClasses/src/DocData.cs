using System;
using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка списка документов (стартовая страница, окно открытия): сведения о документе из его
    /// таблицы. Reserve* и Logical* — поля, смысл которых задаёт вид документа.
    /// </summary>
    public partial class DocData : INotifyPropertyChanged
    {
        private bool fLogical1;
        private bool fLogical2;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid ID { get; set; }

        public DateTime CreateDate { get; set; }

        public Guid UserID { get; set; }

        /// <summary>
        /// Имя пользователя-владельца.
        /// </summary>
        public string User { get; set; }

        public string NumID { get; set; }

        /// <summary>
        /// Регистрационный номер ДТ (графа A).
        /// </summary>
        public string Num { get; set; }

        /// <summary>
        /// Состояние документа в базе (2 — «В реестре»).
        /// </summary>
        public int Status { get; set; }

        public string StatusName { get; set; }

        /// <summary>
        /// Код процедуры (графа 37).
        /// </summary>
        public string g37 { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Число товаров документа.
        /// </summary>
        public int CountGoody { get; set; }

        /// <summary>
        /// Направление документа: «ИМ» (импорт) или «ЭК» (экспорт).
        /// </summary>
        public string Direction { get; set; }

        /// <summary>
        /// Дата документа (для ДТ — дата регистрации в её номере).
        /// </summary>
        public DateTime GTDDate { get; set; }

        /// <summary>
        /// Владелец — удалённый пользователь.
        /// </summary>
        public bool IsUserRemote { get; set; }

        public DocState State { get; set; }

        public string forwarder { get; set; }

        public string consignee { get; set; }

        public string Reserve1 { get; set; }

        public string Reserve2 { get; set; }

        public string Reserve3 { get; set; }

        public string Reserve4 { get; set; }

        public string Reserve5 { get; set; }

        public virtual bool Logical1
        {
            get { return fLogical1; }
            set
            {
                fLogical1 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Logical1)));
            }
        }

        public virtual bool Logical2
        {
            get { return fLogical2; }
            set
            {
                fLogical2 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Logical2)));
            }
        }

        /// <summary>
        /// Документ создан вошедшим пользователем (фильтр «Мои документы»: IsOwner=true).
        /// </summary>
        public bool IsOwner
        {
            get { return UserID == AppData.UserID; }
        }
    }
}

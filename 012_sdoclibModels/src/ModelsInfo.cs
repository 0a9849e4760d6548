using static Isdoc_lib.ExClasses;
using ExpImpMaster.Controls;

using System.Collections.Generic;
using System.ComponentModel;

namespace sdoc_lib.Models
{
    /// <summary>
    /// Class-containter, для представления рузультатов выборки данных, с набором получаемых свойств
    /// </summary>
    public class ModelsInfo : IModelsInfo, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty property name tells WPF-style bindings that every property may have changed.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #region Конструкторы

        #endregion

        #region Реализация интерфейса

        public int ErrorCount { get; set; }

        public int SuccessCount { get; set; }

        /// <summary>
        /// Тип модели
        /// </summary>
        public int ModelType { get; set; }

        /// <summary>
        /// Наименование модели
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Выводомое имя
        /// Информация о типе документов
        /// </summary>
        public string HumanName { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// Интерфейс для доступа к данным клиента и сервера
        /// </summary>
        public IModelProvider ModelAccess { get; set; }

        /// <summary>
        /// Значения, которые получены из бд
        /// </summary>
        private List<string> values = new List<string>();

        /// <summary>
        /// Значения, которые получены из бд
        /// </summary>
        public List<string> Values
        {
            // Returns the live list, so callers fill it in place; the reference itself never
            // changes.
            get { return values; }
        }

        /// <summary>
        /// Состояние чекбокса (выбран ли документ)
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Binding wrapper over IsSelected. It raises PropertyChanged only when the value actually
        /// changes. Setting IsSelected directly raises nothing.
        /// </summary>
        public bool isSelected
        {
            get { return IsSelected; }
            set
            {
                if (value != this.IsSelected)
                {
                    this.IsSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Stays null until a caller assigns a list.
        /// </summary>
        public List<string> FailedEntriesErrorDescriptionList { get; set; }

        #endregion
    }
}

using System;
using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Источник данных стартовой страницы модуля: заголовки, версия базы, список документов и
    /// действия над ними. Модуль переопределяет то, что умеет; остальное ничего не делает.
    /// </summary>
    public abstract class DataShowBase : INotifyPropertyChanged
    {
        private string fCaption;
        private string fCaptionNewDoc;
        private string fCaptionNewDoc2;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Caption
        {
            get { return fCaption; }
            set { fCaption = value; OnPropertyChanged(nameof(Caption)); }
        }

        public string CaptionNewDoc
        {
            get { return fCaptionNewDoc; }
            set { fCaptionNewDoc = value; OnPropertyChanged(nameof(CaptionNewDoc)); }
        }

        public string CaptionNewDoc2
        {
            get { return fCaptionNewDoc2; }
            set { fCaptionNewDoc2 = value; OnPropertyChanged(nameof(CaptionNewDoc2)); }
        }

        /// <summary>
        /// Имя версии базы (таблица version).
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Номер вида документа модуля.
        /// </summary>
        public int Id { get; set; }

        public BindingList<DocData> DocList { get; set; } = new BindingList<DocData>();

        public virtual void FillDocDataList()
        {
        }

        /// <summary>
        /// Перечитывает список документов.
        /// </summary>
        public virtual void Refresh()
        {
            FillDocDataList();
        }

        public virtual void OpenDoc(Guid id)
        {
        }

        public virtual void NewDoc()
        {
        }

        public virtual void NewDoc2()
        {
        }

        public virtual void CreateCopy(Guid id)
        {
        }

        public virtual void SaveToFile(Guid id, string numId)
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using BrokerDataClasses.Service.Dialogs;

namespace BrokerDataClasses
{
    /// <summary>
    /// Источник данных стартовой страницы модуля: заголовки, версия базы, список документов и
    /// действия над ними. Модуль переопределяет то, что умеет; остальное ничего не делает.
    /// </summary>
    public partial class DataShowBase : INotifyPropertyChanged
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

        private string fCaptionNewVEDGTD;

        /// <summary>
        /// Заголовок кнопки «новый документ из файла ВЭД»; пустой — кнопки нет.
        /// </summary>
        public string CaptionNewVEDGTD
        {
            get { return fCaptionNewVEDGTD; }
            set { fCaptionNewVEDGTD = value; OnPropertyChanged(nameof(CaptionNewVEDGTD)); }
        }

        public virtual void NewDocFromVED()
        {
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

        /// <summary>
        /// Последние открытые документы модуля.
        /// </summary>
        public BindingList<LastDocData> LastDocList { get; set; } = new BindingList<LastDocData>();

        /// <summary>
        /// Шаблоны документов модуля.
        /// </summary>
        public BindingList<DocData> TemplateList { get; set; } = new BindingList<DocData>();

        public virtual void FillInfoDataList()
        {
        }

        public virtual void FillLastDocDataList()
        {
        }

        public virtual void FillTemplateList()
        {
        }

        public virtual void Delete(Guid id)
        {
        }

        public virtual void Delete(List<Guid> idList)
        {
        }

        public virtual void OpenFrom()
        {
        }

        /// <summary>
        /// Документы вошедшего пользователя (стартовая страница удалённого пользователя); DocList
        /// тогда держит документы остальных.
        /// </summary>
        public BindingList<DocData> MyDocList { get; set; } = new BindingList<DocData>();

        public virtual void FillMyDocDataList()
        {
        }

        /// <summary>
        /// Передаёт документ вошедшему пользователю; true, если передан.
        /// </summary>
        public virtual Task<bool> MoveToMyDocuments(Guid id, IDialogService dialogService)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Открывает документ из списка «Мои документы» (MyDocList); по умолчанию — как документ каталога.
        /// </summary>
        public virtual Task OpenMyDocument(Guid id)
        {
            OpenDoc(id);
            return Task.CompletedTask;
        }

        public virtual void CreateFromTemplate(Guid id)
        {
        }

        public virtual void EditTemplate(Guid id)
        {
        }

        public virtual void DeleteTemplate(Guid id)
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Declares the row's key, author, creation date and comment as NeedSave columns of StatementDT.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Заявление к ДТ: свойства документа (дата создания, автор, комментарий).
    /// </summary>
    public partial class StatementDT : BrokerSaveObject
    {
        private string fComment;

        [NeedSave]
        public Guid ID { get; set; }

        /// <summary>
        /// Defaults to construction time, and Save replaces it when ID is still empty.
        /// </summary>
        [NeedSave]
        public DateTime CreateDate { get; set; } = DateTime.Now;

        [NeedSave]
        public Guid UserID { get; set; }

        [NeedSave]
        public string Comment
        {
            get { return fComment; }
            set { fComment = value; DoPropertyChanged(nameof(Comment)); }
        }
    }
}

/*
 * Core of the partial StatementDoc: key, creation date, owner, comment and the column 7 document
 * list. Save replaces an empty ID with a new GUID and an empty UserID with the logged-in user.
 */
using System;
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses.Statement
{
    /// <summary>
    /// Заявление: свойства документа и перечень прилагаемых документов (графа 7).
    /// </summary>
    public partial class StatementDoc : BrokerSaveObject
    {
        private string fComment;

        /// <summary>
        /// Guid.Empty marks a statement that has never been saved; IsNew also checks IsStored.
        /// </summary>
        [NeedSave]
        public Guid ID { get; set; }

        /// <summary>
        /// Defaults to the construction time; Save resets it only when it assigns a new key.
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

        /// <summary>Прилагаемые документы (графа 7).</summary>
        public BindingList<DocInfo> G7DocList { get; set; } = new BindingList<DocInfo>();
    }
}

using System;
using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class LastDocumentsList
    {
        /// <summary>
        /// Сколько последних документов одного вида хранится.
        /// </summary>
        public const int MaxCount = 10;

        /// <summary>
        /// Вид списка последних документов для документа: Id стартовой страницы его модуля
        /// (GTDDataShow 2, транзит 1, экспресс-ДТ и МДП 3, ДТС 10, заявления 17).
        /// </summary>
        private static readonly Dictionary<Type, int> Kinds = new Dictionary<Type, int>
        {
            { typeof(GTD), 2 },
            { typeof(Transit.TD), 1 },
            { typeof(ExpresDT.ExpresDT), 3 },
            { typeof(MDP.MDP), 3 },
            { typeof(TDTransport.TDTransportMain), 10 },
            { typeof(Statement.StatementDoc), 17 }
        };

        /// <summary>
        /// Открытый или сохранённый документ становится первым в последних документах своего вида
        /// (под заголовком своей вкладки, с датой и временем); документы других видов не записываются.
        /// </summary>
        public void Record(SaveObject document)
        {
            if (!Kinds.TryGetValue(document.GetType(), out int kind))
                return;
            Load(kind);
            Put(new LastDocuments
            {
                ID = (Guid)document.GetType().GetProperty("ID").GetValue(document, null),
                Name = document.GetType().GetProperty("HeaderName").GetValue(document, null) as string,
                Detail = DateTime.Now.ToString("dd.MM.yyyy HH:mm")
            });
            Save(kind);
        }

        /// <summary>
        /// Ставит документ первым (прежняя запись того же документа уходит) и оставляет MaxCount первых.
        /// </summary>
        public void Put(LastDocuments document)
        {
            RemoveAll(d => d.ID == document.ID);
            Insert(0, document);
            if (Count > MaxCount)
                RemoveRange(MaxCount, Count - MaxCount);
        }
    }
}

using BrokerDataClasses.Spr;

namespace BrokerDataClasses.Service
{
    public static partial class GTDService
    {
        /// <summary>
        /// Заглушка: код документа графы 40 по умолчанию задаётся правилами, которых в репозитории
        /// нет; возвращается пустая запись (код и наименование не заданы).
        /// </summary>
        public static sprDocumentCodeRec GetDefaultG40DocumentCode(DocG40 docG40)
        {
            return new sprDocumentCodeRec();
        }
    }
}

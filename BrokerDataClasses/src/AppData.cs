using BaseDict;

namespace BrokerDataClasses
{
    /// <summary>
    /// Общие данные программы.
    /// </summary>
    public static partial class AppData
    {
        /// <summary>
        /// Справочники программы: первое чтение загружает их (LoadDictionarys), пока их не задали.
        /// </summary>
        public static DictionaryList Dictionarys { get { return fDictionarys ?? (fDictionarys = LoadDictionarys()); } set { fDictionarys = value; } }

        /// <summary>
        /// Функции ФЛК документов (сборка FLK).
        /// </summary>
        public static FLKFunctions FLK { get; set; } = new FLKFunctions();

        /// <summary>
        /// ФЛК электронной копии по шаблонам.
        /// </summary>
        public static ELFLK ELFLK { get; set; } = new ELFLK();

        /// <summary>
        /// Каталоги образа справочников (задаются при создании служб справочников).
        /// </summary>
        public static ICatalogsFacade CatalogsFacade { get; set; }
    }
}

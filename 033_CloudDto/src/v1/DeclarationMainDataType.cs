namespace Cloud.Dto.v1
{
    /// <summary>
    /// Главный класс декларации по расширению files_xml
    /// </summary>
    public class DeclarationMainDataType
    {
        /// <summary>
        /// Тело декларации
        /// </summary>
        public DeclarationBodyType Body { get; set; }

        /// <summary>
        /// Отправитель
        /// </summary>
        public OrganizationType Consignor { get; set; }

        /// <summary>
        /// Получатель
        /// </summary>
        public OrganizationType Consignee { get; set; }

        /// <summary>
        /// Лицо фин платежа
        /// </summary>
        public OrganizationType FinancialPerson { get; set; }

        /// <summary>
        /// Сведения из внешнеторгового контракта
        /// </summary>
        public MainContractTermType MainContractTerm { get; set; }

        /// <summary>
        /// Декларант
        /// </summary>
        public OrganizationType Declarant { get; set; }
        
        /// <summary>
        /// Перевозка
        /// </summary>
        public ConsigmentType Consigment { get; set; }

        /// <summary>
        /// Местоположения товаров
        /// </summary>
        public GoodsLocationType[] GoodsLocation { get; set; }

        /// <summary>
        /// Начсисления к оплате в целом по ДТ (графы 47B листа декларации)
        /// </summary>
        public PaymentType Payment { get; set; }

        /// <summary>
        /// Лицо, заполнившие таможенную декларацию
        /// </summary>
        public FilledPersonType FilledPerson { get; set; }

        /// <summary>
        /// Распределение таможенной стоимости
        /// </summary>
        public ExpenseTableType ExpenseTable { get; set; }

        /// <summary>
        /// Property name spelled as it stands; renaming it changes the JSON key.
        /// </summary>
        public CurrencyListType CurrencsyList { get; set; }

        /// <summary>
        ///  2.5.15 Общее количество товаров
        /// </summary>
        public int CountGoods { get; set; }


        /// <summary>
        ///    numberDTVersion =1; 			// Минимальное количество товаров	. Область действия ДТ – VI этап ЕАЭС.
        ///	   numberDTVersion =2; 			// Минимальное количество документов . Область действия ДТ – VI этап ЕАЭС.
        ///	   numberDTVersion =3 			// Версия от 15.02.2016 страница 2 поля 1,2 страница 19 графу 53Б заполняют РФ и РБ При вы и пере ТО обязательно // , 
        ///    numberDTVersion =4, 			// Версия от 15.02.2016 страница 9 договор лизинга по отношения ТО "На стороне приобретателя" PEN_P_CONTRACT=false; "Перед" PEN_P_CONTRACT=true
        ///	   numberDTVersion =5, 			// Версия от 15.02.2016 Страница 9 договор лизинга ТО "На стороне приобретателя" если 22 false  
        ///	   numberDTVersion =6, 			// Версия от 15.02.2016 Страница 16 графа 36- "Установленные сроки поставки" если 14 false	
        ///	   numberDTVersion =7, 			// Версия от 15.02.2016 Страница 16 графа 36-"Установленные сроки поставки" если 14 false	
        ///	   numberDTVersion =8, 			// Версия от 15.02.2016 Страница 11 штуки показателей номер товара страны назн обязателен		
        ///	   numberDTVersion =9, 			// Версия от 15.02.2016 Страница 11 штуки показателей страна назн обязательна		
        ///	   numberDTVersion =10, 		// Версия от 15.02.2016 Страница 11 штуки показателей вес нетто обязателено		
        ///	   numberDTVersion =11, 		// Версия от 15.02.2016 Страница 11 штуки показателей вес брутто обязательно		
        ///	   numberDTVersion =12, 		// Веская 02.2015 отсутствует поле 1 и 2		
        ///	   numberDTVersion =13, 		// Версия от 15.02.2016 Страница 16 графа 36- "Установленные сроки поставки" если 14 true - обязательно		
        ///	   numberDTVersion =14, 		// Версия от 15.02.2016 Страница 16 графа 36- "Установленные сроки поставки" если 14 false с отключенным даты в 37 графе		
        ///	   numberDTVersion =15, 		// Версия от 15.02.2016 Страница 16 графа 36- "Установленные сроки поставки" если 14 false с включенным даты  
        ///	   numberDTVersion =16,			// Версия 20.07.2016 Страница 2 графа 0.1 дополнена вторым значением ИМ40
        /// </summary>
        public int Version { get; set; }
    }
}

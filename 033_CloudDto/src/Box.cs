namespace Cloud.Dto
{
    /// <summary>
    /// Declaration box identifiers used to point validation results at a field. The numbers are
    /// serialized, so never renumber existing members.
    /// </summary>
    public enum Box
    {
        None = 0,
        /// <summary>
        /// Форма ДТ; содержимое
        /// </summary>
        GA = 1,
        /// <summary>
        /// Порядок таможенного декларирования
        /// </summary>
        G1 = 2,
        /// <summary>
        /// Отправитель/Экспортер
        /// </summary>
        G2 = 3,
        /// <summary>
        /// Санкция
        /// </summary>
        G3 = 4,
        /// <summary>
        /// Форма
        /// </summary>
        G4 = 5,
        /// <summary>
        /// Листов
        /// </summary>
        G5 = 6,
        /// <summary>
        /// Наименований товаров
        /// </summary>
        G6 = 7,
        /// <summary>
        /// Numbering is sequential, not equal to the box number: G11 is 11 but G29 is 28.
        /// </summary>
        G7 = 8,
        /// <summary>
        /// Получатель/Импортер
        /// </summary>
        G8 = 9,
        /// <summary>
        /// Лицо, ответственное за финансовое урегулирование
        /// </summary>
        G9 = 10,
        /// <summary>
        /// G10 and G13 have no member, which is why numbers drift from names from here on.
        /// </summary>
        G11 = 11,
        G12 = 12,
        G14 = 13,
        G15 = 14,
        G15A = 15,
        G16 = 16,
        G17 = 17,
        G17A = 18,
        G18 = 19,
        G19 = 20,
        G20 = 21,
        G21 = 22,
        G22 = 23,
        G23 = 24,
        G24 = 25,
        G25 = 26,
        G26 = 27,
        /// <summary>
        /// Таможенный орган въезда/выезда
        /// </summary>
        G29 = 28,
        /// <summary>
        /// Местонахождение товаров
        /// </summary>
        G30 = 29,
        /// <summary>
        /// Грузовые места и описание товаров
        /// </summary>
        G31 = 30,
        /// <summary>
        /// Маркировка, количество и вид грузовых мест
        /// </summary>
        G31_1 = 31,
        /// <summary>
        /// Товары — описание, код ТН ВЭД
        /// </summary>
        G31_2 = 32,
        /// <summary>
        /// Описание бренда/сорта (обяз.)
        /// </summary>
        G31_2_1 = 33,
        /// <summary>
        /// Рыночные потребительские свойства (обяз.)
        /// </summary>
        G31_2_2 = 34,
        /// <summary>
        /// Код ТНВЭД ЕАЭС (обяз., до 10 знаков)
        /// </summary>
        G31_2_3 = 35,
        /// <summary>
        /// Subfields of box 31 follow in order; append new members at the end rather than
        /// inserting.
        /// </summary>
        G31_3 = 36,
        /// <summary>
        /// Сумма фак. стоимости ввезенных/вывезенных товаров
        /// </summary>
        G31_4 = 37,
        G31_5 = 38,
        G31_6 = 39,
        /// <summary>
        /// Масса брутто
        /// </summary>
        G31_6_1 = 40,
        /// <summary>
        /// Масса нетто
        /// </summary>
        G31_6_2 = 41,
        G31_7 = 42,
        /// <summary>
        /// Счетная единица измерения
        /// </summary>
        G31_8 = 43,
        G31_9 = 44,
        G31_10 = 45,
        G31_11 = 46,
        G31_13 = 47,
        /// <summary>
        /// Catch-all for box 31 fields without their own member.
        /// </summary>
        G31_Other = 48,
        /// <summary>
        /// № товара (1…) (можно изменить на G-12_2)
        /// </summary>
        G32 = 49,
        /// <summary>
        /// ПО (предшествующие таможенные процедуры)
        /// </summary>
        G33 = 50,
        /// <summary>
        /// Общее количество лицевых листов Описи к ДТ
        /// </summary>
        GO = 51,
        /// <summary>
        /// Графа МНР для консолидации доп. кодов в шапку для прочих ДТ
        /// </summary>
        GMNR = 52,
        /// <summary>
        /// Additional codes, kept separate from the box numbers.
        /// </summary>
        GDopCode = 53,
        /// <summary>
        /// Базовая единица измерения таможенной стоимости
        /// </summary>
        G34A = 54,
        /// <summary>
        /// Таможенная стоимость с учетом выбранного алгоритма пропорционального распределения стоимости товаров
        /// </summary>
        G34B = 55,
        /// <summary>
        /// Страна происхождения
        /// </summary>
        G35 = 56,
        /// <summary>
        /// Преференция
        /// </summary>
        G36 = 57,
        /// <summary>
        /// Режим
        /// </summary>
        G37 = 58,
        G38 = 59,
        /// <summary>
        /// Предыдущий документ (если наполняется в заявленных для заполнения графы)
        /// </summary>
        G39 = 60,
        /// <summary>
        /// Серия и № сертификата СТ-1
        /// </summary>
        G40 = 61,
        /// <summary>
        /// Дополнительные сведения
        /// </summary>
        G41 = 62,
        G42 = 63,
        /// <summary>
        /// Доп. №
        /// </summary>
        G43 = 64,
        /// <summary>
        /// ВВ (возмещения налогов) (если наполняется в заявленных для заполнения графах)
        /// </summary>
        G44 = 65,
        /// <summary>
        /// Исчисление таможенных платежей
        /// </summary>
        G45 = 66,
        /// <summary>
        /// Таможенная стоимость
        /// </summary>
        G46 = 67,
        /// <summary>
        /// Итого таможенная стоимость
        /// </summary>
        GSumInvoiceCost = 68,
        /// <summary>
        /// Таможенные платежи
        /// </summary>
        G47 = 69,
        /// <summary>
        /// Last members are not declaration boxes; GExpenseTable is the highest value, 73.
        /// </summary>
        G48 = 70,
        GB = 71,
        G54 = 72,
        GExpenseTable = 73
    }
}

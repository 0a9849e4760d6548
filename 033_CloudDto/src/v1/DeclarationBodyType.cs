using System;

namespace Cloud.Dto.v1
{
    /// <summary>
    /// Класс декларации по расширению files_xml
    /// </summary>
    public class DeclarationBodyType
    {
        /// <summary>
        /// 报送单ID
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 报送单情况
        /// </summary>
        public bool DeclarationRevoked { get; set; }


        /// <summary>
        /// 报送单状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 通关代理编号
        /// </summary>
        public int CustomsRepresentativeId { get; set; }

        /// <summary>
        /// 通关代理清单
        /// </summary>
        public CustomsRepresentativeItem[] CustomsRepresentativeList { get; set; }

        /// <summary>
        /// 报送单类型
        /// </summary>
        public int DocumentType { get; set; }

        /// <summary>
        /// Чужая декларация CN = False, своя = Тrue
        /// </summary>
        public int DeclarationType { get; set; }


        /// <summary>
        /// 报送单语言
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// 创作人ID
        /// </summary>
        public Guid OwnerId { get; set; }

        /// <summary>
        /// 参考报送单号
        /// </summary>
        public string RefDocumentID { get; set; }

        /// <summary>
        /// 报送单号
        /// </summary>
        public string DocumentID { get; set; }

        /// <summary>
        /// 申报单登记号
        /// </summary>
        public string RegNum { get; set; }

        /// <summary>
        /// 报送单标题
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 报送单内容
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 建档日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 是否已经办理
        /// </summary>
        public bool Released { get; set; }

        /// <summary>
        /// 办理日期
        /// </summary>
        public DateTime? ReleaseDate { get; set; }

        /// <summary>
        /// 报送日期
        /// </summary>
        public DateTime ReportDate { get; set; }

        /// <summary>
        /// 创作人
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// 2.5.12 Признак совпадения: Grid.UnderConsigneeLogicalType, value:GridUnderConsigneeLogicalType.OTCHETDEKLARANTA
        /// Признак совпадения данных о Декларанте и об Отправителе (нумерация постоянная, обмен не требуется)
        /// </summary>
        public bool ConsignorEqualDeclarant { get; set; }

        /// <summary>
        /// 2.5.13 Признак совпадения: Grid.UnderConsigneeLogicalType, value:GridUnderConsigneeLogicalType.OTCHETDEKLARANTA
        /// Признак совпадения данных о Декларанте и о Получателе (нумерация постоянная, обмен не требуется)
        /// </summary>
        public bool ConsigneeEqualDeclarant { get; set; }

        /// <summary>
        /// 2.5.16	Признак совпадения: Grid.UnderConsigneeLogicalType, value:GridUnderConsigneeLogicalType.OTCHETDEKLARANTA
        /// Признак совпадения данных о Декларанте и об ЛицеФинПлат (нумерация постоянная, обмен не требуется)
        /// </summary>
        public bool FinancialPersonEqualDeclarant { get; set; }

        /// <summary>
        /// Program setting of the declaration.
        /// </summary>
        public CountryProgram CountryProgram { get; set; }

        #region 2.4 Сведения по экспорту и транзиту

        /// <summary>
        /// 2.4.1.1Код страны получения товара ПДТС-1
        /// </summary>
        public string RecipientCountryCode { get; set; }

        #endregion

        #region 3.5 Сведения о регистрации PDT-3
        /// <summary>
        /// 3.5.число Регистрационный номер
        /// </summary>
        public RegistrationNumberType RegistrationNumber { get; set; }

        #endregion

        /// <summary>
        /// 选项
        /// </summary>
        public RegimeType Regime { get; set; }

        /// <summary>
        /// 报检单号
        /// </summary>
        public string SpecificationNumber { get; set; }

        /// <summary>
        /// 报检单清单号
        /// </summary>
        public string SpecificationListNumber { get; set; }

        /// <summary>
        /// 总件数
        /// </summary>
        public string TotalPackageNumber { get; set; }

        /// <summary>
        /// 报送单种类
        /// </summary>
        public string DeclarationKind { get; set; }

        /// <summary>
        /// Сведения о товарах с повторяющимся в сумме в сумме ColumnsMode.GridPages
        /// </summary>
        public bool IsNewFormatGoods { get; set; }

        /// <summary>
        /// Флаг "Сведения о товарах заполнены в виде перечня". Скрывается кнопка "в форму 52" и блокируются указанные поля
        /// </summary>
        public bool IsListGoodys { get; set; }

        /// <summary>
        /// 报检单总数:初始化我方专员,C2项-1=总数
        /// </summary>
        public int TotalSheetNumber { get; set; }

        /// <summary>
        /// 货物品名总记录数
        /// </summary>
        public int TotalGoodsNumber { get; set; }

        /// <summary>
        /// Получение справоного и платежного документов отключено
        /// В базе хранится как DEADLINE = 1
        /// </summary>
        public bool MessageRatesDisabled { get; set; }

        /// <summary>
        /// Категория (расширения) = #Книга ДТ для отчетов по Исчерпывающему перечню#
        /// </summary>
        public int KDTReport { get; set; }

        /// <summary>
        /// Исключить из Отчета по иностранным товарам
        /// </summary>
        public bool ExcludeFromForeignGoodsReport { get; set; }

        /// <summary>
        /// Вторичный таможенный орган
        /// - пункт пропуска на границе
        /// - таможенный органе назначения
        /// </summary>
        public bool VtoSign { get; set; }

        /// <summary>
        /// Flag marking that rates still need selecting.
        /// </summary>
        public bool NeedSelectRates { get; set; }

        /// <summary>
        /// Flag marking that a tax base still needs selecting.
        /// </summary>
        public bool NeedSelectTaxBase { get; set; }

        /// <summary>
        /// Безусловный выпуск. Когда None скрывается элемент  Grid.UnderConsigneeLogicalType
        /// </summary>
        public int ConditionalRelease { get; set; }

        /// <summary>
        /// Country of departure
        /// </summary>
        public string DepartureCountryCode { get; set; }

        /// <summary>
        /// Name paired with DepartureCountryCode; the two are not synced here.
        /// </summary>
        public string DepartureCountryName { get; set; }

        /// <summary>
        /// Country of origin
        /// </summary>
        public string OriginCountryCode { get; set; }

        /// <summary>
        /// Name paired with OriginCountryCode; the two are not synced here.
        /// </summary>
        public string OriginCountryName { get; set; }

        /// <summary>
        /// Все теги DeclarationBody
        /// </summary>
        public GtmTagType[] GtmTags { get; set; }

        /// <summary>
        /// В Дата объектах к каждому товару (339) добавлется GoodsKey который инкрементится в цикле
        /// Для 3-ей и 4ой графы значение сохраняется в это поле 
        /// </summary>
        public int GoodsKeyCounter { get; set; }

        /// <summary>
        /// CRC подписанной xml
        /// </summary>
        public long XmlCRC { get; set; }

        /// <summary>
        /// Integer setting; 0 when absent.
        /// </summary>
        public int Resolution { get; set; }
    }

    /// <summary>
    /// One customs representative entry; IsChecked marks the chosen one.
    /// </summary>
    public class CustomsRepresentativeItem
    {
        /// <summary>
        /// Name of the representative.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否选择
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// 通关代理编号
        /// </summary>
        public string CertificateNumber { get; set; }


    }
}

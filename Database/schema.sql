-- Schema of the program's SQL Server database: every table the programs and libraries of this
-- repository read or write, with the columns their queries use, typed as the code reads them.
-- Sources: LINQ to SQL mappings (012_sdoclibModels, 007_CurrencyLibrary), [SaveClass]/[NeedSave] records
-- (BrokerDataClasses), and the SQL text in all parts. Tables only; no data.
-- Run once on an empty database:  sqlcmd -S <server> -d <database> -i Database/schema.sql

CREATE SCHEMA [Catalogs];
GO
CREATE SCHEMA [Settings];
GO
CREATE SCHEMA [Updater];
GO

CREATE TABLE [dbo].[ActDoc] (
	[ID] uniqueidentifier NOT NULL,
	[CreateDate] datetime NOT NULL DEFAULT GETDATE(),
	[XmlProperties] xml NULL,
	[UserID] uniqueidentifier NULL,
	[NumID] varchar(13) NULL,
	[Receiver] nvarchar(250) NULL,
	[NoNDSCost] decimal(24,2) NULL,
	[NDS] decimal(24,2) NULL,
	[Price] decimal(24,2) NULL,
	[IsInvoice] bit NOT NULL DEFAULT 0,
	[IsReport] bit NOT NULL DEFAULT 0,
	[ActDate] datetime NULL,
	CONSTRAINT [PK_ActDoc] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ActPrice] (
	[ID] uniqueidentifier NOT NULL,
	[Name] nvarchar(64) NULL,
	CONSTRAINT [PK_ActPrice] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ActService] (
	[ID] uniqueidentifier NOT NULL,
	[PriceID] uniqueidentifier NULL,
	[Name] nvarchar(255) NULL,
	[Unit] nvarchar(32) NULL,
	[Cost] decimal(18,2) NULL,
	[CostWithNDS] bit NULL,
	[NDS] decimal(18,2) NULL,
	[NDSTenge] bit NULL,
	[DocCode] int NULL,
	[OperCode] int NULL,
	[CodeUsl] nvarchar(32) NULL,
	[CodeGsvs] nvarchar(255) NULL,
	[NameGsvs] nvarchar(255) NULL,
	CONSTRAINT [PK_ActService] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Bank] (
	[ID] uniqueidentifier NOT NULL,
	[Lang] int NOT NULL DEFAULT 0,
	[Okpo] char(12) NULL,
	[Rnn] char(12) NULL,
	[Name] varchar(80) NULL,
	[Address] varchar(80) NULL,
	[BIK] nvarchar(30) NULL,
	CONSTRAINT [PK_Bank] PRIMARY KEY ([ID], [Lang])
);
GO

CREATE TABLE [dbo].[Banks] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BIK] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[Okpo] nvarchar(255) NULL,
	[Address] nvarchar(255) NULL,
	CONSTRAINT [PK_Banks] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Categories] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_Categories] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[CCVResults] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_CCVResults] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ChDocWhoGive] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_ChDocWhoGive] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ContainerHeightsWidths] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[WidthMillimeters] int NULL,
	[HeightMillimeters] int NULL,
	CONSTRAINT [PK_ContainerHeightsWidths] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ContainerLengths] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[LengthMillimeters] int NULL,
	CONSTRAINT [PK_ContainerLengths] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ContainerTypes] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_ContainerTypes] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Country] (
	[ID] uniqueidentifier NOT NULL,
	[Code] nvarchar(255) NULL,
	[FullName] nvarchar(max) NULL,
	[Name] nvarchar(255) NULL,
	[CodeLat] nvarchar(255) NULL,
	[CodeLat2] nvarchar(255) NULL,
	CONSTRAINT [PK_Country] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Currency] (
	[ID] uniqueidentifier NOT NULL,
	[Code] nvarchar(255) NULL,
	[CodeLat] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[ShortName] nvarchar(255) NULL,
	[ViewOrder] int NULL,
	CONSTRAINT [PK_Currency] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Customs] (
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[CustomsCode] nvarchar(255) NULL,
	[ShortName] nvarchar(255) NULL,
	[CodeFull] nvarchar(255) NULL
);
GO

CREATE TABLE [dbo].[CustomsValueMethods] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_CustomsValueMethods] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[DB_PROPERTY] (
	[Name] nvarchar(255) NOT NULL,
	[Value] nvarchar(max) NULL,
	CONSTRAINT [PK_DB_PROPERTY] PRIMARY KEY ([Name])
);
GO

CREATE TABLE [dbo].[DealCharacter] (
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL
);
GO

CREATE TABLE [dbo].[DealFeatures] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_DealFeatures] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[DeclarantG54] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[SurName] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[SecondName] nvarchar(255) NULL,
	[Post] nvarchar(255) NULL,
	[IIN] nvarchar(255) NULL,
	CONSTRAINT [PK_DeclarantG54] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[DeclarationSigns] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_DeclarationSigns] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[DeliveryTerms] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_DeliveryTerms] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[DesignForms] (
	[component] nvarchar(255) NULL,
	[code] nvarchar(50) NULL
);
GO

CREATE TABLE [dbo].[DocLock] (
	[DocID] uniqueidentifier NULL,
	[DocType] int NULL,
	[UserID] uniqueidentifier NULL,
	[UserName] nvarchar(50) NULL,
	[ComputerName] nvarchar(255) NULL,
	[LockDate] datetime NULL
);
GO

CREATE TABLE [dbo].[DocsOff] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_DocsOff] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[DocsOn] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_DocsOn] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[DocumentCode] (
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[KAZ] bit NOT NULL DEFAULT 0,
	[RUS] bit NOT NULL DEFAULT 0,
	[BEL] bit NOT NULL DEFAULT 0,
	[KGZ] bit NOT NULL DEFAULT 0,
	[ARM] bit NOT NULL DEFAULT 0,
	[PrintName] bit NOT NULL DEFAULT 0,
	[PrintReport] bit NOT NULL DEFAULT 0
);
GO

CREATE TABLE [dbo].[DTS] (
	[ID] uniqueidentifier NOT NULL,
	[OwnerID] uniqueidentifier NULL,
	[Owner] int NULL,
	[UserID] uniqueidentifier NULL,
	[Name] nvarchar(100) NULL,
	[Comment] nvarchar(200) NULL,
	[CreateDate] datetime NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[DeleteDate] datetime NULL,
	[Method] int NULL,
	[XmlProperties] xml NULL,
	CONSTRAINT [PK_DTS] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ELFunctions] (
	[ID] int NOT NULL,
	[TypeName] nvarchar(255) NULL,
	[FileName] nvarchar(255) NULL,
	CONSTRAINT [PK_ELFunctions] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ELTemplateFunctions] (
	[TemplateID] int NOT NULL,
	[FunctionID] int NOT NULL DEFAULT 0,
	CONSTRAINT [PK_ELTemplateFunctions] PRIMARY KEY ([TemplateID], [FunctionID])
);
GO

CREATE TABLE [dbo].[ELTemplates] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_ELTemplates] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ExciseProducerCountries] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_ExciseProducerCountries] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ExpresDT] (
	[ID] uniqueidentifier NOT NULL,
	[UserID] uniqueidentifier NULL,
	[CreateDate] datetime NULL,
	[Comment] nvarchar(2000) NULL,
	[NumID] nvarchar(20) NULL,
	[SenderName] nvarchar(1500) NULL,
	[Poluchatel] nvarchar(1500) NULL,
	[Nakladnaya_obshaya] nvarchar(255) NULL,
	[GoodsQuantity] int NULL,
	[DocTypeID] int NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[DeleteDate] datetime NULL,
	[XmlProperties] xml NULL,
	CONSTRAINT [PK_ExpresDT] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Filials] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[Lang] int NOT NULL DEFAULT 0,
	[OrgID] int NOT NULL DEFAULT 0,
	[Name] nvarchar(300) NULL,
	[KPP] nvarchar(20) NULL,
	[PostalCode] nvarchar(20) NULL,
	[CountryCode] nvarchar(6) NULL,
	[CountryName] nvarchar(50) NULL,
	[Region] nvarchar(50) NULL,
	[City] nvarchar(50) NULL,
	[StreetHouse] nvarchar(50) NULL,
	[BIN] nvarchar(50) NULL,
	[RNN] nvarchar(50) NULL,
	[OKPO] nvarchar(50) NULL,
	[KATO] nvarchar(50) NULL,
	[Kategory] nvarchar(50) NULL,
	[NameLang] int NULL,
	[RuOGRN] nvarchar(20) NULL,
	[RuINN] nvarchar(20) NULL,
	[RuKPP] nvarchar(20) NULL,
	[IsFiz] bit NOT NULL DEFAULT 0,
	[IsSvidet] bit NOT NULL DEFAULT 0,
	[IsRussian] bit NOT NULL DEFAULT 0,
	CONSTRAINT [PK_Filials] PRIMARY KEY ([ID], [Lang])
);
GO

CREATE TABLE [dbo].[ForeignPersons] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[Lang] int NOT NULL DEFAULT 0,
	[Name] nvarchar(300) NULL,
	[KrName] nvarchar(120) NULL,
	[PostalCode] nvarchar(20) NULL,
	[CountryCode] nvarchar(6) NULL,
	[CountryName] nvarchar(50) NULL,
	[Region] nvarchar(50) NULL,
	[City] nvarchar(50) NULL,
	[StreetHouse] nvarchar(90) NULL,
	[MPO] char(6) NULL,
	[BIN] nvarchar(20) NULL,
	[RNN] nvarchar(20) NULL,
	[KATO] nvarchar(20) NULL,
	[Kategory] nvarchar(20) NULL,
	[Reserv] nvarchar(20) NULL,
	[NameLang] int NULL,
	[OKPO] nvarchar(255) NULL,
	[IsFiz] bit NOT NULL DEFAULT 0,
	[IsRussian] bit NOT NULL DEFAULT 0,
	CONSTRAINT [PK_ForeignPersons] PRIMARY KEY ([ID], [Lang])
);
GO

CREATE TABLE [dbo].[FormPackList] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_FormPackList] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[GoodsCategories] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_GoodsCategories] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[GoodsLocations] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_GoodsLocations] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[GTD] (
	[ID] uniqueidentifier NOT NULL,
	[Name] nvarchar(100) NULL,
	[CreateDate] datetime NOT NULL DEFAULT GETDATE(),
	[GTDDate] datetime NULL,
	[DocTypeID] int NULL,
	[UserID] uniqueidentifier NULL,
	[Direction] nvarchar(10) NULL,
	[Proc] nvarchar(10) NULL,
	[forwarder] nvarchar(1000) NULL,
	[consignee] nvarchar(1000) NULL,
	[Num] nchar(30) NULL,
	[NumID] nchar(20) NULL,
	[ExecutionDate] datetime NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[IsCloudOnly] bit NOT NULL DEFAULT 0,
	[SchemeVersion] int NOT NULL DEFAULT 0,
	[Comment] nvarchar(2000) NULL,
	[XmlProperties] xml NULL,
	[CorrectSave] bit NOT NULL DEFAULT 0,
	[GTDType] tinyint NOT NULL DEFAULT 0,
	[CountGoody] int NULL,
	[KeyNum] nchar(20) NULL,
	[DopInfo] nvarchar(200) NULL,
	[Status] int NOT NULL DEFAULT 0,
	[Dispatcher] nvarchar(250) NULL,
	[SubCode] nvarchar(50) NULL,
	[Wagons] ntext NULL,
	[Containers] ntext NULL,
	[ConsigneeSV] ntext NULL,
	[ForwarderSV] ntext NULL,
	[InvoiceNumber] ntext NULL,
	[GoodDescription] nvarchar(1000) NULL,
	[Version] nvarchar(20) NULL,
	[TotalCustomsCost] decimal(24,2) NULL,
	[TotalWeightNetto] decimal(24,5) NULL,
	[DeleteDate] datetime NULL,
	[Tnved] ntext NULL,
	[IntVersion] int NOT NULL DEFAULT 0,
	[XmlCRC] bigint NULL,
	[ReportDate] smalldatetime NULL,
	[RefDocumentID] uniqueidentifier NULL,
	[KDTReport] int NULL,
	[DTuslovnijvipusk] int NULL,
	[VTO_sign] bit NOT NULL DEFAULT 0,
	[g37] nvarchar(10) NULL,
	[G7_STR] nvarchar(20) NULL,
	[G9_STR] nvarchar(1000) NULL,
	[DocumentCloudVersion] int NOT NULL DEFAULT 0,
	[SyncStatus] int NOT NULL DEFAULT 0,
	[Hashes] nvarchar(max) NULL,
	[Released] bit NOT NULL DEFAULT 0,
	[IsStatusSynchronized] bit NOT NULL DEFAULT 0,
	[SyncDocumentCloudDateModified] datetime2(7) NULL,
	[SyncDocumentCloudVersion] int NOT NULL DEFAULT 0,
	[IsLocalChangedOnly] bit NOT NULL DEFAULT 0,
	[DateModified] datetime NULL,
	[DTSExists] bit NOT NULL DEFAULT 0,
	[KDTExists] bit NOT NULL DEFAULT 0,
	[PGCExists] bit NOT NULL DEFAULT 0,
	[OwnerBIN] char(12) NULL,
	[IIN] nvarchar(20) NULL,
	[MovementFeature] nvarchar(255) NULL,
	[Resolution] int NULL,
	[ContainersDescription] nvarchar(max) NULL,
	[DT_Anylirovana] bit NULL,
	[TotalWeightBrutto] decimal(24,5) NULL,
	CONSTRAINT [PK_GTD] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[IdentificationMeans] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_IdentificationMeans] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[IdentityDoc] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_IdentityDoc] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[IdentityDocEEC] (
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[KindCode] nvarchar(255) NULL,
	[DocumentName] nvarchar(255) NULL,
	[SectionCode] nvarchar(255) NULL
);
GO

CREATE TABLE [dbo].[IntellectualProperty] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_IntellectualProperty] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Kato] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_Kato] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[KDT] (
	[ID] uniqueidentifier NOT NULL,
	[OwnerType] int NOT NULL DEFAULT 0,
	[OwnerID] uniqueidentifier NULL,
	[UserID] uniqueidentifier NULL,
	[Name] nvarchar(100) NULL,
	[Comment] nvarchar(200) NULL,
	[CreateDate] datetime NOT NULL DEFAULT GETDATE(),
	[SchemeVersion] int NOT NULL DEFAULT 0,
	[XmlProperties] xml NULL,
	[CorrectSave] bit NOT NULL DEFAULT 0,
	[KDTType] tinyint NOT NULL DEFAULT 0,
	[KDTDate] datetime NULL,
	[DocTypeID] int NULL,
	[Direction] nvarchar(10) NULL,
	[Proc] nvarchar(10) NULL,
	[forwarder] nvarchar(200) NULL,
	[consignee] nvarchar(200) NULL,
	[CountGoody] int NULL,
	[KeyNum] nchar(20) NULL,
	[Num] nchar(20) NULL,
	[DopInfo] nvarchar(200) NULL,
	[NUMID] nvarchar(13) NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[DeleteDate] datetime NULL,
	[XmlCRC] bigint NULL,
	[ReportDate] smalldatetime NULL,
	[KDTReport] int NULL,
	[DTuslovnijvipusk] int NULL,
	[VTO_sign] bit NOT NULL DEFAULT 0,
	[g37] nvarchar(10) NULL,
	[IsLocalChanged] bit NOT NULL DEFAULT 0,
	[DocumentCloudVersion] int NOT NULL DEFAULT 0,
	CONSTRAINT [PK_KDT] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[KTS] (
	[ID] uniqueidentifier NOT NULL,
	[OwnerID] uniqueidentifier NULL,
	[Owner] int NULL,
	[UserID] uniqueidentifier NULL,
	[Name] nvarchar(100) NULL,
	[Comment] nvarchar(200) NULL,
	[CreateDate] datetime NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[DeleteDate] datetime NULL,
	[XmlProperties] xml NULL,
	CONSTRAINT [PK_KTS] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Languages] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[ISO6391] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_Languages] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[LastDocuments] (
	[ID] uniqueidentifier NULL,
	[DocType] int NULL,
	[Name] nvarchar(255) NULL,
	[Detail] nvarchar(max) NULL
);
GO

CREATE TABLE [dbo].[MDP] (
	[ID] uniqueidentifier NOT NULL,
	[UserID] uniqueidentifier NULL,
	[CreateDate] datetime NOT NULL DEFAULT GETDATE(),
	[Comment] nvarchar(200) NULL,
	[XmlProperties] xml NULL,
	[NumID] nchar(13) NULL,
	[TIRID] nvarchar(8) NULL,
	[TIRSeries] nvarchar(2) NULL,
	[CarrierName] nvarchar(150) NULL,
	[DispatchCountryName] nvarchar(40) NULL,
	[DestinationCountryName] nvarchar(40) NULL,
	[TotalPackages] int NULL,
	[GoodsQuantity] int NULL,
	[DocTypeID] int NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[DeleteDate] datetime NULL,
	[XmlCRC] bigint NULL,
	CONSTRAINT [PK_MDP] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[MNRDocsTnvedCode] (
	[ID] uniqueidentifier NOT NULL,
	[DocId] uniqueidentifier NULL,
	[DocumentId] uniqueidentifier NULL,
	[GroupCode] nvarchar(10) NULL,
	[Dir] int NULL,
	[Regime] int NULL,
	[Regimes] nvarchar(255) NULL,
	[StartDate] datetime NULL,
	[EndDate] datetime NULL,
	[Comment] nvarchar(max) NULL,
	CONSTRAINT [PK_MNRDocsTnvedCode] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[MNRDocument] (
	[id] uniqueidentifier NOT NULL,
	[DocName] nvarchar(max) NULL,
	CONSTRAINT [PK_MNRDocument] PRIMARY KEY ([id])
);
GO

CREATE TABLE [dbo].[MNRNormAct] (
	[ID] uniqueidentifier NULL,
	[Dir] int NULL,
	[Name] nvarchar(max) NULL,
	[Nomer] nvarchar(255) NULL,
	[StartDate] datetime NULL,
	[EndDate] datetime NULL
);
GO

CREATE TABLE [dbo].[MovementTypes] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_MovementTypes] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[MovingSpecifics] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_MovingSpecifics] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[NoGuaranteeCauses] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_NoGuaranteeCauses] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[PackageTypes] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_PackageTypes] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ParticipantsVED] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[Lang] int NOT NULL DEFAULT 0,
	[Name] nvarchar(300) NULL,
	[KrName] nvarchar(120) NULL,
	[BIN] nvarchar(20) NULL,
	[KPP] nvarchar(20) NULL,
	[OGRN] nvarchar(20) NULL,
	[INN] nvarchar(20) NULL,
	[PostalCode] nvarchar(20) NULL,
	[CountryCode] nvarchar(6) NULL,
	[CountryName] nvarchar(50) NULL,
	[Region] nvarchar(50) NULL,
	[City] nvarchar(50) NULL,
	[StreetHouse] nvarchar(90) NULL,
	[IdentityCardType] nvarchar(6) NULL,
	[IdentityCardSeries] nvarchar(20) NULL,
	[IdentityCardNumber] nvarchar(20) NULL,
	[IdentityCardDate] datetime NULL,
	[IdentityCardOrganizationName] nvarchar(100) NULL,
	[TengeAccount] nvarchar(25) NULL,
	[TengeBankName] nvarchar(150) NULL,
	[TengeBankAddress] nvarchar(200) NULL,
	[TengeBankBIN] nvarchar(20) NULL,
	[CurrencyAccount] nvarchar(25) NULL,
	[CurrencyBankName] nvarchar(150) NULL,
	[CurrencyBankAddress] nvarchar(200) NULL,
	[CurrencyBankBIN] nvarchar(20) NULL,
	[OKATO] nvarchar(20) NULL,
	[COATO] nvarchar(20) NULL,
	[OKPO] nvarchar(20) NULL,
	[RNN] nvarchar(20) NULL,
	[KATO] nvarchar(20) NULL,
	[Kategory] nvarchar(10) NULL,
	[NameLang] int NULL,
	[CertificateName] nvarchar(250) NULL,
	[CertificateNumber] varchar(50) NULL,
	[CertificateDate] datetime NULL,
	[ContractName] nvarchar(250) NULL,
	[ContractNumber] varchar(50) NULL,
	[ContractDate] datetime NULL,
	[IsFiz] bit NULL,
	[ProtectedLabelCode] nvarchar(6) NULL,
	[IsSvidet] bit NOT NULL DEFAULT 0,
	[KBe] tinyint NULL,
	[Chief] nvarchar(255) NULL,
	[Accountant] nvarchar(255) NULL,
	[TengeBankBIK] nvarchar(30) NULL,
	[CurrencyBankBIK] nvarchar(30) NULL,
	[Reserv] nvarchar(20) NULL,
	[RuOGRN] nvarchar(20) NULL,
	[RuINN] nvarchar(20) NULL,
	[RuKPP] nvarchar(20) NULL,
	[IsRussian] bit NOT NULL DEFAULT 0,
	[ContactsXML] nvarchar(1500) NULL,
	[ContractIsExportToG44] bit NOT NULL DEFAULT 0,
	[IdentityCardName] nvarchar(255) NULL,
	[IdentityCardTypeEEC] nvarchar(255) NULL,
	[IdentityCardNameEEC] nvarchar(255) NULL,
	[IsCustomsDelegate] bit NOT NULL DEFAULT 0,
	[UEONumber] nvarchar(50) NULL,
	[DocName34] nvarchar(250) NULL,
	[DocNumber34] varchar(50) NULL,
	[DocDate34] datetime NULL,
	[DocName35] nvarchar(250) NULL,
	[DocNumber35] varchar(50) NULL,
	[DocDate35] datetime NULL,
	CONSTRAINT [PK_ParticipantsVED] PRIMARY KEY ([ID], [Lang])
);
GO

CREATE TABLE [dbo].[PaymentCodes] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[PaymentGroupName] nvarchar(255) NULL,
	[Import] bit NOT NULL DEFAULT 0,
	[Export] bit NOT NULL DEFAULT 0,
	[KAZ] bit NOT NULL DEFAULT 0,
	[RUS] bit NOT NULL DEFAULT 0,
	[BEL] bit NOT NULL DEFAULT 0,
	[PaymentType] int NOT NULL DEFAULT 0,
	CONSTRAINT [PK_PaymentCodes] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[PaymentGuaranteeMethods] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_PaymentGuaranteeMethods] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[PaymentKinds] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_PaymentKinds] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[PaymentMethods] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_PaymentMethods] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[PaymentSpecific] (
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[Payable] bit NOT NULL DEFAULT 0
);
GO

CREATE TABLE [dbo].[PGC] (
	[ID] uniqueidentifier NOT NULL,
	[OwnerType] int NOT NULL DEFAULT 0,
	[OwnerID] uniqueidentifier NULL,
	[UserID] uniqueidentifier NULL,
	[Name] nvarchar(100) NULL,
	[Comment] nvarchar(200) NULL,
	[CreateDate] datetime NOT NULL DEFAULT GETDATE(),
	[SchemeVersion] int NOT NULL DEFAULT 0,
	[XmlProperties] xml NULL,
	[CorrectSave] bit NOT NULL DEFAULT 0,
	[PGCDate] datetime NULL,
	[DocTypeID] int NULL,
	[Direction] nvarchar(10) NULL,
	[Proc] nvarchar(10) NULL,
	[forwarder] nvarchar(200) NULL,
	[consignee] nvarchar(200) NULL,
	[CountGoody] int NULL,
	[KeyNum] nchar(20) NULL,
	[Num] nchar(20) NULL,
	[DopInfo] nvarchar(200) NULL,
	[NUMID] nvarchar(13) NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[DeleteDate] datetime NULL,
	[XmlCRC] bigint NULL,
	[ReportDate] smalldatetime NULL,
	[KDTReport] int NULL,
	[DTuslovnijvipusk] int NULL,
	[VTO_sign] bit NOT NULL DEFAULT 0,
	[g37] nvarchar(10) NULL,
	[IsLocalChanged] bit NOT NULL DEFAULT 0,
	[DocumentCloudVersion] int NOT NULL DEFAULT 0,
	CONSTRAINT [PK_PGC] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[PlainRec] (
	[ID] int NOT NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_PlainRec] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Preferency] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[PaymentSpecific] nvarchar(255) NULL,
	CONSTRAINT [PK_Preferency] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[PrevDocs] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_PrevDocs] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[PricingGroups] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_PricingGroups] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[PricingInformation] (
	[Code] nvarchar(10) NULL,
	[Country] nvarchar(3) NULL,
	[CountryName] nvarchar(100) NULL,
	[Description] nvarchar(max) NULL,
	[Brand] nvarchar(255) NULL,
	[Date] datetime NULL,
	[MainEdIzm] nvarchar(50) NULL,
	[CountGoodyDEI] bigint NULL,
	[DEI] nvarchar(50) NULL,
	[WeightBrutto] decimal(24,5) NULL,
	[WeightNetto] decimal(24,5) NULL,
	[TotalCost] decimal(24,5) NULL,
	[CustomsCostsDEI] decimal(24,5) NULL,
	[CustomsCostsKG] decimal(24,5) NULL,
	[CustomsCostsHT] decimal(24,5) NULL,
	[Group] int NULL,
	[Kvartal] nvarchar(50) NULL,
	[Izgotovitel] nvarchar(255) NULL,
	[TovarZnak] nvarchar(255) NULL
);
GO

CREATE TABLE [dbo].[Properties] (
	[PropertyID] int NOT NULL DEFAULT 0,
	[PresetID] uniqueidentifier NULL,
	[Value] nvarchar(250) NULL,
	[DataType] nvarchar(250) NULL
);
GO

CREATE TABLE [dbo].[PropertyPresets] (
	[ID] uniqueidentifier NOT NULL,
	[UserID] uniqueidentifier NOT NULL,
	[BIN] nvarchar(20) NOT NULL,
	[Name] nvarchar(250) NULL,
	CONSTRAINT [PK_PropertyPresets] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[RailwayStations] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_RailwayStations] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Rates] (
	[GroupeCode] nvarchar(10) NULL,
	[PaymentCode] nvarchar(10) NULL,
	[Description] nvarchar(max) NULL,
	[TaxAdvalor] decimal(18,4) NULL,
	[TaxSpecific] nvarchar(255) NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Comment] nvarchar(max) NULL
);
GO

CREATE TABLE [dbo].[RefinancingRates] (
	[StartDate] datetime NULL,
	[Number] nvarchar(50) NULL,
	[Rate] decimal(18,4) NULL,
	[Coef] decimal(18,4) NULL,
	[CountMonths] int NULL
);
GO

CREATE TABLE [dbo].[Regime] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Direction] int NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[Sbor] bit NOT NULL DEFAULT 0,
	[Duty] bit NOT NULL DEFAULT 0,
	[Excise] bit NOT NULL DEFAULT 0,
	[NDS] bit NOT NULL DEFAULT 0,
	[SborPrefCode] nvarchar(255) NULL,
	[DutyPrefCode] nvarchar(255) NULL,
	[ExcisePrefCode] nvarchar(255) NULL,
	[NDSPrefCode] nvarchar(255) NULL,
	CONSTRAINT [PK_Regime] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[SecurityMeasures] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_SecurityMeasures] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[SignsProhibitions] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_SignsProhibitions] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[SpecialSimplifiedForms] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_SpecialSimplifiedForms] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[StatementDocs] (
	[ID] uniqueidentifier NOT NULL,
	[CreateDate] datetime NOT NULL DEFAULT GETDATE(),
	[XmlProperties] xml NULL,
	[StatementDate] datetime NOT NULL DEFAULT GETDATE(),
	[Number] nvarchar(20) NULL,
	[DocType] int NOT NULL DEFAULT 0,
	[Proc] nchar(200) NULL,
	[Sender] nvarchar(1500) NULL,
	[Receiver] nvarchar(1500) NULL,
	[TotalCustomsCost] decimal(24,2) NULL,
	[CountGoods] int NOT NULL DEFAULT 0,
	[Comment] nvarchar(2000) NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[DeleteDate] datetime NULL,
	[XmlCRC] bigint NULL,
	[UserID] uniqueidentifier NULL,
	[DocumentType] int NULL,
	CONSTRAINT [PK_StatementDocs] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[StatementDT] (
	[ID] uniqueidentifier NOT NULL,
	[RefDocumentID] uniqueidentifier NULL,
	[NumID] nchar(20) NULL,
	[CreateDate] datetime NOT NULL DEFAULT GETDATE(),
	[XmlProperties] xml NULL,
	[StatementDate] datetime NOT NULL DEFAULT GETDATE(),
	[Num] nvarchar(200) NULL,
	[DocTypeID] int NOT NULL DEFAULT 0,
	[Proc] nchar(200) NULL,
	[Sender] nvarchar(1500) NULL,
	[Receiver] nvarchar(1500) NULL,
	[TotalCost] decimal(24,2) NULL,
	[TotalWeightBrutto] decimal(24,5) NULL,
	[GoodDescription] nvarchar(1000) NULL,
	[CountGoods] int NOT NULL DEFAULT 0,
	[Comment] nvarchar(2000) NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[DeleteDate] datetime NULL,
	[XmlCRC] bigint NULL,
	[UserID] uniqueidentifier NULL,
	CONSTRAINT [PK_StatementDT] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Statistic] (
	[UserID] uniqueidentifier NULL,
	[KeyNum] nvarchar(50) NULL,
	[CounterName] nvarchar(255) NULL,
	[CounterValue] int NULL,
	[EventDate] date NOT NULL DEFAULT CONVERT(date, GETUTCDATE())
);
GO

CREATE TABLE [dbo].[StatPay] (
	[ID] uniqueidentifier NOT NULL,
	[EventDate] datetime NULL,
	[NumID] nvarchar(20) NULL,
	[KeyNo] nvarchar(50) NULL,
	[Data] nvarchar(max) NULL,
	[State] int NULL,
	[TryCount] int NULL,
	[DataType] int NULL,
	CONSTRAINT [PK_StatPay] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[SVH] (
	[id] uniqueidentifier NOT NULL,
	[DocName] nvarchar(1000) NULL,
	[DocNumber] nvarchar(50) NULL,
	[DocDate] datetime NULL,
	[SVHName] nvarchar(1000) NULL,
	[Lang] int NOT NULL DEFAULT 0,
	[Type] nvarchar(255) NULL,
	[OwnerBIN] nvarchar(255) NULL,
	[CustomsPost] nvarchar(255) NULL,
	[IsReestr] bit NOT NULL DEFAULT 0,
	CONSTRAINT [PK_SVH] PRIMARY KEY ([id])
);
GO

CREATE TABLE [dbo].[sys_files] (
	[FileName] nvarchar(260) NOT NULL,
	[ver] nvarchar(50) NULL,
	[size] bigint NULL,
	[date] datetime NULL,
	[data] varbinary(max) NULL,
	[IsSelfUpdate] bit NOT NULL DEFAULT 0,
	CONSTRAINT [PK_sys_files] PRIMARY KEY ([FileName])
);
GO

CREATE TABLE [dbo].[TDTransport] (
	[ID] uniqueidentifier NOT NULL,
	[IsImport] bit NOT NULL DEFAULT 0,
	[G4FullName] nvarchar(200) NULL,
	[XMLProperties] xml NULL,
	[UserID] uniqueidentifier NULL,
	[CreateDate] datetime NOT NULL DEFAULT GETDATE(),
	[Date] datetime NULL,
	[XmlCRC] bigint NULL,
	[IsDeleted] bit NOT NULL DEFAULT 0,
	[CustomsCode] nvarchar(255) NULL,
	[RegTransportModeCode] nvarchar(255) NULL,
	[GTDNumber] nvarchar(255) NULL,
	[Comment] nvarchar(max) NULL,
	[DeleteDate] datetime NULL,
	CONSTRAINT [PK_TDTransport] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[TestDict] (
	[ID] int NOT NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_TestDict] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[TimeImport] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_TimeImport] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[TNGetPreferences] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_TNGetPreferences] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Tnved] (
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL
);
GO

CREATE TABLE [dbo].[TnvedTree] (
	[ID] int NOT NULL,
	[Code] nvarchar(10) NULL,
	[TreeName] nvarchar(max) NULL,
	[Name] nvarchar(max) NULL,
	[Is10] bit NULL,
	[Parent] int NULL,
	[ViewOrder] int NULL,
	[StartDate] datetime NULL,
	[EndDate] datetime NULL,
	CONSTRAINT [PK_TnvedTree] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[TransitMovementFeatures] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_TransitMovementFeatures] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Transport] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_Transport] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[TransportKinds] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_TransportKinds] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[TransportMarks] (
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL
);
GO

CREATE TABLE [dbo].[TransportTypes] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_TransportTypes] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[TypeKDTCorrection] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[ListNo] int NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_TypeKDTCorrection] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[TypeKTSCorrection] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[ListNo] int NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_TypeKTSCorrection] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[TypesCodeForVATWithReduce] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_TypesCodeForVATWithReduce] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Units] (
	[ID] uniqueidentifier NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[ShortName] nvarchar(255) NULL,
	CONSTRAINT [PK_Units] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[UnitsEEC] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	[CategoryId] int NULL,
	CONSTRAINT [PK_UnitsEEC] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[UnprovidedPGCCases] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[BeginDate] datetime NULL,
	[EndDate] datetime NULL,
	[Code] nvarchar(255) NULL,
	[Name] nvarchar(255) NULL,
	CONSTRAINT [PK_UnprovidedPGCCases] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[users] (
	[ID] uniqueidentifier NOT NULL,
	[name] nvarchar(50) NULL,
	[password] nvarchar(50) NULL,
	[Parameters] xml NULL,
	[Login] nvarchar(50) NULL,
	[blocked] bit NOT NULL DEFAULT 0,
	[version] nvarchar(15) NULL,
	[RoleId] int NULL,
	[Comment] nchar(600) NULL,
	[IsRemote] bit NOT NULL DEFAULT 0,
	[PropertyPresetID] uniqueidentifier NULL,
	CONSTRAINT [PK_users] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Usl_Period] (
	[periodid] int NOT NULL,
	[name] nvarchar(255) NULL,
	CONSTRAINT [PK_Usl_Period] PRIMARY KEY ([periodid])
);
GO

CREATE TABLE [dbo].[Usl_Price] (
	[periodid] int NULL,
	[tnvedcode] nvarchar(10) NULL,
	[name] nvarchar(1000) NULL,
	[edizm] nvarchar(50) NULL,
	[price] decimal(24,5) NULL,
	[countrycode] nvarchar(3) NULL,
	[edizm2] nvarchar(50) NULL,
	[price2] decimal(24,5) NULL
);
GO

CREATE TABLE [dbo].[version] (
	[id] int NOT NULL,
	[VerName] nvarchar(50) NULL,
	CONSTRAINT [PK_version] PRIMARY KEY ([id])
);
GO

CREATE TABLE [Catalogs].[Currencies] (
	[ID] uniqueidentifier NOT NULL,
	[Code] nchar(3) NULL,
	[Alpha3] nchar(3) NULL,
	[OrderView] int NULL,
	[IsEnabled] bit NULL,
	[IsDeleted] bit NULL,
	CONSTRAINT [PK_Catalogs_Currencies] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [Catalogs].[CurrencyRates] (
	[ID] uniqueidentifier NOT NULL,
	[CurrencyBaseID] uniqueidentifier NULL,
	[CurrencyForeignID] uniqueidentifier NULL,
	[EventDate] datetime NOT NULL DEFAULT GETDATE(),
	[BaseQty] decimal(18,4) NOT NULL DEFAULT 0,
	[ForeignQty] int NOT NULL DEFAULT 0,
	[IsManual] bit NOT NULL DEFAULT 0,
	CONSTRAINT [PK_Catalogs_CurrencyRates] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [Catalogs].[CurrencyValues] (
	[ID] uniqueidentifier NOT NULL,
	[OwnerID] uniqueidentifier NULL,
	[LanguageID] uniqueidentifier NULL,
	[Name] nvarchar(128) NULL,
	CONSTRAINT [PK_Catalogs_CurrencyValues] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [Catalogs].[Languages] (
	[ID] uniqueidentifier NOT NULL,
	[Code] nchar(3) NULL,
	[Alpha2] nchar(2) NULL,
	[Alpha3] nchar(3) NULL,
	[Name] nvarchar(64) NULL,
	[OriginalName] nvarchar(64) NULL,
	CONSTRAINT [PK_Catalogs_Languages] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [Settings].[CurrencySettings] (
	[guid] uniqueidentifier NOT NULL,
	[username] nvarchar(50) NULL,
	[pType] nvarchar(16) NULL,
	[pAddress] nvarchar(100) NULL,
	[pPort] nvarchar(16) NULL,
	[pLogin] nvarchar(50) NULL,
	[pPassword] nvarchar(20) NULL,
	[pIsUseProxy] bit NOT NULL DEFAULT 0,
	CONSTRAINT [PK_Settings_CurrencySettings] PRIMARY KEY ([guid])
);
GO

CREATE TABLE [Updater].[Programs] (
	[ProgID] int NOT NULL,
	[BuildType] int NULL,
	CONSTRAINT [PK_Updater_Programs] PRIMARY KEY ([ProgID])
);
GO

/*
 * Maps one row of the dbo.ParticipantsVED table to a LINQ to SQL entity whose key is the pair ID
 * and Lang, so the same ID can appear once for each Lang value. Every column property keeps its
 * value in the private field named by its Storage argument. Its setter acts only when the new
 * value differs, raising PropertyChanging before the write and PropertyChanged after it. The
 * changing notification lets a DataContext record original values before an edit, which is how it
 * later decides what to update. Related Filials rows live in an EntitySet whose attach and detach
 * callbacks keep each child's back-reference set to this object.
 */
namespace sdoc_lib.Models.PARTICIPANTSVED
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;

    /// <summary>
    /// The table mapping plus the public parameterless constructor let LINQ to SQL create instances
    /// itself when it materialises query results. It then fills them through the Storage fields
    /// rather than the setters, so loading a row raises none of the notification events.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ParticipantsVED")]
    public class ParticipantsVED : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// This one static instance with an empty property name is passed with every changing
        /// notification from every object of this class. Listeners therefore learn that some member
        /// is about to change, but not which one. It is allocated once and never replaced.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// Holds 0 on a freshly constructed object until the database assigns the identity value
        /// during insert.
        /// </summary>
        private int _ID;
        
        private string _Name;
        
        private string _KrName;
        
        private string _BIN;
        
        private string _KPP;
        
        private string _OGRN;
        
        private string _INN;
        
        private string _PostalCode;
        
        private string _CountryCode;
        
        private string _CountryName;
        
        private string _Region;
        
        private string _City;
        
        private string _StreetHouse;
        
        private string _IdentityCardType;
        
        private string _IdentityCardSeries;
        
        private string _IdentityCardNumber;
        
        private System.Nullable<System.DateTime> _IdentityCardDate;
        
        private string _IdentityCardOrganizationName;
        
        private string _TengeAccount;
        
        private string _TengeBankName;
        
        private string _TengeBankAddress;
        
        private string _TengeBankBIN;
        
        private string _CurrencyAccount;
        
        private string _CurrencyBankName;
        
        private string _CurrencyBankAddress;
        
        private string _CurrencyBankBIN;
        
        private string _OKATO;
        
        private string _COATO;
        
        private string _OKPO;
        
        /// <summary>
        /// Second half of the composite key. It is never generated, so whatever it holds at insert
        /// time, including the default 0, is the value that gets stored.
        /// </summary>
        private int _Lang;
        
        private string _RNN;
        
        private string _KATO;
        
        private string _Kategory;
        
        /// <summary>
        /// Unlike Lang, this nullable value takes no part in the key or in the Filials association.
        /// </summary>
        private System.Nullable<int> _NameLang;
        
        private string _CertificateName;
        
        private string _CertificateNumber;
        
        private System.Nullable<System.DateTime> _CertificateDate;
        
        private string _ContractName;
        
        private string _ContractNumber;
        
        private System.Nullable<System.DateTime> _ContractDate;
        
        /// <summary>
        /// Three states: true, false, or null, which maps to a NULL in the Bit column.
        /// </summary>
        private System.Nullable<bool> _IsFiz;
        
        private string _ProtectedLabelCode;
        
        /// <summary>
        /// Plain bool because the column is Bit NOT NULL. A new object starts at false, and that is
        /// what an insert stores if it is never set.
        /// </summary>
        private bool _IsSvidet;
        
        /// <summary>
        /// A nullable byte matching TinyInt, so it can only hold 0 to 255 or null. Wider integers
        /// need an explicit conversion before they can be assigned.
        /// </summary>
        private System.Nullable<byte> _KBe;
        
        private string _Chief;
        
        private string _Accountant;
        
        private string _TengeBankBIK;
        
        private string _CurrencyBankBIK;
        
        private string _Reserv;
        
        private string _RuOGRN;
        
        private string _RuINN;
        
        private string _RuKPP;
        
        /// <summary>
        /// Also Bit NOT NULL, so it starts false on a new object and is inserted as false unless
        /// set.
        /// </summary>
        private bool _IsRussian;
        
        /// <summary>
        /// Held as plain text; nothing in this class parses, validates or reformats its contents.
        /// </summary>
        private string _ContactsXML;
        
        /// <summary>
        /// Created once in the constructor and never reassigned; the Filials setter changes the
        /// set's contents, not this reference.
        /// </summary>
        private EntitySet<Filials> _Filials;

        /// <summary>
        /// Builds the child collection up front, so Filials never returns null, even before the
        /// object is attached to a DataContext.
        /// </summary>
        public ParticipantsVED()
        {
            // The two callbacks run as children are added to or removed from the set, and keep
            // each child's back-reference in step with its membership here.
            this._Filials = new EntitySet<Filials>(new Action<Filials>(this.attach_Filials), new Action<Filials>(this.detach_Filials));
        }

        /// <summary>
        /// IsDbGenerated means the database supplies the identity value, so LINQ to SQL leaves it
        /// out of the insert. AutoSync.OnInsert then copies the generated number back into _ID
        /// afterwards, through the Storage field rather than this setter.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public int ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                // Guards against no-op writes: assigning 5 when _ID already holds 5 raises no
                // events and leaves the object unmarked as changed.
                if ((this._ID != value))
                {
                    // Must come before the field is written. A tracking DataContext takes its copy
                    // of the original values on this notification. With the order reversed, it
                    // would copy the new value as the original and find nothing to update.
                    this.SendPropertyChanging();
                    this._ID = value;
                    // Raised after the write, so a handler that reads ID back sees the new value.
                    this.SendPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// Mapped as NVarChar(300). The setter does not check length, so that limit exists only in
        /// the mapping and in the database column.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(300)")]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                // String != compares characters, not references, so assigning an equal string
                // built elsewhere raises nothing. Changing null to an empty string counts as a
                // change and fires both events.
                if ((this._Name != value))
                {
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(120), shorter than Name's 300; nothing here derives one value from the other or
        /// keeps them consistent.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KrName", DbType="NVarChar(120)")]
        public string KrName
        {
            get
            {
                return this._KrName;
            }
            set
            {
                if ((this._KrName != value))
                {
                    this.SendPropertyChanging();
                    this._KrName = value;
                    this.SendPropertyChanged("KrName");
                }
            }
        }
        
        /// <summary>
        /// Stored as text rather than a number, so leading zeros are kept and no digit or length
        /// check happens here.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BIN", DbType="NVarChar(20)")]
        public string BIN
        {
            get
            {
                return this._BIN;
            }
            set
            {
                // The same differ, notify, write, notify sequence as ID; equal strings, including
                // two nulls, skip all of it.
                if ((this._BIN != value))
                {
                    this.SendPropertyChanging();
                    this._BIN = value;
                    this.SendPropertyChanged("BIN");
                }
            }
        }
        
        /// <summary>
        /// Another NVarChar(20) text column; no format rule is applied before the value is stored.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KPP", DbType="NVarChar(20)")]
        public string KPP
        {
            get
            {
                return this._KPP;
            }
            set
            {
                if ((this._KPP != value))
                {
                    this.SendPropertyChanging();
                    this._KPP = value;
                    this.SendPropertyChanged("KPP");
                }
            }
        }
        
        /// <summary>
        /// Held as free text up to the mapped 20 characters; nothing here relates it to RuOGRN.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OGRN", DbType="NVarChar(20)")]
        public string OGRN
        {
            get
            {
                return this._OGRN;
            }
            set
            {
                if ((this._OGRN != value))
                {
                    this.SendPropertyChanging();
                    this._OGRN = value;
                    this.SendPropertyChanged("OGRN");
                }
            }
        }
        
        /// <summary>
        /// Independent of RuINN; setting one never touches the other.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_INN", DbType="NVarChar(20)")]
        public string INN
        {
            get
            {
                return this._INN;
            }
            set
            {
                if ((this._INN != value))
                {
                    this.SendPropertyChanging();
                    this._INN = value;
                    this.SendPropertyChanged("INN");
                }
            }
        }
        
        /// <summary>
        /// Text, not a number, so any leading zeros in the code survive the round trip.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostalCode", DbType="NVarChar(20)")]
        public string PostalCode
        {
            get
            {
                return this._PostalCode;
            }
            set
            {
                if ((this._PostalCode != value))
                {
                    this.SendPropertyChanging();
                    this._PostalCode = value;
                    this.SendPropertyChanged("PostalCode");
                }
            }
        }
        
        /// <summary>
        /// Only six characters wide. Nothing here checks it against CountryName or against any list
        /// of codes.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryCode", DbType="NVarChar(6)")]
        public string CountryCode
        {
            get
            {
                return this._CountryCode;
            }
            set
            {
                if ((this._CountryCode != value))
                {
                    this.SendPropertyChanging();
                    this._CountryCode = value;
                    this.SendPropertyChanged("CountryCode");
                }
            }
        }
        
        /// <summary>
        /// Set separately from CountryCode; the two can disagree, because no code here ties them
        /// together.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryName", DbType="NVarChar(50)")]
        public string CountryName
        {
            get
            {
                return this._CountryName;
            }
            set
            {
                if ((this._CountryName != value))
                {
                    this.SendPropertyChanging();
                    this._CountryName = value;
                    this.SendPropertyChanged("CountryName");
                }
            }
        }
        
        /// <summary>
        /// One of several separately stored address parts; none of them is validated or combined in
        /// this class.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Region", DbType="NVarChar(50)")]
        public string Region
        {
            get
            {
                return this._Region;
            }
            set
            {
                if ((this._Region != value))
                {
                    this.SendPropertyChanging();
                    this._Region = value;
                    this.SendPropertyChanged("Region");
                }
            }
        }
        
        /// <summary>
        /// Same NVarChar(50) width as Region and CountryName.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_City", DbType="NVarChar(50)")]
        public string City
        {
            get
            {
                return this._City;
            }
            set
            {
                if ((this._City != value))
                {
                    this.SendPropertyChanging();
                    this._City = value;
                    this.SendPropertyChanged("City");
                }
            }
        }
        
        /// <summary>
        /// The widest address part at 90 characters; overlong text is not trimmed by the setter.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StreetHouse", DbType="NVarChar(90)")]
        public string StreetHouse
        {
            get
            {
                return this._StreetHouse;
            }
            set
            {
                if ((this._StreetHouse != value))
                {
                    this.SendPropertyChanging();
                    this._StreetHouse = value;
                    this.SendPropertyChanged("StreetHouse");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(6); stored exactly as given, with no lookup against known values.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdentityCardType", DbType="NVarChar(6)")]
        public string IdentityCardType
        {
            get
            {
                return this._IdentityCardType;
            }
            set
            {
                if ((this._IdentityCardType != value))
                {
                    this.SendPropertyChanging();
                    this._IdentityCardType = value;
                    this.SendPropertyChanged("IdentityCardType");
                }
            }
        }
        
        /// <summary>
        /// Kept apart from IdentityCardNumber; the two are compared and notified independently.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdentityCardSeries", DbType="NVarChar(20)")]
        public string IdentityCardSeries
        {
            get
            {
                return this._IdentityCardSeries;
            }
            set
            {
                if ((this._IdentityCardSeries != value))
                {
                    this.SendPropertyChanging();
                    this._IdentityCardSeries = value;
                    this.SendPropertyChanged("IdentityCardSeries");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(20) text, so any leading zeros in the number are preserved.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdentityCardNumber", DbType="NVarChar(20)")]
        public string IdentityCardNumber
        {
            get
            {
                return this._IdentityCardNumber;
            }
            set
            {
                if ((this._IdentityCardNumber != value))
                {
                    this.SendPropertyChanging();
                    this._IdentityCardNumber = value;
                    this.SendPropertyChanged("IdentityCardNumber");
                }
            }
        }
        
        /// <summary>
        /// The SQL DateTime type covers a narrower range than System.DateTime, so not every value
        /// this property accepts can be stored.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdentityCardDate", DbType="DateTime")]
        public System.Nullable<System.DateTime> IdentityCardDate
        {
            get
            {
                return this._IdentityCardDate;
            }
            set
            {
                // The lifted != on nullable DateTime treats two nulls as equal and null against
                // any date as different. Two dates with the same ticks but a different Kind also
                // compare equal, so no events fire.
                if ((this._IdentityCardDate != value))
                {
                    this.SendPropertyChanging();
                    this._IdentityCardDate = value;
                    this.SendPropertyChanged("IdentityCardDate");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(100); no relation to the other identity-card fields is enforced.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IdentityCardOrganizationName", DbType="NVarChar(100)")]
        public string IdentityCardOrganizationName
        {
            get
            {
                return this._IdentityCardOrganizationName;
            }
            set
            {
                if ((this._IdentityCardOrganizationName != value))
                {
                    this.SendPropertyChanging();
                    this._IdentityCardOrganizationName = value;
                    this.SendPropertyChanged("IdentityCardOrganizationName");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(25), a little wider than the 20-character identifier columns.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TengeAccount", DbType="NVarChar(25)")]
        public string TengeAccount
        {
            get
            {
                return this._TengeAccount;
            }
            set
            {
                if ((this._TengeAccount != value))
                {
                    this.SendPropertyChanging();
                    this._TengeAccount = value;
                    this.SendPropertyChanged("TengeAccount");
                }
            }
        }
        
        /// <summary>
        /// Up to 150 characters, the same width as CurrencyBankName.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TengeBankName", DbType="NVarChar(150)")]
        public string TengeBankName
        {
            get
            {
                return this._TengeBankName;
            }
            set
            {
                if ((this._TengeBankName != value))
                {
                    this.SendPropertyChanging();
                    this._TengeBankName = value;
                    this.SendPropertyChanged("TengeBankName");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(200), matching CurrencyBankAddress; held as one free-text string.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TengeBankAddress", DbType="NVarChar(200)")]
        public string TengeBankAddress
        {
            get
            {
                return this._TengeBankAddress;
            }
            set
            {
                if ((this._TengeBankAddress != value))
                {
                    this.SendPropertyChanging();
                    this._TengeBankAddress = value;
                    this.SendPropertyChanged("TengeBankAddress");
                }
            }
        }
        
        /// <summary>
        /// A separate NVarChar(20) column from the participant's own BIN; the two are never
        /// compared or copied here.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TengeBankBIN", DbType="NVarChar(20)")]
        public string TengeBankBIN
        {
            get
            {
                return this._TengeBankBIN;
            }
            set
            {
                if ((this._TengeBankBIN != value))
                {
                    this.SendPropertyChanging();
                    this._TengeBankBIN = value;
                    this.SendPropertyChanged("TengeBankBIN");
                }
            }
        }
        
        /// <summary>
        /// The Currency group mirrors the Tenge group with the same column widths, but each field
        /// is set and notified on its own.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrencyAccount", DbType="NVarChar(25)")]
        public string CurrencyAccount
        {
            get
            {
                return this._CurrencyAccount;
            }
            set
            {
                if ((this._CurrencyAccount != value))
                {
                    this.SendPropertyChanging();
                    this._CurrencyAccount = value;
                    this.SendPropertyChanged("CurrencyAccount");
                }
            }
        }
        
        /// <summary>
        /// Independent of TengeBankName even when both hold the same text.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrencyBankName", DbType="NVarChar(150)")]
        public string CurrencyBankName
        {
            get
            {
                return this._CurrencyBankName;
            }
            set
            {
                if ((this._CurrencyBankName != value))
                {
                    this.SendPropertyChanging();
                    this._CurrencyBankName = value;
                    this.SendPropertyChanged("CurrencyBankName");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(200), matching TengeBankAddress.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrencyBankAddress", DbType="NVarChar(200)")]
        public string CurrencyBankAddress
        {
            get
            {
                return this._CurrencyBankAddress;
            }
            set
            {
                if ((this._CurrencyBankAddress != value))
                {
                    this.SendPropertyChanging();
                    this._CurrencyBankAddress = value;
                    this.SendPropertyChanged("CurrencyBankAddress");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(20); nothing here checks it against TengeBankBIN.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrencyBankBIN", DbType="NVarChar(20)")]
        public string CurrencyBankBIN
        {
            get
            {
                return this._CurrencyBankBIN;
            }
            set
            {
                if ((this._CurrencyBankBIN != value))
                {
                    this.SendPropertyChanging();
                    this._CurrencyBankBIN = value;
                    this.SendPropertyChanged("CurrencyBankBIN");
                }
            }
        }
        
        /// <summary>
        /// Stored as text up to 20 characters, with no check of its contents.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OKATO", DbType="NVarChar(20)")]
        public string OKATO
        {
            get
            {
                return this._OKATO;
            }
            set
            {
                if ((this._OKATO != value))
                {
                    this.SendPropertyChanging();
                    this._OKATO = value;
                    this.SendPropertyChanged("OKATO");
                }
            }
        }
        
        /// <summary>
        /// Kept separately from OKATO and KATO; no code here keeps them in step.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_COATO", DbType="NVarChar(20)")]
        public string COATO
        {
            get
            {
                return this._COATO;
            }
            set
            {
                if ((this._COATO != value))
                {
                    this.SendPropertyChanging();
                    this._COATO = value;
                    this.SendPropertyChanged("COATO");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(20) text; the setter applies no format rule.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OKPO", DbType="NVarChar(20)")]
        public string OKPO
        {
            get
            {
                return this._OKPO;
            }
            set
            {
                if ((this._OKPO != value))
                {
                    this.SendPropertyChanging();
                    this._OKPO = value;
                    this.SendPropertyChanged("OKPO");
                }
            }
        }
        
        /// <summary>
        /// Key member with no generation, so it is part of the row's identity together with ID. It
        /// also appears in the Filials association's ThisKey, so its value decides which Filials
        /// rows belong to this one.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lang", DbType="Int NOT NULL", IsPrimaryKey=true)]
        public int Lang
        {
            get
            {
                return this._Lang;
            }
            set
            {
                // Value comparison on int: re-assigning the current language number raises no
                // events.
                if ((this._Lang != value))
                {
                    this.SendPropertyChanging();
                    this._Lang = value;
                    this.SendPropertyChanged("Lang");
                }
            }
        }
        
        /// <summary>
        /// Another NVarChar(20) identifier held as plain text.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RNN", DbType="NVarChar(20)")]
        public string RNN
        {
            get
            {
                return this._RNN;
            }
            set
            {
                if ((this._RNN != value))
                {
                    this.SendPropertyChanging();
                    this._RNN = value;
                    this.SendPropertyChanged("RNN");
                }
            }
        }
        
        /// <summary>
        /// Unrelated in this code to OKATO or COATO.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KATO", DbType="NVarChar(20)")]
        public string KATO
        {
            get
            {
                return this._KATO;
            }
            set
            {
                if ((this._KATO != value))
                {
                    this.SendPropertyChanging();
                    this._KATO = value;
                    this.SendPropertyChanged("KATO");
                }
            }
        }
        
        /// <summary>
        /// Only ten characters wide, the narrowest of the free-text fields besides the
        /// six-character codes.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Kategory", DbType="NVarChar(10)")]
        public string Kategory
        {
            get
            {
                return this._Kategory;
            }
            set
            {
                if ((this._Kategory != value))
                {
                    this.SendPropertyChanging();
                    this._Kategory = value;
                    this.SendPropertyChanged("Kategory");
                }
            }
        }
        
        /// <summary>
        /// Nullable int: null and 0 are different values here, so changing null to 0 fires both
        /// events.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NameLang", DbType="Int")]
        public System.Nullable<int> NameLang
        {
            get
            {
                return this._NameLang;
            }
            set
            {
                if ((this._NameLang != value))
                {
                    this.SendPropertyChanging();
                    this._NameLang = value;
                    this.SendPropertyChanged("NameLang");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(250), the same width as ContractName.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CertificateName", DbType="NVarChar(250)")]
        public string CertificateName
        {
            get
            {
                return this._CertificateName;
            }
            set
            {
                if ((this._CertificateName != value))
                {
                    this.SendPropertyChanging();
                    this._CertificateName = value;
                    this.SendPropertyChanged("CertificateName");
                }
            }
        }
        
        /// <summary>
        /// Non-Unicode VarChar, unlike the NVarChar columns around it, so the column cannot hold
        /// every character a .NET string can.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CertificateNumber", DbType="VarChar(50)")]
        public string CertificateNumber
        {
            get
            {
                return this._CertificateNumber;
            }
            set
            {
                if ((this._CertificateNumber != value))
                {
                    this.SendPropertyChanging();
                    this._CertificateNumber = value;
                    this.SendPropertyChanged("CertificateNumber");
                }
            }
        }
        
        /// <summary>
        /// Nullable date; assigning null clears the column to NULL on the next update.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CertificateDate", DbType="DateTime")]
        public System.Nullable<System.DateTime> CertificateDate
        {
            get
            {
                return this._CertificateDate;
            }
            set
            {
                if ((this._CertificateDate != value))
                {
                    this.SendPropertyChanging();
                    this._CertificateDate = value;
                    this.SendPropertyChanged("CertificateDate");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(250), matching CertificateName.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractName", DbType="NVarChar(250)")]
        public string ContractName
        {
            get
            {
                return this._ContractName;
            }
            set
            {
                if ((this._ContractName != value))
                {
                    this.SendPropertyChanging();
                    this._ContractName = value;
                    this.SendPropertyChanged("ContractName");
                }
            }
        }
        
        /// <summary>
        /// Non-Unicode VarChar(50), the same as CertificateNumber.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractNumber", DbType="VarChar(50)")]
        public string ContractNumber
        {
            get
            {
                return this._ContractNumber;
            }
            set
            {
                if ((this._ContractNumber != value))
                {
                    this.SendPropertyChanging();
                    this._ContractNumber = value;
                    this.SendPropertyChanged("ContractNumber");
                }
            }
        }
        
        /// <summary>
        /// Nullable DateTime with the same comparison and range behaviour as IdentityCardDate.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContractDate", DbType="DateTime")]
        public System.Nullable<System.DateTime> ContractDate
        {
            get
            {
                return this._ContractDate;
            }
            set
            {
                if ((this._ContractDate != value))
                {
                    this.SendPropertyChanging();
                    this._ContractDate = value;
                    this.SendPropertyChanged("ContractDate");
                }
            }
        }
        
        /// <summary>
        /// Moving from null to false counts as a change and fires both events; moving from false to
        /// false does not.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsFiz", DbType="Bit")]
        public System.Nullable<bool> IsFiz
        {
            get
            {
                return this._IsFiz;
            }
            set
            {
                if ((this._IsFiz != value))
                {
                    this.SendPropertyChanging();
                    this._IsFiz = value;
                    this.SendPropertyChanged("IsFiz");
                }
            }
        }
        
        /// <summary>
        /// Six-character NVarChar; stored as given.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProtectedLabelCode", DbType="NVarChar(6)")]
        public string ProtectedLabelCode
        {
            get
            {
                return this._ProtectedLabelCode;
            }
            set
            {
                if ((this._ProtectedLabelCode != value))
                {
                    this.SendPropertyChanging();
                    this._ProtectedLabelCode = value;
                    this.SendPropertyChanged("ProtectedLabelCode");
                }
            }
        }
        
        /// <summary>
        /// Non-nullable because the column is Bit NOT NULL, so it cannot represent an unknown state
        /// the way IsFiz can.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsSvidet", DbType="Bit NOT NULL")]
        public bool IsSvidet
        {
            get
            {
                return this._IsSvidet;
            }
            set
            {
                if ((this._IsSvidet != value))
                {
                    this.SendPropertyChanging();
                    this._IsSvidet = value;
                    this.SendPropertyChanged("IsSvidet");
                }
            }
        }
        
        /// <summary>
        /// Changing null to 0 is a change; assigning the same byte again is not.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KBe", DbType="TinyInt")]
        public System.Nullable<byte> KBe
        {
            get
            {
                return this._KBe;
            }
            set
            {
                if ((this._KBe != value))
                {
                    this.SendPropertyChanging();
                    this._KBe = value;
                    this.SendPropertyChanged("KBe");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(255), the same width as Accountant.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Chief", DbType="NVarChar(255)")]
        public string Chief
        {
            get
            {
                return this._Chief;
            }
            set
            {
                if ((this._Chief != value))
                {
                    this.SendPropertyChanging();
                    this._Chief = value;
                    this.SendPropertyChanged("Chief");
                }
            }
        }
        
        /// <summary>
        /// A single free-text field; nothing here splits it into parts.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Accountant", DbType="NVarChar(255)")]
        public string Accountant
        {
            get
            {
                return this._Accountant;
            }
            set
            {
                if ((this._Accountant != value))
                {
                    this.SendPropertyChanging();
                    this._Accountant = value;
                    this.SendPropertyChanged("Accountant");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(30), wider than the 20-character BIN columns.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TengeBankBIK", DbType="NVarChar(30)")]
        public string TengeBankBIK
        {
            get
            {
                return this._TengeBankBIK;
            }
            set
            {
                if ((this._TengeBankBIK != value))
                {
                    this.SendPropertyChanging();
                    this._TengeBankBIK = value;
                    this.SendPropertyChanged("TengeBankBIK");
                }
            }
        }
        
        /// <summary>
        /// Mirrors TengeBankBIK's width and is set independently of it.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrencyBankBIK", DbType="NVarChar(30)")]
        public string CurrencyBankBIK
        {
            get
            {
                return this._CurrencyBankBIK;
            }
            set
            {
                if ((this._CurrencyBankBIK != value))
                {
                    this.SendPropertyChanging();
                    this._CurrencyBankBIK = value;
                    this.SendPropertyChanged("CurrencyBankBIK");
                }
            }
        }
        
        /// <summary>
        /// NVarChar(20) text with no rule applied by this class.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reserv", DbType="NVarChar(20)")]
        public string Reserv
        {
            get
            {
                return this._Reserv;
            }
            set
            {
                if ((this._Reserv != value))
                {
                    this.SendPropertyChanging();
                    this._Reserv = value;
                    this.SendPropertyChanged("Reserv");
                }
            }
        }
        
        /// <summary>
        /// Kept apart from OGRN; nothing here copies between the two or ties either to IsRussian.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RuOGRN", DbType="NVarChar(20)")]
        public string RuOGRN
        {
            get
            {
                return this._RuOGRN;
            }
            set
            {
                if ((this._RuOGRN != value))
                {
                    this.SendPropertyChanging();
                    this._RuOGRN = value;
                    this.SendPropertyChanged("RuOGRN");
                }
            }
        }
        
        /// <summary>
        /// Independent of INN and of IsRussian.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RuINN", DbType="NVarChar(20)")]
        public string RuINN
        {
            get
            {
                return this._RuINN;
            }
            set
            {
                if ((this._RuINN != value))
                {
                    this.SendPropertyChanging();
                    this._RuINN = value;
                    this.SendPropertyChanged("RuINN");
                }
            }
        }
        
        /// <summary>
        /// A separate column from KPP; setting one leaves the other untouched.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RuKPP", DbType="NVarChar(20)")]
        public string RuKPP
        {
            get
            {
                return this._RuKPP;
            }
            set
            {
                if ((this._RuKPP != value))
                {
                    this.SendPropertyChanging();
                    this._RuKPP = value;
                    this.SendPropertyChanged("RuKPP");
                }
            }
        }
        
        /// <summary>
        /// Bit NOT NULL; a new object starts false. No code here ties it to the Ru-prefixed fields.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsRussian", DbType="Bit NOT NULL")]
        public bool IsRussian
        {
            get
            {
                return this._IsRussian;
            }
            set
            {
                if ((this._IsRussian != value))
                {
                    this.SendPropertyChanging();
                    this._IsRussian = value;
                    this.SendPropertyChanged("IsRussian");
                }
            }
        }
        
        /// <summary>
        /// Compared as a plain string, so XML that differs only in whitespace or attribute order
        /// still counts as a change. The 1500-character limit is not checked here.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContactsXML", DbType="NVarChar(1500)")]
        public string ContactsXML
        {
            get
            {
                return this._ContactsXML;
            }
            set
            {
                if ((this._ContactsXML != value))
                {
                    this.SendPropertyChanging();
                    this._ContactsXML = value;
                    this.SendPropertyChanged("ContactsXML");
                }
            }
        }
        
        /// <summary>
        /// Keys pair up in order: ID matches OrgID, and Lang matches Lang. For example, a row with
        /// ID 7 and Lang 2 relates to the Filials rows whose OrgID is 7 and Lang is 2.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="ParticipantsVED_Filials", Storage="_Filials", ThisKey="ID,Lang", OtherKey="OrgID,Lang")]
        public EntitySet<Filials> Filials
        {
            get
            {
                return this._Filials;
            }
            set
            {
                // The reference held in _Filials stays the same; Assign replaces the set's
                // contents with the items of value.
                this._Filials.Assign(value);
            }
        }
        
        /// <summary>
        /// Raised with the shared empty-name arguments before any column value or the child set
        /// changes.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        
        /// <summary>
        /// Raised after a column value changes, carrying that property's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Virtual, so a subclass can add work around the notification. With no subscribers,
        /// nothing is raised and nothing is allocated.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        /// <summary>
        /// Unlike the changing event, each call allocates new arguments so the property name can be
        /// passed.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// Raises changing on this parent first, so a tracking DataContext records it before the
        /// collection changes. It then points the added child's back-reference at this object.
        /// </summary>
        private void attach_Filials(Filials entity)
        {
            this.SendPropertyChanging();
            entity.ParticipantsVED = this;
        }
        
        /// <summary>
        /// The removed child's back-reference is cleared, so it no longer points at this parent;
        /// the changing notice comes first, as in attach.
        /// </summary>
        private void detach_Filials(Filials entity)
        {
            this.SendPropertyChanging();
            entity.ParticipantsVED = null;
        }
    }
}

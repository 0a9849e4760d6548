/*
 * Maps one row of the table named by its constants, dbo.Rates, and implements IRate. Thirteen tax
 * fields (TaxAdvalor, TaxSpecific, TaxBase, TaxUnitId, TaxCurrencyId, TaxSign, TaxesCalc and the
 * six fields ending in 2) are filled from the CData blob by the Rate overload of Decrypt in
 * СatalogDencryptionHelper, which then sets CData to null. GroupeCode is the column that
 * ImageIndexes indexes as IX_Rates_GroupeCode.
 */
using Cat.Desktop.SDK.Services;
using System;

namespace Cat.Desktop.SDK.Entities
{
    public class Rate : IRate
    {
        public const string TABLE_SCHEMA = "dbo";
        public const string TABLE_NAME = "Rates";

        public Guid Id { get; set; }
        public string GroupeCode { get; set; }
        public string Comment { get; set; }
        public decimal TaxAdvalor { get; set; }
        public decimal TaxSpecific { get; set; }
        public decimal TaxBase { get; set; }
        public Guid? TaxUnitId { get; set; }
        public Guid? TaxCurrencyId { get; set; }
        /// <summary>
        /// Decrypt reads TaxSign and TaxesCalc from the blob as byte and widens them into these
        /// short fields, so stored values must lie in 0..255.
        /// </summary>
        public short TaxSign { get; set; }
        public short HasException { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? BeginDate { get; set; }
        public short? TaxEmpty { get; set; }
        public string RateDetail { get; set; }
        public short? RateId { get; set; }
        public Guid PPId { get; set; }
        public Guid? IdPPBegins { get; set; }
        public Guid? IdPPEnds { get; set; }
        public bool Arh_sign { get; set; }
        public bool Ignore_Sign { get; set; }
        public decimal? TaxAdvalor2 { get; set; }
        public decimal? TaxSpecific2 { get; set; }
        public decimal? TaxBase2 { get; set; }
        public Guid? TaxUnitId2 { get; set; }
        public Guid? TaxCurrencyId2 { get; set; }
        public short? TaxSign2 { get; set; }
        public short TaxesCalc { get; set; }
        public bool VTO_sign { get; set; }
        public string Pref { get; set; }
        public string Description { get; set; }
        public bool Ett_sign { get; set; }
        public int RTX_COD { get; set; }
        public string AddCode { get; set; }
        public int RateClass { get; set; }
        public string PaymentCode { get; set; }
        /// <summary>
        /// Holds the Base64 text of the encrypted, possibly compressed MessagePack map of tax
        /// fields; Decrypt needs it non-null and leaves it null, so an instance can be decrypted
        /// only once.
        /// </summary>
        public string CData { get; set; }

        /// <summary>Коды документов (DOCUMENTS) через запятую, при которых к этой ставке НДС применяется пониженная ставка.</summary>
        public string ReducedNdsDocCodes { get; set; }
    }
}

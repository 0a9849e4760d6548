/*
 * Maps one row of the table named by its two constants, dbo.PaymentSpecific: a Guid key, code and
 * name, an int Lang, a Payable flag, KAZ, RUS and BEL flags, and a required begin date with a
 * nullable end date.
 */
using Cat.Desktop.SDK.Services;
using System;

namespace Cat.Desktop.SDK.Entities
{
    public class PaymentSpecific
    {
        public const string TABLE_SCHEMA = "dbo";
        public const string TABLE_NAME = "PaymentSpecific";
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int Lang { get; set; }
        public bool Payable { get; set; }
        public bool KAZ { get; set; }
        public bool RUS { get; set; }
        public bool BEL { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}

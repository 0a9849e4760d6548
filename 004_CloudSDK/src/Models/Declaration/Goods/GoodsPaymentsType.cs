using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Goods
{
    [GeneratedCode("xsd", "4.6.1055.0")]
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class GoodsPaymentsType
    {
        private GoodsPaymentItemType[] paymentsField;

        public int NumberMonths { get; set; }

        [XmlArrayItem("GoodsPaymentType", IsNullable = false)]
        public GoodsPaymentItemType[] Payments
        {
            get
            {
                return this.paymentsField;
            }
            set
            {
                this.paymentsField = value;
            }
        }
    }

}

using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Goods
{
    [GeneratedCode("xsd", "4.6.1055.0")]
    [XmlType(AnonymousType = true)]
    public class GoodsExciseType
    {
        public string ExciseSerieses { get; set; }
        public string ExciseFirstNumber { get; set; }
        public string ExciseLastNumber { get; set; }
        public string ExciseQuantity { get; set; }
    }
}

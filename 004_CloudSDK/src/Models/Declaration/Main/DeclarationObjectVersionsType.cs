using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class DeclarationObjectVersionsType
  {
      public int BodyVersion { get; set; }
      public int ConsignorVersion { get; set; }
      public int ConsigneeVersion { get; set; }
      public int FinancialPersonVersion { get; set; }
      public int MainContractTermsVersion { get; set; }
      public int DeclarantVersion { get; set; }
      public int ConsigmentVersion { get; set; }
      public int GoodsLocationVersion { get; set; }
      public int PaymentVersion { get; set; }
      public int FilledPersonVersion { get; set; }
      public int ExpenseTableVersion { get; set; }
      public int CurrencyListVersion { get; set; }
      public int PropertyVersion { get; set; }
  }
}

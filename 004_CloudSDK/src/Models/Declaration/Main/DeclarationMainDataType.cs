using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.Declaration.Main
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [XmlType(AnonymousType = true)]
    public class DeclarationMainDataType
  {
      public DeclarationBodyType Body { get; set; }
      public OrganizationType Consignor { get; set; }
      public OrganizationType Consignee { get; set; }
      public OrganizationType FinancialPerson { get; set; }
      public MainContractTermType MainContractTerm { get; set; }
      public OrganizationType Declarant { get; set; }
      public ConsigmentType Consigment { get; set; }
      public GoodsLocationType[] GoodsLocation { get; set; }
      public PaymentType Payment { get; set; }
      public FilledPersonType FilledPerson { get; set; }
      public ExpenseTableType ExpenseTable { get; set; }
      public CurrencyListType CurrencsyList { get; set; }
      public int CountGoods { get; set; }
      public DeclarationObjectVersionsType DeclarationObjectVersions { get; set; }
      public int Version { get; set; }
}
}

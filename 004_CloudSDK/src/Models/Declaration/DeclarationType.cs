/*
 * Holds one declaration as a tree of plain properties. It has a body, four organization records,
 * contract, consignment, location, payment and expense blocks, and two goods arrays, each with its
 * own key array. The using aliases bind OrganizationType, FilledPersonType and CurrencyListType to
 * the Cloud.Dto.v1 types.
 */
using System;
using OrganizationType = Cloud.Dto.v1.OrganizationType;
using FilledPersonType = Cloud.Dto.v1.FilledPersonType;
using CurrencyListType = Cloud.Dto.v1.CurrencyListType;
using Cloud.SDK.Models.Declaration.Goods;
using Cloud.SDK.Models.Declaration.Main;

namespace Cloud.SDK.Models.Declaration
{
    public class DeclarationType
    {
        public Guid Id { get; set; }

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

        public PropertyType[] Property { get; set; }

        public GoodsType[] Goods { get; set; }
        public int[] GoodsKeys { get; set; }

        public GoodsType[] ChildGoods { get; set; }
        /// <summary>
        /// Nothing here keeps ChildGoodsKeys matched to ChildGoods, or GoodsKeys to Goods.
        /// </summary>
        public int[] ChildGoodsKeys { get; set; }

        public Guid LocalUserId { get; set; }
        public string LocalUserName { get; set; }
    }
}

/*
 * Converts between the local GTD model and the CloudAPI v1 DeclarationType in both directions,
 * copying only the fields named in the class summary. ToCloud builds the nested body,
 * registration-number and regime objects and maps every item of Goodys and ListGoodys. ToGTD
 * writes these back onto a newly constructed GTD, skipping any section the cloud left null. Goods
 * items and the Direction enum each have a private pair of converters, one for each direction.
 */
using System;
using System.Linq;
using Cloud.Dto.v1;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Декларация (GTD) в модель CloudAPI v1 и обратно: графы, у которых в модели облака есть место
    /// (номер, регистрация графы А, направление и процедура, признаки; по товарам - ключ, номер, графы 33, 34, 35, 38, 42, 45, 46).
    /// </summary>
    public static class DeclarationCloudMapper
    {
        /// <summary>
        /// gtd.gA, gtd.Regime, Goodys, ListGoodys and each goods item's g34 and g42 must be
        /// non-null, because they are read without checks.
        /// </summary>
        public static DeclarationType ToCloud(GTD gtd)
        {
            // TotalGoodsNumber counts only Goodys, not ListGoodys. UserId and LocalUserId come
            // from AppData.UserID at the moment of mapping, not from the document.
            var declaration = new DeclarationType
            {
                Id = gtd.ID,
                Body = new DeclarationBodyType
                {
                    Id = gtd.ID,
                    DocumentID = gtd.NumID,
                    RefDocumentID = gtd.g7,
                    Resolution = gtd.Resolution,
                    VtoSign = gtd.VTO_sign,
                    IsListGoodys = gtd.IsListGoodys,
                    TotalGoodsNumber = gtd.Goodys.Count,
                    UserId = AppData.UserID,
                    RegistrationNumber = new RegistrationNumberType
                    {
                        CustomsCode = gtd.gA.TO,
                        GTDNumber = gtd.gA.Num,
                        RegistrationDate = gtd.gA.Date
                    },
                    Regime = new RegimeType
                    {
                        Direction = ToCloud(gtd.Regime.Direction),
                        CustomsModeCode = gtd.Regime.RegimeCode
                    }
                },
                Goods = gtd.Goodys.Select(ToCloud).ToArray(),
                ChildGoods = gtd.ListGoodys.Select(ToCloud).ToArray(),
                LocalUserId = AppData.UserID
            };
            // The key arrays are taken from the already-built goods arrays, so they list keys in
            // the same order; goods with keys A and B give GoodsKeys [A, B].
            declaration.GoodsKeys = declaration.Goods.Select(g => g.Key).ToArray();
            declaration.ChildGoodsKeys = declaration.ChildGoods.Select(g => g.Key).ToArray();
            return declaration;
        }

        public static GTD ToGTD(DeclarationType declaration)
        {
            // The fields below are written over whatever the constructor set; gA and Regime are
            // assigned without null checks, so they rely on the constructor having created them.
            var gtd = new GTD(null, null);
            gtd.ID = declaration.Id;
            DeclarationBodyType body = declaration.Body;
            // A missing body leaves number, registration and regime as the constructor set them;
            // Id and the goods lists are still applied.
            if (body != null)
            {
                gtd.NumID = body.DocumentID;
                gtd.g7 = body.RefDocumentID;
                gtd.Resolution = body.Resolution;
                gtd.VTO_sign = body.VtoSign;
                gtd.IsListGoodys = body.IsListGoodys;
                if (body.RegistrationNumber != null)
                {
                    gtd.gA.TO = body.RegistrationNumber.CustomsCode;
                    gtd.gA.Num = body.RegistrationNumber.GTDNumber;
                    gtd.gA.Date = body.RegistrationNumber.RegistrationDate;
                }
                if (body.Regime != null)
                {
                    gtd.Regime.Direction = ToGTD(body.Regime.Direction);
                    gtd.Regime.RegimeCode = body.Regime.CustomsModeCode;
                }
            }
            // Each list is cleared before filling, so the result holds exactly the cloud's goods.
            // A null array means no goods, not an error. Each item is created with this gtd as its
            // owner.
            gtd.Goodys.Clear();
            foreach (GoodsType goods in declaration.Goods ?? new GoodsType[0])
            {
                gtd.Goodys.Add(ToGTD(goods, gtd));
            }
            gtd.ListGoodys.Clear();
            foreach (GoodsType goods in declaration.ChildGoods ?? new GoodsType[0])
            {
                gtd.ListGoodys.Add(ToGTD(goods, gtd));
            }
            return gtd;
        }

        /// <summary>
        /// g34 and g42 are read without null checks. InvoicedCost comes from g42.Count, and ToGTD
        /// writes it back there.
        /// </summary>
        private static GoodsType ToCloud(GTDGoody goody)
        {
            return new GoodsType
            {
                Key = goody.Key,
                Body = new GoodsBodyType
                {
                    Id = goody.ID,
                    GoodsNumeric = goody.GoodyNum,
                    GoodsTNVEDCode = goody.g33,
                    OriginCountryCode = goody.g34.Code,
                    OriginCountryName = goody.g34.Name
                },
                Measurement = new GoodsMeasurementType
                {
                    GrossWeightQuantity = goody.g35,
                    NetWeightQuantity = goody.g38,
                    InvoicedCost = goody.g42.Count,
                    CustomsCost = goody.g45,
                    StatisticalCost = goody.g46
                }
            };
        }

        private static GTDGoody ToGTD(GoodsType goods, GTD gtd)
        {
            // Key is copied even when Body and Measurement are null, so a goods item keeps its key
            // across the round trip.
            var goody = new GTDGoody(gtd) { Key = goods.Key };
            if (goods.Body != null)
            {
                goody.ID = goods.Body.Id;
                goody.GoodyNum = goods.Body.GoodsNumeric;
                goody.g33 = goods.Body.GoodsTNVEDCode;
                goody.g34.Code = goods.Body.OriginCountryCode;
                goody.g34.Name = goods.Body.OriginCountryName;
            }
            if (goods.Measurement != null)
            {
                goody.g35 = goods.Measurement.GrossWeightQuantity;
                goody.g38 = goods.Measurement.NetWeightQuantity;
                goody.g42.Count = goods.Measurement.InvoicedCost;
                goody.g45 = goods.Measurement.CustomsCost;
                goody.g46 = goods.Measurement.StatisticalCost;
            }
            return goody;
        }

        /// <summary>
        /// Any value outside the four shared directions, including None, becomes the cloud's None.
        /// </summary>
        private static Cloud.Dto.Direction ToCloud(Direction direction)
        {
            switch (direction)
            {
                case Direction.Import:
                    return Cloud.Dto.Direction.Import;
                case Direction.Export:
                    return Cloud.Dto.Direction.Export;
                case Direction.Back:
                    return Cloud.Dto.Direction.Back;
                case Direction.ZeroDeclaration:
                    return Cloud.Dto.Direction.ZeroDeclaration;
                default:
                    return Cloud.Dto.Direction.None;
            }
        }

        /// <summary>
        /// Направления облака, которых у декларации нет (транзитные), - направление не задано.
        /// </summary>
        private static Direction ToGTD(Cloud.Dto.Direction direction)
        {
            switch (direction)
            {
                case Cloud.Dto.Direction.Import:
                    return Direction.Import;
                case Cloud.Dto.Direction.Export:
                    return Direction.Export;
                case Cloud.Dto.Direction.Back:
                    return Direction.Back;
                case Cloud.Dto.Direction.ZeroDeclaration:
                    return Direction.ZeroDeclaration;
                default:
                    return Direction.None;
            }
        }
    }
}

/*
 * Builds a GTD object in memory from a DeclarationType by passing each non-null section of the
 * declaration through AutoMapper into the matching part of a fresh GTD and its goods. Each object
 * tree gets three passes. BeforeMapping clears load flags and empties list properties by
 * reflection. AutoMapper then fills the objects. AfterMapping walks the tree again to rewrite
 * decimals through Normalize, link each node to its main object and call EndLoad. Goods and child
 * goods go through this one by one before the declaration itself is finished, and their g46 is
 * written last, after that final pass.
 */
using AutoMapper;
using BrokerDataClasses;
using Cloud.Dto.v1;
using Core;
using Sector.Core;
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace G47DiffRunner
{
    // Наполняет объект GTD данными облачной декларации без загрузки её из локальной БД.
    internal sealed class LegacyDeclarationV1Mapper
    {
        private readonly IMapper _mapper;

        public LegacyDeclarationV1Mapper(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Заполнить объект BrokerDataClasses.GTD данными декларации из облака.
        /// </summary>
        public GTD Map(DeclarationType declaration)
        {
            // A null declaration is rejected here, before any GTD is created.
            if (declaration is null)
                throw new ArgumentNullException(nameof(declaration));

            return MapDeclarationToGTD(declaration);
        }

        /// <summary>
        /// Преобразовать декларацию сервиса в объект BrokerDataClasses.GTD
        /// </summary>
        private GTD MapDeclarationToGTD(DeclarationType declaration)
        {
            var obj = new GTD(null, null);

            // The reset must come before any mapping, so every list reachable through SaveObject
            // properties is empty when AutoMapper starts filling it.
            BeforeMapping(obj);

            // IsDataLoading stays true and IsLoadCurrencyList false for the whole mapping, and
            // both are turned back only after goods, normalization and g46 are done.
            obj.IsDataLoading = true;
            obj.IsLoadCurrencyList = false;

            // Body, MainContractTerm, Consigment and Payment map onto the GTD itself, and the
            // other sections map onto the sub-object for that part of the form. A missing section
            // is skipped, which leaves that part as BeforeMapping left it.
            if (declaration.Body != null)
                _mapper.Map(declaration.Body, obj);

            if (declaration.Consignor != null)
                _mapper.Map(declaration.Consignor, obj.g2);

            if (declaration.Consignee != null)
                _mapper.Map(declaration.Consignee, obj.g8);

            if (declaration.FinancialPerson != null)
                _mapper.Map(declaration.FinancialPerson, obj.g9);

            if (declaration.MainContractTerm != null)
                _mapper.Map(declaration.MainContractTerm, obj);

            if (declaration.Declarant != null)
                _mapper.Map(declaration.Declarant, obj.g14);

            if (declaration.Consigment != null)
                _mapper.Map(declaration.Consigment, obj);

            if (declaration.GoodsLocation != null)
                _mapper.Map(declaration.GoodsLocation, obj.g30_2);

            if (declaration.Payment != null)
                _mapper.Map(declaration.Payment, obj);

            if (declaration.FilledPerson != null)
                _mapper.Map(declaration.FilledPerson, obj.g50_g54);

            if (declaration.ExpenseTable != null)
                _mapper.Map(declaration.ExpenseTable, obj.TableCosts);

            if (declaration.CurrencsyList != null)
                _mapper.Map(declaration.CurrencsyList, obj.CurrencyList);

            // Входящие объекты
            obj.Goodys.Clear();
            // Each good becomes a GTDGoody owned by obj and is added to Goodys in source order.
            // The g46 loop at the end relies on that order, because it pairs Goodys[i] with
            // Goods[i].
            foreach (var good in declaration.Goods)
            {
                var gtdGood = new GTDGoody(obj);
                // The new good is reset the same way as the declaration before its sections are
                // mapped.
                BeforeMapping(gtdGood);

                gtdGood.Key = good.Key;

                if (good.Body != null)
                    _mapper.Map(good.Body, gtdGood);

                if (good.Measurement != null)
                    _mapper.Map(good.Measurement, gtdGood);

                if (good.Rate != null)
                    _mapper.Map(good.Rate, gtdGood);

                if (good.Description != null)
                    _mapper.Map(good.Description, gtdGood.g31);

                if (good.Packaging != null)
                    _mapper.Map(good.Packaging, gtdGood.g31.GoodsPacking);

                if (good.Container != null)
                    _mapper.Map(good.Container, gtdGood.g31.Containers);

                if (good.Excise != null)
                    _mapper.Map(good.Excise, gtdGood.g31.Excise);

                if (good.DeliveryTerm != null)
                    _mapper.Map(good.DeliveryTerm, gtdGood.g31.GoodsItemDeliveryTerms2);

                if (good.Condition != null)
                    _mapper.Map(good.Condition, gtdGood.g31.GoodsCondition);

                if (good.CIMDetail != null)
                    _mapper.Map(good.CIMDetail, gtdGood.g31.G31_10);

                if (good.STZ != null)
                    _mapper.Map(good.STZ, gtdGood.g31.GoodsSTZ);

                if (good.Preferency != null)
                    _mapper.Map(good.Preferency, gtdGood.g36);

                if (good.Procedure != null)
                    _mapper.Map(good.Procedure, gtdGood.g37);

                if (good.Quota != null)
                    _mapper.Map(good.Quota, gtdGood.g39);

                if (good.Payment != null)
                    _mapper.Map(good.Payment, gtdGood.g47);

                if (good.Percent != null)
                    _mapper.Map(good.Percent, gtdGood.CalcProcentGTD);

                if (good.PrecedingDocument != null)
                    _mapper.Map(good.PrecedingDocument, gtdGood.g40);

                if (good.PresentedDocument != null)
                    _mapper.Map(good.PresentedDocument, gtdGood.g44);

                // AfterMapping is called with the good as its own main object, so every node under
                // it, apart from TotalValue nodes, gets the good, not the GTD, as MainObject.
                obj.Goodys.Add(gtdGood);

                // Нормализация поля
                AfterMapping(gtdGood, gtdGood);
            }

            // Дочерние объекты
            obj.ListGoodys.Clear();
            // Child goods take the same steps but land in ListGoodys. A null ChildGoods leaves
            // ListGoodys empty.
            if (declaration.ChildGoods != null)
                foreach (var good in declaration.ChildGoods)
                {
                    var gtdGood = new GTDGoody(obj);
                    BeforeMapping(gtdGood);

                    gtdGood.Key = good.Key;

                    if (good.Body != null)
                        _mapper.Map(good.Body, gtdGood);

                    if (good.Measurement != null)
                        _mapper.Map(good.Measurement, gtdGood);

                    if (good.Rate != null)
                        _mapper.Map(good.Rate, gtdGood);

                    if (good.Description != null)
                        _mapper.Map(good.Description, gtdGood.g31);

                    if (good.Packaging != null)
                        _mapper.Map(good.Packaging, gtdGood.g31.GoodsPacking);

                    if (good.Container != null)
                        _mapper.Map(good.Container, gtdGood.g31.Containers);

                    if (good.Excise != null)
                        _mapper.Map(good.Excise, gtdGood.g31.Excise);

                    if (good.DeliveryTerm != null)
                        _mapper.Map(good.DeliveryTerm, gtdGood.g31.GoodsItemDeliveryTerms2);

                    if (good.Condition != null)
                        _mapper.Map(good.Condition, gtdGood.g31.GoodsCondition);

                    if (good.CIMDetail != null)
                        _mapper.Map(good.CIMDetail, gtdGood.g31.G31_10);

                    if (good.STZ != null)
                        _mapper.Map(good.STZ, gtdGood.g31.GoodsSTZ);

                    if (good.Preferency != null)
                        _mapper.Map(good.Preferency, gtdGood.g36);

                    if (good.Procedure != null)
                        _mapper.Map(good.Procedure, gtdGood.g37);

                    if (good.Quota != null)
                        _mapper.Map(good.Quota, gtdGood.g39);

                    if (good.Payment != null)
                        _mapper.Map(good.Payment, gtdGood.g47);

                    if (good.Percent != null)
                        _mapper.Map(good.Percent, gtdGood.CalcProcentGTD);

                    if (good.PrecedingDocument != null)
                        _mapper.Map(good.PrecedingDocument, gtdGood.g40);

                    if (good.PresentedDocument != null)
                        _mapper.Map(good.PresentedDocument, gtdGood.g44);

                    obj.ListGoodys.Add(gtdGood);

                    // Нормализация поля
                    AfterMapping(gtdGood, gtdGood);

                    // Only child goods get this extra step: after normalization, every entry of
                    // g47.List has OnlySetValue turned off.
                    gtdGood.g47.List.ForEach(x => x.OnlySetValue = false);
                }

            // Нормализация поля
            AfterMapping(obj, obj);

            // This runs after the whole-declaration pass, so g46 ends up as Normalize applied
            // straight to StatisticalCost. For example, a StatisticalCost of 150.00m on Goods[0]
            // gives Goodys[0].g46 = 150m. A good whose Measurement is null keeps whatever g46 the
            // mapping gave it.
            for (var i = 0; i < obj.Goodys.Count; i++)
                if (declaration.Goods[i].Measurement != null)
                    obj.Goodys[i].g46 = Normalize(declaration.Goods[i].Measurement.StatisticalCost);

            for (var i = 0; i < obj.ListGoodys.Count; i++)
                if (declaration.ChildGoods[i].Measurement != null)
                    obj.ListGoodys[i].g46 = Normalize(declaration.ChildGoods[i].Measurement.StatisticalCost);

            // The loading flags are restored only once every value is in place, and
            // ApplyG40DocCodeDefaults is called after that restore.
            obj.IsLoadCurrencyList = true;
            obj.IsDataLoading = false;

            obj.ApplyG40DocCodeDefaults();

            return obj;
        }

        /// <summary>
        /// Подготовить объект к маппингу: сбросить признак загрузки и очистить коллекции,
        /// рекурсивно для вложенных объектов.
        /// </summary>
        private void BeforeMapping(SaveObject obj)
        {
            // IsLoaded is cleared on every object reached, the root included.
            obj.IsLoaded = false;

            // Properties marked XmlIgnore are skipped. SaveObject values are reset recursively.
            // Other non-string enumerables are cleared only when the value is an IList, so null
            // values and enumerables that are not lists stay untouched.
            foreach (var prop in obj.GetType().GetProperties().Where(x => x.GetCustomAttribute<XmlIgnoreAttribute>() == null))
            {
                if (typeof(SaveObject).IsAssignableFrom(prop.PropertyType))
                {
                    if (prop.GetValue(obj) is SaveObject val)
                        BeforeMapping(val);
                }
                else if (typeof(IEnumerable).IsAssignableFrom(prop.PropertyType) && !typeof(string).IsAssignableFrom(prop.PropertyType))
                {
                    if (prop.GetValue(obj) is IList val)
                    {
                        val.Clear();
                    }
                }
            };
        }

        /// <summary>
        /// Нормализовать поля объектов
        /// </summary>
        private void AfterMapping(SaveObject obj, SaveObject mainObj, SaveObject parentObj = null)
        {
            // This walks the same XmlIgnore-filtered properties as BeforeMapping, but it also
            // descends into the items of enumerable properties.
            foreach (var prop in obj.GetType().GetProperties().Where(x => x.GetCustomAttribute<XmlIgnoreAttribute>() == null))
            {
                // Goods are skipped because each good was already passed through AfterMapping as
                // its own main object. Walking them again from the GTD would set their MainObject
                // to the GTD and normalize their decimals a second time.
                if (prop.Name == "Goodys" || prop.Name == "ListGoodys")
                {
                    continue;
                }

                if (typeof(SaveObject).IsAssignableFrom(prop.PropertyType))
                {
                    // obj is passed on as parentObj, the object whose property holds the child.
                    // Only TotalValue nodes use it.
                    if (prop.GetValue(obj) is SaveObject val)
                        AfterMapping(val, mainObj, obj);
                }
                else if (typeof(IEnumerable).IsAssignableFrom(prop.PropertyType) && !typeof(string).IsAssignableFrom(prop.PropertyType))
                {
                    if (prop.GetValue(obj) is IEnumerable val)
                    {
                        foreach (var item in val)
                        {
                            if (item is SaveObject item_val)
                                AfterMapping(item_val, mainObj, obj);
                        }
                    }
                }
                else if (prop.PropertyType == typeof(decimal) && prop.CanWrite)
                {
                    // Only writable properties of type decimal are rewritten; decimal? and other
                    // numeric types are left alone.
                    var v = (decimal)prop.GetValue(obj);

                    // Writing -1.0m first means the next write differs from the stored value,
                    // unless v itself is -1, even though Normalize keeps the number equal to v.
                    prop.SetValue(obj, -1.0m);
                    prop.SetValue(obj, Normalize(v));
                }
            }

            // Если это не мэйн, назначить ему мэйн, полученный при вызове
            if (obj != mainObj)
            {
                // A TotalValue is pointed at the object whose property holds it, and any other
                // nested node at mainObj. The main object itself keeps its MainObject unchanged.
                if (obj is TotalValue)
                    obj.MainObject = parentObj;
                else
                    obj.MainObject = mainObj;
            }

            // EndLoad runs only after all nested objects were processed, so children finish
            // loading before their parent.
            obj.EndLoad();
        }

        /// <summary>
        /// This divides by one written with 28 decimal places. The number stays the same but its
        /// stored scale can change; for example, 12.5000m comes out as 12.5m.
        /// </summary>
        private decimal Normalize(decimal value)
            => value / 1.0000000000000000000000000000m;
    }
}

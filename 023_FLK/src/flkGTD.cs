/*
 * Runs a fixed series of field checks over a customs declaration object (GTD) and its goods,
 * collecting each finding as an FLKResult in the inherited Result list. Exec is the entry point:
 * it rejects null and non-GTD input, clears Result, calls each check in a set order and returns
 * Result. Findings therefore appear in call order. Each check reads declaration fields, per-goods
 * fields or shared reference data: AppData.Dictionarys, Rates, TradeRemedyRatesContext,
 * NonTarifRegulation and one SQL query against the DTS table. Many checks can be switched off
 * through LocalFLKConfig flags, and Result is the only state the checks share.
 */
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace FLK
{
    /// <summary>
    /// Declaration checker derived from BaseFLK; its constructor sets the inherited ID to 0. An
    /// instance keeps only the findings of its latest Exec call, because Exec clears Result before
    /// running the checks.
    /// </summary>
    public class flkGTD : BaseFLK
    {
        public flkGTD()
            : base()
        {
            ID = 0;
        }

        internal class INDATA_NTR
        {
            public DateTime ga;
            public string goody_g33;
            public string goody_g37;
            public string selected;
            public string gnum;
        }
        /// <summary>
        /// Document codes exempt from the "presentation sign" test in CheckG44. A graph 44 document
        /// with one of these codes does not need PriznacDocNum to be set. Codes starting with "07"
        /// are exempt through a separate StartsWith test, so they need not be listed here.
        /// </summary>
        string[] codes = { "10011", "10012", "10013", "10014", "10015", "10017", "10018", "10020", "10041", "10042", "03031" };

        /// <summary>
        /// Pattern for a graph 31.10 marking code: two capital letters, a hyphen, six capital
        /// letters or digits, a hyphen and ten capital letters or digits. CheckG31_10 applies it to
        /// both ends of a range. It also quotes this pattern text in its error message, so editing
        /// the constant changes what users are shown.
        /// </summary>
        private const string regexpG310_1part = "[A-Z]{2}[-]{1}[A-Z0-9]{6}[-]{1}[A-Z0-9]{10}";

        /// <summary>
        /// Запуск проверок
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
		public override List<FLKResult> Exec(object obj)
        {
            // Null input is rejected with an exception rather than an empty list. Any object that
            // is not a GTD is rejected in the else branch below, with its runtime type name in the
            // message.
            if (obj == null)
            {
                throw new Exception("FLK.flkGTD.Exec: obj - не может быть null.");
            }

            if (obj is GTD)
            {
                // Result is inherited and kept between calls, so it is emptied first. Without
                // this, findings from an earlier declaration would be returned together with the
                // new ones.
                Result.Clear();

                GTD gtd = (GTD)obj;

                // The graph 31.1 description check runs first and the list-of-goods check second.
                // Every check appends to Result, so the order of calls in this method is the order
                // in which findings are reported.
                CheckG31_1_GoodsGroupInformation(gtd);
                DateTime date = gtd.gA.Date;
                List<INDATA_NTR> ntrindata = new List<INDATA_NTR>();

                CheckGoodyListExist(gtd);
                foreach (GTDGoody goody in gtd.Goodys)
                {
                    ntrindata.Add(new INDATA_NTR()
                    {
                        ga = date,
                        goody_g33 = goody.g33,
                        goody_g37 = goody.g37.G37_1 + goody.g37.G37_2,
                        selected = goody.RestrictionSign_lorlavio,
                        gnum = goody.GoodyNum.ToString()
                    });
                }

                // Each call below takes the whole declaration and applies its own flags, regime
                // filters and per-goods loops. The per-goods checks further down take a single
                // goods item and are driven by explicit loops instead.
                GTDGoodyCounts(gtd);
                CheckGB(gtd);
                CheckGAOnSystemDate(gtd);
                CheckGAOnG54Date(gtd);
                CheckG54OnAuthorites(gtd);

                //Проверка граф 35 и 38 ================================================================================
                CheckG35_38(gtd);

                // Проверка графы 40 ===================================================================================
                CheckG40(gtd);

                // Проверка графы 47 ===================================================================================
                CheckG47(gtd);

                // Проверка графы 47 для импорта =======================================================================
                CheckG47ForImport(gtd);

                //Проерка графы 44 ======================================================================================
                CheckG44(gtd);
                // This call comes after CheckG44, which also loads TradeRemedyRatesContext for
                // import procedure 40. CheckG44_by_g47 performs its own Load with the same date
                // and identifier, so moving it before CheckG44 does not leave it without data.
                CheckG44_by_g47(gtd);

                //проерка таблицы расходов
                StoimistPererabotki(gtd);

                // Проверка ДТС2 =======================================================================================
                CheckDTS2(gtd);

                //Проверка общей таблицы расходов
                CheckTableCosts(gtd);

                //Проверка преференций
                CheckPref(gtd);

                Checkg33(gtd);

                //Графа 31.1 Заполнение реквизита "Регистрационный номер ОИС"
                CheckIPORegistryNumber(gtd);


                Goodys_g42_g45_check(gtd);

                CheckG31_10(gtd);

                CheckG7(gtd);

                //Проверка в графе 47 основы начисления для специфической ставки
                for (int i = 0; i < gtd.Goodys.Count; i++)
                {
                    // GTDGr47 and CheckG43 each receive one goods item. CheckG43 reaches the
                    // declaration again through the item's MainObject to read graph 24 and the
                    // movement direction.
                    GTDGr47(gtd.Goodys[i]);
                    //Проверка графы 43 
                    CheckG43(gtd.Goodys[i]);
                }

                //Проерка на заполнения стоимости переработки (графа 31, дополнительные характеристики товара)
                CheckProcedure21(gtd);
                CheckG47Units(gtd);

                //Проверка граф 39
                for (int i = 0; i < gtd.Goodys.Count; i++)
                {
                    // CheckG39 runs here for every main goods item and again for list goods in the
                    // next loop. The appendix 1 check runs only for import declarations with
                    // regime code "40", and it receives DateCalculate rather than the graph A
                    // date.
                    CheckG39(gtd.Goodys[i]);

                    if (gtd.Regime.Direction == Direction.Import && gtd.Regime.RegimeCode == "40")
                    {
                        CheckG31_app1(gtd.Goodys[i], gtd.DateCalculate);
                    }
                }

                //Проверка списочных товаров графы 39
                for (int i = 0; i < gtd.ListGoodys.Count; i++)
                {
                    // List goods live in ListGoodys, separately from Goodys, so CheckG39 is the
                    // only check that sees them. Its message then identifies them by total and
                    // element number.
                    CheckG39(gtd.ListGoodys[i]);
                }
            }
            else
            {
                throw new Exception(String.Format("FLK.flkGTD.Exec не поддерживает тип данных \"{0}\".",
                    obj.GetType().FullName));
            }

            // Result now holds only this run's findings, because it was cleared at the start of
            // the GTD branch.
            return Result;
        }

        /// <summary>
        /// Графа 31.1 Заполнение реквизита "Регистрационный номер ОИС" 
        /// </summary>
        /// <param name="gtd"></param>
        public void CheckIPORegistryNumber(GTD gtd)
        {
            // Selects goods whose restriction signs contain "I0110" and whose graph 31 IPO
            // registry number is null or empty. It adds one result per such goods item. The
            // anonymous pair of goods item and result is projected straight back to the result, so
            // only the FLKResult objects reach Result.
            if (!LocalFLKConfig.DT_31_001_Enabled) { return; }

            Result.AddRange(gtd.Goodys.Cast<GTDGoody>().Where(g => g.RestrictionSign_lorlavio.Contains("I0110") && string.IsNullOrEmpty(g.g31.GoodsGroupDescription.IPORegistryNumber)).Select(g =>
            new
            {
                g
                ,
                resultItem = new FLKResult
                {
                    Status = FLKStatus.Y
                    ,
                    ErrorType = FLKErrorType.M
                    ,
                    PlaceLocation = PlaceLocation.Mixed
                    ,
                    GraphName = "Графа 31.1"
                    ,
                    GoodyIndex = g.GoodyNum
                    ,
                    Description = "Не внесен в графу 31 Рег.№ ОИС"
                    ,
                    Box = Box.a33_selection
                }
            }
            ).Select(a => a.resultItem));
        }
        
        /// <summary>
        /// Проерка таблицы расходов
        /// </summary>
        /// <param name="gtd"></param>
        private void StoimistPererabotki(GTD gtd)
        {
            // Compares only goods whose G37_12 equals "4021". The processing costs of all graph 44
            // entries are summed and compared with StoimSyr from graph 31. Example: entries of 100
            // and 50 sum to 150; StoimSyr 150 passes and StoimSyr 140 adds a result. A goods item
            // with no graph 44 entries keeps the sum at 0 and always gets a result, even when
            // StoimSyr is also 0, because a zero sum alone triggers the message.
            if (!LocalFLKConfig.DT_44_009_Enabled) { return; }

            foreach (GTDGoody goody in gtd.Goodys)
            {
                if (goody.g37.G37_12 == "4021")
                {
                    decimal g31sum;
                    g31sum = 0;
                    // Any() guards the Sum call. Sum over an empty decimal sequence would also
                    // give 0, so the outcome is the same either way.
                    if (goody.g44.List.Any())
                    {
                        g31sum = goody.g44.List.Sum(s => s.ProcessingGoodsCost);
                    }

                    if (g31sum == decimal.Zero || goody.g31.StoimSyr != g31sum)
                    {
                        FLKResult f = new FLKResult();
                        f.Status = FLKStatus.Y;
                        f.ErrorType = FLKErrorType.O;
                        f.Description = String.Format("Товар №{0}. Сумма переработки в графе 44 - {1} отсутствует или не равна сумме переработки в графе 31 - {2}", goody.GoodyNum, g31sum, goody.g31.StoimSyr);
                        f.PlaceLocation = PlaceLocation.Paper;
                        f.GraphName = "ДТ";
                        f.GoodyIndex = goody.GoodyNum;
                        f.Box = Box.a44_10_processing_cost;
                        Result.Add(f);
                    }
                }
            }
        }

        private void CheckGoodyListExist(GTD gtd)
        {
            // Adds one declaration-level result when the graph A date is on or after the cutoff in
            // the code and the declaration is marked as filed with a list of goods. The
            // null-conditional operators make a null gtd fail both comparisons, so nothing is
            // added in that case instead of an exception.
            if (!LocalFLKConfig.DT_GoodsList_001_Enabled) { return; }

            if (gtd?.gA.Date >= new DateTime(2020, 2, 1) && gtd?.IsListGoodys == true)
            {
                FLKResult f = new FLKResult();
                f.Status = FLKStatus.Y;
                f.ErrorType = FLKErrorType.O;
                f.Description = "Подача ДТ со списком товаров отменена с 1 февраля 2020 года";
                f.PlaceLocation = PlaceLocation.Paper;
                f.GraphName = "ДТ - списки товаров";
                f.Box = Box.a05_goods_list;
                Result.Add(f);
            }
        }

        private void CheckDTS2(GTD gtd)
        {
            // No config flag gates this check. It applies only to import declarations in which at
            // least one goods item has graph 43 method code "6", "2" or "3". Otherwise the method
            // returns before any database work.
            if (gtd.Regime.Direction != BrokerDataClasses.Direction.Import)
                return;
            if (!gtd.Goodys.Any(s => s.g43.CodePlase == "6" || s.g43.CodePlase == "2" || s.g43.CodePlase == "3"))
                return;
            // Parameterised query that reads the Method column of DTS rows for this declaration.
            // The owner key is the declaration ID converted to a string. The command runs on the
            // connection exposed by Sector.Core.MSSQLUtils, synchronously within Exec.
            SqlCommand cmd = new SqlCommand(@" select Method from [dbo].[DTS] where OwnerID = @OwnerID", Sector.Core.MSSQLUtils.Connection);
            cmd.Parameters.AddWithValue("@OwnerID", gtd.ID.ToString());
            // These four values form the accepted set of Method values. A DTS row whose Method is
            // anything else is reported with the same text as a missing DTS2 form.
            const string DOP_3_1 = "2";
            const string DOP_3_2 = "3";
            const string DOP_6_1 = "61";
            const string DOP_6_2 = "62";

            using (SqlDataReader MySqlreader = cmd.ExecuteReader())
            {
                // When no rows match, the else branch adds one result. When rows exist, each row
                // with a non-null Method outside the accepted set adds its own result, so three
                // such rows give three identical findings. Rows with a null Method are ignored.
                if (MySqlreader.HasRows)
                {
                    string[] methodVariants = {DOP_3_1,DOP_3_2,DOP_6_1,DOP_6_2};
                    while (MySqlreader.Read())
                    {
                        if (MySqlreader["Method"] != DBNull.Value)
                        {
                            var s = MySqlreader["Method"].ToString();
                            if (!methodVariants.Contains(s))
                            {
                                FLKResult f1 = new FLKResult();
                                f1.Status = FLKStatus.O;
                                f1.ErrorType = FLKErrorType.O;
                                f1.Description = "Отсутствует ДТС2";
                                f1.PlaceLocation = PlaceLocation.Paper;
                                f1.GraphName = "ДТС2";
                                Result.Add(f1);
                            }
                        }
                    }
                }
                else
                {
                    FLKResult f = new FLKResult();
                    f.Status = FLKStatus.O;
                    f.ErrorType = FLKErrorType.O;
                    f.Description = "Отсутствует ДТС2";
                    f.PlaceLocation = PlaceLocation.Paper;
                    f.GraphName = "ДТС2";
                    Result.Add(f);
                }
            }


        }
        
        /// <summary>
        /// Per-goods check that Exec calls only for import regime "40". It fires when all three
        /// conditions hold: graph 31.1 lists more than one position, the goods code is in appendix
        /// 1 for the given date, and the positions describe more than one distinct product.
        /// Example: three positions, two identical and one with a different model, form 2 groups
        /// and add a result. Three identical positions form 1 group and add nothing.
        /// </summary>
        [FLKDescription("CheckG31_app1"
            , "Проверка графы 31 - Товар подпадает под действие приложения № 1"
            , "Товар подпадает под действие приложения № 1, не может быть более 1 товара в графе 31. для ИМ-40")]
        private void CheckG31_app1(GTDGoody goody, DateTime date)
        {
            if (!LocalFLKConfig.DT_31_011_Enabled) { return; }

            if (goody != null)
            {
                if (goody.g31 != null
                    && goody.g31.GoodsGroupDescription != null 
                    && goody.g31.GoodsGroupDescription.List != null 
                    && goody.g31.GoodsGroupDescription.List.Count > 1)
                {
                    // The appendix lookup runs only after the cheaper test on the list count has
                    // passed.
                    if (NonTarifRegulation.IsCodeInApp1(goody.g33, date))
                    {
                        int count = 0;
                        if (goody != null
                        && goody.g31 != null
                        && goody.g31.GoodsGroupDescription != null
                        && goody.g31.GoodsGroupDescription.List != null)
                        {
                            // Grouping by manufacturer, trade mark, goods mark, model and marking
                            // gives one group per distinct combination of these five fields. Two
                            // positions that differ only in some other field fall into the same
                            // group and count once.
                            count = goody.g31.GoodsGroupDescription.List
                                    .GroupBy(a=>new {a.Manufacturer, a.TradeMark, a.GoodsMark, a.GoodsModel, a.GoodsMarking })
                                    .Select(g => g.Key)
                                    .Count();
                        }
                        if (count > 1)
                        {
                            FLKResult f1 = new FLKResult();
                            f1.Status = FLKStatus.O;
                            f1.ErrorType = FLKErrorType.O;
                            f1.Description = string.Format("Товар №{0}  подпадает под действие приложения № 1, в графе 31.1 содержится более 1 товара", goody.GoodyNum);
                            f1.PlaceLocation = PlaceLocation.Paper;
                            f1.GraphName = "Графа 31.1";
                            f1.GoodyIndex = goody.GoodyNum;
                            f1.Box = Box.a31_1_desc_of_goods_prior_clarif;
                            Result.Add(f1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проверка графы 44 - Для процедуры ИМ40. В случае,если код ТНВЭД попадает под антидемпинговую, специальную или защитную пошлину
        ///                     и в графе 44 для этого товара нет документов с кодом 06011, 06013, 06014, 06017, 06018, 06999,
        ///                     выдавать сообщение: Возможно для товара требуется сертификат происхождения.
        /// </summary>
        /// <param name="gtd"></param>
        [FLKDescription("CheckG44_by_g47"
            , "Проверка графы 44"
            , "Для процедуры ИМ40. В случае,если код ТНВЭД попадает под антидемпинговую, специальную или защитную пошлину и в графе 44 для этого товара нет документов с кодом 06011, 06013, 06014, 06017, 06018, 06999, выдавать сообщение: Возможно для товара требуется сертификат происхождения.")]
        private void CheckG44_by_g47(GTD gtd)
        {
            // Runs for import regime "40" only. It loads trade remedy rate data for the graph A
            // date and the fixed identifier in the code. It then flags each goods item whose code
            // passes TradeRemedyRatesContext.Check and whose graph 44 holds none of the six listed
            // document codes. All() is true on an empty graph 44 list, so a flagged code with no
            // documents at all always gets the message.
            if (!LocalFLKConfig.DT_44_013_Enabled) { return; }

            //Проверка пощлин должна быть только для ИМ40
            if (gtd.Regime.Direction == Direction.Import && gtd.Regime.RegimeCode == "40")
            {
                TradeRemedyRatesContext.Load(gtd.gA.Date, new Guid("CB260BDC-9CC0-46CC-87B6-756EC8FC43F9"));

                string[] _codes = new string[] { "06011", "06013", "06014", "06017", "06018", "06999" };

                foreach (GTDGoody goody in gtd.Goodys)
                {
                    if (TradeRemedyRatesContext.Check(goody.g33))
                    {
                        if (goody.g44.List.All(s => !_codes.Contains(s.DocumentCode)))
                        {
                            FLKResult f = new FLKResult
                            {
                                Status = FLKStatus.O,
                                ErrorType = FLKErrorType.O,
                                Description = string.Format("Возможно для товара №{0} требуется сертификат происхождения", goody.GoodyNum),
                                PlaceLocation = PlaceLocation.Paper,
                                GraphName = "Графа B",
                                GoodyIndex = goody.GoodyNum,
                                Box = Box.a44_10_processing_cost
                            };
                            Result.Add(f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проверка графы В - Выдавать сообщение: Отключен авторасчет графы В.
        /// </summary>
        /// <param name="gtd"></param>
        [FLKDescription("CheckGB"
            , "Проверка графы В"
            , " Выдавать сообщение: Отключен авторасчет графы В.")]
        private void CheckGB(GTD gtd)
        {
            // Adds one declaration-level note whenever automatic calculation of graph B is
            // switched off. No other condition applies.
            if (!LocalFLKConfig.DT_B_001_Enabled) { return; }

            if (gtd.AutoCalcGB == false)
            {
                FLKResult f = new FLKResult
                {
                    Status = FLKStatus.O,
                    ErrorType = FLKErrorType.O,
                    Description = "Отключен авторасчет графы В.",
                    PlaceLocation = PlaceLocation.Paper,
                    GraphName = "Графа B",
                    Box = Box.b_isolated_referral_number
                };
                Result.Add(f);
            }
        }


        /// <summary>
        /// Проверка на актуальность кода ТНВЭД на выбранную дату в ДТ - Выдавать сообщение: Товар №... Код ТНВЭД не актуален на дату заполнения ДТ.
        /// </summary>
        /// <param name="gtd"></param>
        [FLKDescription("Checkg33"
            , "Проверка на актуальность кода ТНВЭД на выбранную дату в ДТ"
            , " Выдавать сообщение: Товар №... Код ТНВЭД не актуален на дату заполнения ДТ.")]
        private void Checkg33(GTD gtd)
        {
            // Fetches the dictionary registered under Typelist.NapravleniePerem for the graph A
            // date, casts it to sprTnved and looks up each goods code in it. Any goods item whose
            // code has no record on that date gets a result. The direct cast throws
            // InvalidCastException if the dictionary object is of another type.
            if (!LocalFLKConfig.DT_33_001_Enabled) { return; }

            sprTnved SprTnved = (sprTnved)AppData.Dictionarys.GetDictionary((int)Typelist.NapravleniePerem, gtd.gA.Date.Date);
            foreach (GTDGoody goody in gtd.Goodys)
            {
                if (SprTnved.GetTnvedRecByCode(goody.g33) == null)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.Y,
                        ErrorType = FLKErrorType.O,
                        Description = string.Format("Для товара {0} не корректна заполнена графа 33: Код ТНВЭД не актуален на дату заполнения ДТ", goody.GoodyNum),
                        PlaceLocation = PlaceLocation.Paper,
                        GraphName = "g33",
                        GoodyIndex = goody.GoodyNum,
                        Box = Box.a33_goods_code
                    };
                    Result.Add(f);
                }
            }
        }

        /// <summary>
        /// ФЛК на заполнение граф 35/38. Если вес не заполнен - выдавать сообщение.
        /// </summary>
        /// <param name="gtd"></param>
        [FLKDescription("CheckG35_38"
            , "ФЛК на заполнение граф 35/38"
            , "ФЛК на заполнение граф 35/38. Если вес не заполнен - выдавать сообщение.")]
        private void CheckG35_38(GTD gtd)
        {
            // Total goods items are skipped. The filter admits only items whose gross weight (g35)
            // or net weight (g38) is zero, and each flag then reports its own field. Example: g35
            // = 0 and g38 = 5 give one gross-weight result, while both zero give two results for
            // the same goods item. The flags are tested inside the loop, so with both flags off
            // the loop still runs but adds nothing.
            foreach (GTDGoody goody in gtd.Goodys.Where(s => !s.IsTotalGoody && (s.g35 == 0 || s.g38 == 0)))
            {
                if (LocalFLKConfig.DT_35_001_Enabled && goody.g35 == 0)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = string.Format("Для товара {0} не корректна заполнена графа 35: она должна быть больше 0", goody.GoodyNum)
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = ""
                        ,
                        GoodyIndex = goody.GoodyNum
                        ,
                        Box = Box.a35_goods_weight_gross
                    };
                    Result.Add(f);
                }
                if (LocalFLKConfig.DT_38_001_Enabled && goody.g38 == 0)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = String.Format("Для товара {0} не корректна заполнена графа 38: она должна быть больше 0", goody.GoodyNum)
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = ""
                        ,
                        GoodyIndex = goody.GoodyNum
                        ,
                        Box = Box.a38_goods_weight_net
                    };

                    Result.Add(f);
                }
            }

        }

        /// <summary>
        /// Проерка графы 43
        /// </summary>
        [FLKDescription("CheckG43"
            , "Проерка графы 43"
            , "Для товара {0} не корректна заполнена графа 43")]
        private void CheckG43(GTDGoody goody)
        {
            // Applies only when the declaration's graph 24 code is in GTDGoody._g24Codes. The
            // declaration is reached through MainObject, and the cast to GTD throws if MainObject
            // is another type. For import, an empty, "0" or "1" method in graph 43 is reported.
            // For export, only method "6" is accepted. Other directions are not checked.
            if (GTDGoody._g24Codes.Contains(((GTD)goody.MainObject).g24.Code))
            {
                if (((GTD)goody.MainObject).Regime.Direction == Direction.Import)
                {
                    // Example for import: CodePlase "1" or an empty string adds a result, while
                    // "2" passes. The flag is part of the same condition, so with DT_43_001 off
                    // nothing is reported for import.
                    if (LocalFLKConfig.DT_43_001_Enabled && (string.IsNullOrEmpty(goody.g43.CodePlase) || goody.g43.CodePlase == "1" || goody.g43.CodePlase == "0"))
                    {
                        FLKResult f = new FLKResult
                        {
                            Status = FLKStatus.O
                            ,
                            ErrorType = FLKErrorType.O
                            ,
                            Description = string.Format("Для товара {0} не корректна заполнена графа 43: если в 24 графе (первый подраздел) код равен 80, 81 или 82, то в графе 43 допустимы методы 2-6", goody.GoodyNum)
                            ,
                            PlaceLocation = PlaceLocation.Paper
                            ,
                            GraphName = ""
                            ,
                            GoodyIndex = goody.GoodyNum
                            ,
                            Box = Box.a43_selection
                        };
                        Result.Add(f);
                        return;
                    }
                }
                else if (((GTD)goody.MainObject).Regime.Direction == Direction.Export)
                {
                    if (LocalFLKConfig.DT_43_002_Enabled) 
                    {
                        // For export, any value other than exactly "6" is reported, including null
                        // and empty.
                        if (string.IsNullOrEmpty(goody.g43.CodePlase) || goody.g43.CodePlase != "6")
                        {
                            FLKResult f = new FLKResult
                            {
                                Status = FLKStatus.O
                                ,
                                ErrorType = FLKErrorType.O
                                ,
                                Description = string.Format("Для товара {0} не корректна заполнена графа 43: Для экспортной ДТ если в 24 графе (первый подраздел) код равен 80, 81 или 82, то в графе 43 допустим только метод 6", goody.GoodyNum)
                                ,
                                PlaceLocation = PlaceLocation.Paper
                                ,
                                GraphName = ""
                                ,
                                GoodyIndex = goody.GoodyNum
                                ,
                                Box = Box.a43_selection
                            };
                            Result.Add(f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проерка графы 39
        /// </summary>
        [FLKDescription("CheckG39"
            , "Проерка графы 39"
            , "Для товара {0} в графе 39 не заполнено поле \"остаток квоты для списания\"")]
        private void CheckG39(GTDGoody goody)
        {
            // Runs only if graph 39 has at least one of its first attributes: a non-zero OstUnit,
            // or a unit code or unit name that is not blank after trimming. When one is present
            // and Rest4Writeoff is zero, a result is added. Example: CodeUnit "  " with OstUnit 0
            // and no name skips the check. OstUnit 5 with Rest4Writeoff 0 adds a result.
            if(!LocalFLKConfig.DT_39_001_Enabled) { return; }

            //Это самые первые атрибуты графы 39
            if (goody.g39.OstUnit != 0 || 
                (goody.g39.CodeUnit != null && goody.g39.CodeUnit.Trim().Length>0) ||
                 (goody.g39.NameUnit != null && goody.g39.NameUnit.Trim().Length > 0)
                )
            {
                if (goody.g39.Rest4Writeoff == decimal.Zero)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = ""
                        ,
                        GoodyIndex = goody.GoodyNum
                        ,
                        Box = Box.a39_quota_charge_code
                    };
                    // List goods are identified by total and element numbers, shown for example as
                    // "3.2". Ordinary goods use GoodyNum alone.
                    if (goody.IsListGoodys)
                    {
                        f.Description = string.Format("Для списочного товара {0}.{1} в графе 39 не заполнено поле \"остаток квоты для списания\"",
                           goody.TotalGoodyNum, goody.ElGoodyNum);
                    }
                    else
                    {
                        f.Description = string.Format("Для товара {0} в графе 39 не заполнено поле \"остаток квоты для списания\"", goody.GoodyNum);
                    }
                    Result.Add(f);
                }
            }
        }

        /// <summary>
        /// Проверка графы 40 выполняется, если процедура 40 и предшествующая процедура 77 или 78.
        /// Проверяется заполнение таможенной стоимости,  массы нетто, количества товара в единице измерения, кода ТНВЭД на указанную дату.
        /// </summary>
		[FLKDescription("CheckG40"
            , "Проверка графы 40 выполняется, если процедура 40 и предшествующая процедура 77 или 78. Проверяется заполнение таможенной стоимости,  массы нетто, количества товара в единице измерения, кода ТНВЭД на указанную дату."
            , "Возможные сообщения проверки: Товар №{0} в графе 40 в строке №{1} не заполнена таможенная стоимость\r\nТовар №{0} в графе 40 в строке №{1} не заполнен графа \"масса нетто(гр. 38)\"\r\nТовар №{0} в графе 40 в строке №{1} не заполнен графа \"масса нетто\"\r\nТовар №{0} в графе 40 в строке №{1} вес нетто равень 0.\r\nТовар №{0} в графе 40 в строке №{1} нет количества товара в единице измерения\r\nТовар №{0} в графе 40 в строке №{1} код ТНВЭД {2}\r\nне найден в справонике на указзанную дату – {3}")]
        private void CheckG40(GTD gtd)
        {
            StringBuilder sb = new StringBuilder();

            // All the work sits inside one try block. Any exception, whether from a goods item, a
            // dictionary lookup or the validity query, stops the remaining graph 40 checks. It
            // becomes a single result quoting the exception message, and Exec then continues with
            // the next check.
            try
            {
                // DT_40_007 gates both parts of this method: the per-line field checks and the
                // code-validity check after them. Each per-line field check also needs its own
                // flag, numbered 001 to 006.
                if (LocalFLKConfig.DT_40_007_Enabled)
                {
                    

                    foreach (GTDGoody goody in gtd.Goodys)
                    {
                        // Only goods with procedure "40" in G37_1 and previous procedure "77" or
                        // "78" in G37_2 have their graph 40 lines checked. Within those goods,
                        // only lines that carry a TNVED code are examined.
                        if (goody.g37.G37_1 == "40")
                        {
                            if (goody.g37.G37_2 == "77" || goody.g37.G37_2 == "78")
                            {
                                if (goody.g40.List.Any(s => !string.IsNullOrEmpty(s.TNVEDCode)))
                                {
                                    foreach (DocG40 doc in goody.g40.List.Where(s => !string.IsNullOrEmpty(s.TNVEDCode)))
                                    {
                                        // Line numbers are 1-based positions in the goods item's
                                        // g40 list. They also serve as the key that matches graph
                                        // 47 items below. Example: the third line gives lineNum 3
                                        // and a prefix ending in "в строке №3 ".
                                        int lineNum = goody.g40.List.IndexOf(doc) + 1;
                                        string lineInfo = "Товар №" + goody.GoodyNum.ToString() + " в графе 40 в строке №" + lineNum.ToString() + " ";
                                        if (LocalFLKConfig.DT_40_001_Enabled)
                                        {
                                            if (doc.CustomsCost == 0)
                                            {
                                                FLKResult f = new FLKResult
                                                {
                                                    Status = FLKStatus.O
                                                    ,
                                                    ErrorType = FLKErrorType.O
                                                    ,
                                                    Description = lineInfo + "не заполнена таможенная стоимость"
                                                    ,
                                                    PlaceLocation = PlaceLocation.Paper
                                                    ,
                                                    GraphName = ""
                                                    ,
                                                    GoodyIndex = goody.GoodyNum
                                                    ,
                                                    Box = Box.a40_mark_appropriation
                                                };
                                                Result.Add(f);
                                            }
                                        }

                                        if (LocalFLKConfig.DT_40_002_Enabled)
                                        {
                                            if (doc.NetWeight == 0)
                                            {
                                                FLKResult f = new FLKResult
                                                {
                                                    Status = FLKStatus.O
                                                    ,
                                                    ErrorType = FLKErrorType.O
                                                    ,
                                                    Description = lineInfo + "не заполнен графа \"масса нетто(гр. 38)\""
                                                    ,
                                                    PlaceLocation = PlaceLocation.Paper
                                                    ,
                                                    GraphName = ""
                                                    ,
                                                    GoodyIndex = goody.GoodyNum
                                                    ,
                                                    Box = Box.a40_mark_appropriation
                                                };
                                                Result.Add(f);
                                            }
                                        }
                                        if (LocalFLKConfig.DT_40_003_Enabled)
                                        {
                                            if (doc.NetWeightQuantity == 0)
                                            {
                                                FLKResult f = new FLKResult
                                                {
                                                    Status = FLKStatus.O
                                                    ,
                                                    ErrorType = FLKErrorType.O
                                                    ,
                                                    Description = lineInfo + "не заполнен графа \"масса нетто\""
                                                    ,
                                                    PlaceLocation = PlaceLocation.Paper
                                                    ,
                                                    GraphName = ""
                                                    ,
                                                    GoodyIndex = goody.GoodyNum
                                                    ,
                                                    Box = Box.a40_mark_appropriation
                                                };
                                                Result.Add(f);
                                            }
                                        }

                                        if (LocalFLKConfig.DT_40_004_Enabled)
                                        {
                                            // A missing document date matters only for lines
                                            // marked as calculatable. An unset date is detected by
                                            // comparing it with DateTime.MinValue, as in the other
                                            // date checks of this class.
                                            if (doc.IsCalculatable && doc.DocDate == DateTime.MinValue)
                                            {
                                                FLKResult f = new FLKResult
                                                {
                                                    Status = FLKStatus.O
                                                    ,
                                                    ErrorType = FLKErrorType.O
                                                    ,
                                                    Description = lineInfo + "не заполнена дата документа (она необходима для расчета гр 47, так как документ отмечен для расчета)"
                                                    ,
                                                    PlaceLocation = PlaceLocation.Paper
                                                    ,
                                                    GraphName = ""
                                                    ,
                                                    GoodyIndex = goody.GoodyNum
                                                    ,
                                                    Box = Box.a40_mark_appropriation
                                                };
                                                Result.Add(f);
                                            }
                                        }

                                        //Здесь так же проверка графы 47, так как она зависит от данныз графы 40
                                        var g47 = goody.g47.List.FirstOrDefault(s => s.LineNumber == lineNum
                                        && s.PaymentType == PaymentType.AduavnayaPoshlina
                                        && s.RateSpec != 0);
                                        if (g47 != null)
                                        {
                                            //Если единица измерения квота в киллограмах - используетя вес для часчета таможенной стоимости
                                            if (g47.RateTNVEDQualifierName2.ToLower() == "кг")
                                            {
                                                if (LocalFLKConfig.DT_40_005_Enabled)
                                                {
                                                    if (doc.NetWeightQuantity == 0)
                                                    {
                                                        FLKResult f = new FLKResult
                                                        {
                                                            Status = FLKStatus.O
                                                            ,
                                                            ErrorType = FLKErrorType.O
                                                            ,
                                                            Description = lineInfo + "вес нетто равень 0."
                                                            ,
                                                            PlaceLocation = PlaceLocation.Paper
                                                            ,
                                                            GraphName = ""
                                                            ,
                                                            GoodyIndex = goody.GoodyNum
                                                            ,
                                                            Box = Box.a40_mark_appropriation
                                                        };
                                                        Result.Add(f);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (LocalFLKConfig.DT_40_006_Enabled)
                                                {
                                                    if (doc.SupplementaryGoodsQuantity.QuantityGoods == 0)
                                                    {
                                                        FLKResult f = new FLKResult
                                                        {
                                                            Status = FLKStatus.O
                                                            ,
                                                            ErrorType = FLKErrorType.O
                                                            ,
                                                            Description = lineInfo + "нет количества товара в единице измерения"
                                                            ,
                                                            PlaceLocation = PlaceLocation.Paper
                                                            ,
                                                            GraphName = ""
                                                            ,
                                                            GoodyIndex = goody.GoodyNum
                                                            ,
                                                            Box = Box.a40_mark_appropriation
                                                        };
                                                        Result.Add(f);
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }

                    if (LocalFLKConfig.DT_40_007_Enabled)
                    {
                        //Код ТНВЭД
                        if (gtd.Goodys.SelectMany(a => a.g40.List).Any(a => !string.IsNullOrWhiteSpace(a.TNVEDCode)))
                        {
                            // находим последнюю дату документа группы товаров, но не позже даты подачи ДТ.
                            DateTime maxDate = gtd.Goodys.Where(a => a.g40.List.Count > 0).Max(a => a.g40.List.Max(x => x.DocDate));
                            if (maxDate > gtd.gA.Date)
                            {
                                maxDate = gtd.gA.Date;
                            }
                            sprTnved SprTnved = (sprTnved)AppData.Dictionarys.GetDictionary((int)Typelist.NapravleniePerem, maxDate);
                            // Так как получение даты валидности кода ТНВЭД затратная операция, то в словарь запишем даты документа и код ТНВЭД в качестве ключа 
                            // далее по ключу мы сможем получить необходимый документ из другого словаря и сформировать ошибку
                            Dictionary<(DateTime, string), List<DocG40>> dictGoodyWithDate =
                                                                gtd.Goodys.SelectMany(a => a.g40.List)
                                                                .Where(s => !string.IsNullOrEmpty(s.TNVEDCode) && s.DocDate != DateTime.MinValue)
                                                                        .GroupBy(a => (a.DocDate, a.TNVEDCode))
                                                                        .Distinct()
                                                                        .ToDictionary(a => a.Key, b => b.ToList());

                            //Проверка на актуальность кода ТНВЭД
                            List<(DateTime, string)> tnvedKeyList = dictGoodyWithDate.Keys.ToList();
                            // All pairs are passed to GetDictTnvedCodesValidOnDate in one call,
                            // and it returns a validity flag for each pair. Only pairs flagged
                            // false are reported.
                            foreach (var item in SprTnved
                                            .GetDictTnvedCodesValidOnDate(tnvedKeyList)
                                            .Where(a => !a.Value))
                            {
                                if (dictGoodyWithDate.TryGetValue(item.Key, out List<DocG40> list))
                                {
                                    foreach (var tnved in list)
                                    {
                                        // Each line is mapped back to its goods item through
                                        // MainObject to get the goods number and the 1-based line
                                        // position. A line whose owner is not a GTDGoody is
                                        // skipped without a result.
                                        if (((SaveObject)tnved)?.MainObject is GTDGoody goody)
                                        {
                                            string line = String.Format("Товар №{0} в графе 40 в строке №{1}", goody.GoodyNum, goody.g40.List.IndexOf(tnved) + 1);
                                            var f = new FLKResult
                                            {
                                                ErrorType = FLKErrorType.O
                                                ,
                                                PlaceLocation = PlaceLocation.Paper
                                                ,
                                                Description = line + " код ТНВЭД " + tnved.TNVEDCode + " не найден в справочнике на указанную дату - " + tnved.DocDate.ToShortDateString()
                                                ,
                                                Status = FLKStatus.O
                                                ,
                                                GoodyIndex = goody.GoodyNum
                                                ,
                                                Box = Box.a40_mark_appropriation
                                            };
                                            Result.Add(f);
                                        }

                                    }
                                }

                            }


                        }
                    }                
                }
            }
            catch (Exception ex)
            {
                // The catch result carries no goods index, because the item that failed is not
                // known at this point.
                FLKResult f = new FLKResult
                {
                    ErrorType = FLKErrorType.O
                                                        ,
                    PlaceLocation = PlaceLocation.Paper
                                                        ,
                    Description = "Не удалось выполнить проверку G40TNVED - ошибка: " + ex.Message
                                                        ,
                    Status = FLKStatus.O
                                                        ,
                    Box = Box.a40_mark_appropriation
                };
                Result.Add(f);
            }

            // Forces a full garbage collection at the end of every call, after the try and catch
            // blocks, so every Exec pays this cost once.
            GC.Collect();
        }


        /// <summary>
        /// Проерка на заполнение граф 42 и 45
        /// </summary>
        [FLKDescription("Goodys_g42_g45_check"
            , "Проерка на заполнение граф 42 и 45"
            , "Возможные сообщения:\r\n"
            + " Внимание. Графа 42 равна 0 для товара {0}\r\n" +
            "Внимание. Графа 45 равна 0 для товара {0}\r\n" +
            "Внимание. Графа 42 равна 0 для товара {0}.{1}\r\n" +
            "Внимание. Графа 45 равна 0 для товара {0}.{1}")]
        private void Goodys_g42_g45_check(GTD gtd)
        {
            // Free-zone mode is true for import declarations whose regime code is one of these
            // four. It affects only the graph 45 checks below, not the graph 42 check.
            string[] tmoFreezones = { "70", "90", "93", "94" };

            bool isFreezons = gtd.Regime.Direction == Direction.Import && tmoFreezones.Contains(gtd.Regime.RegimeCode);

            foreach (GTDGoody goody in gtd.Goodys)
            {
                // Graph 42 must be non-zero for every goods item that is not a total item. This
                // test is gated by DT_42_001.
                if (LocalFLKConfig.DT_42_001_Enabled && !goody.IsTotalGoody && goody.g42.Count == decimal.Zero)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O,
                        ErrorType = FLKErrorType.O,
                        PlaceLocation = PlaceLocation.Paper,
                        GraphName = "",
                        GoodyIndex = goody.GoodyNum,
                        Box = Box.a042_G042
                    };
                    f.Description = "Внимание. Графа 42 равна 0 для товара " + goody.GoodyNum.ToString();
                    Result.Add(f);
                }

                // A zero graph 45 is reported only outside free-zone mode. The else branch runs
                // when graph 45 is non-zero or the declaration is in free-zone mode. There, goods
                // that IsIMP70_90_93_94_ClearG45 selects but whose Is_g45_clear is false get the
                // message that graph 45 must not be filled. Example: import regime "70" with graph
                // 45 = 0 skips the first message and goes to the else branch.
                if (goody.g45 == decimal.Zero && !isFreezons)
                {
                    if (LocalFLKConfig.DT_45_002_Enabled)
                    {
                        FLKResult f = new FLKResult
                        {
                            Status = FLKStatus.O,
                            ErrorType = FLKErrorType.O,
                            Description = "Внимание. Графа 45 равна 0 для товара " + goody.GoodyNum.ToString(),
                            PlaceLocation = PlaceLocation.Paper,
                            GraphName = "",
                            GoodyIndex = goody.GoodyNum,
                            Box = Box.a45_total_cust_cost
                        };
                        Result.Add(f);
                    }
                }
                else
                {
                    // проверим - есть ли в списке наши режимы
                    if (goody.IsIMP70_90_93_94_ClearG45() && !goody.Is_g45_clear && LocalFLKConfig.DT_45_001_Enabled)
                    {
                        FLKResult f = new FLKResult
                        {
                            Status = FLKStatus.O,
                            ErrorType = FLKErrorType.O,
                            Description = "В ДТ не должна заполняться графа 45 (таможенная стоимость). ДТС не формируется." +
                            "Для товара " + goody.GoodyNum.ToString(),
                            PlaceLocation = PlaceLocation.Paper,
                            GraphName = "",
                            GoodyIndex = goody.GoodyNum,
                            Box = Box.a45_total_cust_cost
                        };
                        Result.Add(f);
                    }
                }
            }
        }

        /// <summary>
        /// Проверка преференций
        /// </summary>
        [FLKDescription("CheckPref"
            , "Проверка преференций"
            , "Возможные сообщения:\r\nВнимание. Не соблюдается условие прямой поставки для товара {0}\r\nВнимание. Не соблюдается условие прямой поставки для товара {0}\r\nВнимание. Для товара {0} отсутствует сертификат EAV")]
        private void CheckPref(GTD gtd)
        {
            // Each goods item passes through two independent groups of tests. The first is a rate
            // check for origin "VN" without the VTO sign. The second covers direct delivery and
            // the certificate for preference "ВТ" with coefficient -1.
            foreach (GTDGoody goody in gtd.Goodys)
            {
                if (LocalFLKConfig.DT_36_001_Enabled)
                {
                    // Flags origin "VN" with preference "ВТ" in graph 36 when the selected duty's
                    // child preference is not "ВТ". The "ВТ" literal is written in Cyrillic
                    // letters, while "VN" is Latin, so each must stay in its own alphabet. A null
                    // SelectedDuty or ChildPref yields null, which differs from "ВТ", so that case
                    // is reported too.
                    if (!gtd.VTO_sign)
                    {
                        if (goody.g34.Code.ToUpper() == "VN")
                        {
                            if (goody.g36.Duty.Code.ToUpper() == "ВТ") //Преференция в графе 36
                            {
                                if (goody.SelectedDuty?.ChildPref?.ToUpper() != "ВТ")  // С учетом гармонизции кодов
                                {
                                    FLKResult f = new FLKResult
                                    {
                                        Status = FLKStatus.O
                                        ,
                                        ErrorType = FLKErrorType.O
                                        ,
                                        Description = String.Format("К товару №{0} применяется ставка ЕТТ, преференция ВТ не корректна", goody.GoodyNum)
                                        ,
                                        PlaceLocation = PlaceLocation.Paper
                                        ,
                                        GraphName = ""
                                        ,
                                        GoodyIndex = goody.GoodyNum
                                        ,
                                        Box = Box.a33_selection
                                    };
                                    Result.Add(f);
                                }
                            }
                        }
                    }
                }

                // For preference "ВТ" with Koef -1, three separate checks may each add a result:
                // dispatch country (graph 15) not "VN", origin country (graph 34) not "VN", and no
                // graph 44 document "06018". The two country checks produce identical text, so one
                // goods item can show the same message twice.
                if (goody.g36.Duty.Code.ToUpper() == "ВТ" && goody.g36.Duty.Koef == -1)
                {
                    if (LocalFLKConfig.DT_36_003_Enabled)
                    {
                        if (gtd.g15.Code.ToUpper() != "VN") //Проверка кода страны отправления
                        {
                            FLKResult f = new FLKResult
                            {
                                Status = FLKStatus.O,
                                ErrorType = FLKErrorType.O,
                                Description = "Внимание. Не соблюдается условие прямой поставки для товара " + goody.GoodyNum.ToString(),
                                PlaceLocation = PlaceLocation.Paper,
                                GraphName = "",
                                GoodyIndex = goody.GoodyNum,
                                Box = Box.a33_selection
                            }; 
                            Result.Add(f);
                        }
                    }

                    if (LocalFLKConfig.DT_36_004_Enabled)
                    {
                        if (goody.g34.Code.ToUpper() != "VN")//Проверка кода страны происхождения
                        {
                            FLKResult f = new FLKResult
                            {
                                Status = FLKStatus.O,
                                ErrorType = FLKErrorType.O,
                                Description = "Внимание. Не соблюдается условие прямой поставки для товара " + goody.GoodyNum.ToString(),
                                PlaceLocation = PlaceLocation.Paper,
                                GraphName = "",
                                GoodyIndex = goody.GoodyNum,
                                Box = Box.a33_selection
                            };
                            Result.Add(f);
                        }
                    }

                    if (LocalFLKConfig.DT_44_001_Enabled)
                    {
                        if (goody.g44.List.All(s => s.DocumentCode != "06018"))
                        {
                            FLKResult f = new FLKResult
                            {
                                Status = FLKStatus.O,
                                ErrorType = FLKErrorType.O,
                                Description = "Внимание. Для товара " + goody.GoodyNum.ToString() + " отсутствует сертификат EAV",
                                PlaceLocation = PlaceLocation.Paper,
                                GraphName = "",
                                GoodyIndex = goody.GoodyNum,
                                Box = Box.a33_selection
                            };
                            Result.Add(f);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Проверка графы 47 - Ставка сбора (осн.{0} доп.{1}) для ({2}) не актуальна на дату в графе «А».
        ///                     Внимание. В графе 47 основа начисления на товаре {0} скорректирована вручную (Основа заполненная вручную имеет красный фон в графе 47)
        ///                     Внимание. Код ТН ВЭД не входит в список товаров, к которым применяются пониженные ставки пошлин. Товар {0}
        /// </summary>
		[FLKDescription("CheckG47"
            , "Проверка графы 47"
            , "Возможные сообщения:\r\n" +
              "Ставка сбора (осн.{0} доп.{1}) для ({2}) не актуальна на дату в графе «А».\r\n" +
              "Внимание. В графе 47 основа начисления на товаре {0} скорректирована вручную (Основа заполненная вручную имеет красный фон в графе 47)\r\n" +
              "Внимание. Код ТН ВЭД не входит в список товаров, к которым применяются пониженные ставки пошлин. Товар {0}")]
        private void CheckG47(GTD gtd)
        {
            // A disabled graph 47 auto-calculation adds one note with no flag check. The note is
            // attached to goods number 1.
            if (gtd.AutoCalcG47 == false)
            {
                FLKResult f1 = new FLKResult
                {
                    Status = FLKStatus.O,
                    ErrorType = FLKErrorType.O,
                    Description = "Отключен авторасчет 47-й графы, проверьте данные",
                    PlaceLocation = PlaceLocation.Paper,
                    GraphName = "",
                    GoodyIndex = 1,
                    Box = Box.a47_calc_name
                };
                Result.Add(f1);
            }

            // onlyFirstGoody limits the fee-rate comparison to at most one result per declaration.
            // Once a mismatch is found it turns false, and the comparison is skipped for all
            // remaining goods. The fee method flag is always read from the first goods item,
            // whichever item is being checked.
            bool onlyFirstGoody = true;
            //проверки на товарах
            foreach (GTDGoody goody in gtd.Goodys)
            {
                if (LocalFLKConfig.DT_47_007_Enabled)
                {
                    if (onlyFirstGoody)
                    {
                        if (gtd.Goodys[0].SelectedSborMethod == 1)
                        {
                            // Compares each calculated fee item whose payment mode is not in
                            // sprG47.peniarray against the rate selected for the goods code,
                            // origin and graph A date. SborDop is compared with TaxSpecific and
                            // SborOsn with TaxAdvalor. Example: stored values of 0.2 basic and 5
                            // extra against a rate of 0.2 and 6 give a mismatch.
                            foreach (G47Item item1 in goody.g47.List.Where(s => s.PaymentType == PaymentType.Fee
                                                && s.ItemType == G47ItemType.RaschetItem && !sprG47.peniarray.Contains(s.PaymentModeCode)))
                            {
                                int osn = 0;
                                //Ставка                        
                                RateInfo ri = Rates.SelectRate(RateType.SBOR, goody.GoodyNum, goody.g33, gtd.gA.Date, Guid.Empty,
                                    goody.g34.Code, ref osn, goody);

                                if (ri != null)
                                {
                                    // The comparison happens only when a rate was found and its
                                    // currency ID exists in the currency dictionary. Otherwise the
                                    // fee item is passed over silently.
                                    if (((sprCurrency)AppData.Dictionarys.GetDictionary((int)Typelist.Valul)).GetCurrencyByID(ri.TaxCurrencyID) != null)
                                    {
                                        if (item1.SborDop != ri.TaxSpecific ||
                                                item1.SborOsn != ri.TaxAdvalor)
                                        {
                                            FLKResult f = new FLKResult
                                            {
                                                Status = FLKStatus.O,
                                                ErrorType = FLKErrorType.O,
                                                Description = String.Format("Ставка сбора (осн.${0} доп.{1}) для ({2}) не актуальна на дату в графе «А».",
                                                    item1.SborOsn, item1.SborDop, item1.PaymentModeCode),
                                                PlaceLocation = PlaceLocation.Paper,
                                                GraphName = "",
                                                GoodyIndex = goody.GoodyNum,
                                                Box = Box.a47_calc_name
                                            };
                                            Result.Add(f);
                                            onlyFirstGoody = false;
                                            // break leaves only the fee item loop. The outer loop
                                            // continues with the remaining checks for this goods
                                            // item and the later ones, but onlyFirstGoody now
                                            // keeps the fee comparison off.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Adds one result per goods item that has at least one graph 47 item with a
                // manually entered base.
                if (LocalFLKConfig.DT_47_001_Enabled)
                {
                    //Ручной режим - пользователь ввел сам базу
                    if (goody.g47.List.Any(s => s.TaxBaseIsManualModeOn))        
                    {
                        FLKResult f2 = new FLKResult
                        {
                            Status = FLKStatus.O,
                            ErrorType = FLKErrorType.O,
                            Description = "Внимание. В графе 47 основа начисления на товаре " + goody.GoodyNum.ToString() + " скорректирована вручную (Основа заполненная вручную имеет красный фон в графе 47)",
                            PlaceLocation = PlaceLocation.Paper,
                            GraphName = "",
                            GoodyIndex = goody.GoodyNum,
                            Box = Box.a47_calc_name
                        };
                        Result.Add(f2);
                    }
                }

                if (LocalFLKConfig.DT_33_003_Enabled)
                {
                    // The VTO support check runs only when the declaration has the VTO sign and
                    // El_IsMakingBuhReportElCopy is false. Goods for which IsSupportVTO returns
                    // false are reported.
                    if (gtd.VTO_sign && !gtd.El_IsMakingBuhReportElCopy)
                    {
                        //Проверка ВТО           
                        if (!goody.IsSupportVTO())
                        {
                            FLKResult f3 = new FLKResult
                            {
                                Status = FLKStatus.O,
                                ErrorType = FLKErrorType.O,
                                Description = "Внимание. Код ТН ВЭД не входит в список товаров, к которым применяются пониженные ставки пошлин. Товар " + goody.GoodyNum.ToString(),
                                PlaceLocation = PlaceLocation.Paper,
                                GraphName = "",
                                GoodyIndex = goody.GoodyNum,
                                Box = Box.a33_goods_code
                            };
                            Result.Add(f3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проерка графы 44
        /// </summary>
		[FLKDescription("CheckG44"
            , "Проерка графы 44"
            , "")]
        private void CheckG44(GTD gtd)
        {
            // The presentation-sign check applies from the cutoff date in the code onward. A goods
            // item gets one result if any graph 44 document meets all four conditions:
            // PriznacDocNum is 0, the code is non-null, the code is outside the codes field and it
            // does not start with "07". Example: "10011" with sign 0 passes, a "07…" code with
            // sign 0 passes, and any other code with sign 0 is reported.
            if (LocalFLKConfig.DT_44_010_Enabled)
            {
                DateTime currentDate = gtd.gA.Date;

                if (currentDate.Date >= new DateTime(2015, 7, 1))
                {
                    foreach (GTDGoody goody in gtd.Goodys)
                    {
                        if (goody.g44.List.Any(s => s.PriznacDocNum == 0 && s.DocumentCode != null && !codes.Contains(s.DocumentCode) && !s.DocumentCode.StartsWith("07")))
                        {
                            FLKResult f = new FLKResult
                            {
                                Status = FLKStatus.Y,
                                ErrorType = FLKErrorType.O,
                                Description = String.Format("Для товара {0} не заполнен \"Признак представления документа\" в графе 44", goody.GoodyNum),
                                PlaceLocation = PlaceLocation.Paper,
                                GraphName = "",
                                GoodyIndex = goody.GoodyNum,
                                Box = Box.a44_10_processing_cost
                            };
                            Result.Add(f);
                        }
                    }
                }
            }

            // For import regime "40", the trade remedy data is loaded and two document
            // requirements are checked per goods item. Code "01242" is required for goods passing
            // TradeRemedyRatesContext.Check. Code "10014" is required for goods with previous
            // procedure "21" and a positive processing cost.
            if (gtd.Regime.Direction == Direction.Import && gtd.Regime.RegimeCode == "40")
            {
                TradeRemedyRatesContext.Load(gtd.gA.Date, new Guid("CB260BDC-9CC0-46CC-87B6-756EC8FC43F9"));

                #region Проверки только для Астаны-1

                foreach (GTDGoody goody in gtd.Goodys)
                {
                    if (LocalFLKConfig.DT_44_014_Enabled)
                    {
                        if (TradeRemedyRatesContext.Check(goody.g33))
                        {
                            if (goody.g44.List.All(s => s.DocumentCode != "01242"))
                            {
                                FLKResult f = new FLKResult
                                {
                                    Status = FLKStatus.O,
                                    ErrorType = FLKErrorType.O,
                                    Description = String.Format("Внимание. Для товара {0} в гр. 44 не заполнен код 01242 - ДОКУМЕНТЫ, ПОДТВЕРЖДАЮЩИЕ СВЕДЕНИЯ О ПРОИЗВОДИТЕЛЕ ТОВАРОВ, ДЛЯ ЦЕЛЕЙ КОНТРОЛЯ ЗА ПРИМЕНЕНИЕМ СПЕЦИАЛЬНЫХ ЗАЩИТНЫХ, АНТИДЕМПИНГОВЫХ И КОМПЕНСАЦИОННЫХ МЕР", goody.GoodyNum),
                                    PlaceLocation = PlaceLocation.Paper,
                                    GraphName = "графа 44 (только для АСТАНЫ-1)",
                                    GoodyIndex = goody.GoodyNum,
                                    Box = Box.a44_10_processing_cost
                                };
                                Result.Add(f);
                            }
                        }
                    }
                    if (LocalFLKConfig.DT_44_003_Enabled)
                    {
                        if (goody.g37.G37_2 == "21" && goody.g31.StoimSyr > 0)
                        {
                            if (goody.g44.List.All(s => s.DocumentCode != "10014"))
                            {
                                FLKResult f = new FLKResult
                                {
                                    Status = FLKStatus.O,
                                    ErrorType = FLKErrorType.O,
                                    Description = String.Format("Внимание. Для товара {0} в гр. 44 не заполнен документ с кодом 10014", goody.GoodyNum),
                                    PlaceLocation = PlaceLocation.Paper,
                                    GraphName = "графа 44",
                                    GoodyIndex = goody.GoodyNum,
                                    Box = Box.a44_10_processing_cost
                                };
                                Result.Add(f);
                            }
                        }
                    }
                }

                #endregion

            }

            // Shared list of acceptable conformity documents for the two restriction-sign checks
            // below. Goods with sign "D0110" need one of these codes, and goods with sign "D0129"
            // may use "08999" instead.
            List<string> documentCodes = new List<string> { "01401", "01402", "01403", "01404", "01405", "01406", "01407", "01408" };

            if (LocalFLKConfig.DT_44_004_Enabled)
            {
                foreach (GTDGoody goody in gtd.Goodys)
                {
                    if (goody.RestrictionSign_lorlavio.Contains("D0110"))
                    {
                        if (!goody.g44.List.Any(s => documentCodes.Contains(s.DocumentCode)))
                        {
                            FLKResult f = new FLKResult
                            {
                                Status = FLKStatus.O,
                                ErrorType = FLKErrorType.O,
                                Description = String.Format("Требуется документ об оценке соответствия для товара №{0}", goody.GoodyNum),
                                PlaceLocation = PlaceLocation.Paper,
                                GraphName = "графа 44 (только для АСТАНЫ-1)",
                                GoodyIndex = goody.GoodyNum,
                                Box = Box.a44_10_processing_cost
                            };
                            Result.Add(f);
                        }
                    }
                }
            }

            if (LocalFLKConfig.DT_44_005_Enabled)
            {
                foreach (GTDGoody goody in gtd.Goodys)
                {
                    if (goody.RestrictionSign_lorlavio.Contains("D0129"))
                    {
                        bool any = goody.g44.List.Any(s => documentCodes.Contains(s.DocumentCode));
                        // The result is added only when the goods item has neither one of the
                        // listed conformity documents nor a "08999" document.
                        if (!goody.g44.List.Any(s => s.DocumentCode == "08999") && !any)
                        {
                            FLKResult f = new FLKResult
                            {
                                Status = FLKStatus.O,
                                ErrorType = FLKErrorType.O,
                                Description = String.Format("Требуется документ об оценке соответствия для товара №{0}", goody.GoodyNum),
                                PlaceLocation = PlaceLocation.Paper,
                                GraphName = "графа 44 (только для АСТАНЫ-1)",
                                GoodyIndex = goody.GoodyNum,
                                Box = Box.a44_10_processing_cost
                            };
                            Result.Add(f);
                        }
                    }
                }
            }

            // Converts the graph 22 total to US dollars before comparing it with 50000. For a
            // non-USD currency, the amount is multiplied by that currency's RateForEd and divided
            // by the USD RateForEd from the declaration's currency list. Example: 1000 at rate 100
            // with a USD rate of 80 gives 1000 * 100 / 80 = 1250. A currency missing from the list
            // makes the product 0. A missing USD rate makes the whole quotient null, which ??
            // turns into -1, so neither case reaches the threshold.
            try
            {
                decimal count;
                count = 0;
                if (gtd.g22.Currency.Code?.ToUpper() == "USD")
                {
                    count = gtd.g22.Count;
                }
                else
                {
                    count = gtd.g22.Count * (gtd.CurrencyList.List.FirstOrDefault(s => s.Code == gtd.g22.Currency.Code)?.RateForEd ?? decimal.Zero) /
                        (gtd.CurrencyList.List.FirstOrDefault(s => String.Equals(s.Code, "USD", StringComparison.OrdinalIgnoreCase))?.RateForEd) ?? decimal.MinusOne;
                }

                // Above the threshold, and unless the graph 24 code is "080", "081" or "082",
                // every goods item must have graph 44 documents starting with "03031" and "03011".
                // Each missing document kind adds its own result.
                if (count >= 50000)
                {
                    if (!(new string[] { "080", "081", "082" }.Contains(gtd.g24.Code)))
                    {
                        foreach (GTDGoody goody in gtd.Goodys)
                        {
                            //Код 03031
                            if (LocalFLKConfig.DT_44_006_Enabled)
                            {
                                // StartsWith is called on every document code. An exception here,
                                // or a DivideByZeroException from a zero USD rate above, is caught
                                // by the empty catch. That ends this block without a result, while
                                // the later graph 44 checks still run.
                                if (!goody.g44.List.Any(s => s.DocumentCode.StartsWith("03031")))
                                {
                                    FLKResult f = new FLKResult
                                    {
                                        Status = FLKStatus.O
                                        ,
                                        ErrorType = FLKErrorType.O
                                        ,
                                        Description = String.Format("Не заполнены № документов для кодов 03031 для товара №{0}", goody.GoodyNum)
                                        ,
                                        PlaceLocation = PlaceLocation.Paper
                                        ,
                                        GraphName = "графа 44"
                                        ,
                                        GoodyIndex = goody.GoodyNum
                                        ,
                                        Box = Box.a44_10_processing_cost
                                    };
                                    Result.Add(f);
                                }
                            }
                            if (LocalFLKConfig.DT_44_007_Enabled)
                            {
                                if (!goody.g44.List.Any(s => s.DocumentCode.StartsWith("03011")))
                                {
                                    FLKResult f = new FLKResult
                                    {
                                        Status = FLKStatus.O
                                        ,
                                        ErrorType = FLKErrorType.O
                                        ,
                                        Description = String.Format("Не заполнены № документов для кодов 03011 для товара №{0}", goody.GoodyNum)
                                        ,
                                        PlaceLocation = PlaceLocation.Paper
                                        ,
                                        GraphName = "графа 44"
                                        ,
                                        GoodyIndex = goody.GoodyNum
                                        ,
                                        Box = Box.a44_10_processing_cost
                                    };
                                    Result.Add(f);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            if (LocalFLKConfig.DT_44_008_Enabled)
            {
                foreach (GTDGoody goody in gtd.Goodys)
                {
                    // Each graph 44 document whose end date is set and earlier than the graph A
                    // date gets its own result. Documents without an end date are skipped.
                    foreach (G44_Data data in goody.g44.List.Where(s => s.DocumentEndDate != DateTime.MinValue && s.DocumentEndDate < gtd.gA.Date))
                    {
                        FLKResult f = new FLKResult
                        {
                            Status = FLKStatus.O
                            ,
                            ErrorType = FLKErrorType.O
                            ,
                            Description = String.Format("Дата окончания действия документа №{0} просрочена для товара №{1}", data.DocumentCode, goody.GoodyNum)
                            ,
                            PlaceLocation = PlaceLocation.Paper
                            ,
                            GraphName = "графа 44"
                            ,
                            GoodyIndex = goody.GoodyNum
                            ,
                            Box = Box.a44_10_processing_cost
                        };
                        Result.Add(f);
                    }
                }
            }

            if (LocalFLKConfig.DT_20_001_Enabled)
            {
                // Graph 20 must be empty unless at least one goods item has a graph 44 document
                // "03011". The result is declaration-level and carries no goods index.
                if (!gtd.Goodys.Any(x => x.g44.List.Any(s => s.DocumentCode == "03011")) && !string.IsNullOrEmpty(gtd.g20.Code))
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.Y
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = "Графа 20 не должна заполняться"
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = "графа 44"
                        ,
                        Box = Box.a20_delivery_conditions
                    };
                    Result.Add(f);
                }
            }
        }

        /// <summary>
        /// Проверка на допустимое количество товаров в ДТ - Графа 5. Количество товаров декларации не может быть больше 999 шт.
        /// </summary>
        [FLKDescription("GTDGoodyCounts"
            , "Проверка на допустимое количество товаров в ДТ"
            , "Графа 5. Количество товаров декларации не может быть больше 999 шт.")]
        private void GTDGoodyCounts(GTD gtd)
        {
            if (!LocalFLKConfig.DT_05_001_Enabled) { return; }

            // Compares the declaration's GoodyCount with 999: exactly 999 passes and 1000 fails.
            if (gtd.GoodyCount > 999)
            {
                FLKResult f = new FLKResult
                {
                    Status = FLKStatus.Y
                    ,
                    ErrorType = FLKErrorType.O
                    ,
                    Description = String.Format("Графа 5. Количество товаров декларации не может быть больше 999 шт.")
                    ,
                    PlaceLocation = PlaceLocation.Paper
                    ,
                    GraphName = "Графа 5"
                    ,
                    Box = Box.a05_goods_list
                };
                Result.Add(f);
            }
        }

        /// <summary>
        /// Проверка графы 47
        /// </summary>
		[FLKDescription("CheckG47ForImport"
            , "Проверка графы 47 для импорта"
            , "Возможные сообщения:\r\n" +
              "Графа 47: отсутствует сбор.\r\n" +
              "Графа 47: отсутствует пошлина.\r\n" +
              "Графа 47: отсутствует акциз.\r\n" +
              "Графа 47: отсутствует НДС.")]
        private void CheckG47ForImport(GTD gtd)
        {
            // Only the excise and VAT checks below require an import declaration. The fee and duty
            // checks run for any direction.
            if (gtd.Goodys == null)
                return;

            bool is_ImDt = gtd.Regime.Direction == Direction.Import;

            foreach (GTDGoody goody in gtd.Goodys)
            {
                if (LocalFLKConfig.DT_47_002_Enabled)
                {
                    // A fee counts as missing when the goods item has no graph 47 item of type
                    // Fee. An empty list is also reported, because All() is true on it.
                    if (goody.g47 != null && goody.g47.List != null && goody.g47.List.All(s => s.PaymentType != PaymentType.Fee))
                    {
                        Result.Add(new FLKResult
                        {
                            GoodyIndex = goody.GoodyNum
                            ,
                            IsListGoodys = goody.IsListGoodys
                            ,
                            TNVED = goody.g33
                            ,
                            Status = FLKStatus.Y
                            ,
                            ErrorType = FLKErrorType.O
                            ,
                            Description = "Графа 47: отсутствует сбор."
                            ,
                            PlaceLocation = PlaceLocation.Paper
                            ,
                            GraphName = ""
                            ,
                            Box = Box.a47_calc_name
                        });
                    }
                }
                
                if (LocalFLKConfig.DT_47_003_Enabled)
                {
                    // Duty is required unless the graph 36 duty code is "ZZ". Excise is required
                    // unless the excise code is "Z", and VAT unless the VAT code is "ZZ".
                    if (goody.g47 != null && goody.g47.List != null && goody.g36.Duty.Code != "ZZ")
                    {
                        if (goody.g47.List.All(s => s.PaymentType != PaymentType.AduavnayaPoshlina))
                        {
                            Result.Add(new FLKResult
                            {
                                GoodyIndex = goody.GoodyNum
                                ,
                                IsListGoodys = goody.IsListGoodys
                                ,
                                TNVED = goody.g33
                                ,
                                Status = FLKStatus.Y
                                ,
                                ErrorType = FLKErrorType.O
                                ,
                                Description = "Графа 47: отсутствует пошлина."
                                ,
                                PlaceLocation = PlaceLocation.Paper
                                ,
                                GraphName = ""
                                ,
                                Box = Box.a47_calc_name
                            });
                        }
                    }
                }

                if (LocalFLKConfig.DT_47_004_Enabled)
                {
                    if (is_ImDt && goody.g47 != null && goody.g47.List != null && goody.g36.Excise.Code != "Z")
                    {
                        if (goody.g47.List.All(s => s.PaymentType != PaymentType.Aktsiz))
                        {
                            Result.Add(new FLKResult
                            {
                                GoodyIndex = goody.GoodyNum
                                ,
                                IsListGoodys = goody.IsListGoodys
                                ,
                                TNVED = goody.g33
                                ,
                                Status = FLKStatus.Y
                                ,
                                ErrorType = FLKErrorType.O
                                ,
                                Description = "Графа 47: отсутствует акциз."
                                ,
                                PlaceLocation = PlaceLocation.Paper
                                ,
                                GraphName = ""
                                ,
                                Box = Box.a47_calc_name
                            });
                        }
                    }
                }
                if (LocalFLKConfig.DT_47_005_Enabled)
                {
                    if (is_ImDt && goody.g36.NDS.Code != "ZZ" && goody.g47 != null && goody.g47.List != null)
                    {
                        if (goody.g47.List.All(s => s.PaymentType != PaymentType.Nds))
                        {
                            Result.Add(new FLKResult
                            {
                                GoodyIndex = goody.GoodyNum
                                ,
                                IsListGoodys = goody.IsListGoodys
                                ,
                                TNVED = goody.g33
                                ,
                                Status = FLKStatus.Y
                                ,
                                ErrorType = FLKErrorType.O
                                ,
                                Description = "Графа 47: отсутствует НДС."
                                ,
                                PlaceLocation = PlaceLocation.Paper
                                ,
                                GraphName = ""
                                ,
                                Box = Box.a47_calc_name
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проверка на заполнение единицы измерения отличной от основной и дополнительной 
        /// в нижней части графы 31
        /// </summary>
        /// <param name="gtd"></param>
        [FLKDescription("CheckG47Units"
            , "Проверка на заполнение единицы измерения отличной от основной и дополнительной " +
              "в нижней части графы 31"
            , "Не заполнена единица измерения отличная от основной и дополнительной " +
              "в нижней части графы 31")]
        private void CheckG47Units(GTD gtd)
        {
            // For each TNVED or TNVED40 rate item that is not a fee, takes the rate's second
            // qualifier code. A code that is empty, equals "166" or matches the graph 41 unit
            // needs nothing more. Any other code must appear in graph 31 as the Count1 or Count2
            // unit with a non-zero quantity. Example with code "X": Count1 unit "X" with quantity
            // 10 passes. Count1 unit "X" with quantity 0 and a different Count2 unit fails.
            if (!LocalFLKConfig.DT_31_010_Enabled){ return; }

            for (int i = 0; i < gtd.Goodys.Count; ++i)
            {
                for (int j = 0; j < gtd.Goodys[i].g47.List.Count; ++j)
                {
                    if (gtd.Goodys[i].g47.List[j].RateType == G47RateType.TNVED ||
                        gtd.Goodys[i].g47.List[j].RateType == G47RateType.TNVED40)
                    {
                        if (gtd.Goodys[i].g47.List[j].PaymentType != PaymentType.Fee)
                        {
                            string code = gtd.Goodys[i].g47.List[j].RateTNVEDQualifierCode2;
                            if (code != null && code != "" && code != "166" &&
                                code != gtd.Goodys[i].g41.Name.Code)
                            {
                                if ((code != gtd.Goodys[i].g31.Count1.Unit.Code ||
                                        gtd.Goodys[i].g31.Count1.QuantityGoods == decimal.Zero) &&
                                    (code != gtd.Goodys[i].g31.Count2.Unit.Code ||
                                        gtd.Goodys[i].g31.Count2.QuantityGoods == decimal.Zero))
                                {
                                    FLKResult f = new FLKResult();
                                    f.GoodyIndex = gtd.Goodys[i].GoodyNum;
                                    f.IsListGoodys = gtd.Goodys[i].IsListGoodys;
                                    f.TNVED = gtd.Goodys[i].g33;
                                    f.Status = FLKStatus.Y;
                                    f.ErrorType = FLKErrorType.O;
                                    f.Description = "Не заполнена единица измерения отличная от основной и дополнительной " +
                                              "в нижней части графы 31";
                                    f.PlaceLocation = PlaceLocation.Mixed;
                                    f.GraphName = "g31";
                                    f.Box = Box.a31_min_rate;
                                    Result.Add(f);
                                    // break ends the scan of this goods item's graph 47, so each
                                    // goods item gets at most one result.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Проерка на заполнения стоимости переработки (графа 31, дополнительные характеристики товара)
        /// </summary>
        [FLKDescription("CheckProcedure21"
           , "Проерка на заполнения стоимости переработки (графа 31, дополнительные характеристики товара)"
           , "Не заполнена стоимость переработки (графа 31, дополнительные характеристики товара)")]
        private void CheckProcedure21(GTD gtd)
        {
            // Only declarations with regime code "40" are checked, in either direction. Each goods
            // item with G37_1 "40", G37_2 "21" and a zero processing cost in graph 31 gets a
            // result.
            if (!LocalFLKConfig.DT_31_002_Enabled) { return; }

            if (gtd.Regime.RegimeCode != "40") { return; }

            //Проверка стоимости переработки
            foreach (GTDGoody goody in gtd.Goodys)
            {
                if (goody.g37.G37_2 == "21" && goody.g37.G37_1 == "40" && goody.g31.StoimSyr == decimal.Zero)
                {
                    FLKResult f = new FLKResult();
                    f.GoodyIndex = goody.GoodyNum;
                    f.IsListGoodys = goody.IsListGoodys;
                    f.TNVED = goody.g33;
                    f.Status = FLKStatus.Y;
                    f.ErrorType = FLKErrorType.O;
                    f.Description = "Не заполнена стоимость переработки (графа 31, дополнительные характеристики товара)";
                    f.PlaceLocation = PlaceLocation.Mixed;
                    f.GraphName = "g31";
                    f.Box = Box.a44_procedures_code;
                    Result.Add(f);
                }
            }
        }

        /// <summary>
        /// Проверка на соответствие даты в графе А на системную дату
        /// </summary>
        /// <param name="gtd"></param>
        [FLKDescription("CheckGAOnSystemDate"
            , "Проверка на соответствие даты в графе А на системную дату"
            , "Дата в графе А не соответствует системной дате")]
        private void CheckGAOnSystemDate(GTD gtd)
        {
            // Compares graph A with DateTime.Today, the local clock of the machine running the
            // check. The same declaration therefore passes on its own date and fails on any other
            // day.
            if (!LocalFLKConfig.DT_A_002_Enabled) { return; }

            if (gtd.gA.Date.Date != DateTime.Today.Date)
            {
                FLKResult f = new FLKResult
                {
                    Status = FLKStatus.Y
                    ,
                    ErrorType = FLKErrorType.O
                    ,
                    Description = String.Format("Дата в графе А не соответствует системной дате")
                    ,
                    PlaceLocation = PlaceLocation.Paper
                    ,
                    GraphName = "gA"
                    ,
                    Box = Box.a01_custom_house_code
                };
                Result.Add(f);
            }
        }

        /// <summary>
        /// Проверка на соответствие даты в графе А на дату заполнения в графе 54
        /// </summary>
        /// <param name="gtd"></param>
        [FLKDescription("CheckGAOnG54Date"
            , "Проверка на соответствие даты в графе А на дату заполнения в графе 54"
            , "Дата в графе А не соответствует дате в графе 54")]
        private void CheckGAOnG54Date(GTD gtd)
        {
            // Only the date parts are compared, so different times of day on the same date pass.
            if (!LocalFLKConfig.DT_A_001_Enabled){ return; }

            if (gtd.gA.Date.Date != gtd.g50_g54.ExecutionDate.Date)
            {
                FLKResult f = new FLKResult
                {
                    Status = FLKStatus.O
                    ,
                    ErrorType = FLKErrorType.O
                    ,
                    Description = String.Format("Дата в графе А не соответствует дате в графе 54")
                    ,
                    PlaceLocation = PlaceLocation.Paper
                    ,
                    GraphName = "gA_g54"
                    ,
                    Box = Box.a01_custom_house_code
                };
                Result.Add(f);
            }
        }

        /// <summary>
        /// Проверка даты подачи ДТ на соответствие диапазону начала и окончания действия даты доверенности
        /// </summary>
        /// <param name="gtd"></param>
        [FLKDescription("CheckG54OnAuthorites"
            , "Проверка даты подачи ДТ на соответствие диапазону начала и окончания действия даты доверенности"
            , "Графа 54. Дата подачи ДТ(КДТ) не соответствует диапазону начала и окончания действия даты доверенности.")]
        private void CheckG54OnAuthorites(GTD gtd)
        {
            // Checks only when both the start date and the end date of the power of attorney are
            // set. The execution date must lie in the closed range between them. Example: a range
            // from day 1 to day 10 accepts execution on day 1 or day 10 and rejects day 11.
            if (!LocalFLKConfig.DT_54_001_Enabled) { return; }

            if (gtd.g50_g54.AuthoritesDocumentDate != DateTime.MinValue &&
                gtd.g50_g54.AuthoritesDocumentComplationAuthorityDate != DateTime.MinValue)
            {
                if (gtd.g50_g54.AuthoritesDocumentDate.Date > gtd.g50_g54.ExecutionDate.Date ||
                    gtd.g50_g54.ExecutionDate.Date > gtd.g50_g54.AuthoritesDocumentComplationAuthorityDate.Date)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = String.Format("Графа 54. Дата подачи ДТ(КДТ) не соответствует диапазону начала и окончания действия даты доверенности.")
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = "gA_g54"
                        ,
                        Box = Box.a54_executon_date
                    };
                    Result.Add(f);
                }
            }
        }

        /// <summary>
        /// Проверка в графе 47 основы начисления для специфической ставки
        /// </summary>
        [FLKDescription("GTDGr47"
            , "Проверка в графе 47 основы начисления для специфической ставки"
            , "Не указана основа начисления для специфической ставки")]
        private void GTDGr47(GTDGoody goody)
        {
            // Goods with procedure "40" and previous procedure "21" are never flagged; the test
            // sits inside the loop but does not depend on the item. For other goods, the first
            // TNVED or TNVED40 rate item that is not a fee and has a zero specific base sets the
            // flag and ends the scan. This gives at most one result per goods item.
            bool bOsnovaZero = false;
            for (int i = 0; i < goody.g47.List.Count; ++i)
            {
                if (goody.g37.G37_1 != "40" || goody.g37.G37_2 != "21")
                {
                    if (goody.g47.List[i].RateType == G47RateType.TNVED ||
                        goody.g47.List[i].RateType == G47RateType.TNVED40)
                    {
                        if (goody.g47.List[i].TaxBaseSpec == decimal.Zero &&
                            goody.g47.List[i].PaymentType != PaymentType.Fee)
                        {
                            bOsnovaZero = true;
                            break;
                        }
                    }
                }
            }

            if (bOsnovaZero)
            {
                FLKResult f = new FLKResult();
                f.Status = FLKStatus.Y;
                f.ErrorType = FLKErrorType.M;
                f.Description = "Не указана основа начисления для специфической ставки";
                f.GoodyIndex = goody.GoodyNum;
                f.IsListGoodys = goody.IsListGoodys;
                f.TNVED = goody.g33;
                // Goods number 1 is reported with Paper placement and every other goods item with
                // Mixed.
                if (goody.GoodyNum == 1)
                {
                    f.PlaceLocation = PlaceLocation.Paper;
                }
                else
                {
                    f.PlaceLocation = PlaceLocation.Mixed;
                }
                f.GraphName = "g47";
                f.Box = Box.a47_calc_name;
                Result.Add(f);
            }
        }

        /// <summary>
        /// ФЛК на заполнение графы 31. Если код маркировки не проходит по маске - выдавать сообщение
        /// </summary>
        [FLKDescription("CheckG31_10"
            , "ФЛК на соответствие коду маркировки в графе 31.10"
            , "ФЛК на заполнение графы 31. Если код маркировки не проходит по маске - выдавать сообщение")]
        private void CheckG31_10(GTD gtd)
        {
            // Checks each marking-code range of each goods item. With MarkingCodeTypeFlag set,
            // both First and Second must match the pattern in full. Without the flag, only First
            // is checked, for a length under 50 and no whitespace. The first failing range adds a
            // result, and break ends that item's ranges, so each goods item gets at most one
            // result.
            if (!LocalFLKConfig.DT_31_012_Enabled){ return; }

            foreach (GTDGoody goody in gtd.Goodys)
            {
                foreach (G31_10.CIMRange item in goody.g31.G31_10.CIM)
                {
                    bool match;
                    if (goody.g31.G31_10.MarkingCodeTypeFlag)
                    {
                        var g310FirstPartMatch = System.Text.RegularExpressions.Regex.Match
                            (item.First, regexpG310_1part);
                        // A successful Regex.Match is not enough on its own, because Match finds a
                        // match anywhere in the text. Requiring Value to equal the whole input
                        // makes it a full match. Example: "AB-ABC123-0123456789" passes, while
                        // "xAB-ABC123-0123456789" finds the same substring but fails the equality.
                        match = g310FirstPartMatch.Success && g310FirstPartMatch.Value == item.First;
                        // The retry splits the pattern on '|' and tries each non-empty
                        // alternative. It runs only when the pattern contains that character, and
                        // each alternative again needs a full match.
                        if (!match && regexpG310_1part.IndexOf('|') > 0)
                        {
                            var temp = regexpG310_1part.Split('|');
                            if (temp!=null && temp.Length>0)
                            {
                                foreach (var ss in temp)
                                {
                                    if (!string.IsNullOrEmpty(ss))
                                    {
                                        g310FirstPartMatch = System.Text.RegularExpressions.Regex.Match
                                                                            (item.First, ss);
                                        match = g310FirstPartMatch.Success && g310FirstPartMatch.Value == item.First;
                                        if (match) break;
                                    }
                                }
                            }
                        }

                        if (match)
                        {
                            // Second is checked only when First matched, using the same pattern
                            // and the same full-match rule.
                            var g310SecondPartMatch = System.Text.RegularExpressions.Regex.Match
                                (item.Second, regexpG310_1part);   //Тоже самое, что и первю часть - по ТЗ
                            match = g310SecondPartMatch.Success && g310SecondPartMatch.Value == item.Second;
                            if (!match && regexpG310_1part.IndexOf('|') > 0)
                            {
                                var temp = regexpG310_1part.Split('|');
                                if (temp != null && temp.Length > 0)
                                {
                                    foreach (var ss in temp)
                                    {
                                        if (!string.IsNullOrEmpty(ss))
                                        {
                                            g310SecondPartMatch = System.Text.RegularExpressions.Regex.Match
                                                                                (item.Second, ss);
                                            match = g310SecondPartMatch.Success && g310SecondPartMatch.Value == item.Second;
                                            if (match) break;
                                        }
                                    }
                                }
                            }
                        }
                        

                        if (!match)
                        {
                            FLKResult f = new FLKResult();
                            f.Status = FLKStatus.Y;
                            f.ErrorType = FLKErrorType.O;
                            f.Description = String.Format(
                                "Для товара {0} есть некорректно заполненые коды маркировки в графе 31.10: не соответствует формату кода."+
                                "\r\nФормат кода: {1}", goody.GoodyNum,
                                regexpG310_1part);
                            f.PlaceLocation = PlaceLocation.Mixed;
                            f.GraphName = "G31_10";
                            f.GoodyIndex = goody.GoodyNum;
                            f.Box = Box.a31_another_breed;
                            Result.Add(f);
                            break;
                        }
                    }
                    else
                    {
                        // The length must be under 50, so a 49-character code passes and a
                        // 50-character one fails, although the message quotes 50 as the maximum.
                        match = item.First.Length < 50;
                        if (!match)
                        {
                            FLKResult f = new FLKResult();
                            f.Status = FLKStatus.Y;
                            f.ErrorType = FLKErrorType.O;
                            f.Description = String.Format(
                                "Для товара {0} есть некорректно заполненые коды маркировки в графе 31.10: превышает макс. количество символов."+
                                "\r\nМакс. количество символов кода: {1}", goody.GoodyNum,
                                50);
                            f.PlaceLocation = PlaceLocation.Mixed;
                            f.GraphName = "G31_10";
                            f.GoodyIndex = goody.GoodyNum;
                            f.Box = Box.a31_another_breed;
                            Result.Add(f);
                            break;
                        }

                        // Any whitespace character anywhere in First fails this check, including
                        // spaces, tabs and line breaks.
                        match = !item.First.Any(_char => Char.IsWhiteSpace(_char));
                        if (!match)
                        {
                            FLKResult f = new FLKResult();
                            f.Status = FLKStatus.Y;
                            f.ErrorType = FLKErrorType.O;
                            f.Description = String.Format(
                                "Для товара {0} есть некорректно заполненые коды маркировки в графе 31.10: обнаружены пробельные символы в некоторых кодах.", goody.GoodyNum);
                            f.PlaceLocation = PlaceLocation.Mixed;
                            f.GraphName = "G31_10";
                            f.GoodyIndex = goody.GoodyNum;
                            f.Box = Box.a31_another_breed;
                            Result.Add(f);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ФЛК на заполнение графы 31. Если необходимое поле не заполнено - создавать комбинированную строку со всеми полями и выдавать сообщение
        /// </summary>
        [FLKDescription("CheckG31_10_GoodsGroupDescription"
            , "ФЛК на заполнение необходимых выгрузки sbuh для поступления по импорту в характеристиках товара и для Астаны-1"
            , "ФЛК на заполнение графы 31.1. Если необходимое поле не заполнено: создавать комбинированную строку со всеми полями и выдавать сообщение")]
        private void CheckG31_1_GoodsGroupInformation(GTD gtd)
        {
            // Behaviour depends on g31.Auto. For automatic descriptions, each position is checked
            // for a mark code that is empty or, when the TransportMarks dictionary is an
            // sprTransportMarks, not found in it. For other descriptions, the list is checked for
            // being empty, and each position for a missing quantity or unit code.
            foreach (GTDGoody goody in gtd.Goodys)
            {
                if (goody.g31.Auto)
                {
                    if (LocalFLKConfig.DT_31_013_Enabled)
                    {
                        // Adds one result per failing position, numbered by its 1-based index in
                        // the list. The dictionary is fetched again for each position. If it is
                        // not an sprTransportMarks, the type pattern fails and only empty mark
                        // codes are reported.
                        Result.AddRange(goody.g31.GoodsGroupDescription.List.Cast<GoodsGroupInformation>()
                            .Where(i =>
                                string.IsNullOrEmpty(i.MarkCode)
                                || (AppData.Dictionarys.GetDictionary((int)Typelist.TransportMarks) is sprTransportMarks marks
                                    && marks.GetMarkCodeByCode(i.MarkCode) == null)
                            )
                            .Select(i => new { i, resultItem = new FLKResult
                            {
                                Status = FLKStatus.Y,
                                ErrorType = FLKErrorType.M,
                                PlaceLocation = PlaceLocation.Mixed,
                                GraphName = "Графа 31.1",
                                GoodyIndex = goody.GoodyNum,
                                Box = Box.a31_1_desc_of_goods_prior_clarif,
                                Description = string.Format("Позиция товара в группе: {0}. Код марки не заполнен или не соответствует справочнику",
                                                (goody.g31.GoodsGroupDescription.List.IndexOf(i) + 1)),

                            }
                            }).Select(a => a.resultItem));
                    }
                }
                else
                {
                    //Если нет ни одной позиции описания
                    if (goody.g31.GoodsGroupDescription.List == null || goody.g31.GoodsGroupDescription.List.Count == 0)
                    {
                        // A null or empty position list gives a single result for the goods item
                        // under DT_31_015. The position checks below do not run in that case.
                        if(LocalFLKConfig.DT_31_015_Enabled)
                        {
                            FLKResult f = new FLKResult
                            {
                                Status = FLKStatus.Y
                                ,
                                ErrorType = FLKErrorType.M
                                ,
                                Description = String.Format("Товар №{0}. В гр. 31.1 (описание и характеристика товара) полностью отсутствует описание", goody.GoodyNum)
                                ,
                                PlaceLocation = PlaceLocation.Paper
                                ,
                                GraphName = "ДТ"
                                ,
                                GoodyIndex = goody.GoodyNum
                                ,
                                Box = Box.a31_1_desc_of_goods_prior_clarif
                            };
                            Result.Add(f);
                        }
                    }
                    else
                    {
                        if (LocalFLKConfig.DT_31_014_Enabled)
                        {
                            // count is the 1-based position number used in the message. It rises
                            // for every position, whether flagged or not.
                            int count = 1;
                            foreach (GoodsGroupInformation ggi in goody.g31.GoodsGroupDescription.List)
                            {
                                // A position is reported when its quantity is zero or its unit
                                // code is null. An empty-string unit code passes this test.
                                if (ggi.Quantity == 0 || ggi.Unit.Code == null)
                                {
                                    // The message ends with "не заполнен", and the branch below
                                    // appends a suffix that completes the Russian wording.
                                    // Example: quantity 0 with a unit set appends "о количество
                                    // товара", giving "не заполнено количество товара". When both
                                    // are missing, the plural ending is appended with both field
                                    // names.
                                    FLKResult f = new FLKResult
                                    {
                                        Status = FLKStatus.Y
                                        ,
                                        ErrorType = FLKErrorType.M
                                        ,
                                        Description = String.Format("Товар №{0}, позиция №{1}. В гр. 31.1 (описание и характеристика товара) для наименования \"{2}\": поле \"Количество\" - не заполнен",
                                            goody.GoodyNum, count, (!String.IsNullOrEmpty(ggi.GoodsName) ? ggi.GoodsName : "НЕ УКАЗАНО"))
                                    };
                                    if (ggi.Unit.Code == null && ggi.Quantity == 0)
                                    {
                                        f.Description += "ы количество товара и код единицы измерения";
                                    }
                                    else if (ggi.Quantity == 0)
                                    {
                                        f.Description += "о количество товара";
                                    }
                                    else if (ggi.Unit.Code == null)
                                    {
                                        f.Description += " код единицы измерения";
                                    }
                                    f.PlaceLocation = PlaceLocation.Mixed;
                                    f.GraphName = "Графа 31.1";
                                    f.GoodyIndex = goody.GoodyNum;
                                    f.Box = Box.a31_1_desc_of_goods_prior_clarif;
                                    Result.Add(f);
                                    count += 1;
                                }
                                else
                                    count += 1;
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// ФЛК на проверку соответствия введенной руками общих значений и общих значений, просуммированных на товарах; проверки на режим расчета
        /// </summary>
        [FLKDescription("CheckTableCost"
            , "ФЛК на проверку соответствия введенной руками общих значений и общих значений, просуммированных на товарах и проверки на режим расчета"
            , "Если не совпадают значения, то выдавать сообщение; если метод отличный от 42to45 выдавать сообшение")]
        private void CheckTableCosts(GTD gtd)
        {
            // Each total entered in the expense table is compared with the matching sum over the
            // goods. Any difference at all adds a result, since the absolute difference is tested
            // against zero. Example: a total gross weight of 100.5 against a sum of 100.49 is
            // reported.
            TableCosts tc = gtd.TableCosts;

            // invoice value
            if (LocalFLKConfig.DT_ExpenseTable_001_Enabled)
            {
                if (Math.Abs(tc.TotalInvoiceValue.Count - tc.SumInvoiceValue) > decimal.Zero)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = "Не совпадает общая стоимость по счету с суммой по ДТ. Проверьте правильность заполнения данных в ОТР"
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = "g12"
                        ,
                        Box = Box.a42_g42_cost
                    };
                    Result.Add(f);
                }
            }

            // customs value
            if (LocalFLKConfig.DT_ExpenseTable_002_Enabled)
            {
                if (Math.Abs(tc.TotalCustomsValue - tc.SumCustomsValue) > decimal.Zero)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = "Не совпадает общая таможенная стоимость с суммой по ДТ. Проверьте правильность заполнения данных в ОТР"
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = "g12"
                        ,
                        Box = Box.a42_g42_cost
                    };
                    Result.Add(f);
                }
            }
            // weight gross
            if (LocalFLKConfig.DT_ExpenseTable_003_Enabled)
            {
                if (Math.Abs(tc.TotalWeightBrutto - tc.SumWeightBrutto) > decimal.Zero)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = "Не совпадает общий вес брутто с суммой по ДТ. Проверьте правильность заполнения данных в ОТР"
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = "g12"
                        ,
                        Box = Box.a42_g42_cost
                    };
                    Result.Add(f);
                }
            }
            // weight net
            if (LocalFLKConfig.DT_ExpenseTable_004_Enabled)
            {
                if (Math.Abs(tc.TotalWeightNetto - tc.SumWeightNetto) > decimal.Zero)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = "Не совпадает общий вес нетто с суммой по ДТ. Проверьте правильность заполнения данных в ОТР"
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = "g12"
                        ,
                        Box = Box.a42_g42_cost
                    };
                    Result.Add(f);
                }
            }
            // The calculation mode is also reported when it is NotCalc or Calc42. Any other mode
            // adds nothing.
            if (tc.CalcCostMode == CalcCostMode.NotCalc)
            {
                if (LocalFLKConfig.DT_ExpenseTable_005_Enabled)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = "В Общей таблице расходов выбран режим - Не рассчитывать"
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = "g12"
                        ,
                        Box = Box.a42_g42_cost
                    };
                    Result.Add(f);
                }
            }
            else if (tc.CalcCostMode == CalcCostMode.Calc42)
            {
                if (LocalFLKConfig.DT_ExpenseTable_006_Enabled)
                {
                    FLKResult f = new FLKResult
                    {
                        Status = FLKStatus.O
                        ,
                        ErrorType = FLKErrorType.O
                        ,
                        Description = "В Общей таблице расходов выбран режим - Рассчитать графу 42"
                        ,
                        PlaceLocation = PlaceLocation.Paper
                        ,
                        GraphName = "g12"
                        ,
                        Box = Box.a42_g42_cost
                    };
                    Result.Add(f);
                }
            }
        }

        /// <summary>
        /// ФЛК на заполнение графы 7, если заполнена дата начала поставки для товара на каком-либо товаре
        /// </summary>
        [FLKDescription("CheckG7"
            , "ФЛК на заполнение графы 7, если заполнена дата начала поставки для товара на каком-либо товаре"
            , "ФЛК на заполнение графы 7. Если необходимое поле не заполнено на любом товаре: выдавать сообщение")]
        private void CheckG7(GTD gtd)
        {
            // No flag gates this check. Graph 7 must be filled when any goods item has a graph 31
            // start date set, and at most one declaration-level result is added.
            if (gtd.Goodys.Any(x => x.g31.StartDate317 != DateTime.MinValue) && string.IsNullOrEmpty(gtd.g7))
            {
                FLKResult f = new FLKResult
                {
                    Status = FLKStatus.Y
                    ,
                    ErrorType = FLKErrorType.O
                    ,
                    Description = "Графа 7 не заполнена"
                    ,
                    PlaceLocation = PlaceLocation.Paper
                    ,
                    GraphName = "графа 7"
                    ,
                    Box = Box.a07_month_period
                };
                Result.Add(f);
            }
        }
    }
}

/*
 * Runs post-release checks on an ASYCUDA transit declaration (Transit.TD) and collects warnings
 * and errors into the inherited Result list. Exec clears Result and, when the regime has a feature
 * value, starts the non-tariff measure check on a background task. It runs the box 40
 * previous-document check on the calling thread, then waits for the task and appends the task's
 * findings after the box 40 ones. The background check builds its own list and never writes to
 * Result, so the two checks never add to the shared list at the same time. Null or any other input
 * type throws.
 */
using BrokerDataClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cat.Desktop.SDK;
using Cat.Desktop.SDK.Services;

using Broker.Transit;
using static FLK.flkGTD;
using Transit = BrokerDataClasses.Transit;

namespace FLK
{
    /// <summary>
    /// Контроль после выпуска ASYCUDA  ТД,ДТ
    /// </summary>
    public class flkTD_ASYCUDA: BaseFLK
    {
        public flkTD_ASYCUDA() : base()
        {
            this.ID = 4; /// присваиваем идентификатор провайдеру
        }

        /// <summary>
        /// Returns the Result instance held by the base class, so the caller gets the list that the
        /// next Exec call clears and refills.
        /// </summary>
        public override List<FLKResult> Exec(object obj)
        {
            if (obj == null)
            {
                throw new Exception("FLK.flkTD_ASYCUDA.Exec: obj - не может быть null.");
            }

            if (obj is Transit.TD)
            {
                // Clearing first keeps findings from an earlier run out of this one.
                Result.Clear();
                var td = (Transit.TD)obj;

                var date = td.gA.Date;

                Task<List<FLKResult>> ntrthread = null;
                // The measure check runs only with a non-empty regime feature, because each goods
                // item is matched by using that feature as its box 37 value.
                if (!String.IsNullOrEmpty(td.Regime.Feature))
                {
                    var list_indata = new List<INDATA_NTR>();

                    foreach (var goody in td.Goodys)
                    {
                        // Each goods item becomes one input row holding the following: its
                        // commodity code from g33_1, the declaration date, the lower-cased regime
                        // feature, the semicolon-separated measure codes already chosen, and its
                        // number as text for messages.
                        list_indata.Add(new INDATA_NTR {ga = date, goody_g33 = goody.g33_1, goody_g37 = (td.Regime.Feature.ToLower()??""), selected = goody.RestrictionSign_lorlavio, gnum = goody.GoodyNum.ToString() });
                    }
                    
                    // The task reads only list_indata, not td, and returns its findings instead of
                    // touching Result.
                    ntrthread = Task.Run(() => { return this.CHeckNTRAstana(list_indata, AppData.CatalogsFacade); });
                }

                // Runs while the measure task is still working; its errors land in Result before
                // any measure warnings.
                this.CheckG40(td);
                            
                if (ntrthread != null)
                {
                    // The timeout 500*60*100 is 3,000,000 milliseconds, which is 50 minutes.
                    ntrthread.Wait(500*60*100);
                    // The task yields null for empty input or on any exception, so the
                    // null-conditional Any adds nothing in those cases.
                    if (ntrthread.Result?.Any() == true)
                        foreach (var k in ntrthread.Result)
                            Result.Add(k);
                }
            } else
            {
                throw new Exception(string.Format("FLK.flkTD_ASYCUDA.Exec не поддерживает тип данных \"{0}\".",obj.GetType().FullName));
            }


            return Result;
        }

        /// <summary>
        /// For each goods item, loads the measures recorded for its commodity code on the
        /// declaration date and keeps those whose box 37 list holds a prefix of the item's feature.
        /// It then warns once if nothing was selected at all, or once per category left uncovered.
        /// Any exception discards every finding gathered so far and returns null.
        /// </summary>
        [FLKDescription("CHeckNTRAstana", "Проверка на заполнение меры нетарифного регулирования",
             "Возможные сообщения:\r\n" +
             "Для товара {0} не заполненны меры нетарифного регулирования.\r\n" +
             "Для товара {0} не заполненны меры нетарифного регулирования  для категории  {1}"
         )]
        private async Task<List<FLKResult>> CHeckNTRAstana(List<INDATA_NTR> data, ICatalogsFacade catalogsFacade)
        {
            if (data == null || !data.Any())
            {
                return null;
            }
            var list_res = new List<FLKResult>();

            try
            {

                foreach (var item in data)
                {
                    // получение данных по классификации
                    var list_ntm = (await catalogsFacade.Kzntm.GetFilteredData(item.goody_g33, item.ga)).Select(dto => new KZNTM() { NTM_code = dto.Item1.NTM_COD, G37 = dto.Item1.B37, NTM_CAT = dto.Item1.NTM_CAT }).ToList();

                    // выбелите уникальные за код мер.
                    list_ntm = list_ntm.Where(s => s.G37List.Any(d => item.goody_g37.StartsWith(d))).GroupBy(s => s.NTM_code).Select(s => s.FirstOrDefault()).OrderBy(s => s.NTM_code).ToList();


                    // With nothing selected but at least one applicable measure, a single general
                    // warning covers the item and the per-category check is skipped.
                    if (string.IsNullOrEmpty(item.selected) && list_ntm.Any())
                    {
                        var res = new FLKResult();
                        res.Status = FLKStatus.Warning;
                        res.ErrorType = FLKErrorType.ssr;
                        res.Description = $"Для товара {item.gnum} не заполненны меры нетарифного регулирования.";
                        res.PlaceLocation = PlaceLocation.BlockB;
                        res.GraphName = "";

                        list_res.Add(res);
                    }
                    else
                    {
                        // This branch also runs when nothing is selected and no measure applies.
                        // Then groupList is empty and Split is never reached, so a null selection
                        // does not throw.
                        var groupList = list_ntm.Where(s => s.G37List.Any(d => item.goody_g37.StartsWith(d))).GroupBy(s => s.NTM_CAT).ToList();
                        // получения категерий
                        foreach (var cat in groupList)
                        {

                            // A category counts as covered when any of its measure codes equals
                            // one of the selected codes split on ';'. Category "a", in any case,
                            // is never reported. Example: with selected "1001;2002" and category B
                            // holding only 3003, the intersection is empty, so B gets one warning.
                            if (!cat.Select(d => d.NTM_code).Intersect(item.selected.Split(';')).Any() && cat.Key.ToLower() != "a")
                            {
                                var res = new FLKResult();
                                res.Status = FLKStatus.Warning;
                                res.ErrorType = FLKErrorType.ssr;
                                res.Description = $"Для товара {item.gnum} не заполненны меры нетарифного регулирования  для категории  {cat.Key}";
                                res.PlaceLocation = PlaceLocation.BlockB;
                                res.GraphName = "";

                                list_res.Add(res);
                            }
                        }
                    }



                }
            }
            catch (Exception)
            {
                return null;
            }

            return list_res;

        }

        /// <summary>
        /// Validates each previous-document row in box 40 of every goods item according to its
        /// document code. TD needs an 8-character customs post code and a 7-character number, DT
        /// needs 5 and 7, and WD needs 5 and 6. Rows with any other code, and null rows, are
        /// skipped. Each failed rule adds its own Error to Result, tagged with the goods number.
        /// </summary>
        [FLKDescription("CheckG40", "Проверка графы 40",
            "Возможные сообщения:\r\n" +
            "Графа 40 (код TD, строка №{0}) -  Код таможенного поста должен быть 8 знаков\r\n" +
            "Графа 40 (код TD, строка №{0}) - Номер документа должен быть 7 знаков\r\n" +
            "Графа 40 (код TD, строка №{0}) -  Номер документа не должен сожержать пробелов\r\n" +
            "Графа 40 (код DT, строка №{0}) -  Код таможенного поста должен быть 5 знаков\r\n" +
            "Графа 40 (код DT, строка №{0}) - Номер документа должен быть 7 знаков\r\n" +
            "Графа 40 (код DT, строка №{0}) -  Номер документа не должен сожержать пробелов\r\n" +
            "Графа 40 (код WD, строка №{0}) -  Код таможенного поста должен быть 5 знаков\r\n" +
            "Графа 40 (код WD, строка №{0}) - Номер документа должен быть 6 знаков\r\n" +
            "Графа 40 (код WD, строка №{0}) -  Номер документа не должен сожержать пробелов"
            )]
        private void CheckG40(Transit.TD td)
        {
            foreach (var goody in td.Goodys)
            {
                foreach (var doc in goody.g40.List)
                {
                    // indx is the 1-based row number shown in messages; for example, the third row
                    // gives 3.
                    var indx = goody.g40.List.IndexOf(doc)+1;

                    if (doc != null)
                    {
                        switch (doc.PrevDocCod)
                        {
                            case "TD":
                                // A null CodeCustom makes the lifted comparison null != 8 true, so
                                // a missing post code is reported as a length error.
                                if (doc.CodeCustom?.Length != 8)
                                {
                                    Result.Add(new FLKResult { GoodyIndex = goody.GoodyNum, ErrorType = FLKErrorType.ssr, Description = $"Графа 40 (код TD, строка №{indx}) -  Код таможенного поста должен быть 8 знаков", Status = FLKStatus.Error });
                                }

                                // A null DocNumber likewise counts as a wrong length.
                                if (doc.DocNumber?.Length != 7)
                                {
                                    Result.Add(new FLKResult { GoodyIndex = goody.GoodyNum, ErrorType = FLKErrorType.ssr, Description = $"Графа 40 (код TD, строка №{indx}) - Номер документа должен быть 7 знаков", Status = FLKStatus.Error });
                                }

                                // For a null DocNumber, null > 0 is false, so this check adds
                                // nothing and only the length error above is reported.
                                if (doc.DocNumber?.IndexOf(" ") > 0)
                                {
                                    Result.Add(new FLKResult { GoodyIndex = goody.GoodyNum, ErrorType = FLKErrorType.ssr, Description = $"Графа 40 (код TD, строка №{indx}) -  Номер документа не должен сожержать пробелов", Status = FLKStatus.Error });
                                }
                                break;


                            case "DT":
                                // DT post codes are 5 characters, unlike the 8 required for TD.
                                if (doc.CodeCustom?.Length != 5)
                                {
                                    Result.Add(new FLKResult { GoodyIndex = goody.GoodyNum, ErrorType = FLKErrorType.ssr, Description = $"Графа 40 (код DT, строка №{indx}) -  Код таможенного поста должен быть 5 знаков", Status = FLKStatus.Error });
                                }

                                if (doc.DocNumber?.Length != 7)
                                {
                                    Result.Add(new FLKResult { GoodyIndex = goody.GoodyNum, ErrorType = FLKErrorType.ssr, Description = $"Графа 40 (код DT, строка №{indx}) - Номер документа должен быть 7 знаков", Status = FLKStatus.Error });
                                }

                                if (doc.DocNumber?.IndexOf(" ") > 0)
                                {
                                    Result.Add(new FLKResult { GoodyIndex = goody.GoodyNum, ErrorType = FLKErrorType.ssr, Description = $"Графа 40 (код DT, строка №{indx}) -  Номер документа не должен сожержать пробелов", Status = FLKStatus.Error });
                                }

                                break;


                            case "WD":
                                if (doc.CodeCustom?.Length != 5)
                                {
                                    Result.Add(new FLKResult { GoodyIndex = goody.GoodyNum, ErrorType = FLKErrorType.ssr, Description = $"Графа 40 (код WD, строка №{indx}) -  Код таможенного поста должен быть 5 знаков", Status = FLKStatus.Error });
                                }

                                // WD is the only code whose document number must be 6 characters
                                // rather than 7.
                                if (doc.DocNumber?.Length != 6)
                                {
                                    Result.Add(new FLKResult { GoodyIndex = goody.GoodyNum, ErrorType = FLKErrorType.ssr, Description = $"Графа 40 (код WD, строка №{indx}) - Номер документа должен быть 6 знаков", Status = FLKStatus.Error });
                                }

                                if (doc.DocNumber?.IndexOf(" ") > 0)
                                {
                                    Result.Add(new FLKResult { GoodyIndex = goody.GoodyNum, ErrorType = FLKErrorType.ssr, Description = $"Графа 40 (код WD, строка №{indx}) -  Номер документа не должен сожержать пробелов", Status = FLKStatus.Error });
                                }
                                break;
                        }
                    }

                }
            }
        }



    }

}

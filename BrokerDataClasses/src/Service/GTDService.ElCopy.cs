using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses.Service
{
    public static partial class GTDService
    {
        /// <summary>
        /// Имена корневых элементов электронных копий ДТ: ESADout_CU - резолюция 1 (шаблон
        /// TransitionPeriodProperty.GetPathDT), GoodsDeclaration - резолюция 2.
        /// </summary>
        private static readonly string[] ElCopyRootNames = { "ESADout_CU", "GoodsDeclaration" };

        /// <summary>
        /// Шаблоны, по которым читаются электронные копии ДТ (тот, чей корень совпадает с корнем копии).
        /// </summary>
        private static IEnumerable<string> ElCopyTemplates()
        {
            yield return AppData.Properties.TransitionPeriodProperty.GetPathDT();
            yield return Core.FileUtils.GetPath() + @"Templates\GoodsDeclaration_v1_2.xml";
            yield return Core.FileUtils.GetPath() + @"Templates\GoodsDeclaration_v1_0.xml";
        }

        /// <summary>
        /// Вид файла электронной копии ДТ: -1 - не электронная копия; 1 - электронная копия
        /// (корень - копия ДТ); 2 - копия ДТ, вложенная в другой документ (выгрузка ГТМ);
        /// 3 - набор деклараций (файл .dat: XML-документ, в корне которого копии ДТ одна за другой).
        /// </summary>
        public static int IsDTElCopy(string fileName)
        {
            XmlDocument document = File.Exists(fileName) ? TryLoadXml(fileName) : null;
            if (document?.DocumentElement == null)
                return -1;
            if (ElCopyRootNames.Contains(document.DocumentElement.LocalName))
                return 1;
            if (string.Equals(Path.GetExtension(fileName), ".dat", StringComparison.OrdinalIgnoreCase))
                return CollectionCopies(document).Any() ? 3 : -1;
            return FindElCopy(document.DocumentElement) != null ? 2 : -1;
        }

        /// <summary>
        /// Загружает электронную копию ДТ из файла в декларацию gtd (она уже создана, с
        /// умолчаниями). Ошибки чтения возвращаются в результате, копия читается дальше.
        /// </summary>
        public static ImportElCopyResult ImportElCopy(string fileName, GTD gtd, DtResolution resolution)
        {
            XmlDocument document = TryLoadXml(fileName);
            if (document?.DocumentElement == null)
            {
                var result = new ImportElCopyResult();
                result.Errors.Add(new ImportError { Title = Path.GetFileName(fileName), Details = "Файл не является XML-документом" });
                return result;
            }
            return ImportElCopy(document, gtd, resolution);
        }

        public static ImportElCopyResult ImportElCopy(string fileName, GTD gtd, int resolution)
        {
            return ImportElCopy(fileName, gtd, (DtResolution)resolution);
        }

        /// <summary>
        /// Загружает копию из XML-документа: копия ДТ ищется как корень или вложенный элемент
        /// (тогда декларация отмечена как загруженная из ГТМ); шаблон - тот, чей корень совпадает
        /// с корнем копии. Копия резолюции 1 при resolution V2 преобразуется в резолюцию 2.
        /// </summary>
        public static ImportElCopyResult ImportElCopy(XmlDocument document, GTD gtd, DtResolution resolution)
        {
            var result = new ImportElCopyResult();
            XmlElement copy = FindElCopy(document.DocumentElement);
            if (copy == null)
            {
                result.Errors.Add(new ImportError { Title = document.DocumentElement.LocalName, Details = "В файле нет электронной копии декларации на товары" });
                return result;
            }
            gtd.isThisImportFromGTM = copy != document.DocumentElement;
            string template = ElCopyTemplates().FirstOrDefault(t => File.Exists(t) && TemplateRootName(t) == copy.LocalName);
            if (template == null)
            {
                result.Errors.Add(new ImportError { Title = copy.LocalName, Details = "Не найден XML-шаблон электронной копии " + copy.LocalName });
                return result;
            }
            bool loading = gtd.IsDataLoading;
            gtd.IsDataLoading = true;
            try
            {
                var reader = new ElDocLoad { XMLTemplate = template };
                reader.Load(copy, gtd);
                result.Errors.AddRange(reader.Errors);
                gtd.LinkLoadedGoodys();
                // Товары копии - новые товары декларации: свой ID и ключ товара.
                foreach (GTDGoody goody in gtd.Goodys.Concat(gtd.ListGoodys).Where(g => g.ID == Guid.Empty))
                    goody.ID = Guid.NewGuid();
                foreach (GTDGoody goody in gtd.Goodys.Where(g => g.Key == 0))
                    goody.Key = gtd.GetNextGoodsKey();
                gtd.Resolution = copy.LocalName == ElCopyRootNames[0] ? 1 : 2;
                gtd.g50_g54.ImportProtectedLabelCode = gtd.g50_g54.PrevProtectedLabelCode;
            }
            finally
            {
                gtd.IsDataLoading = loading;
            }
            if (resolution == DtResolution.V2 && gtd.Resolution != 2)
                TransformDataResolution2(gtd);
            else
                gtd.Resolution = (int)resolution;
            return result;
        }

        /// <summary>
        /// Массовая загрузка деклараций из набора .dat (копии ДТ в корне XML-документа): каждая
        /// копия становится новой сохранённой ДТ резолюции resolution. progress получает общее
        /// число копий и процент; отмена (IsCancel) прекращает загрузку после текущей копии.
        /// </summary>
        public static List<ImportDtCollectionItem> ImportDTFromAPM(string fileName, IProgressImportDtCollection progress, int resolution)
        {
            var items = new List<ImportDtCollectionItem>();
            XmlDocument collection = new XmlDocument { XmlResolver = null };
            collection.Load(fileName);
            List<XmlElement> copies = CollectionCopies(collection).ToList();
            progress.TotalCount = copies.Count;
            for (int i = 0; i < copies.Count && !progress.IsCancel; i++)
            {
                var item = new ImportDtCollectionItem { FileName = Path.GetFileName(fileName) + " #" + (i + 1) };
                try
                {
                    var document = new XmlDocument { XmlResolver = null };
                    document.AppendChild(document.ImportNode(copies[i], true));
                    var gtd = new GTD(null, null) { IsDataLoading = true, IsLoadCurrencyList = false };
                    gtd.LoadDefaultsGTD();
                    ImportElCopyResult result = ImportElCopy(document, gtd, (DtResolution)resolution);
                    gtd.IsDataLoading = false;
                    gtd.Status = 1;
                    gtd.fDocTypeID = 2;
                    gtd.BuildXmlProperties();
                    gtd.SaveAs();
                    item.DocumentNumber = gtd.gA.Num;
                    item.Message = string.Join("; ", result.Errors.Select(e => e.Title + ": " + e.Details));
                    item.Status = string.IsNullOrWhiteSpace(gtd.gA.Num)
                        ? ImportDtCollectionItem.StatusEnum.NoRegistrationData
                        : ImportDtCollectionItem.StatusEnum.Success;
                }
                catch (Exception ex)
                {
                    Logger.GetLogger().LogException(ex);
                    item.Status = ImportDtCollectionItem.StatusEnum.Error;
                    item.Message = ex.Message;
                }
                items.Add(item);
                progress.Refresh((i + 1) * 100 / copies.Count);
            }
            return items;
        }

        /// <summary>
        /// Номер ДТ, созданной изменением декларации numID: к номеру добавляется порядковый номер
        /// изменения "/N", у номера изменения он увеличивается ("123" - "123/1", "123/1" - "123/2").
        /// </summary>
        public static string GetNumIDChangeDT(string numID)
        {
            numID = numID ?? string.Empty;
            Match match = Regex.Match(numID, @"^(.*)/(\d+)$");
            if (match.Success)
                return match.Groups[1].Value + "/" + (int.Parse(match.Groups[2].Value) + 1);
            return numID + "/1";
        }

        /// <summary>
        /// Переводит ДТ в резолюцию 2 (формат XML КЕДЕН): объём двигателя из текста - в меру
        /// резолюции 2, вид и наименование документа, удостоверяющего личность, в графе 2
        /// очищаются, транспорт граф 18/21 раскладывается на отдельные средства, слишком длинные
        /// (больше 250 знаков) наименования документов графы 44 заменяются наименованием вида из
        /// справочника.
        /// </summary>
        public static void TransformDataResolution2(GTD gtd)
        {
            gtd.Resolution = 2;
            if (gtd.g2.IdentityCard != null)
            {
                gtd.g2.IdentityCard.IdentityCardType = string.Empty;
                gtd.g2.IdentityCard.IdentityCardName = string.Empty;
            }
            SplitTrailers(gtd.g18);
            SplitTrailers(gtd.g21);
            foreach (GTDGoody goody in gtd.Goodys.Concat(gtd.ListGoodys))
            {
                foreach (GoodsGroupInformation information in goody.g31.GoodsGroupDescription.List)
                {
                    if (decimal.TryParse((information.EngineVolume ?? string.Empty).Replace(",", "."), System.Globalization.NumberStyles.Number,
                        System.Globalization.CultureInfo.InvariantCulture, out decimal volume))
                        information.GoodsGroupInformation_r2_Additons.EngineVolumeMeasure = volume;
                }
            }
            List<G44_Data> longNames = gtd.Goodys.Concat(gtd.ListGoodys).SelectMany(g => g.g44.List)
                .Where(d => (d.DocumentName ?? string.Empty).Length > 250).ToList();
            if (longNames.Count > 0)
                ReplaceG44DocumentNames(longNames, GetDocumentDate(gtd));
            gtd.RecalcG31StringsForResolution();
        }

        /// <summary>
        /// Наименования документов - наименованием их вида из справочника видов документов на дату
        /// (документ, чьего кода нет в справочнике, не меняется).
        /// </summary>
        private static void ReplaceG44DocumentNames(List<G44_Data> documents, DateTime date)
        {
            var documentCodes = AppData.Dictionarys.GetDictionary((int)DictionaryTypes.sprDocumentCode, date) as sprDocumentCode;
            foreach (G44_Data document in documents)
            {
                sprDocumentCodeRec rec = documentCodes?.GetDocumentCodeByCode(document.DocumentCode);
                if (rec != null)
                    document.DocumentName = rec.Name;
            }
        }

        /// <summary>
        /// Строки прежнего формата (тягач в TransportIdentifier, прицеп в ActiveTransportIdentifier,
        /// вид прицепа в TransportKindCode) - в отдельные средства: тягач своей строкой, за ним
        /// прицепы с видом (строками тягача), прицепы без вида - отдельными средствами.
        /// </summary>
        private static void SplitTrailers(G18 graph)
        {
            if (graph == null || !graph.List.Any(m => !m.TransportSign))
                return;
            var rows = new List<TransportMeans>();
            foreach (var group in graph.List.GroupBy(m => m.TransportIdentifier).ToList())
            {
                rows.Add(new TransportMeans(graph.MainObject) { TransportIdentifier = group.Key, TransportSign = true });
                foreach (TransportMeans trailer in group.Where(m => !string.IsNullOrEmpty(m.ActiveTransportIdentifier) && !string.IsNullOrWhiteSpace(m.TransportKindCode)))
                {
                    rows.Add(new TransportMeans(graph.MainObject)
                    {
                        TransportIdentifier = group.Key,
                        ActiveTransportIdentifier = trailer.ActiveTransportIdentifier,
                        TransportKindCode = trailer.TransportKindCode,
                        TransportSign = false
                    });
                }
                foreach (TransportMeans trailer in group.Where(m => !string.IsNullOrEmpty(m.ActiveTransportIdentifier) && string.IsNullOrWhiteSpace(m.TransportKindCode)))
                    rows.Add(new TransportMeans(graph.MainObject) { TransportIdentifier = trailer.ActiveTransportIdentifier, TransportSign = true });
            }
            graph.List.Clear();
            foreach (TransportMeans row in rows)
                graph.List.Add(row);
        }

        private static XmlElement FindElCopy(XmlElement root)
        {
            if (ElCopyRootNames.Contains(root.LocalName))
                return root;
            return root.GetElementsByTagName("*").OfType<XmlElement>().FirstOrDefault(e => ElCopyRootNames.Contains(e.LocalName));
        }

        private static string TemplateRootName(string template)
        {
            return new ElDocLoad { XMLTemplate = template }.LoadTemplate().LocalName;
        }

        private static XmlDocument TryLoadXml(string fileName)
        {
            try
            {
                var document = new XmlDocument { XmlResolver = null };
                document.Load(fileName);
                return document;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Копии ДТ набора: элементы копий в корне документа набора.
        /// </summary>
        private static IEnumerable<XmlElement> CollectionCopies(XmlDocument collection)
        {
            return collection.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => ElCopyRootNames.Contains(e.LocalName));
        }
    }
}

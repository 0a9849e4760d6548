/*
 * Writes a declaration and its related DTS, KTS, KDT and PGC documents into one XML file, under a
 * Root element that holds a RelationsDocuments section, and reads such a file back. MakeReservCopy
 * builds the file from the in-memory objects in a DocDTO, and takes each absent part from the
 * newest non-deleted database row. SaveToFile builds the file from database rows alone, looked up
 * by declaration ID. LoadFile parses a file, checks its header and caches the related-document
 * nodes and flags. The Get methods turn those cached nodes into new objects, so LoadFile must run
 * before them. The SetReferences methods attach two shared objects to a child document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using Core;
using Sector.Core;

namespace Broker.Services
{
    using DTS = BrokerDataClasses.DTS.DTS;
    using GTD = BrokerDataClasses.GTD;
    using KDT = BrokerDataClasses.KDT.KDT;
    using KDTKTS = BrokerDataClasses.KDTKTS.KDTKTS;
    using PGC = BrokerDataClasses.PaymentGuaranteeCalculation.PGC;

    public class FileService
    {
        /// <summary>
        /// Each SetReferences call refills these same two instances and hands them to the child
        /// document. All children attached through one FileService therefore see the contents of
        /// the latest Assign.
        /// </summary>
        private readonly GA dataGA = new GA(null);
        private readonly G54 dataG54 = new G54(null);

        /// <summary>
        /// LoadFile sets these and the Get methods read them. Each is null when the loaded file
        /// lacks that section, and the matching Has flag is then false.
        /// </summary>
        private XmlNode nodeDTS;
        private XmlNode nodeKTS;
        private XmlNode nodeKDT;
        private XmlNode nodePGC;

        public static void MakeReservCopy(IProgress wProgress, DocDTO dto)
        {
            wProgress.BeginProgressBar("Выполняется резервное сохранение изменений");
            DateTime dateTime = DateTime.Now;
            // The name has the form <PathToReservCopy>\<NumID>___<short date>_<short time>.xd3.
            // Colons in the time are replaced because Windows file names cannot contain them, so a
            // short time of 14:05 becomes 14-05. Two copies made in the same minute get the same
            // name, and the later one replaces the earlier.
            string fileName = SaveProperty.PathToReservCopy + "\\" +
                              dto.fData.NumID + "___" +
                              dateTime.ToShortDateString() + "_" +
                              dateTime.ToShortTimeString().Replace(":", "-") + ".xd3";

            // Content goes to a temporary file first and is copied to fileName only after the
            // writer is flushed and closed. An exception while writing therefore leaves any
            // earlier backup with that name as it was.
            string filenameTmp = Path.GetTempFileName();
            if (!Directory.Exists(SaveProperty.PathToReservCopy))
                Directory.CreateDirectory(SaveProperty.PathToReservCopy);
            wProgress.DoProgressBar(10);
            try
            {
                using (FileStream outfile = new FileStream(filenameTmp, FileMode.Create,
                           FileAccess.Write, FileShare.Write))
                {
                    // The header carries DocumentType, Date in dd.MM.yyyy, Version 4 and FileType.
                    // LoadFile requires all four attributes and throws if any is absent.
                    using (TextWriter swf = new StreamWriter(outfile, Encoding.UTF8))
                    {
                        // Записываем заголовок
                        swf.Write("<Root DocumentType=\"{0}\" Date=\"{1}\" Version=\"{2}\" FileType=\"{3}\">\r\n"
                            , (int)DocumentType.Declaration
                            , DateTime.Today.ToString("dd.MM.yyyy", FormatInfo.DateTimeFormat)
                            , 4
                            , (int)FileType.XML);

                        // сами данные
                        dto.fData.DoSerialize2(swf);
                        swf.WriteLine("\r\n");
                        wProgress.DoProgressBar(25);

                        // теперь пишем отношения....
                        swf.WriteLine("<RelationsDocuments>\r\n");
                        // DTS
                        string strDTS2 = null;
                        // With neither DTS variant in memory, the DTS row owned by this
                        // declaration is queried: not deleted, newest CreateDate first. Otherwise
                        // fDTS is serialized in preference to fDTS2.
                        if (dto.fDTS == null && dto.fDTS2 == null)
                        {
                            var dic = new Dictionary<string, object>
                                    {
                                        {"@Owner", (int)OwnerType.Declaration},
                                        {"@OwnerID", dto.fData.ID}
                                    };
                            strDTS2 = (string)
                                      MSSQLUtils.GetSingleValue(
                                          "select XMLProperties from DTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                                          dic);
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            if (dto.fDTS != null)
                                dto.fDTS.DoSerialize(sb);
                            else if (dto.fDTS2 != null)
                                dto.fDTS2.DoSerialize(sb);
                            // A serialization of zero or one character counts as empty, so no DTS
                            // element is written for it.
                            strDTS2 = sb.Length > 1 ? sb.ToString() : null;
                        }


                        // When no source produced text (no row, a null XMLProperties or an empty
                        // serialization), the DTS element is left out entirely, and LoadFile will
                        // then set HasDTS to false.
                        if (strDTS2 != null)
                        {
                            swf.Write("<DTS>\r\n");
                            swf.Write(strDTS2);
                            swf.Write("\r\n</DTS>\r\n");
                        }

                        wProgress.DoProgressBar(50);
                        GC.Collect();

                        // KTS
                        string strKTS = null;

                        // The same choice as for DTS: the in-memory KTS is used when present,
                        // otherwise the newest non-deleted KTS row owned by the declaration.
                        if (dto.fKTS == null)
                        {
                            var dic = new Dictionary<string, object>
                            {
                                {"@Owner", (int)OwnerType.Declaration},
                                {"@OwnerID", dto.fData.ID}
                            };
                            strKTS = (string)
                                     MSSQLUtils.GetSingleValue("select XMLProperties from KTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                                         dic);
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            dto.fKTS.DoSerialize(sb);
                            strKTS = sb.Length > 1 ? sb.ToString() : null;
                        }


                        wProgress.DoProgressBar(30);

                        wProgress.DoProgressBar(45);
                        if (strKTS != null)
                        {
                            swf.Write("<KTS>\r\n");
                            swf.Write(strKTS);
                            swf.Write("\r\n</KTS>\r\n");
                        }

                        wProgress.DoProgressBar(75);
                        GC.Collect();

                        // KDT
                        if (dto.fKDT != null)
                        {
                            // KDT and PGC are written straight into the writer with DoSerialize2
                            // rather than through a StringBuilder, so no length check applies to
                            // them.
                            swf.Write("<KDT>\r\n");
                            dto.fKDT.DoSerialize2(swf);
                            swf.Write("\r\n</KDT>\r\n");
                        }
                        else
                        {
                            // The KDT and PGC tables filter on an OwnerType column, while DTS and
                            // KTS filter on Owner; the same two parameters are bound in both
                            // cases.
                            var dic = new Dictionary<string, object>
                            {
                                {"@Owner", (int)OwnerType.Declaration},
                                {"@OwnerID", dto.fData.ID}
                            };
                            // An ID query first checks that a matching row exists, so the KDT
                            // element is opened only when there is a row. XMLProperties is then
                            // fetched with the same filter and order.
                            var cntKdt =
                                (Guid?)MSSQLUtils.GetSingleValue(
                                    "select ID from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                                    dic);

                            if (cntKdt != null)
                            {
                                swf.Write("<KDT>\r\n");
                                string strKDT = (string)
                                                MSSQLUtils.GetSingleValue(
                                                    "select XMLProperties from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                                                    dic);
                                swf.Write(strKDT);

                                swf.Write("\r\n</KDT>\r\n");
                            }
                        }

                        // PGC
                        if (dto.fPGC != null)
                        {
                            swf.Write("<PGC>\r\n");
                            dto.fPGC.DoSerialize2(swf);
                            swf.Write("\r\n</PGC>\r\n");
                        }
                        else
                        {
                            // The same two-step database lookup as for KDT, run against the PGC
                            // table.
                            var dic = new Dictionary<string, object>
                            {
                                {"@Owner", (int)OwnerType.Declaration},
                                {"@OwnerID", dto.fData.ID}
                            };
                            var cntPGC =
                                (Guid?)MSSQLUtils.GetSingleValue(
                                    "select ID from PGC where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                                    dic);

                            if (cntPGC != null)
                            {
                                swf.Write("<PGC>\r\n");
                                string strPGC = (string)
                                                MSSQLUtils.GetSingleValue(
                                                    "select XMLProperties from PGC where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                                                    dic);
                                swf.Write(strPGC);

                                swf.Write("\r\n</PGC>\r\n");
                            }
                        }

                        wProgress.DoProgressBar(20);

                        GC.Collect();

                        wProgress.DoProgressBar(90);
                        // These closing tags match the Root element and the RelationsDocuments
                        // element opened earlier.
                        swf.Write("</RelationsDocuments>");
                        swf.WriteLine("\r\n</Root>");
                        swf.Flush();
                        wProgress.DoProgressBar(98);
                    }
                }

                // An existing backup with the same name is removed first, because File.Copy
                // without the overwrite flag fails when the target exists.
                if (File.Exists(fileName))
                    File.Delete(fileName);
                File.Copy(filenameTmp, fileName);
            }
            finally
            {
                // Runs on success and on failure, so the progress bar always reaches 100. Any
                // exception still propagates to the caller.
                wProgress.DoProgressBar(100);
            }
        }

        /// <summary>
        /// Сохранить документ с заданым ID в файл
        /// </summary>
        /// <param name="id"></param>
        /// <param name="fl"></param>
        public static void SaveToFile(Guid id, string fl)
        {
            // Every part comes from the database: the declaration is the GTD row with this ID, and
            // each related document is the newest non-deleted row it owns. Any existing target
            // file is removed before writing starts.
            string filenameTmp = Path.GetTempFileName();
            if (File.Exists(fl))
                File.Delete(fl);
            //удаляем старый файл, если он есть и он не устарел

            using (FileStream outfile = new FileStream(filenameTmp, FileMode.Open, FileAccess.Write))
            {
                // Path.GetTempFileName has already created the empty temp file, which is why
                // FileMode.Open succeeds here.
                using (StreamWriter swf = new StreamWriter(outfile, Encoding.UTF8))
                {
                    // Записываем заголовок
                    swf.Write("<Root DocumentType=\"{0}\" Date=\"{1}\" Version=\"{2}\" FileType=\"{3}\">\r\n"
                        , (int)DocumentType.Declaration
                        , DateTime.Today.ToString("dd.MM.yyyy", FormatInfo.DateTimeFormat)
                        , 4
                        , (int)FileType.XML);
                    // сами данные
                    var dic = new Dictionary<string, object> { { "@ID", id } };
                    // WriteCmdResult writes the query result into swf rather than returning it,
                    // and the related-document queries below are handled the same way.
                    MSSQLUtils.WriteCmdResult("select [XmlProperties] from GTD where [ID] = @ID", swf, dic);
                    swf.WriteLine("\r\n");

                    // теперь пишем отношения....
                    dic = new Dictionary<string, object>
                                  {
                                      {"@Owner", (int)OwnerType.Declaration},
                                      {"@OwnerID", id}
                                  };
                    // Each related document is checked with an ID query before its element is
                    // written, so a document with no row gets no element at all.
                    var cntDTS = (Guid?)MSSQLUtils.GetSingleValue("select ID from DTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", dic);
                    swf.WriteLine("<RelationsDocuments>\r\n");
                    if (cntDTS != null)
                    {
                        swf.Write("<DTS>\r\n");
                        MSSQLUtils.WriteCmdResult("select XMLProperties from DTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", swf, dic);
                        swf.Write("\r\n</DTS>\r\n");
                    }
                    var cnt = (Guid?)MSSQLUtils.GetSingleValue("select ID from KTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", dic);
                    if (cnt != null)
                    {
                        swf.Write("<KTS>\r\n");
                        MSSQLUtils.WriteCmdResult("select XMLProperties from KTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", swf, dic);
                        swf.Write("\r\n</KTS>\r\n");
                    }
                    var cntKdt = (Guid?)MSSQLUtils.GetSingleValue("select ID from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", dic);
                    if (cntKdt != null)
                    {
                        swf.Write("<KDT>\r\n");
                        MSSQLUtils.WriteCmdResult(
                            "select XMLProperties from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                            swf, dic);
                        swf.Write("\r\n</KDT>\r\n");
                    }

                    var cntPGC = (Guid?)MSSQLUtils.GetSingleValue("select ID from PGC where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc", dic);
                    if (cntPGC != null)
                    {
                        swf.Write("<PGC>\r\n");
                        MSSQLUtils.WriteCmdResult(
                            "select XMLProperties from PGC where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                            swf, dic);
                        swf.Write("\r\n</PGC>\r\n");
                    }
                    

                    swf.Write("</RelationsDocuments>");
                    swf.WriteLine("\r\n</Root>");
                    swf.Flush();
                }
            }
            // FileUtils.WriteXD3FromFile builds the final file from the temp file. The temp file
            // is deleted only once the target exists.
            if (File.Exists(filenameTmp))
            {
                //помещаем в него новые данные
                FileUtils.WriteXD3FromFile(fl, filenameTmp);
                if (File.Exists(fl))
                    File.Delete(filenameTmp);
            }
        }

        /// <summary>
        /// Загрузить файл
        /// </summary>
        /// <param name="filename"></param>
        public void LoadFile(string filename)
        {
            // Replaces the previous XmlDocument, and every node field and flag below is reassigned
            // from it, so the object reflects only the last loaded file.
            doc = new XmlDocument();
            string loadStr = FileUtils.ReadXD3(filename);
            // Length counts UTF-16 characters of two bytes each. For example, 40,000,000
            // characters give 80,000,000 bytes, which exceeds 62,914,560, so IsLargeFile becomes
            // true.
            IsLargeFile = loadStr.Length * 2 > 62914560;
            GC.Collect();
            // When ReadXD3 returns an empty string, XmlDocument.Load parses the file directly
            // instead.
            if (string.IsNullOrEmpty(loadStr))
                doc.Load(filename);
            else
                doc.LoadXml(loadStr);
            GC.Collect();
            var element = doc.DocumentElement;
            // The root element must exist and carry all four header attributes that MakeReservCopy
            // and SaveToFile write. Each absent attribute raises its own message.
            if (element == null)
                throw new Exception("У открываемого файла не найден заголовок");
            if (!element.HasAttribute("DocumentType"))
                throw new Exception("У открываемого файла в заголовке не найден аттрибут TypeDocument");
            if (!element.HasAttribute("Date"))
                throw new Exception("У открываемого файла в заголовке не найден аттрибут Date");
            if (!element.HasAttribute("Version"))
                throw new Exception("У открываемого файла в заголовке не найден аттрибут Version");
            if (!element.HasAttribute("FileType"))
                throw new Exception("У открываемого файла в заголовке не найден аттрибут FileType");
            // DocumentType and FileType must be numeric, or Convert.ToInt32 throws. Date is parsed
            // with the application's FormatInfo, and only DocumentType is compared to an expected
            // value.
            var documentType = (DocumentType)Convert.ToInt32(element.Attributes["DocumentType"].Value);
            var date = Convert.ToDateTime(element.Attributes["Date"].Value, FormatInfo.DateTimeFormat);
            Version = element.Attributes["Version"].Value;
            var fileType = (FileType)Convert.ToInt32(element.Attributes["FileType"].Value);
            if (documentType != DocumentType.Declaration)
                throw new Exception("Открываемый файл не является файлом ДТ");
            // The DTS child elements are scanned for the first one named Method. IsDTSForm1 is
            // true only if its inner XML is exactly 1, and the scan stops at that first Method
            // either way. For example, a Method of 2 gives false even if a later Method of 1
            // follows.
            nodeDTS = doc.SelectSingleNode("/Root/RelationsDocuments/DTS");
            HasDTS = nodeDTS != null;
            if (HasDTS)
            {
                IsDTSForm1 = false;
                for (int i = 0; i < nodeDTS.ChildNodes.Count; i++)
                {
                    if (nodeDTS.ChildNodes[i].Name != "Method") continue;
                    if (nodeDTS.ChildNodes[i].InnerXml != "1") break;
                    IsDTSForm1 = true;
                    break;
                }
            }

            nodeKTS = doc.SelectSingleNode("/Root/RelationsDocuments/KTS");
            HasKTS = nodeKTS != null;

            nodeKDT = doc.SelectSingleNode("/Root/RelationsDocuments/KDT");
            HasKDT = nodeKDT != null;
            // The same first-match rule on DocTypeID sets IsKDTKTS: it is true only for the exact
            // text 10. GetKDT and GetKDTKTS both read this same nodeKDT.
            if (nodeKDT != null)
            {
                IsKDTKTS = false;
                for (int i = 0; i < nodeKDT.ChildNodes.Count; i++)
                {
                    if (nodeKDT.ChildNodes[i].Name != "DocTypeID") continue;
                    if (nodeKDT.ChildNodes[i].InnerXml != "10") break;
                    IsKDTKTS = true;
                    break;
                }
            }
            nodePGC = doc.SelectSingleNode("/Root/RelationsDocuments/PGC");
            HasPGC = nodePGC != null;

        }

        public bool IsKDTKTS { get; set; }
        /// <summary>
        /// LoadFile sets this from the estimated in-memory size of the loaded text.
        /// </summary>
        public bool IsLargeFile { get; set; }
        /// <summary>
        /// Holds the document parsed by the last LoadFile; the cached section nodes point into it.
        /// </summary>
        public XmlDocument doc { get; set; }
        /// <summary>
        /// Holds the raw Version attribute text of the loaded header, which LoadFile stores without
        /// checking.
        /// </summary>
        public string Version { get; set; }
        public bool IsDTSForm1 { get; set; }

        /// <summary>
        /// Вернуть DTS1
        /// </summary>
        /// <returns></returns>
        public DTS GetDTS1(IProgress progress = null)
        {
            // Builds a new DTS1 from the cached DTS node, so it needs a prior LoadFile with HasDTS
            // true. The ID is reset to Guid.Empty after loading, so the result keeps no identifier
            // taken from the file.
            DTS1 dts = new DTS1(null, 1, false, progress, null);
            dts.LoadFromXmlNode(nodeDTS);
            dts.ID = Guid.Empty;
            return dts;
        }

        /// <summary>
        /// Вернуть DTS2
        /// </summary>
        /// <returns></returns>
        public DTSout_CUType GetDTS2()
        {
            // The DTS2 form is not parsed here: the whole inner XML of the DTS node is stored as
            // XMLProperties text.
            DTSout_CUType dts = new DTSout_CUType(null);
            dts.XMLProperties = nodeDTS.InnerXml;
            dts.ID = Guid.Empty;
            return dts;
        }
        public bool HasKTS { get; set; }

        /// <summary>
        /// Вернуть KTS2
        /// </summary>
        /// <returns></returns>
        public KTS2 GetKTS(CurrencyList currencyList, IProgress progress = null)
        {
            // The caller's currency list is copied in before loading, so it is already in place
            // when LoadFromXmlNode runs.
            KTS2 kts = new KTS2(null, progress);
            kts.CurrencyList.Assign(currencyList);
            kts.LoadFromXmlNode(nodeKTS);
            kts.ID = Guid.Empty;
            return kts;
        }

        public bool HasKDT { get; set; }

        public bool HasPGC { get; set; }

        /// <summary>
        /// Вернуть KDT спещиально предназначенные для KDTKTS 
        /// </summary>
        /// <returns></returns>
        public KDTKTS GetKDTKTS(IProgress progress = null)
        {
            // Reads the same nodeKDT that GetKDT reads, but into a KDTKTS, passing KDTType 0 and
            // then clearing the ID.
            KDTKTS kdt = new KDTKTS(null, (KDTType)0, progress);
            kdt.LoadFromXmlNode(nodeKDT);
            kdt.ID = Guid.Empty;
            return kdt;
        }

        /// <summary>
        /// Вернуть PGC
        /// </summary>
        /// <returns></returns>
        public BrokerDataClasses.PaymentGuaranteeCalculation.PGC GetPGC(IProgress progress)
        {
            // Follows the same pattern for PGC: a new object, loaded from nodePGC, with its ID
            // cleared afterwards.
            PGC pgc = new PGC(null, (KDTType)0, progress);
            pgc.LoadFromXmlNode(nodePGC);
            pgc.ID = Guid.Empty;
            return pgc;
        }

        /// <summary>
        /// Вернуть KDT
        /// </summary>
        /// <returns></returns>
        public KDT GetKDT(IProgress progress = null)
        {
            KDT kdt = new KDT(null, (KDTType)0, progress);
            kdt.LoadFromXmlNode(nodeKDT);
            kdt.ID = Guid.Empty;
            return kdt;
        }

        public bool HasDTS { get; set; }

        /// <summary>
        /// Обновить дочерний объект KDT дополнительно заднными данными
        /// </summary>        
        public void SetReferencesKDT(KDT fKDT, GTD fData)
        {
            // When fData is null, the shared objects keep whatever an earlier call assigned and
            // are still attached to fKDT.
            if (fData != null)
            {
                dataGA.Assign(fData.gA);
                dataG54.Assign(fData.g50_g54);
            }
            fKDT.ElGADT = dataGA;
            fKDT.g50_g54_el = dataG54;
        }
        /// <summary>
        /// Works as SetReferencesKDT does, for a KDTKTS, using the same shared instances.
        /// </summary>
        public void SetReferencesKDTKTS(KDTKTS fKDTKTS, GTD fData)
        {
            if (fData != null)
            {
                dataGA.Assign(fData.gA);
                dataG54.Assign(fData.g50_g54);
            }
            fKDTKTS.ElGADT = dataGA;
            fKDTKTS.g50_g54_el = dataG54;
        }


        /// <summary>
        /// Обновить дочерний объект PGC дополнительно заднными данными
        /// </summary>        
        public void SetReferencesPGC(BrokerDataClasses.PaymentGuaranteeCalculation.PGC fPGC, GTD fData)
        {
            // Works as SetReferencesKDT does, for a PGC; a null fData again leaves the shared
            // contents unchanged.
            if (fData != null)
            {
                dataGA.Assign(fData.gA);
                dataG54.Assign(fData.g50_g54);
            }
            fPGC.ElGADT = dataGA;
            fPGC.g50_g54_el = dataG54;
        }
    }
}

using System;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;
using BrokerDataClasses;
using BrokerDataClasses.KTS;
using Sector.Core;

namespace Broker
{
    /// <summary>
    /// Opening the declaration's KDT, KDT/KTS, KTS and PGC: the open one, else the newest one saved with the declaration
    /// (tables KDT, KTS, PGC by OwnerID), else - on the user's request - a new one made from the declaration.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// DocTypeID of the KDT table's rows that hold a KDT/KTS (the rest are plain KDTs).
        /// </summary>
        private const int KDTKTSDocTypeID = 10;

        /// <summary>
        /// Opens the KDT (isKDTKTS: the KDT/KTS) of the declaration. isNew makes a new one from the declaration even when
        /// one is open or saved; sender is the ribbon item the user clicked: without it (pages reopened by the program)
        /// nothing new is made.
        /// </summary>
        public void OpenKDT(bool isNew, object sender, bool isKDTKTS)
        {
            if (fData == null)
                return;
            if (isKDTKTS)
            {
                if (fKdtkts == null || isNew)
                {
                    BrokerDataClasses.KDTKTS.KDTKTS kdtkts = null;
                    if (!isNew)
                        kdtkts = LoadRelated("select ID, XMLProperties from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 and DocTypeID=@DocType order by CreateDate desc",
                            (int)OwnerType.Declaration, KDTKTSDocTypeID, () => new BrokerDataClasses.KDTKTS.KDTKTS(fData, KDTType.KDT1005, this),
                            (d, id, node) => { d.LoadFromXmlNode(node); d.ID = id; });
                    if (kdtkts == null)
                    {
                        if (sender == null)
                            return;
                        kdtkts = new BrokerDataClasses.KDTKTS.KDTKTS(fData, KDTType.KDT1005, this);
                        kdtkts.Assign(fData);
                        kdtkts.ID = Guid.Empty;
                    }
                    fKDTKTSAutoSaver.Stop();
                    fKdtkts = kdtkts;
                    SetReferencesKDTKTS();
                    fKDTKTSAutoSaver.Start(fKdtkts);
                }
                OpenKDTKTSMain();
                if (fKdtkts.Goodys.Count > 1)
                    OpenKDTKTSGoody();
                if (fKdtkts.ListGoodys.Count > 0)
                    OpenKDTKTSListGoodys();
                OpenKDTKTSMain();
            }
            else
            {
                if (fKDT == null || isNew)
                {
                    BrokerDataClasses.KDT.KDT kdt = null;
                    if (!isNew)
                        kdt = LoadRelated("select ID, XMLProperties from KDT where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 and DocTypeID<>@DocType order by CreateDate desc",
                            (int)OwnerType.Declaration, KDTKTSDocTypeID, () => new BrokerDataClasses.KDT.KDT(fData, KDTType.KDT1005, this),
                            (d, id, node) => { d.LoadFromXmlNode(node); d.ID = id; });
                    if (kdt == null)
                    {
                        if (sender == null)
                            return;
                        kdt = new BrokerDataClasses.KDT.KDT(fData, KDTType.KDT1005, this);
                        kdt.Assign(fData);
                        kdt.ID = Guid.Empty;
                    }
                    fKDTAutoSaver.Stop();
                    fKDT = kdt;
                    SetReferencesKDT();
                    DoLinkSavingHandlers(fKDT);
                    fKDTAutoSaver.Start(fKDT);
                }
                OpenKDTForm();
                if (fKDT.Goodys.Count > 1)
                    OpenKDTGoody();
                if (fKDT.ListGoodys.Count > 0)
                    OpenKDTListGoodys();
                OpenKDTForm();
            }
            RefreshStateButtons();
        }

        /// <summary>
        /// Opens the PGC of the declaration; reopen (pages reopened by the program) takes only an open or saved one.
        /// </summary>
        public void OpenPGC(bool reopen)
        {
            if (fData == null)
                return;
            if (fPGC == null)
            {
                BrokerDataClasses.PaymentGuaranteeCalculation.PGC pgc = LoadRelated("select ID, XMLProperties from PGC where OwnerType=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                    (int)OwnerType.Declaration, 0, () => new BrokerDataClasses.PaymentGuaranteeCalculation.PGC(fData, KDTType.KDT1005, this),
                    (d, id, node) => { d.LoadFromXmlNode(node); d.ID = id; });
                if (pgc == null)
                {
                    if (reopen)
                        return;
                    pgc = new BrokerDataClasses.PaymentGuaranteeCalculation.PGC(fData, KDTType.KDT1005, this);
                    pgc.Assign(fData);
                    pgc.ID = Guid.Empty;
                }
                fPGC = pgc;
                SetReferencesPGC();
                fPGCAutoSaver.Start(fPGC);
            }
            OpenPGCMain();
            if (fPGC.Goodys.Count > 1)
                OpenPGCGoody();
            OpenPGCMain();
            RefreshStateButtons();
        }

        /// <summary>
        /// Opens the KTS of the declaration: the open one, the saved one or a new one made from the declaration (its values
        /// before the correction).
        /// </summary>
        public void OpenKTS()
        {
            if (fData == null)
                return;
            if (fKTS == null)
            {
                KTS2 kts = LoadRelated("select ID, XMLProperties from KTS where Owner=@Owner and OwnerID=@OwnerID and IsDeleted=0 order by CreateDate desc",
                    (int)DocumentType.GTD, 0, () => NewKTS(),
                    (d, id, node) => { d.LoadFromXmlNode(node); d.ID = id; });
                if (kts == null)
                {
                    kts = NewKTS();
                    kts.Assign(fData);
                    kts.OwnerID = fData.ID;
                }
                fKTS = kts;
                SetReferenceKTS();
                DoLinkSavingHandlers(fKTS);
                fKTSAutoSaver.Start(fKTS);
            }
            OpenKTSMain();
            if (fKTS.Goodys.Count > 1)
                OpenKTSGoody(false);
            if (fKTS.ListGoodys.Any())
                OpenKTSListGoodys();
            OpenKTSTabelFromWin();
            RefreshStateButtons();
        }

        private KTS2 NewKTS()
        {
            KTS2 kts = new KTS2(null, this);
            kts.CurrencyList.Assign(fData.CurrencyList);
            return kts;
        }

        /// <summary>
        /// The KTS main sheet's tab comes to the front again after the goods sheets opened (as the KDT/KTS and PGC main
        /// sheets are opened a second time).
        /// </summary>
        public void OpenKTSTabelFromWin()
        {
            if (fKTS != null)
                OpenKTSMain();
        }

        /// <summary>
        /// The newest document of the declaration saved in the table the query reads (ID and XMLProperties), made by create
        /// and filled by load from the stored XML, its save then updating that row; null when there is none or the
        /// declaration was never saved.
        /// </summary>
        private T LoadRelated<T>(string sql, int owner, int docType, Func<T> create, Action<T, Guid, XmlNode> load) where T : BrokerSaveObject
        {
            if (fData.ID == Guid.Empty || MSSQLUtils.Connection == null)
                return null;
            Guid id;
            string xml;
            using (SqlCommand command = new SqlCommand(sql, MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@Owner", owner);
                command.Parameters.AddWithValue("@OwnerID", fData.ID);
                if (sql.Contains("@DocType"))
                    command.Parameters.AddWithValue("@DocType", docType);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    id = (Guid)reader["ID"];
                    xml = reader["XMLProperties"] as string;
                }
            }
            if (string.IsNullOrEmpty(xml))
                return null;
            XmlDocument document = new XmlDocument();
            document.LoadXml("<Document>" + xml + "</Document>");
            T loaded = create();
            load(loaded, id, document.DocumentElement);
            loaded.MarkStored();
            return loaded;
        }
    }
}

/*
 * Builds and manages a bindable list of deleted documents (the trash) for the broker application,
 * and restores or permanently deletes them. Load clears the list and runs one Fill method per
 * document kind, each querying rows with IsDeleted = 1 and turning every row into a TrashDocument
 * tagged with a fixed DocType and display name. Recovery and DeleteDocument branch on DocType to
 * call the matching static routine in BrokerDataClasses, then take the entry out of the list. DTS,
 * KTS and KDT entries carry an OwnerID that links them to a parent GTD entry in the same list.
 * That link drives parent-first recovery and the removal of child entries when a GTD is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Windows;
using System.Threading.Tasks;

using BrokerDataClasses;
using BrokerDataClasses.DocCloud.Services;

namespace Broker
{
    /// <summary>
    /// Корзина - список удаленных документов
    /// </summary>
    public class Trash : System.ComponentModel.BindingList<TrashDocument>
    {
        /// <summary>
        /// Trash
        /// </summary>
        public Trash()
        {
        }

        /// <summary>
        /// Загрузка всех удаленных документов
        /// </summary>
        public void Load()
        {
            // Clearing first matters because every Fill method only appends; calling Load twice
            // without it would list each deleted document twice.
            this.Clear();
            // The call order sets the list order: all GTD entries, then TD, DTS, KDT, KTS, MDP,
            // statements, pre-release statements, express declarations and vehicle declarations.
            // Each group is sorted by CreateDate descending only inside itself.
            FillDT();
            FillTD();
            FillDTS();
            FillKDT();
            FillKTS();
            FillMDP();
            FillStatement();
            FillStatementDT();
            FillExpressDT();
            FillTDTransport();
        }

        /// <summary>
        /// Restores a declaration in the cloud service through ICloudService. It blocks until the
        /// async call ends, so the caller goes on only after the cloud step is done, and a failure
        /// reaches the caller as an exception.
        /// </summary>
        private void RecoveryDeclarationFromCloud(Guid declarationId)
        {
            // The scope is disposed when this method returns, and that happens only after the
            // blocking wait below, so the resolved service stays alive for the whole cloud call.
            using var lifetime = Bootstrap.Container.CreateScope();
            var cloudService = lifetime.Resolve<ICloudService>();

            // Task.Run starts the async call on a thread-pool thread, so its continuations don't
            // need the calling thread, which GetResult blocks. GetAwaiter().GetResult() rethrows
            // the original exception rather than wrapping it in an AggregateException.
            Task.Run(async () =>
            {
                await cloudService.RecoverDeclaration(declarationId);
            }).GetAwaiter().GetResult();
        }

        
        /// <summary>
        /// Recovery Восстановление документа
        /// </summary>
        /// <param name="doc">Восстанавливаемый документ.</param>
        public void Recovery(TrashDocument doc)
        {
            // Holds the parent GTD entry found for DTS, KTS or KDT documents. It stays null for
            // the other branches.
            TrashDocument gtd = null;

            switch (doc.DocType)
            {
                case DocumentType.GTD:
                    try
                    {
                        // When no user is signed in, the cloud step and the owner check are both
                        // skipped, and only the local database restore below runs.
                        if (AppData.IsAuthorized)
                        {
                            // A declaration owned by another user is refused. The early return
                            // also skips the list removal at the end, so the entry stays in the
                            // trash.
                            if (doc.UserID != AppData.UserID)
                            {
                                MessageBox.Show("Невозможно восстановить ДТ, принадлежащую другому пользователю", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                                return;
                            }
                            // The cloud restore runs before the local one. If it throws, the catch
                            // below reports the error and the local restore does not run.
                            RecoveryDeclarationFromCloud(doc.ID);
                        }
                        BrokerDataClasses.GTD.RecoveryFromTrash(doc.ID);
                    }
                    catch (Exception err)
                    {
                        // The error is only shown to the user. Control then continues after the
                        // switch, so the entry is still removed from the list.
                        MessageBox.Show("Произошла ошибка при попытке восстановить документ (" + err.Message + ")", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    break;
                case DocumentType.DTS: // Восстанавливаем DTS.
                    // Сначала проверяем наличие ДТ из которой возник данный ДТС.
                    gtd = this.GetDocument(doc.OwnerID, DocumentType.GTD);
                    // The parent is looked up only among the trash entries. If the parent GTD is
                    // not in the trash, the DTS alone is restored.
                    if (gtd != null)
                    {
                        if (AppData.IsAuthorized && gtd.UserID == AppData.UserID)
                        {
                            // This cloud recovery runs only for a parent owned by the current
                            // user. The recursive Recovery call below then runs the check again and
                            // recovers the same parent from the cloud a second time.
                            RecoveryDeclarationFromCloud(gtd.ID);
                        }
                        // The recursive call restores the parent GTD and removes it from this
                        // list. If it refuses the parent because another user owns it, it returns,
                        // and the DTS is still restored on the next line.
                        Recovery(gtd);
                    }
                    // The child is restored after its parent, so by the time the DTS comes back
                    // its owning declaration has already been handled.
                    BrokerDataClasses.DTS.DTS.RecoveryDTSFromTrash(doc.ID);
                    break;
                case DocumentType.KTS: // Восстанавливаем KTS.
                    // Сначала проверяем наличие ДТ из которой возник данный КТС.
                    gtd = this.GetDocument(doc.OwnerID, DocumentType.GTD);
                    // Unlike DTS, KTS relies entirely on the recursive Recovery call for any cloud
                    // step, and that call applies the owner check itself.
                    if (gtd != null)
                        Recovery(gtd);
                    // As with DTS, this runs even when the recursive call returned early for a
                    // parent owned by another user.
                    BrokerDataClasses.KTS.KTS2.RecoveryKTSFromTrash(doc.ID);
                    break;
                case DocumentType.KDT: // Восстанавливаем KDT.
                    // Сначала проверяем наличие ДТ из которой возник данный КДТ.
                    gtd = this.GetDocument(doc.OwnerID, DocumentType.GTD);
                    // The same parent-first rule as for KTS. Recovery(gtd) handles the cloud step
                    // and the owner check for the parent.
                    if (gtd != null)
                        Recovery(gtd);
                    BrokerDataClasses.KDT.KDT.RecoveryKDTFromTrash(doc.ID);
                    break;
                // TD entries go through the same GTD restore routine as the GTD branch, but
                // without the cloud step or owner check.
                case DocumentType.TD: // Восстанавливаем TD.
                    BrokerDataClasses.GTD.RecoveryFromTrash(doc.ID);
                    break;
                case DocumentType.MDP: // Восстанавливаем MDP.
                    BrokerDataClasses.MDP.MDP.RecoveryMDPFromTrash(doc.ID);
                    break;
                case DocumentType.Statement: //восстанавливаем заявления
                    BrokerDataClasses.Statement.StatementDoc.RecoveryStatementFromTrash(doc.ID);
                    break;
                case DocumentType.StatementDT: //восстанавливаем заявления до выпуска
                    BrokerDataClasses.StatementDT.StatementDT.RecoveryFromTrash(doc.ID);
                    break;
                case DocumentType.ExpresDT: //восстанавливаем экспресс ДТ
                    BrokerDataClasses.ExpresDT.ExpresDT.RecoveryExpresDTFromTrash(doc.ID);
                    break;
                case DocumentType.TDTransport: //восстанавливаем Декларации на ТС
                    BrokerDataClasses.TDTransport.TDTransportMain.RecoveryTDTransportFromTrash(doc.ID);
                    break;
                // An unknown DocType throws before the list is touched, so the entry stays in the
                // trash.
                default:
                    throw new Exception("Recovery - не определен тип документа.");
            }

            // Removal from the list happens only after the branch finishes. An exception thrown by
            // any branch other than GTD leaves the entry in place.
            this.Remove(doc);
        }

        /// <summary>
        /// Проверяем наличие документа с определенным ID.
        /// </summary>
        /// <param name="id">ID документа.</param>
        /// <returns>Если есть, то TRUE, иначе FALSE.</returns>
        public bool DocumentExists(Guid id, DocumentType docType)
        {
            // A linear scan that needs both DocType and ID to match, and it returns at the first
            // hit. An empty list gives false.
            for (int i = 0; i < this.Count; i++)
                if (this[i].DocType == docType)
                    if (this[i].ID.Equals(id))
                        return true;
            return false;
        }

        /// <summary>
        /// Проверяем наличие документа с определенным ID.
        /// </summary>
        /// <param name="id">ID документа.</param>
        /// <param name="docType">Тип документа.</param>
        /// <returns>Возвращаем документ или NULL в противном случае.</returns>
        public TrashDocument GetDocument(Guid id, DocumentType docType)
        {
            // The same scan as DocumentExists, but it returns the first entry whose DocType and ID
            // both match, or null when nothing matches or the list is empty.
            for (int i = 0; i < this.Count; i++)
                if (this[i].DocType == docType)
                    if (this[i].ID.Equals(id))
                        return this[i];

            return null;
        }
        
        /// <summary>
        /// Permanently deletes a trashed document through the static routine for its type, then
        /// drops it from the list. If the routine throws, the entry stays listed.
        /// </summary>
        public void DeleteDocument(TrashDocument doc)
        {
            switch (doc.DocType)
            {
                case DocumentType.GTD:

                    // After the GTD is deleted from the database, its DTS, KDT and KTS entries are
                    // taken out of this list as well, so no trash entry keeps pointing at a
                    // missing owner.
                    BrokerDataClasses.GTD.DeleteGTD(doc.ID);
                    // Убираем из списка все связанные документы.
                    DeleteRelationDocuments(doc.ID);
                    break;
                case DocumentType.TD:
                    // TD entries are deleted through the Transit TD routine, not the GTD one used
                    // above.
                    BrokerDataClasses.Transit.TD.DeleteGTD(doc.ID);

                    break;
                case DocumentType.MDP:
                    BrokerDataClasses.MDP.MDP.DeleteMDPFromDB(doc.ID);
                    break;
                case DocumentType.DTS:
                    BrokerDataClasses.DTS.DTS.DeleteDTSFromDB(doc.ID);
                    break;
                case DocumentType.KTS: // Удаление КТС.
                    BrokerDataClasses.KTS.KTS2.DeleteKTSFromDB(doc.ID);
                    break;
                case DocumentType.KDT: // Удаление KDT.
                    BrokerDataClasses.KDT.KDT.DeleteKDTFromDB(doc.ID);
                    break;
                case DocumentType.Statement:
                    BrokerDataClasses.Statement.StatementDoc.DeleteDoc(doc.ID);
                    break;
                case DocumentType.StatementDT:
                    BrokerDataClasses.StatementDT.StatementDT.DeleteStatementDT(doc.ID);
                    break;
                case DocumentType.ExpresDT:
                    BrokerDataClasses.ExpresDT.ExpresDT.DeleteExpresDTFromDB(doc.ID);
                    break;
                case DocumentType.TDTransport:
                    BrokerDataClasses.TDTransport.TDTransportMain.DeleteTDTransportFromDB(doc.ID);
                    break;
                
                // An unknown DocType throws before Remove, so the list keeps the entry.
                default:
                    throw new Exception("Не определен тип документа.");
            }
            // For a GTD, DeleteRelationDocuments has already removed the children. This removes
            // the GTD entry itself.
            this.Remove(doc);
        }

        #region Delete Relation

        /// <summary>
        /// Удаление всех связанных документов.
        /// </summary>
        /// <param name="gtdID">ID документа.</param>
        private void DeleteRelationDocuments(Guid gtdID)
        {
            // The loop walks backwards so that RemoveAt does not shift entries that are still to
            // be checked. For example, with entries 0..3, removing index 3 and then index 1 leaves
            // indexes 0 and 2 to be checked at their original positions.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                // Only DTS, KDT and KTS entries carry an OwnerID that the fill queries read, so
                // only these three types can be children of a GTD.
                if (this[i].DocType == DocumentType.DTS ||
                   this[i].DocType == DocumentType.KDT ||
                   this[i].DocType == DocumentType.KTS)
                {
                    // The removal affects only this in-memory list. Nothing here touches the
                    // database.
                    if (this[i].OwnerID.Equals(gtdID))
                        this.RemoveAt(i);
                }
            }
        }
        #endregion

        #region Fill Document

        /// <summary>
        /// Reads deleted declarations from the gtd table where DocTypeID = 2, skipping rows marked
        /// IsCloudOnly. FillTD reads the same table with DocTypeID 1.
        /// </summary>
        private void FillDT()
        {
            // The command uses the shared application connection, which must already be open.
            // ExecuteReader throws on a closed connection.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = BrokerDataClasses.AppData.Connection;
            // The query has a left join to users, so a document whose user row is missing still
            // appears, with a DBNull User. Status is selected but not mapped below.
            cmd.CommandText = "select gtd.ID,gtd.NumID,gtd.Comment,gtd.CreateDate,gtd.DeleteDate,gtd.Direction,gtd.[Proc],gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.GTDDate,gtd.KeyNum,gtd.Num,gtd.DopInfo,gtd.UserID,u.Name as [User], gtd.[Status], gtd.[GoodDescription], gtd.[TotalCustomsCost], gtd.[TotalWeightNetto] --, KTS.id as [isKTS], KDT.id as [isKDT], DTS.id as [isDTS]\n                from gtd left join users u on u.id=gtd.UserID\n                where gtd.DocTypeID = 2 and IsDeleted = 1 and IsCloudOnly = 0\n                order by CreateDate Desc";

            // The using block closes the reader before the next Fill method runs its own command
            // on the same connection, which a SqlConnection needs unless several active result
            // sets are enabled.
            using (SqlDataReader r = cmd.ExecuteReader())
            {
                // HasRows only guards the loop. On an empty result the while loop would already do
                // nothing.
                if (r.HasRows)
                {
                    while (r.Read())
                    {
                        TrashDocument doc = new TrashDocument();
                        // Every optional column is checked against DBNull before assignment, so
                        // null columns leave the TrashDocument property at its default. The direct
                        // casts still throw InvalidCastException if a column holds another SQL
                        // type.
                        if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                        if (r["CreateDate"] != DBNull.Value) doc.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                        if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);
                        if (r["NumID"] != DBNull.Value) doc.NumID = (string)r["NumID"];
                        if (r["Direction"] != DBNull.Value) doc.Direction = (string)r["Direction"];
                        if (r["Proc"] != DBNull.Value) doc.Proc = (string)r["Proc"];
                        if (r["forwarder"] != DBNull.Value) doc.forwarder = (string)r["forwarder"];
                        if (r["consignee"] != DBNull.Value) doc.consignee = (string)r["consignee"];
                        // Convert.ToInt32 accepts any numeric column type here, unlike the direct
                        // (int) casts used for MDP and express declarations.
                        if (r["CountGoody"] != DBNull.Value) doc.CountGoody = Convert.ToInt32(r["CountGoody"]);
                        if (r["GTDDate"] != DBNull.Value) doc.GTDDate = Convert.ToDateTime(r["GTDDate"]);
                        if (r["KeyNum"] != DBNull.Value) doc.KeyNum = (string)r["KeyNum"];
                        if (r["Num"] != DBNull.Value) doc.Num = (string)r["Num"];
                        if (r["User"] != DBNull.Value) doc.User = (string)r["User"];
                        if (r["DopInfo"] != DBNull.Value) doc.DopInfo = (string)r["DopInfo"];
                        // UserID is the owner that Recovery compares with AppData.UserID before
                        // restoring a GTD.
                        if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                        if (r["GoodDescription"] != DBNull.Value) doc.GoodDescription = (string)r["GoodDescription"];
                        if (r["TotalCustomsCost"] != DBNull.Value) doc.TotalCustomsCost = (decimal)r["TotalCustomsCost"];
                        if (r["TotalWeightNetto"] != DBNull.Value) doc.TotalWeightNetto = (decimal)r["TotalWeightNetto"];

                        // ID is read without a DBNull check, so each row must have a non-null ID.
                        // A null throws and stops the whole Load.
                        doc.ID = (Guid)r["ID"];
                        doc.DocType = DocumentType.GTD;
                        // DocTypeName is the text shown for the document kind. DocType is the
                        // value Recovery and DeleteDocument switch on.
                        doc.DocTypeName = "ДТ";
                        this.Add(doc);
                    }
                }
            }
        }

        /// <summary>
        /// FillTD
        /// </summary>
        private void FillTD()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = BrokerDataClasses.AppData.Connection;
            cmd.CommandText = "select gtd.ID,gtd.NumID,gtd.Comment,gtd.CreateDate,gtd.DeleteDate,gtd.Direction,gtd.[Proc],gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.GTDDate,gtd.KeyNum,gtd.Num,gtd.DopInfo,gtd.UserID,u.Name as [User], gtd.[Status], gtd.[GoodDescription], gtd.[TotalCustomsCost], gtd.[TotalWeightNetto] --, KTS.id as [isKTS], KDT.id as [isKDT], DTS.id as [isDTS]\n                from gtd left join users u on u.id=gtd.UserID\n                where gtd.DocTypeID = 1 and IsDeleted = 1\n                order by CreateDate Desc";

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows)
                {
                    while (r.Read())
                    {
                        TrashDocument doc = new TrashDocument();
                        if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                        if (r["CreateDate"] != DBNull.Value) doc.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                        if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);
                        if (r["NumID"] != DBNull.Value) doc.NumID = (string)r["NumID"];
                        if (r["Direction"] != DBNull.Value) doc.Direction = (string)r["Direction"];
                        if (r["Proc"] != DBNull.Value) doc.Proc = (string)r["Proc"];
                        if (r["forwarder"] != DBNull.Value) doc.forwarder = (string)r["forwarder"];
                        if (r["consignee"] != DBNull.Value) doc.consignee = (string)r["consignee"];
                        if (r["CountGoody"] != DBNull.Value) doc.CountGoody = Convert.ToInt32(r["CountGoody"]);
                        if (r["GTDDate"] != DBNull.Value) doc.GTDDate = Convert.ToDateTime(r["GTDDate"]);
                        if (r["KeyNum"] != DBNull.Value) doc.KeyNum = (string)r["KeyNum"];
                        if (r["Num"] != DBNull.Value) doc.Num = (string)r["Num"];
                        if (r["User"] != DBNull.Value) doc.User = (string)r["User"];
                        if (r["DopInfo"] != DBNull.Value) doc.DopInfo = (string)r["DopInfo"];
                        if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                        if (r["GoodDescription"] != DBNull.Value) doc.GoodDescription = (string)r["GoodDescription"];
                        if (r["TotalCustomsCost"] != DBNull.Value) doc.TotalCustomsCost = (decimal)r["TotalCustomsCost"];
                        if (r["TotalWeightNetto"] != DBNull.Value) doc.TotalWeightNetto = (decimal)r["TotalWeightNetto"];

                        doc.ID = (Guid)r["ID"];
                        doc.DocType = DocumentType.TD;
                        doc.DocTypeName = "ТД";
                        this.Add(doc);
                    }
                }
            }
        }

        /// <summary>
        /// Reads deleted DTS documents and copies the descriptive columns from the owning gtd row
        /// through a left outer join. If the parent row is missing, those columns are DBNull and
        /// stay at their defaults.
        /// </summary>
        private void FillDTS()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = BrokerDataClasses.AppData.Connection;
            // UserID appears several times in the select list (dts twice, then gtd). The by-name
            // indexer returns the first column with that name, so UserID and the user name both
            // come from the DTS row, not from the parent declaration.
            cmd.CommandText = "select dts.id, dts.OwnerID, dts.UserID, dts.CreateDate, dts.DeleteDate, dts.UserID, u.Name as [User], gtd.NumID,gtd.Comment,gtd.Direction,gtd.[Proc],gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.GTDDate,gtd.KeyNum,gtd.Num,gtd.DopInfo,gtd.UserID,gtd.[Status], gtd.[GoodDescription], gtd.[TotalCustomsCost], gtd.[TotalWeightNetto]\n                from DTS left outer join GTD on (DTS.OwnerID = GTD.ID) left join users u on u.id=dts.UserID\n                where dts.IsDeleted = 1\n                order by dts.CreateDate Desc";

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows)
                {
                    while (r.Read())
                    {
                        TrashDocument doc = new TrashDocument();
                        if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                        if (r["CreateDate"] != DBNull.Value) doc.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                        if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);
                        if (r["NumID"] != DBNull.Value) doc.NumID = (string)r["NumID"];
                        if (r["Direction"] != DBNull.Value) doc.Direction = (string)r["Direction"];
                        if (r["Proc"] != DBNull.Value) doc.Proc = (string)r["Proc"];
                        if (r["forwarder"] != DBNull.Value) doc.forwarder = (string)r["forwarder"];
                        if (r["consignee"] != DBNull.Value) doc.consignee = (string)r["consignee"];
                        if (r["CountGoody"] != DBNull.Value) doc.CountGoody = Convert.ToInt32(r["CountGoody"]);
                        if (r["GTDDate"] != DBNull.Value) doc.GTDDate = Convert.ToDateTime(r["GTDDate"]);
                        if (r["KeyNum"] != DBNull.Value) doc.KeyNum = (string)r["KeyNum"];
                        if (r["Num"] != DBNull.Value) doc.Num = (string)r["Num"];
                        if (r["User"] != DBNull.Value) doc.User = (string)r["User"];
                        if (r["DopInfo"] != DBNull.Value) doc.DopInfo = (string)r["DopInfo"];
                        // Because of the first-match lookup, this is the DTS owner. Recovery does
                        // not check it; for a DTS it checks only the parent's owner.
                        if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                        if (r["GoodDescription"] != DBNull.Value) doc.GoodDescription = (string)r["GoodDescription"];
                        if (r["TotalCustomsCost"] != DBNull.Value) doc.TotalCustomsCost = (decimal)r["TotalCustomsCost"];
                        if (r["TotalWeightNetto"] != DBNull.Value) doc.TotalWeightNetto = (decimal)r["TotalWeightNetto"];
                        // OwnerID links the entry to its GTD. GetDocument and
                        // DeleteRelationDocuments match it against GTD entry IDs.
                        if (r["OwnerID"] != DBNull.Value) doc.OwnerID = (Guid)r["OwnerID"];


                        doc.ID = (Guid)r["ID"];
                        doc.DocType = DocumentType.DTS;
                        doc.DocTypeName = "ДТС";
                        this.Add(doc);
                    }
                }
            }
        }

        /// <summary>
        /// Same mapping as FillDTS, but for the KTS table: descriptive columns come from the parent
        /// gtd row, and ID, owner, dates and user come from the KTS row.
        /// </summary>
        private void FillKTS()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = BrokerDataClasses.AppData.Connection;
            // As with DTS, the first UserID column in the list is KTS.UserID, so the by-name
            // lookup takes the KTS owner.
            cmd.CommandText = "select KTS.id, KTS.OwnerID, KTS.UserID, KTS.CreateDate, KTS.DeleteDate, KTS.UserID, u.Name as [User], gtd.NumID,gtd.Comment,gtd.Direction,gtd.[Proc],gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.GTDDate,gtd.KeyNum,gtd.Num,gtd.DopInfo,gtd.UserID,gtd.[Status], gtd.[GoodDescription], gtd.[TotalCustomsCost], gtd.[TotalWeightNetto]\n                from KTS left outer join GTD on (KTS.OwnerID = GTD.ID) left join users u on u.id=KTS.UserID\n                where KTS.IsDeleted = 1\n                order by KTS.CreateDate Desc";

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows)
                {
                    while (r.Read())
                    {
                        TrashDocument doc = new TrashDocument();
                        if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                        if (r["CreateDate"] != DBNull.Value) doc.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                        if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);
                        if (r["NumID"] != DBNull.Value) doc.NumID = (string)r["NumID"];
                        if (r["Direction"] != DBNull.Value) doc.Direction = (string)r["Direction"];
                        if (r["Proc"] != DBNull.Value) doc.Proc = (string)r["Proc"];
                        if (r["forwarder"] != DBNull.Value) doc.forwarder = (string)r["forwarder"];
                        if (r["consignee"] != DBNull.Value) doc.consignee = (string)r["consignee"];
                        if (r["CountGoody"] != DBNull.Value) doc.CountGoody = Convert.ToInt32(r["CountGoody"]);
                        if (r["GTDDate"] != DBNull.Value) doc.GTDDate = Convert.ToDateTime(r["GTDDate"]);
                        if (r["KeyNum"] != DBNull.Value) doc.KeyNum = (string)r["KeyNum"];
                        if (r["Num"] != DBNull.Value) doc.Num = (string)r["Num"];
                        if (r["User"] != DBNull.Value) doc.User = (string)r["User"];
                        if (r["DopInfo"] != DBNull.Value) doc.DopInfo = (string)r["DopInfo"];
                        if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                        if (r["GoodDescription"] != DBNull.Value) doc.GoodDescription = (string)r["GoodDescription"];
                        if (r["TotalCustomsCost"] != DBNull.Value) doc.TotalCustomsCost = (decimal)r["TotalCustomsCost"];
                        if (r["TotalWeightNetto"] != DBNull.Value) doc.TotalWeightNetto = (decimal)r["TotalWeightNetto"];
                        if (r["OwnerID"] != DBNull.Value) doc.OwnerID = (Guid)r["OwnerID"];

                        doc.ID = (Guid)r["ID"];
                        doc.DocType = DocumentType.KTS;
                        doc.DocTypeName = "КТС";
                        this.Add(doc);
                    }
                }
            }
        }

        /// <summary>
        /// Same mapping as FillDTS and FillKTS, applied to the KDT table.
        /// </summary>
        private void FillKDT()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = BrokerDataClasses.AppData.Connection;
            // The left outer join keeps a KDT whose parent gtd row no longer exists. Its
            // descriptive fields are then left empty.
            cmd.CommandText = "select KDT.id, KDT.OwnerID, KDT.UserID, KDT.CreateDate, KDT.DeleteDate, KDT.UserID, u.Name as [User], gtd.NumID,gtd.Comment,gtd.Direction,gtd.[Proc],gtd.forwarder,gtd.consignee,gtd.CountGoody,gtd.GTDDate,gtd.KeyNum,gtd.Num,gtd.DopInfo,gtd.UserID,gtd.[Status], gtd.[GoodDescription], gtd.[TotalCustomsCost], gtd.[TotalWeightNetto]\n                from KDT left outer join GTD on (KDT.OwnerID = GTD.ID) left join users u on u.id=KDT.UserID\n                where KDT.IsDeleted = 1\n                order by KDT.CreateDate Desc";

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows)
                {
                    while (r.Read())
                    {
                        TrashDocument doc = new TrashDocument();
                        if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                        if (r["CreateDate"] != DBNull.Value) doc.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                        if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);
                        if (r["NumID"] != DBNull.Value) doc.NumID = (string)r["NumID"];
                        if (r["Direction"] != DBNull.Value) doc.Direction = (string)r["Direction"];
                        if (r["Proc"] != DBNull.Value) doc.Proc = (string)r["Proc"];
                        if (r["forwarder"] != DBNull.Value) doc.forwarder = (string)r["forwarder"];
                        if (r["consignee"] != DBNull.Value) doc.consignee = (string)r["consignee"];
                        if (r["CountGoody"] != DBNull.Value) doc.CountGoody = Convert.ToInt32(r["CountGoody"]);
                        if (r["GTDDate"] != DBNull.Value) doc.GTDDate = Convert.ToDateTime(r["GTDDate"]);
                        if (r["KeyNum"] != DBNull.Value) doc.KeyNum = (string)r["KeyNum"];
                        if (r["Num"] != DBNull.Value) doc.Num = (string)r["Num"];
                        if (r["User"] != DBNull.Value) doc.User = (string)r["User"];
                        if (r["DopInfo"] != DBNull.Value) doc.DopInfo = (string)r["DopInfo"];
                        if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                        if (r["GoodDescription"] != DBNull.Value) doc.GoodDescription = (string)r["GoodDescription"];
                        if (r["TotalCustomsCost"] != DBNull.Value) doc.TotalCustomsCost = (decimal)r["TotalCustomsCost"];
                        if (r["TotalWeightNetto"] != DBNull.Value) doc.TotalWeightNetto = (decimal)r["TotalWeightNetto"];
                        if (r["OwnerID"] != DBNull.Value) doc.OwnerID = (Guid)r["OwnerID"];

                        doc.ID = (Guid)r["ID"];
                        doc.DocType = DocumentType.KDT;
                        doc.DocTypeName = "КДТ";
                        this.Add(doc);
                    }
                }
            }
        }

        /// <summary>
        /// Reads deleted MDP documents. Only Comment, dates, user and NumID share columns with the
        /// declaration entries; the other fields are specific to MDP.
        /// </summary>
        private void FillMDP()
        {
            // This command uses Sector.Core.MSSQLUtils.Connection rather than AppData.Connection.
            // isnull(doctypeid,3)=3 also includes rows whose doctypeid is NULL.
            SqlCommand cmd = new SqlCommand("select mdp.ID,mdp.Comment,mdp.CreateDate,mdp.DeleteDate,mdp.UserID,u.Name as [User],mdp.NumID,mdp.TIRID,mdp.TIRSeries,mdp.CarrierName,mdp.DispatchCountryName,mdp.DestinationCountryName,mdp.TotalPackages,mdp.GoodsQuantity from mdp left join users u on u.id=mdp.UserID where isnull(doctypeid,3)=3 and IsDeleted = 1 order by CreateDate Desc", Sector.Core.MSSQLUtils.Connection);

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                // There is no HasRows check here; an empty result simply skips the loop.
                while (r.Read())
                {
                    TrashDocument doc = new TrashDocument();
                    if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                    if (r["CreateDate"] != DBNull.Value) doc.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                    if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);
                    if (r["User"] != DBNull.Value) doc.User = (string)r["User"];
                    if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                    if (r["NumID"] != DBNull.Value) doc.NumID = (string)r["NumID"];

                    if (r["DispatchCountryName"] != DBNull.Value) doc.DispatchCountryName = (string)r["DispatchCountryName"];
                    if (r["DestinationCountryName"] != DBNull.Value) doc.DestinationCountryName = (string)r["DestinationCountryName"];
                    // The direct (int) cast needs TotalPackages to be a SQL int column; another
                    // numeric type would throw.
                    if (r["TotalPackages"] != DBNull.Value) doc.TotalPackages = (int)r["TotalPackages"];
                    // GoodsQuantity is stored in CountGoody, the same property that holds the
                    // goods count for declarations.
                    if (r["GoodsQuantity"] != DBNull.Value) doc.CountGoody = (int)r["GoodsQuantity"];
                    if (r["TIRID"] != DBNull.Value) doc.TIRID = (string)r["TIRID"];
                    if (r["TIRSeries"] != DBNull.Value) doc.TIRSeries = (string)r["TIRSeries"];
                    if (r["CarrierName"] != DBNull.Value) doc.CarrierName = (string)r["CarrierName"];

                    doc.ID = (Guid)r["ID"];
                    doc.DocType = DocumentType.MDP;
                    doc.DocTypeName = "МДП";
                    this.Add(doc);
                }
            }
        }

        /// <summary>
        /// Reads deleted statements from StatementDocs where DocType = 0 and maps them onto the
        /// declaration fields so they share the same display properties.
        /// </summary>
        private void FillStatement()
        {
            // This command also runs on Sector.Core.MSSQLUtils.Connection. StatementDate and
            // TotalCustomsCost are selected but not copied into the entry.
            SqlCommand cmd = new SqlCommand("select sd.ID, sd.CreateDate, sd.StatementDate, sd.Number, sd.[Proc], sd.Sender, sd.Receiver, sd.TotalCustomsCost, sd.CountGoods, sd.Comment, sd.UserID, sd.DeleteDate, u.Name as [User] from StatementDocs sd left join users u on u.id=sd.UserID where DocType = 0 and IsDeleted = 1 order by CreateDate Desc", Sector.Core.MSSQLUtils.Connection);

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    TrashDocument doc = new TrashDocument();
                    doc.ID = (Guid)r["ID"];
                    if (r["CreateDate"] != DBNull.Value) doc.CreateDate = (DateTime)r["CreateDate"];
                    // Number fills Num, Sender fills forwarder and Receiver fills consignee. The
                    // same mapping is used for pre-release statements below.
                    if (r["Number"] != DBNull.Value) doc.Num = (string)r["Number"];
                    if (r["Proc"] != DBNull.Value) doc.Proc = (string)r["Proc"];
                    if (r["Sender"] != DBNull.Value) doc.forwarder = (string)r["Sender"];
                    if (r["Receiver"] != DBNull.Value) doc.consignee = (string)r["Receiver"];
                    if (r["CountGoods"] != DBNull.Value) doc.CountGoody = Convert.ToInt32(r["CountGoods"]);
                    if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                    if (r["User"] != DBNull.Value) doc.User = (string)r["User"];
                    if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                    if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);

                    doc.DocType = DocumentType.Statement;
                    doc.DocTypeName = "Заявление";
                    this.Add(doc);
                }
            }
        }

        /// <summary>
        /// Reads deleted pre-release statements from StatementDT where DocTypeID = 0, using the
        /// same field mapping as FillStatement.
        /// </summary>
        private void FillStatementDT()
        {
            // The columns are named Num and TotalCost here rather than Number and TotalCustomsCost
            // as in StatementDocs.
            SqlCommand cmd = new SqlCommand("select sd.ID, sd.CreateDate, sd.StatementDate, sd.Num, sd.[Proc], sd.Sender, sd.Receiver, sd.TotalCost, sd.CountGoods, sd.Comment, sd.UserID, sd.DeleteDate, u.Name as [User] from StatementDT sd left join users u on u.id=sd.UserID where DocTypeID = 0 and IsDeleted = 1 order by CreateDate Desc", Sector.Core.MSSQLUtils.Connection);

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    TrashDocument doc = new TrashDocument();
                    doc.ID = (Guid)r["ID"];
                    if (r["CreateDate"] != DBNull.Value) doc.CreateDate = (DateTime)r["CreateDate"];
                    if (r["Num"] != DBNull.Value) doc.Num = (string)r["Num"];
                    if (r["Proc"] != DBNull.Value) doc.Proc = (string)r["Proc"];
                    if (r["Sender"] != DBNull.Value) doc.forwarder = (string)r["Sender"];
                    if (r["Receiver"] != DBNull.Value) doc.consignee = (string)r["Receiver"];
                    if (r["CountGoods"] != DBNull.Value) doc.CountGoody = Convert.ToInt32(r["CountGoods"]);
                    if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                    if (r["User"] != DBNull.Value) doc.User = (string)r["User"];
                    if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                    if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);


                    doc.DocType = DocumentType.StatementDT;
                    doc.DocTypeName = "Заявление до выпуска";
                    this.Add(doc);
                }
            }
        }

        /// <summary>
        /// Reads deleted express declarations from ExpresDT without any document-type filter, so
        /// every deleted row in that table is listed.
        /// </summary>
        private void FillExpressDT()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = BrokerDataClasses.AppData.Connection;
            // The User column is selected through the join but never copied, so the user name
            // stays empty for these entries. UserID is still filled.
            cmd.CommandText = "select exdt.ID, exdt.UserID, exdt.CreateDate, exdt.Comment, exdt.NumID, exdt.SenderName, exdt.GoodsQuantity, exdt.DeleteDate, exdt.Poluchatel, u.Name as [User] from ExpresDT exdt left join users u on u.id=exdt.UserID where IsDeleted = 1 order by CreateDate Desc";

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows)
                {
                    while (r.Read())
                    {
                        TrashDocument doc = new TrashDocument();
                        if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                        if (r["CreateDate"] != DBNull.Value) doc.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                        if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                        if (r["NumID"] != DBNull.Value) doc.NumID = (string)r["NumID"];
                        if (r["SenderName"] != DBNull.Value) doc.SenderName = (string)r["SenderName"];
                        // The goods count goes into GoodsQuantity here, not CountGoody, and the
                        // direct cast needs a SQL int column.
                        if (r["GoodsQuantity"] != DBNull.Value) doc.GoodsQuantity = (int)r["GoodsQuantity"];
                        if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);
                        if (r["Poluchatel"] != DBNull.Value) doc.Poluchatel = (string)r["Poluchatel"];

                        doc.ID = (Guid)r["ID"];
                        doc.DocType = DocumentType.ExpresDT;
                        doc.DocTypeName = "Экспресс ДТ";
                        this.Add(doc);
                    }
                }
            }
        }

        /// <summary>
        /// Reads deleted vehicle declarations from TDTransport and builds a composite display
        /// number for each one.
        /// </summary>
        private void FillTDTransport()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = BrokerDataClasses.AppData.Connection;
            // CustomsCode is selected twice. The by-name lookup below reads the first occurrence.
            cmd.CommandText = "select tdtr.ID, tdtr.UserID, tdtr.CreateDate, tdtr.Comment, tdtr.IsImport, tdtr.CustomsCode, tdtr.CustomsCode, tdtr.G4FullName, tdtr.DeleteDate, tdtr.RegTransportModeCode, tdtr.GTDNumber, u.Name as [User] from TDTransport tdtr left join users u on u.id=tdtr.UserID where IsDeleted = 1 order by CreateDate Desc";

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows)
                {
                    while (r.Read())
                    {
                        TrashDocument doc = new TrashDocument();
                        if (r["UserID"] != DBNull.Value) doc.UserID = (Guid)r["UserID"];
                        if (r["CreateDate"] != DBNull.Value) doc.CreateDate = Convert.ToDateTime(r["CreateDate"]);
                        if (r["Comment"] != DBNull.Value) doc.Comment = (string)r["Comment"];
                        if (r["CustomsCode"] != DBNull.Value) doc.NumID = (string)r["CustomsCode"];
                        // A true IsImport gives "ИМ" and a false one gives "ЭК". A DBNull leaves
                        // Direction unset.
                        if (r["IsImport"] != DBNull.Value) doc.Direction = (bool)r["IsImport"] ? "ИМ" : "ЭК";
                        if (r["G4FullName"] != DBNull.Value) doc.SenderName = (string)r["G4FullName"];
                        if (r["RegTransportModeCode"] != DBNull.Value) doc.RegTransportModeCode = (string)r["RegTransportModeCode"];
                        if (r["DeleteDate"] != DBNull.Value) doc.DeleteDate = Convert.ToDateTime(r["DeleteDate"]);
                        if (r["GTDNumber"] != DBNull.Value) doc.GTDNumber = (string)r["GTDNumber"];

                        // NumID is first filled from CustomsCode, then rebuilt as
                        // CustomsCode/ddMMyy of CreateDate/RegTransportModeCode, a space, then
                        // GTDNumber, with empty text for each null part. For example, CustomsCode
                        // "X", RegTransportModeCode "Y" and no GTDNumber give "X/<ddMMyy>/Y " with
                        // a trailing space. A missing CreateDate formats the default DateTime as
                        // "010101".
                        doc.NumID = $"{doc.NumID ?? ""}/{doc.CreateDate.ToString("ddMMyy")}/{doc.RegTransportModeCode ?? ""} {doc.GTDNumber ?? ""}";

                        doc.ID = (Guid)r["ID"];
                        doc.DocType = DocumentType.TDTransport;
                        doc.DocTypeName = "Декларация на ТС";
                        this.Add(doc);
                    }
                }
            }
        }

        #endregion
    }
}

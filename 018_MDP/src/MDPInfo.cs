/*
 * Lets the shared document-list shell work with MDP documents. The base class calls these
 * overrides to fill the recent, template and full document lists, and to open, copy, delete or
 * save a document. The list methods query the mdp table over the shared SQL connection and copy
 * each row into a DocData. Opening, creating and editing templates are passed to the main window,
 * and a DocLocker lock must be obtained first. The type value 3 appears in three places: the Id
 * reported to the base, the recent-documents filter and the default type in the full-list query.
 * Templates are the mdp rows with type 1000, and the static column builders bind grid columns by
 * name to the DocData fields that the list methods fill.
 */
using System;
using System.Linq;
using BrokerDataClasses;
using System.Windows;
using System.Data.SqlClient;
using BrokerDataClasses.MDP;
using Sector.Core;
using DevExpress.Xpf.Grid;
using Core;

namespace MDP
{
    public class MDPInfo : DataShowBase
    {
        /// <summary>
        /// Main window that does the actual loading, creating and copying; this class only decides
        /// when to call it and passes document ids through.
        /// </summary>
        private MainWindow fMainForm;
        // константа для id типа документа
        private const Int32 MDPDocID = 3;

        /// <summary>
        /// Sets the captions and Id that the base list shell shows. GetVersion runs a query during
        /// construction, so the shared connection must already be open before an MDPInfo is
        /// created.
        /// </summary>
        public MDPInfo(MainWindow AfMainForm)
        {
            fMainForm = AfMainForm;
            Caption = "Книжка МДП";
            CaptionNewDoc = "Новая";
            CaptionNewDoc2 = "";
            Version = GetVersion();
            // The same value 3 filters the recent-documents list and is the document type that
            // FillDocDataList assumes for rows with no type.
            Id = MDPDocID;
        }

        /// <summary>
        /// Reads VerName from the version row with id 1, using only the first row returned. The
        /// seven-dash placeholder comes back when that row is missing or VerName is NULL.
        /// </summary>
        private string GetVersion()
        {
            string result = "-------";
            SqlCommand cmd = new SqlCommand("select * from version where id=1", MSSQLUtils.Connection);
            using (SqlDataReader sqlReader = cmd.ExecuteReader())
            {
                if (sqlReader.HasRows)
                {
                    sqlReader.Read();
                    if (sqlReader["VerName"] != DBNull.Value)
                        result = (string)sqlReader["VerName"];
                }
            }
            return result;
        }

        /// <summary>
        /// Marks the document deleted rather than removing it. One batch sets IsDeleted with
        /// today's date (time stripped) and removes its LastDocuments entry, so it drops out of
        /// both the full list, which keeps only IsDeleted = 0, and the recent list. The base
        /// Refresh is called afterwards.
        /// </summary>
        public override void Delete(Guid id)
        {
            SqlCommand cmd = new SqlCommand()
            {
                Connection = AppData.Connection,
                CommandText = @"update [mdp] set [IsDeleted]=1, [DeleteDate] = @date where [ID]=@ID "
            };
            // Appended to the same command text, so both statements run in one round trip with the
            // same parameter values.
            cmd.CommandText += @"delete from [LastDocuments] where [id] =@id";
            cmd.Parameters.AddWithValue("@ID", id);
            cmd.Parameters.AddWithValue("@date", DateTime.Now.Date);
            cmd.ExecuteNonQuery();
            Refresh();
        }

        public override void NewDoc()
        {
            fMainForm.NewMDP();
        }

        public override void OpenDoc(Guid AID)
        {
            // A document the main window already shows is only brought forward, and no lock is
            // requested.
            if (fMainForm.MDPAlreadyOpened(AID))
            {
                fMainForm.OpenMDPMain();
                return;
            }
            string UserName;
            string ComputerName;
            // When the lock is refused, UserName and ComputerName identify who holds the document,
            // and nothing is loaded.
            if (DocLocker.Open(AID, DocumentType.MDP, out UserName, out ComputerName))
            {
                fMainForm.LoadMDP(AID);
                // Recorded only after the lock succeeded and the load was requested.
                fMainForm.LastOpenedDocument = AID;
            }
            else
                MessageBox.Show(
                    String.Format("Открываемый документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", UserName, ComputerName),
                    "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public override void OpenFrom()
        {
            fMainForm.OpenMDP();
        }

        //3. Создать копию. 
        public override void CreateCopy(Guid id)
        {
            // The main window makes the copy; LastOpenedDocument then holds the id passed in,
            // which is the source document's id.
            fMainForm.CreateCopy(id);
            fMainForm.LastOpenedDocument = id;
        }

        public override void FillInfoDataList()
        {

        }

        /// <summary>
        /// загрузка списка ПОСЛЕДНИХ документов
        /// </summary>
        public override void FillLastDocDataList()
        {
            // Rebuilt from scratch on each call so entries never pile up. The shared
            // AppData.LastDocumentsList is reloaded for type 3 only, and each entry's Detail text
            // goes into the Date field.
            LastDocList.Clear();
            AppData.LastDocumentsList.Load(MDPDocID);
            foreach (BrokerDataClasses.LastDocuments lastDocument in AppData.LastDocumentsList)
            {

                LastDocData item = new LastDocData();
                item.Name = lastDocument.Name;
                item.Date = lastDocument.Detail;
                item.ID = lastDocument.ID;
                LastDocList.Add(item);
            }

        }

        /// <summary>
        /// загрузка списка ШАБЛОНОВ
        /// </summary>
        public override void FillTemplateList()
        {
            TemplateList.Clear();
            SqlCommand cmd = null;
            // Templates are mdp rows whose DocTypeID is exactly 1000, newest first; the users join
            // only supplies the owner's name, and a missing user leaves User NULL.
            cmd = new SqlCommand("select mdp.ID,mdp.Comment,mdp.CreateDate,mdp.UserID,u.Name as [User],mdp.NumID,mdp.TIRID,mdp.TIRSeries,mdp.CarrierName,mdp.DispatchCountryName,mdp.DestinationCountryName,mdp.TotalPackages,mdp.GoodsQuantity from mdp left join users u on u.id=mdp.UserID where DocTypeID = 1000 order by CreateDate Desc", MSSQLUtils.Connection);

            // A column is copied only when it is not NULL, so a missing value keeps the DocData
            // default. The unboxing casts need matching SQL types (int for the counts,
            // uniqueidentifier for ID) or they throw InvalidCastException, and ID is read without
            // a NULL check.
            using (SqlDataReader dr = cmd.ExecuteReader())
                while (dr.Read())
                {
                    // The generic DocData fields (forwarder, consignee, Reserve1 to Reserve4) hold
                    // MDP data so the grids built by CreateGridColumns can bind them by name.
                    DocData item = new DocData();
                    if (dr["Comment"] != DBNull.Value)
                        item.Comment = (string)dr["Comment"];
                    if (dr["CreateDate"] != DBNull.Value)
                        item.CreateDate = Convert.ToDateTime(dr["CreateDate"]);
                    if (dr["User"] != DBNull.Value)
                        item.User = (string)dr["User"];
                    if (dr["UserID"] != DBNull.Value)
                        item.UserID = (Guid)dr["UserID"];
                    if (dr["NumID"] != DBNull.Value)
                        item.NumID = (string)dr["NumID"];
                    // установим страну отправления
                    if (dr["DispatchCountryName"] != DBNull.Value)
                        item.forwarder = (string)dr["DispatchCountryName"];
                    // установим страну назначения
                    if (dr["DestinationCountryName"] != DBNull.Value)
                        item.consignee = (string)dr["DestinationCountryName"];
                    // Общ.кол.гр.мест
                    if (dr["TotalPackages"] != DBNull.Value)
                        item.Reserve4 = ((int)dr["TotalPackages"]).ToString();
                    // установим количество товаров
                    if (dr["GoodsQuantity"] != DBNull.Value)
                        item.CountGoody = (int)dr["GoodsQuantity"];
                    // установим книжку МДП
                    if (dr["TIRID"] != DBNull.Value)
                        item.Reserve1 = (string)dr["TIRID"];
                    // установим серию книжки МДП
                    if (dr["TIRSeries"] != DBNull.Value)
                        item.Reserve2 = (string)dr["TIRSeries"];
                    // наименование перевозчика
                    if (dr["CarrierName"] != DBNull.Value)
                        item.Reserve3 = (string)dr["CarrierName"];

                    item.ID = (Guid)dr["ID"];
                    TemplateList.Add(item);
                }
        }

        /// <summary>
        /// загрузка списка всех документов
        /// </summary>
        public override void FillDocDataList()
        {
            DocList.Clear();
            SqlCommand cmd = null;
            // isnull(doctypeid,3)=3 keeps type 3 rows and untyped rows: a NULL DocTypeID becomes 3
            // and passes, while a template with 1000 fails. Rows that Delete has marked with
            // IsDeleted = 1 are left out.
            cmd = new SqlCommand("select mdp.ID,mdp.Comment,mdp.CreateDate,mdp.UserID,u.Name as [User],mdp.NumID,mdp.TIRID,mdp.TIRSeries,mdp.CarrierName,mdp.DispatchCountryName,mdp.DestinationCountryName,mdp.TotalPackages,mdp.GoodsQuantity from mdp left join users u on u.id=mdp.UserID where isnull(doctypeid,3)=3 and IsDeleted = 0 order by CreateDate Desc", MSSQLUtils.Connection);

            // Same NULL-guarded mapping as FillTemplateList, except that GoodsQuantity is not
            // copied into CountGoody here.
            using (SqlDataReader dr = cmd.ExecuteReader())
                while (dr.Read())
                {
                    DocData item = new DocData();
                    if (dr["Comment"] != DBNull.Value)
                        item.Comment = (string)dr["Comment"];
                    if (dr["CreateDate"] != DBNull.Value)
                        item.CreateDate = Convert.ToDateTime(dr["CreateDate"]);
                    if (dr["User"] != DBNull.Value)
                        item.User = (string)dr["User"];
                    if (dr["UserID"] != DBNull.Value)
                        item.UserID = (Guid)dr["UserID"];
                    if (dr["NumID"] != DBNull.Value)
                        item.NumID = (string)dr["NumID"];
                    // установим страну отправления
                    if (dr["DispatchCountryName"] != DBNull.Value)
                        item.forwarder = (string)dr["DispatchCountryName"];
                    // установим страну назначения
                    if (dr["DestinationCountryName"] != DBNull.Value)
                        item.consignee = (string)dr["DestinationCountryName"];
                    // Общ.кол.гр.мест
                    if (dr["TotalPackages"] != DBNull.Value)
                        item.Reserve4 = ((int)dr["TotalPackages"]).ToString();
                    // установим книжку МДП
                    if (dr["TIRID"] != DBNull.Value)
                        item.Reserve1 = (string)dr["TIRID"];
                    // установим серию книжки МДП
                    if (dr["TIRSeries"] != DBNull.Value)
                        item.Reserve2 = (string)dr["TIRSeries"];
                    // наименование перевозчика
                    if (dr["CarrierName"] != DBNull.Value)
                        item.Reserve3 = (string)dr["CarrierName"];

                    item.ID = (Guid)dr["ID"];
                    DocList.Add(item);
                }
        }

        /// <summary>
        /// создать документ из шаблона
        /// </summary>
        public override void CreateFromTemplate(Guid id)
        {
            fMainForm.CreateFromTemplate(id);
        }

        /// <summary>
        /// редактирование шаблона
        /// </summary>
        public override void EditTemplate(Guid id)
        {
            // Same already-open check and lock step as OpenDoc, but it loads through LoadTemplate
            // and leaves LastOpenedDocument unchanged.
            if (fMainForm.MDPAlreadyOpened(id))
            {
                fMainForm.OpenMDPMain();
                return;
            }
            string UserName;
            string ComputerName;
            if (DocLocker.Open(id, DocumentType.MDP, out UserName, out ComputerName))
            {
                fMainForm.LoadTemplate(id);
            }
            else
                MessageBox.Show(
                    String.Format("Открываемый документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", UserName, ComputerName),
                    "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// удаление записи в таблице шаблонов
        /// </summary>
        public override void DeleteTemplate(Guid id)
        {
            string UserName;
            string ComputerName;

            // The lock check comes before the confirmation, so a document held elsewhere is
            // refused without a question; the user is asked to confirm only after DocLocker.Delete
            // succeeds.
            if (!DocLocker.Delete(id, DocumentType.MDP, out UserName, out ComputerName))
            {
                MessageBox.Show(
                    String.Format("Удаление невозможно. Документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", UserName, ComputerName),
                    "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            MessageBoxResult mr = MessageBox.Show("Удалить выбранный документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (mr == MessageBoxResult.OK)
            {
                // After the database delete, only the first TemplateList entry with this id is
                // removed, which keeps the shown list in step without a reload. Choosing Cancel
                // leaves both the database and the list untouched.
                BrokerDataClasses.MDP.MDP.DeleteMDPFromDB(id);
                for (int i = 0; i < TemplateList.Count; i++)
                    if (TemplateList[i].ID.Equals(id))
                    {
                        TemplateList.RemoveAt(i);
                        break;
                    }
            }
        }

        public static void CreateGridColumns(GridControl grid)
        {
            // Cleared first so calling this again on the same grid never doubles the columns; each
            // FieldName must match a DocData member filled by FillDocDataList.
            grid.Columns.Clear();
            GridColumn item = new GridColumn();
            item.FieldName = "NumID";
            item.Header = "Номер";
            // Every column in this grid uses a Contains auto-filter, so typed text matches
            // anywhere in the value rather than only at its start.
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "CreateDate";
            item.Header = "Дата создания";
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
            item = new GridColumn();
            // Reserve1 to Reserve4 show the MDP book number, series, carrier and total package
            // count that the list loaders stored in those fields.
            item.FieldName = "Reserve1";
            item.Header = "№ книжки МДП";
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "Reserve2";
            item.Header = "Серия МДП";
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "Reserve3";
            item.Header = "Перевозчик";
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "forwarder";
            item.Header = "Страна отправления";
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "consignee";
            item.Header = "Страна назначения";
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "Reserve4";
            item.Header = "Общ.кол.гр.мест";
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "Comment";
            item.Header = "Комментарий";
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "User";
            item.Header = "Пользователь";
            item.AutoFilterCondition = AutoFilterCondition.Contains;
            grid.Columns.Add(item);
        }

        /// <summary>
        /// Создает столбцы для таблицы открытия документа из шаблона
        /// </summary>
        /// <param name="grid"></param>
        public static void CreateGridTemplateColumns(GridControl grid)
        {
            // Same columns as CreateGridColumns but without NumID, and no auto-filter condition is
            // set, so the grid's default filtering applies.
            grid.Columns.Clear();
            GridColumn item = new GridColumn();
            item.FieldName = "CreateDate";
            item.Header = "Дата создания";
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "Reserve1";
            item.Header = "№ книжки МДП";
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "Reserve2";
            item.Header = "Серия МДП";
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "Reserve3";
            item.Header = "Перевозчик";
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "forwarder";
            item.Header = "Страна отправления";
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "consignee";
            item.Header = "Страна назначения";
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "Reserve4";
            item.Header = "Общ.кол.гр.мест";
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "Comment";
            item.Header = "Комментарий";
            grid.Columns.Add(item);
            item = new GridColumn();
            item.FieldName = "User";
            item.Header = "Пользователь";
            grid.Columns.Add(item);
        }

        /// <summary>
        /// сохранение документа в ХД на файл
        /// </summary>
        /// <param name="id">id документа</param>
        public override void SaveToFile(Guid id, string file)
        {
            Microsoft.Win32.SaveFileDialog spw = new Microsoft.Win32.SaveFileDialog();
            spw.Filter = "*.xd3|*.xd3";
            spw.FileName = file;
            // ShowDialog returns a nullable bool and only true passes, so a cancelled dialog
            // writes nothing; the file argument only pre-fills the name.
            if (spw.ShowDialog() == true)
            {
                SqlCommand SqlQueryDetail = new SqlCommand()
                {
                    Connection = AppData.Connection,
                    CommandText = @"select [XmlProperties] from MDP where [ID] = @ID"
                };
                SqlQueryDetail.Parameters.AddWithValue("ID", id);
                // A NULL column or a missing row gives null here, and string.Format then inserts
                // an empty string, producing a Root element with no content.
                string xml = SqlQueryDetail.ExecuteScalar() as string;
                // Wraps the stored XML in a Root element: DocumentType is the numeric value of
                // DocumentType.MDP, Date is today as dd.MM.yyyy, Version is fixed at 1 and
                // FileType at 2, with the XML placed between CRLF line breaks.
                string sSLN = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>", xml, (int)DocumentType.MDP, DateTime.Today.ToString("dd.MM.yyyy", FormatInfo.DateTimeFormat), 1, 2);
                // Writes to the path chosen in the dialog, which may differ from the file
                // argument.
                FileUtils.WriteXD3(spw.FileName, sSLN);
            }

        }

    }
}

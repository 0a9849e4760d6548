/*
 * Backs the customs-declaration catalog with its version caption, catalog and template lists, grid
 * columns, and handlers for create, open, copy, template, save and delete. Each creation path
 * first runs DocumentCreationWorkflow.CreateDeclaration and stops unless it returns Success. It
 * then hands the work to the owning MainWindow and applies the chosen resolution afterwards.
 * Opening and editing go through DocLocker, except OpenDoc in the main build for the flagged
 * organisation. Catalog rows come from SQL Server through the shared connection, and a background
 * task can fill blank catalog columns from each row's XmlProperties. Deletion only flags rows as
 * deleted and then calls Refresh.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using BrokerDataClasses;
using CommonLib.Services;
using static Core.Ambient;
using Microsoft.Win32;
using Sector.Core;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using BrokerDataClasses.Service;
using Broker.Services;
using Metrics = Broker.Services.Metrics;

namespace Broker
{
    class GTDDataShow : DataShowBase
    {
        /// <summary>
        /// Owning window that every document action is handed to; most members use it without a
        /// null check, so it must be set for the life of this object.
        /// </summary>
        internal MainWindow fMainForm;

        /// <summary>
        /// Runs a query synchronously on the shared MSSQLUtils.Connection, so that connection must
        /// already be open when the object is built.
        /// </summary>
        public GTDDataShow(MainWindow AfMainForm)
        {
            fMainForm = AfMainForm;
            Caption = @"Декларация на товары";
            CaptionNewDoc = "Новая ДТ";
            CaptionNewDoc2 = "";
            CaptionNewVEDGTD = "ДТ на основе файла ЭК или спецификации Sector ВЭД+";

            SqlCommand cmd = new SqlCommand("select * from version where id=1", MSSQLUtils.Connection);
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                // Version falls back to the dashed placeholder both when the id=1 row is missing
                // and when its VerName is NULL; only the first row is read.
                if (reader.HasRows)
                {
                    reader.Read();
                    if (reader["VerName"] == System.DBNull.Value)
                    {
                        Version = "-------";
                    }
                    else
                    {
                        Version = (string)reader["VerName"];
                    }
                }
                else
                {
                    Version = "-------";
                }
            }
            // The same number 2 is passed to AppData.LastDocumentsList.Load in
            // FillLastDocDataList.
            Id = 2;
        }

        #region Главная

        /// <summary>
        /// The resolution is applied only after both the creation workflow succeeds and
        /// NewGtd(false) returns true; either failure leaves the window untouched.
        /// </summary>
        public override void NewDoc()
        {
            var createDeclaration = DocumentCreationWorkflow.CreateDeclaration();
            if (createDeclaration.Status != DocumentCreationStatus.Success)
            {
                return;
            }

            if (!fMainForm.NewGtd(false))
                return;
            fMainForm.SetResolution(createDeclaration.IntResolution);
        }

        /// <summary>
        /// Chooses the import by the file's last three characters; anything other than xml or dat
        /// falls through both branches and the method ends silently.
        /// </summary>
        public override void NewDocFromVED()
        {
            var createDeclaration = DocumentCreationWorkflow.CreateDeclaration();
            if (createDeclaration.Status != DocumentCreationStatus.Success)
            {
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = "*.xml|*.xml|*.dat|*.dat|Все файлы (*.*)|*.*",
                DefaultExt = "*.xml|*.xml",
            };

            if (openFileDialog.ShowDialog() != true)
                return;

            // For example "C:\in\dt.XML" gives pos = Length - 3 and ext "xml", while "data.json"
            // gives "son" and is ignored.
            int pos = openFileDialog.FileName.Length - 3;
            var ext = openFileDialog.FileName.Substring(pos).ToLower();

            if (ext == "xml")
            {
                // A result of -1 rejects the file, 1 and 2 pick the import branch, and any other
                // value skips both imports but still applies the resolution and autofill in the
                // try block.
                var isDtElCopy = GTDService.IsDTElCopy(openFileDialog.FileName);
                if (isDtElCopy != -1)
                {
                    // The el-copy import always opens a new declaration; the GTM import only when
                    // NewGtd does.
                    var isNewDeclaration = isDtElCopy == 1;
                    // Wait cursor covers the whole import; the finally block is the single place
                    // that restores the arrow for this branch.
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        // Если си-ТД, импортируем КДТ
                        if (isDtElCopy == 1)
                        {
                            Metrics.Inc("DT_new_importElectronka");
                            fMainForm.ImportGTDELCopy(openFileDialog.FileName, createDeclaration.Resolution.Value);
                        }
                        else if (isDtElCopy == 2)
                        {
                            Metrics.Inc("DT_new_importGTM");
                            // Arrow cursor is shown only for the duration of NewGtd and the wait
                            // cursor is put back before the import continues.
                            Mouse.OverrideCursor = Cursors.Arrow;
                            isNewDeclaration = fMainForm.NewGtd(false);
                            Mouse.OverrideCursor = Cursors.Wait;
                            fMainForm.SaveFocusedElement(); //Ставим фокус на форму и сразу снимаем фокус, чтобы сработал Validate binding'a

                            // If NewGtd opens no new declaration, the import is abandoned; the
                            // finally block still resets the cursor.
                            if (!isNewDeclaration)
                                return;

                            fMainForm.ImportGTDELCopy_GTM(openFileDialog.FileName, createDeclaration.Resolution.Value);
                        }
                        // Возвращает декларацию к определенному формату резолюции
                        fMainForm?.SetResolution(createDeclaration.IntResolution);
                        fMainForm?.SetAutoFillDocFeatures();
                    }
                    finally
                    {
                        // The resolution is set again in finally so the new declaration gets the
                        // chosen format even when an import throws; on success it has already been
                        // set once in the try block.
                        if (isNewDeclaration)
                        {
                            fMainForm.SetResolution(createDeclaration.IntResolution);
                            fMainForm.ApplyIpoRegistryDefaultsForKeden();
                        }
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
                }
                else
                {
                    // Shown for a result of -1, before any cursor change, so nothing needs
                    // resetting here.
                    MessageBox.Show("Файл не поддерживается. Используйте для загрузки файлы электронной копии или спецификации Sector ВЭД+", "",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
            else if (ext == "dat")
            {

                // Cursor is set to the arrow before the confirmation box; answering No returns
                // immediately.
                Mouse.OverrideCursor = Cursors.Arrow;
                //если dat-файл, предлагаем массовую загрузку деклараций
                var ask = DXMessageBox.Show("Выполнить массовую загрузку деклараций?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (ask == MessageBoxResult.No)
                {
                    return;
                }
                Mouse.OverrideCursor = Cursors.Wait;
                // The bulk import receives IntResolution, whereas both XML imports receive
                // Resolution.Value.
                fMainForm.ImportGTDELCopy_APM(openFileDialog.FileName, createDeclaration.IntResolution);
            }
        }

        /// <summary>
        /// An already open declaration is only brought forward, never reloaded, and takes no lock.
        /// </summary>
        public override void OpenDoc(Guid AID)
        {
            if (fMainForm.GTDAlreadyOpened(AID))
            {
                fMainForm.OpenGTDMain();
            }
            else
            {
                // Initialised to empty because the lock bypass branch never assigns them; they are
                // only shown when the lock attempt fails.
                string User = "";
                string PC = "";
                bool OpenDoc;

                // The main build for the flagged organisation opens without DocLocker, so no lock
                // is taken and no busy message can appear.
                if ((AppData.BuildType == BuildType.Main) && AppData.IsSectorOgranization)
                {
                    OpenDoc = true;
                }
                else
                {
                    OpenDoc = DocLocker.Open(AID, DocumentType.GTD, out User, out PC);
                }

                if (OpenDoc)
                {
                    fMainForm.LoadGTD(AID);
                    fMainForm.LastOpenedDocument = AID;
                    // Status 2 only triggers a warning; the document still loads and stays
                    // editable on screen.
                    if (fMainForm.Data != null && fMainForm.Data.Status == 2)
                    {
                        MessageBox.Show("Документ имеет статус в реестре.\nСохранить изменения будет невозможно!", "Внимание",
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    string blockMessage;
                    // When the CreateDeclaration function is blocked, the returned blockMessage is
                    // shown and saving is disabled on the loaded data, but the document stays
                    // open.
                    if (fMainForm.Data != null && !BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out blockMessage))
                    {
                        MessageBox.Show("Документ не будет сохранен.\r\n\r\n" + blockMessage, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                        fMainForm.Data.IsSaveDisabled = true;
                    }
                }
                else
                {
                    // Reached only when DocLocker.Open returns false, with User and PC naming the
                    // holder of the lock.
                    MessageBox.Show(string.Format("Открываемый документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", User, PC),
                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        public override void OpenFrom()
        {
            fMainForm.OpenGTD();
        }

        /// <summary>
        /// Same success gate as NewDoc; the DT_copy metric is counted only after the workflow
        /// succeeds.
        /// </summary>
        public override void CreateCopy(Guid id)
        {
            var createDeclaration = DocumentCreationWorkflow.CreateDeclaration();
            if (createDeclaration.Status != DocumentCreationStatus.Success)
            {
                return;
            }
            Metrics.Inc("DT_copy");

            // Both Slot scopes wrap only fMainForm.CreateCopy and close right after it, in reverse
            // order, before SetResolution runs.
            using (Slot<MainWindow.Resolution2ConversionCopyMarker>.Begin(MainWindow.Resolution2ConversionCopyMarker.Enabled))
            using (Slot<DtResolution>.Begin(createDeclaration.Resolution.Value))
                fMainForm.CreateCopy(id);

            fMainForm.LastOpenedDocument = id;
            fMainForm.SetResolution(createDeclaration.IntResolution);
            fMainForm.AutoFillG44DocPriznacIfNeeded();
        }

        public override void FillInfoDataList()
        {
        }

        /// <summary>
        /// Rebuilds LastDocList from scratch, copying each entry's Name, Detail (into Date) and ID.
        /// </summary>
        public override void FillLastDocDataList()
        {
            LastDocList.Clear();
            AppData.LastDocumentsList.Load(2);
            foreach (LastDocuments item in AppData.LastDocumentsList)
            {
                LastDocData ld = new LastDocData();
                ld.Name = item.Name;
                ld.Date = item.Detail;
                ld.ID = item.ID;
                LastDocList.Add(ld);
            }
        }

        /// <summary>
        /// DocList is replaced by a new BindingList rather than cleared, so anything holding the
        /// previous instance no longer sees changes.
        /// </summary>
        public override void FillDocDataList()
        {
            var docData = GTDDocDataLoader.LoadAll(MSSQLUtils.Connection);
            DocList = new BindingList<DocData>(docData);
        }

        /// <summary>
        /// Fills blank catalog columns in the background. Rows lacking G9_STR, IIN or a ReportDate
        /// are copied into helper objects. A long-running task fills those columns in the database
        /// from XmlProperties and reads them back. A continuation on the caller's synchronization
        /// context then writes the values into DocList. Because
        /// TaskScheduler.FromCurrentSynchronizationContext throws when no context exists, the
        /// method must run on the UI thread.
        /// </summary>
        private void FillDocDataList_DopData_async()
        {
            // The snapshot turns null strings into "", so the worker thread reads only helper
            // objects and never touches DocData instances.
            var _list = DocList
                .Where(s => string.IsNullOrEmpty(s.G9_STR) || string.IsNullOrEmpty(s.IIN) || s.ReportDate == DateTime.MinValue)
                .Select(s => new UpdateCatalog_helperClass { Id = s.ID, G7_STR = s.G7_STR ?? "", G9_STR = s.G9_STR ?? "", IIN = s.IIN ?? "", ReporteDate = s.ReportDate }).ToList();

            // ToList never yields null, so this check only stops the task from starting when no
            // row needs filling.
            if (_list?.Any() != true)
            {
                return;
            }

            Task.Factory
                .StartNew(() =>
                {
                    // Opens its own connection instead of the shared MSSQLUtils.Connection, so the
                    // worker thread does not use the connection the UI thread works with.
                    using (var connection = MSSQLUtils.CreateConnection())
                    {
                        connection.Open();
                        foreach (var item in _list)
                        {
                            // A failing row is swallowed by the empty catch and keeps its snapshot
                            // values; the remaining rows are still processed.
                            try
                            {
                                // The batch is built per row. For G7_STR "x", G9_STR "" and IIN
                                // "123", only the G9_STR update is added, followed by the
                                // ReportDate update and the SELECT. G7_STR is filled when blank
                                // even though it is not part of the row filter.
                                string command = "";
                                if (string.IsNullOrEmpty(item.G7_STR))
                                    command += "UPDATE DBO.GTD SET G7_STR = XmlProperties.query('/g7').value('/','nvarchar(10)') WHERE ID = @ID ";
                                if (string.IsNullOrEmpty(item.G9_STR))
                                    command += "UPDATE DBO.GTD SET G9_STR = XmlProperties.query('/g9/StringValue').value('/','nvarchar(1000)') WHERE ID = @ID ";
                                if (string.IsNullOrEmpty(item.IIN))
                                    command += "UPDATE DBO.GTD SET IIN = XmlProperties.query('/g50_g54/IIN').value('/','nvarchar(12)') WHERE ID = @ID ";
                                // This ReportDate update has no ID condition, so it sets
                                // ReportDate = GTDDate on every GTD row where ReportDate is NULL,
                                // once per processed item.
                                command += @"
UPDATE DBO.GTD SET ReportDate = GTDDate WHERE ReportDate is NULL 

SELECT G7_STR, G9_STR, IIN, ReportDate from GTD WHERE ID = @ID 
";

                                var cmd = new SqlCommand(command, connection);
                                cmd.Parameters.AddWithValue("ID", item.Id);
                                cmd.CommandTimeout = 100;
                                // UPDATE statements return no result set, so the reader's rows
                                // come from the final SELECT for @ID.
                                using (SqlDataReader reader = cmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        // Each CR and LF becomes a space, so "A\r\nB" is stored as
                                        // "A  B"; DBNull leaves the snapshot value unchanged.
                                        if (reader["G9_STR"] != System.DBNull.Value) item.G9_STR = ((string)reader["G9_STR"])?.Replace("\n", " ")?.Replace("\r", " ") ?? "";
                                        if (reader["G7_STR"] != System.DBNull.Value) item.G7_STR = ((string)reader["G7_STR"]);
                                        if (reader["IIN"] != System.DBNull.Value) item.IIN = ((string)reader["IIN"]);
                                        if (reader["ReportDate"] != System.DBNull.Value) item.ReporteDate = ((DateTime)reader["ReportDate"]);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    // Returns the same list instance that the continuation iterates.
                    return _list;
                }, TaskCreationOptions.LongRunning)
                .ContinueWith((res) =>
                {
                    try
                    {
                        // Reading res.Result rethrows if the task faulted; the empty catch below
                        // then drops every update.
                        if (res.Result?.Any() == true)
                        {
                            foreach (var item in _list)
                            {
                                // First throws when a row's ID is no longer in DocList, for
                                // example after FillDocDataList replaced it, and the catch then
                                // ends all remaining updates.
                                if (DocList != null)
                                {
                                    DocList.First(s => s.ID == item.Id).G9_STR = item.G9_STR ?? "";
                                    DocList.First(s => s.ID == item.Id).G7_STR = item.G7_STR ?? "";
                                    DocList.First(s => s.ID == item.Id).IIN = item.IIN ?? "";
                                    DocList.First(s => s.ID == item.Id).ReportDate = item.ReporteDate;
                                }
                            }
                        }
                    }
                    catch { }
                }, TaskScheduler.FromCurrentSynchronizationContext());

        }


        /// <summary>
        /// Mutable per-row snapshot passed from the UI thread to the worker and back; ReporteDate
        /// carries DocData.ReportDate.
        /// </summary>
        public class UpdateCatalog_helperClass
        {
            public Guid Id { get; set; }

            public string G7_STR { get; set; }

            public string G9_STR { get; set; }

            public string IIN { get; set; }

            public DateTime ReporteDate { get; set; }

            public override string ToString()
            {
                // Doubled braces in the interpolated string produce literal { and } around the
                // field list.
                return $"{{ Id = {this.Id}, G7_STR = {this.G7_STR}, G9_STR = {this.G9_STR}, IIN = {this.IIN}, ReporteDate = {this.ReporteDate} }}";
            }
        }

        #endregion

        #region Шаблоны

        #region Выгрузка списка
        /// <summary>
        /// Templates are GTD rows with DocTypeID 1000, newest CreateDate first. The left join
        /// leaves User empty when no user row matches. The list is cleared before reading.
        /// </summary>
        public override void FillTemplateList()
        {
            TemplateList.Clear();
            SqlCommand cmd = new SqlCommand("select gtd.ID,gtd.NumID,VTO_sign,gtd.Comment,CreateDate,Direction,[Proc],forwarder,consignee,CountGoody,GTDDate,KeyNum,Num,DopInfo,UserID,u.Name as [User] from gtd left join users u on u.id=gtd.UserID where DocTypeID = 1000 order by CreateDate Desc", MSSQLUtils.Connection);

            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    DocData dd = new DocData();
                    // Each nullable column is copied only when it is not DBNull, so absent values
                    // keep the DocData defaults.
                    if (reader["Comment"] != System.DBNull.Value)
                        dd.Comment = (string)reader["Comment"];
                    if (reader["CreateDate"] != System.DBNull.Value)
                        dd.CreateDate = Convert.ToDateTime(reader["CreateDate"]);
                    if (reader["NumID"] != System.DBNull.Value)
                        dd.NumID = (string)reader["NumID"];
                    if (reader["Direction"] != System.DBNull.Value)
                        dd.Direction = (string)reader["Direction"];
                    if (reader["Proc"] != System.DBNull.Value)
                        dd.Proc = (string)reader["Proc"];
                    if (reader["forwarder"] != System.DBNull.Value)
                        dd.forwarder = (string)reader["forwarder"];
                    if (reader["consignee"] != System.DBNull.Value)
                        dd.consignee = (string)reader["consignee"];
                    if (reader["CountGoody"] != System.DBNull.Value)
                        dd.CountGoody = Convert.ToInt32(reader["CountGoody"]);
                    if (reader["GTDDate"] != System.DBNull.Value)
                        dd.GTDDate = Convert.ToDateTime(reader["GTDDate"]);
                    if (reader["KeyNum"] != System.DBNull.Value)
                        dd.KeyNum = (string)reader["KeyNum"];
                    if (reader["Num"] != System.DBNull.Value)
                        dd.Num = (string)reader["Num"];
                    if (reader["User"] != System.DBNull.Value)
                        dd.User = (string)reader["User"];
                    if (reader["DopInfo"] != System.DBNull.Value)
                        dd.DopInfo = (string)reader["DopInfo"];
                    if (reader["UserID"] != System.DBNull.Value)
                        dd.UserID = (Guid)reader["UserID"];

                    // VTO_sign is cast straight to bool, so the column must be a bit type when
                    // present.
                    if (reader["VTO_sign"] != System.DBNull.Value)
                        dd.IsVTO = (bool)reader["VTO_sign"];
                    
                    // ID is cast without a DBNull check, so every template row must have an ID.
                    dd.ID = (Guid)reader["ID"];
                    TemplateList.Add(dd);
                }
            }
        }

        #endregion

        /// <summary>
        /// Same success gate as NewDoc; the template is loaded before the chosen resolution is
        /// applied.
        /// </summary>
        public override void CreateFromTemplate(Guid id)
        {
            var createDeclaration = DocumentCreationWorkflow.CreateDeclaration();
            if (createDeclaration.Status != DocumentCreationStatus.Success)
            {
                return;
            }
            fMainForm.CreateFromTemplate(id);
            fMainForm.SetResolution(createDeclaration.IntResolution);
        }

        /// <summary>
        /// Unlike OpenDoc, template editing has no build-type bypass and always needs the DocLocker
        /// lock.
        /// </summary>
        public override void EditTemplate(Guid id)
        {
            if (fMainForm.GTDAlreadyOpened(id))
                fMainForm.OpenGTDMain();
            else
            {
                string User;
                string PC;
                if (DocLocker.Open(id, DocumentType.GTD, out User, out PC))
                    fMainForm.LoadTemplate(id);
                else
                    MessageBox.Show(string.Format("Открываемый документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", User, PC),
                        "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// The lock check through DocLocker.Delete runs before the confirmation, so a locked
        /// document is rejected without asking, and Cancel leaves both the database and
        /// TemplateList unchanged.
        /// </summary>
        public override void DeleteTemplate(Guid id)
        {
            string User; string PC;
            if (!DocLocker.Delete(id, DocumentType.GTD, out User, out PC))
            {
                MessageBox.Show(string.Format("Удаление невозможно. Документ занят другим пользователем.\r\nПользователь: {0}\r\nИмя компьютера: {1}", User, PC),
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            MessageBoxResult ask = MessageBox.Show("Удалить выбранный документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (ask == MessageBoxResult.OK)
            {
                BrokerDataClasses.GTD.DeleteGTD(id);
                // Removes only the first entry with a matching ID, then stops.
                for (int i = 0; i < TemplateList.Count; i++)
                    if (TemplateList[i].ID.Equals(id))
                    {
                        TemplateList.RemoveAt(i);
                        break;
                    }
            }
        }

        /// <summary>
        /// The suggested name has its spaces stripped, so "My Template 1" becomes "MyTemplate1".
        /// </summary>
        public override void SaveToFile(Guid id, string file)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "*.xd3|*.xd3";
            dlg.FileName = file.Replace(" ", "");
            if (dlg.ShowDialog() == true)
            {
                string name = dlg.FileName;
                // Compares the last four characters case-insensitively: "a.XD3" is kept, while
                // "tpl" becomes "tpl.xd3".
                if (name.Substring(name.Length - 4).ToLower() != ".xd3")
                    name += ".xd3";

                FileService.SaveToFile(id, name);
            }
        }

        #endregion

        #region Сервисные методы

        /// <summary>
        /// Static twin of the virtual method below, usable without an instance; both clear the grid
        /// and build every column including User.
        /// </summary>
        public static void SetupDocumentsCatalogGridColumnsStatic(GridControl grid)
        {
            grid.Columns.Clear();
            CreateGridColumns(grid, true);
        }

        public virtual void SetupDocumentsCatalogGridColumns(GridControl grid)
        {
            grid.Columns.Clear();
            CreateGridColumns(grid, true);
        }

        /// <summary>
        /// Columns appear in the order they are added, and each FieldName must match a property on
        /// the bound rows. createUserColumn only decides whether the User column is inserted after
        /// Documents. All columns use Contains auto-filtering.
        /// </summary>
        protected static void CreateGridColumns(GridControl grid, bool createUserColumn)
        {
            GridColumn colNumID = new GridColumn
            {
                FieldName = "NumID",
                Header = "Номер",
                Width = 120,
                AutoFilterCondition = AutoFilterCondition.Contains
            };

            grid.Columns.Add(colNumID);
        

            GridColumn colIsVTO = new GridColumn
            {
                FieldName = "IsVTO",
                Header = "ВТО",
                Width = 40,
                AutoFilterCondition = AutoFilterCondition.Contains
            };

            grid.Columns.Add(colIsVTO);


            GridColumn colGTDDate = new GridColumn
            {
                FieldName = "GTDDate",
                Header = "Дата (гр. 54)",
                Width = 95,
                AutoFilterCondition = AutoFilterCondition.Contains
            };
            grid.Columns.Add(colGTDDate);

            GridColumn colResolutionDescription = new GridColumn
            {
                FieldName = "ResolutionDescription",
                Header = "Формат ДТ",
                Width = 95,
                AutoFilterCondition = AutoFilterCondition.Contains
            };
            grid.Columns.Add(colResolutionDescription);


            GridColumn colComment = new GridColumn
            {
                FieldName = "Comment",
                Header = "Комментарий",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 200
            };
            grid.Columns.Add(colComment);

            GridColumn colDirection = new GridColumn
            {
                FieldName = "Direction",
                Header = "Направление",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 50
            };
            grid.Columns.Add(colDirection);

            GridColumn colProc = new GridColumn
            {
                FieldName = "Proc",
                Header = "Процедура",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 50
            };
            grid.Columns.Add(colProc);

            GridColumn colForwarder = new GridColumn
            {
                FieldName = "forwarder",
                Header = "Отправитель",
                Width = 200,
                AutoFilterCondition = AutoFilterCondition.Contains,
            };
            grid.Columns.Add(colForwarder);

            GridColumn colConsignee = new GridColumn
            {
                FieldName = "consignee",
                Header = "Получатель",
                Width = 200,
                AutoFilterCondition = AutoFilterCondition.Contains,
            };
            grid.Columns.Add(colConsignee);

            GridColumn colIIN = new GridColumn
            {
                FieldName = "IIN",
                Header = "ИИН декларанта",
                Width = 120,
                AutoFilterCondition = AutoFilterCondition.Contains,
            };
            grid.Columns.Add(colIIN);

            GridColumn colG9_STR = new GridColumn
            {
                FieldName = "G9_STR",
                Header = "Графа 9",
                Width = 150,
                AutoFilterCondition = AutoFilterCondition.Contains,
            };
            grid.Columns.Add(colG9_STR);

            GridColumn colG7_STR = new GridColumn
            {
                FieldName = "G7_STR",
                Header = "Графа 7\nособенность декларирования",
                Width = 150,
                AutoFilterCondition = AutoFilterCondition.Contains,
            };
            grid.Columns.Add(colG7_STR);

            GridColumn colCountGoody = new GridColumn
            {
                FieldName = "CountGoody",
                Header = "Гр. 5",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 50
            };
            grid.Columns.Add(colCountGoody);

            GridColumn colKeyNum = new GridColumn
            {
                FieldName = "KeyNum",
                Header = "№ ключа",
                Width = 100,
                AutoFilterCondition = AutoFilterCondition.Contains
            };
            grid.Columns.Add(colKeyNum);

            GridColumn colNum = new GridColumn
            {
                FieldName = "Num",
                Header = "№ (гр. А)",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 100
            };
            grid.Columns.Add(colNum);

            // The Documents header is bound to the Reserve5 field.
            GridColumn colDocs = new GridColumn
            {
                FieldName = "Reserve5",
                Header = "Документы",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 150
            };
            grid.Columns.Add(colDocs);

            if (createUserColumn)
            {
                GridColumn colUser = new GridColumn
                {
                    FieldName = "User",
                    Header = "Пользователь",
                    AutoFilterCondition = AutoFilterCondition.Contains,
                    Width = 100
                };
                grid.Columns.Add(colUser);
            }

            GridColumn colGoodDescription = new GridColumn()
            {
                FieldName = "GoodDescription",
                Header = "1-й товар",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 200
            };
            grid.Columns.Add(colGoodDescription);

            GridColumn colTotalCustomsCost = new GridColumn()
            {
                FieldName = "TotalCustomsCost",
                Header = "Общая там. стоимость",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 120
            };
            grid.Columns.Add(colTotalCustomsCost);

            GridColumn colTotalWeightNetto = new GridColumn()
            {
                FieldName = "TotalWeightNetto",
                Header = "Общий вес нетто",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 100
            };
            grid.Columns.Add(colTotalWeightNetto);

            GridColumn colTotalWeightBrutto = new GridColumn()
            {
                FieldName = "TotalWeightBrutto",
                Header = "Общий вес брутто",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 100
            };
            grid.Columns.Add(colTotalWeightBrutto);

            GridColumn colStatusName = new GridColumn()
            {
                FieldName = "StatusName",
                Header = "Статус",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 100
            };
            grid.Columns.Add(colStatusName);

            GridColumn colUslVipusk = new GridColumn
            {
                FieldName = "UslVipusk",
                Header = "Усл. выпуск",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 80
            };
            grid.Columns.Add(colUslVipusk);

            GridColumn colKDTReport = new GridColumn
            {
                FieldName = "KDTReport",
                Header = "КДТ в отчете",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 150
            };
            grid.Columns.Add(colKDTReport);

            // ReportDate is the only column with its own edit settings, shown as a short date
            // through the "d" format.
            GridColumn col_ReportDate = new GridColumn
            {
                FieldName = "ReportDate",
                Header = "Дата отчета",
                Width = 95,
                AutoFilterCondition = AutoFilterCondition.Contains,
                EditSettings = new TextEditSettings() { DisplayFormat = "d" }
            };
            grid.Columns.Add(col_ReportDate);

            GridColumn colG37 = new GridColumn
            {
                FieldName = "g37",
                Header = "Графа 37",
                Width = 100,
                AutoFilterCondition = AutoFilterCondition.Contains
            };
            grid.Columns.Add(colG37);

            GridColumn colDT_Anylirovana = new GridColumn
            {
                FieldName = "DT_Anylirovana",
                Header = "Аннулирована",
                Width = 100,
                AutoFilterCondition = AutoFilterCondition.Contains
            };
            grid.Columns.Add(colDT_Anylirovana);

            GridColumn colContainersDescription = new GridColumn
            {
                FieldName = "ContainersDescription",
                Header = "Контейнеры",
                AutoFilterCondition = AutoFilterCondition.Contains,
                Width = 150
            };
            grid.Columns.Add(colContainersDescription);
        }

        #endregion

        #region Перегрузка Delete и Refresh

        /// <summary>
        /// Marks the row as deleted with today's date (time part dropped) and removes its
        /// recent-documents entry in one batch on AppData.Connection, then calls Refresh.
        /// </summary>
        public override void Delete(Guid id)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = AppData.Connection;
            cmd.CommandText = "update [GTD] set [IsDeleted]=1 , [DeleteDate] = @date where [ID]=@ID ";
            cmd.CommandText += "delete from [LastDocuments] where [id] =@id";
            cmd.Parameters.AddWithValue("@ID", id);
            cmd.Parameters.AddWithValue("@date", DateTime.Now.Date);
            cmd.ExecuteNonQuery();
            Refresh();
        }

        /// <summary>
        /// An empty list returns before any SQL, since "in ()" would not be valid. Each Guid is
        /// quoted and comma-joined, so two ids give "'id1','id2'". This variant also sets Status to
        /// 1, which the single-id Delete does not.
        /// </summary>
        public override void Delete(List<Guid> idList)
        {
            if (idList.Count == 0)
                return;

            string arr = string.Join(",", idList.Select(a => "'" + a.ToString() + "'"));
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = AppData.Connection;
            cmd.CommandText = "update [GTD] set [IsDeleted]=1, [Status]=1, [DeleteDate] = @date where [ID] in (" + arr + ") ";
            cmd.CommandText += "delete from [LastDocuments] where [ID] in (" + arr + ")";
            cmd.Parameters.AddWithValue("@date", DateTime.Now.Date);
            cmd.ExecuteNonQuery();
            Refresh();
        }

        #endregion
    }
}

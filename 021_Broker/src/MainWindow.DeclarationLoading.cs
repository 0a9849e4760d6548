/*
 * Opens, reloads, restores from file and creates declarations in the main window, and serves a few
 * ribbon commands for them. Each entry point follows the same sequence. It first tears down the
 * current declaration: stopping autosavers, closing its lock, unhooking handlers and clearing the
 * dependent documents held in fKTS, fDTS, fDTS2, fKDT, fKdtkts and fPGC. It then builds a fresh
 * GTD in fData and loads or fills it. Handlers and autosave are wired only after loading succeeds.
 * The tabs are rebuilt last. The dependent documents take the declaration's ID as their OwnerID
 * through fData_PropertyChanged.
 */
#define AllocationTimer

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml;

using CommonLib;
using CommonLib.Services;
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;

using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Core;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.G47Recalc;
using System.Windows.Threading;
using CommonLib.Controls;
using Sector.Account;


namespace Broker
{
	public partial class MainWindow : CommonLib.Notifications.NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments
	{
		/// <summary>
		/// Loads the declaration with the given ID from storage. If loading fails, fData ends up
		/// null and the tabs are left untouched, because both catch blocks return before the tabs
		/// are rebuilt.
		/// </summary>
		public void LoadGTD(Guid id)
		{
			if (fData != null)
			{
				// The outgoing declaration is detached only when one exists. The dependent
				// autosavers below are stopped, and their documents cleared, even when no
				// declaration was open.
				fGTDAutoSaver.Stop();
				//функционал идентификации гтд согласно #39230  CHG-524-01
				DocLocker.Close(fData.ID, DocumentType.ADT);
				DoUnlinkSavingHandlers(fData);
				fData.UnregisterEventHandlers();
			}

			fDTSAutoSaver.Stop();
			fKTSAutoSaver.Stop();
			fKDTAutoSaver.Stop();
			fKDTKTSAutoSaver.Stop();
			fPGCAutoSaver.Stop();
			InitSyncInfo();
			fKTS = null;
			fDTS = null;
			fDTS2 = null;
			fKDT = null;
			// The null-conditional is needed because no KDT/KTS document may have been created for
			// the previous declaration.
			fKdtkts?.UnregisterEventHandlersKDT();
			fKdtkts = null;
			fPGC = null;

			// PropertyChanged is subscribed before ID is assigned, so fData_PropertyChanged sees
			// the "ID" change. At that point every dependent reference is null, so it changes
			// nothing.
			fData = new BrokerDataClasses.GTD(null, this);
			fData.PropertyChanged += fData_PropertyChanged;
			fData.NeedCloseTabListGoodys += fData_NeedCloseTabListGoodys;
			fData.ID = id;
			fDataID = id;
		
			try
			{
				
				// IsLoadCurrencyList is reset to false before Load, so afterwards it shows whether
				// the loaded data carried currency rates; the warning further down depends on
				// this. IsDataLoading is not reset if Load throws, but DoOnLoadException then
				// discards the object.
				fData.IsDataLoading = true;
				fData.IsLoadCurrencyList = false;
				fData.Load();
				fData.TableCosts.Regim = fData.Regime.Direction;
				IsLardgeDocument = fData.IsLargeDoc;
				fKTS = null;
				// Read-only rules: a different owner user makes the declaration both read-only and
				// edit-restricted. Status 2 sets only IsReadOnly. An owner BIN that differs from
				// the active key's profile BIN sets both. Example: same user, status 2, matching
				// BIN gives IsReadOnly true and IsEditRestricted false.
				fData.IsReadOnly = fData.IsEditRestricted = !fData.UserID.Equals(AppData.UserID);
				if( fData.Status == 2)
                {
					fData.IsReadOnly = true;
				}
				var ownerBin = fData.GetOwnerBIN();
				/*readonly для загрузчика*/
				if (ownerBin != null && ownerBin != AppData.ActiveKey.Profile.BIN)
				{
					fData.IsReadOnly = fData.IsEditRestricted = true;
				}
				fData.IsDataLoading = false;

			}

			catch (System.Data.SqlTypes.SqlNullValueException ex)
			{
				// A SqlNullValueException is logged and reported as a declaration damaged in
				// storage. Any other exception also refreshes the buttons and goes to the error
				// window. In both cases DoOnLoadException clears the state.
				GTDService.Logger.GetLogger().LogException(ex);
				DoOnLoadException();
				MessageBox.Show("Декларация была повреждена при сохранении в базу и не может быть открыта.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			catch (Exception ex)
			{
				DoOnLoadException();
				RefreshStateButtons();
				SendErrorWindow.ShowError("Во время загрузки произошла ошибка", ex, this);
				return;
			}

			// This is attached only after a successful load, so list changes raised during Load
			// never reach Goodys_ListChanged.
			fData.Goodys.ListChanged += Goodys_ListChanged;

			fGTDAutoSaver.Start(fData);

			DoLinkSavingHandlers(fData);
			// Only a load by ID records the document in the recent-documents list; ReloadGTD does
			// not.
			AppData.LastDocumentsList.Record(fData);

			SaveStartPageState();

			// The main tab always opens. The goods and list-goods tabs open only when their
			// collection has more than one entry; for example, a declaration with one goods item
			// gets just the main tab.
			Tabs.Items.Clear();

			OpenGTDMain();

			if (fData.Goodys.Count > 1)
				OpenGTDGoodys();

			if (fData.ListGoodys.Count > 1)
				OpenListGoodys();

			Tabs.SelectedIndex = 0;

			RefreshStateButtons();

			if (!fData.IsLoadCurrencyList)
			{
				MessageBox.Show
				(
					"В загруженной декларации отсутствует информация о курсах валют. Проверьте их правильность",
					"Внимание",
					MessageBoxButton.OK,
					MessageBoxImage.Asterisk
				);
			}

			CheckAutoCalc();

			GC.Collect();
		}

		/// <summary>
		/// Reloads the current declaration from storage under the same ID. Afterwards it reopens
		/// the dependent-document tabs that were open, but only for the groups whose expected flag
		/// is passed, and it restores the previous tab selection. It does nothing when no
		/// declaration is open. Unlike LoadGTD, it does not close the document lock or record a
		/// recent document.
		/// </summary>
		public void ReloadGTD(bool dtsExpected, bool kdtExpected, bool pgcExpected)
		{
			if (fData == null)
				return;

			// The ID is captured here because fData is replaced a few lines below.
			var id = fData.ID;

			fGTDAutoSaver.Stop();
			DoUnlinkSavingHandlers(fData);
			fData.UnregisterEventHandlers();

			fDTSAutoSaver.Stop();
			fKTSAutoSaver.Stop();
			fKDTAutoSaver.Stop();
			fKDTKTSAutoSaver.Stop();
			fPGCAutoSaver.Stop();
			InitSyncInfo();
			fKTS = null;
			fDTS = null;
			fDTS2 = null;
			fKDT = null;
			fKdtkts?.UnregisterEventHandlersKDT();
			fKdtkts = null;
			fPGC = null;

			fData = new BrokerDataClasses.GTD(null, this);
			fData.PropertyChanged += fData_PropertyChanged;
			fData.NeedCloseTabListGoodys += fData_NeedCloseTabListGoodys;
			fData.ID = id;
			fDataID = id;
			
			try
			{
				fData.IsDataLoading = true;
				fData.IsLoadCurrencyList = false;
				fData.Load();
				fData.TableCosts.Regim = fData.Regime.Direction;
				IsLardgeDocument = fData.IsLargeDoc;
				fKTS = null;
				
				fData.IsReadOnly = fData.IsEditRestricted = !fData.UserID.Equals(AppData.UserID);
				if (fData.Status == 2)
				{
					fData.IsReadOnly = true;
				}
				var ownerBin = fData.GetOwnerBIN();
				/*readonly для загрузчика*/
				if (ownerBin != null && ownerBin != AppData.ActiveKey.Profile.BIN)
				{
					fData.IsReadOnly = fData.IsEditRestricted = true;
				}
				fData.IsDataLoading = false;

			}
			catch (System.Data.SqlTypes.SqlNullValueException ex)
			{
				GTDService.Logger.GetLogger().LogException(ex);
				DoOnLoadException();
				MessageBox.Show("Декларация была повреждена при сохранении в базу и не может быть открыта.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			catch (Exception ex)
			{
				DoOnLoadException();
				RefreshStateButtons();
				SendErrorWindow.ShowError("Во время загрузки произошла ошибка", ex, this);
				return;
			}

			fData.Goodys.ListChanged += Goodys_ListChanged;

			fGTDAutoSaver.Start(fData);

			DoLinkSavingHandlers(fData);

			SaveStartPageState();

			// определяем,какие вкладки открывать при перезагрузке
			Boolean DTToView = false;
			Boolean DTToView2 = false;
			Boolean KDTKTSToView = false;
			Boolean PGCToView = false;
			var selectedTab = Tabs.SelectedIndex;
	
			// Each tab is unhooked from page_IsVisibleChanged before Tabs is cleared. A group's
			// flag is set by the first tab of that group, and continue skips the remaining checks
			// for that tab. Every tab must carry a PageInfo in Tag, otherwise the Type access
			// throws.
			foreach (DXTabItem item in Tabs.Items)
			{	
				item.IsVisibleChanged -= page_IsVisibleChanged;
				PageInfo.PageType PageType = (item.Tag as PageInfo).Type;
				if (DTToView == false)
				{
					if (PageType == PageInfo.PageType.DTS1 || PageType == PageInfo.PageType.DTS2 || PageType == PageInfo.PageType.DTS3 ||PageType == PageInfo.PageType.DTS4)
					{
						DTToView = true;
						continue;
					}
				}
				if (DTToView2 == false)
				{
					if (PageType == PageInfo.PageType.DTS2Main || PageType == PageInfo.PageType.DTS236 || PageType == PageInfo.PageType.DTS46 || PageType == PageInfo.PageType.DTS56 || PageType == PageInfo.PageType.DTS61)
					{
						DTToView2 = true;
						continue;
					}
				}
				if (KDTKTSToView == false)
				{
					if (PageType == PageInfo.PageType.KDTKTSMain || PageType == PageInfo.PageType.KDTKTSGoodys || PageType == PageInfo.PageType.KDTKTSListGoodys)
					{
						KDTKTSToView = true;
						continue;
					}
				}
				if (PGCToView == false)
				{
					if (PageType == PageInfo.PageType.PGC || PageType == PageInfo.PageType.PGCGoodys || PageType == PageInfo.PageType.PGCListGoodys)
					{
						PGCToView = true;
					}
				}
			}

			Tabs.Items.Clear();
			OpenGTDMain();

			if (fData.Goodys.Count > 1)
				OpenGTDGoodys();

			if (fData.ListGoodys.Count > 1)
				OpenListGoodys();

			// DTS reopens if a tab from either DTS group was open. Example: dtsExpected true and
			// only a DTS2Main tab open sets DTToView2, which calls OpenDTS(true). The
			// non-short-circuit & on two bools below gives the same result as &&.
			if (dtsExpected && (DTToView || DTToView2))
				OpenDTS(true);

			if (kdtExpected & KDTKTSToView)
				OpenKDT(false, null, true);

			if (pgcExpected & PGCToView)
				OpenPGC(true);

			Tabs.SelectedIndex = selectedTab;

			RefreshStateButtons();

			if (!fData.IsLoadCurrencyList)
			{
				MessageBox.Show
				(
					"В загруженной декларации отсутствует информация о курсах валют. Проверьте их правильность",
					"Внимание",
					MessageBoxButton.OK,
					MessageBoxImage.Asterisk
				);
			}

			CheckAutoCalc();

			GC.Collect();
		}

		/// <summary>
		/// Clears all dependent documents, unhooks the declaration, closes its lock and ends the
		/// progress bar. When fData is already null, only the final null assignment has any effect.
		/// </summary>
		private void DoOnLoadException()
		{
			if (fData != null)
			{
				fKTS = null;
				fDTS = null;
				fDTS2 = null;
				fKDT = null;
				fKdtkts?.UnregisterEventHandlersKDT();
				fKdtkts = null;
				fPGC?.UnregisterEventHandlersKDT();
				fPGC = null;
				fData.UnregisterEventHandlers();
				DocLocker.Close(fData.ID, DocumentType.ADT);
				EndProgressBar();
			}

			fData = null;
		}

		/// <summary>
		/// Shows at most one warning. Both flags off gives the combined message; otherwise a
		/// warning names the one disabled column. fData must be non-null here.
		/// </summary>
		private void CheckAutoCalc()
		{
			if (!fData.AutoCalcG47 && !fData.AutoCalcGB)
			{
				MessageBox.Show(this, "Отключен авторасчет графы 47 и графы В.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			if (!fData.AutoCalcGB)
			{
				MessageBox.Show(this, "Отключен авторасчет графы В.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			if (!fData.AutoCalcG47)
			{
				MessageBox.Show(this, "Отключен авторасчет графы 47.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
		}

		/// <summary>
		/// Templates are opened exactly like declarations, by ID through LoadGTD.
		/// </summary>
		public void LoadTemplate(Guid id)
		{
			LoadGTD(id);
		}



		/// <summary>
		/// Builds a declaration from an XML document and turns it into a new unsaved one for the
		/// current user: empty ID and NumID, status 1, document type 2, not read-only. There is no
		/// try/catch here, so a failure in LoadFromXmlDocument reaches the caller after the
		/// previous declaration has already been torn down.
		/// </summary>
		public void LoadGTDFromFile(XmlDocument doc, bool isLargeFile = false)
		{
			PrepareGTDToLoadClearData();
			fData = new BrokerDataClasses.GTD(null, this);
			fData.PropertyChanged += fData_PropertyChanged;
			fData.NeedCloseTabListGoodys += fData_NeedCloseTabListGoodys;
			fData.IsDataLoading = true;
			fData.IsLoadCurrencyList = false;
			fData.LoadFromXmlDocument(doc);
			// The resolution is adjusted only when the ambient slot holds a value. Example: slot
			// ADT and file resolution 1 calls TransformDataResolution2. Any other combination
			// overwrites Resolution with the slot's integer value.
			if (Ambient.Slot<DtResolution>.TryGet(out var slot))
            {
				if (slot == DtResolution.ADT && fData.Resolution != 2)
                {
					GTDService.TransformDataResolution2(fData);
                }
				else
				{
					fData.Resolution = (int)slot;
				}
            }
			fData.IsLargeDoc = isLargeFile;
			fData.IsDataLoading = false;

			fData.SetIm70PreferencyAfterFileLoad();

			DoLinkSavingHandlers(fData);
			fData.Goodys.ListChanged += Goodys_ListChanged;
			fData.ID = fDataID = Guid.Empty; // CHG-7077-01
			fData.NumID = "";
			fData.IsReadOnly = false;
			fData.Status = 1; //Редаткирование документа
			fData.UserID = AppData.UserID; //CHG-7077-01
			fData.fDocTypeID = 2; //CHG-7077-01
			//for #41972
			if(fData != null && fData.AutoCalcG47 && fData.Goodys != null)
            {
				foreach (var good in fData.Goodys)
                {
					if (good.IsRevisionCondition)
					{
						good.AddingUrRow();
					}
                }
            }

			PrepareGTDAfterLoadRestartLogic(); 
		}

		/// <summary>
		/// Loads a declaration saved to a file. The declaration keeps the ID stored in the file and
		/// becomes editable, while its status, user and resolution stay as loaded. The ambient
		/// resolution slot is not consulted.
		/// </summary>
		public void RestoreGTDFromFile(string fileName,bool isLargeFile=false)
		{
			PrepareGTDToLoadClearData();
			fData = new BrokerDataClasses.GTD(null, this);
			fData.PropertyChanged += fData_PropertyChanged;
			fData.NeedCloseTabListGoodys += fData_NeedCloseTabListGoodys;
			fData.IsDataLoading = true;
			fData.IsLoadCurrencyList = false;
			fData.LoadFromFile(fileName);
			fData.IsLargeDoc = isLargeFile;
			fData.IsDataLoading = false;
			DoLinkSavingHandlers(fData);
			fData.Goodys.ListChanged += Goodys_ListChanged;
			fData.ID = fData._IdDocGuid; // CHG-7077-01

			fData.IsReadOnly = false;
			fData.IsEditRestricted = false;
			fData.fDocTypeID = 2;

			PrepareGTDAfterLoadRestartLogic(); 
		}

		/// <summary>
		/// Общие шаги после успешной загрузки документа из файловой или новой модели (логика перезапуска)
		/// </summary>
		private void PrepareGTDAfterLoadRestartLogic()
		{
			// Any resolution other than 2 is forced to 1, and SetResolution below then applies
			// that value to the window.
			fData.Resolution = NormalizeLoadedResolution(fData.Resolution);

			// Unlike LoadGTD, this tail neither sets the selected tab nor calls GC.Collect.
			fGTDAutoSaver.Start(fData);

			SaveStartPageState();

			Tabs.Items.Clear();

			OpenGTDMain();

			if (fData.Goodys.Count > 1)
				OpenGTDGoodys();

			if (fData.ListGoodys.Count > 1)
				OpenListGoodys();

			RefreshStateButtons();

			if (!fData.IsLoadCurrencyList)
			{
				MessageBox.Show
				(
					"В загруженной декларации отсутствует информация о курсах валют. Проверьте их правельность",
					"Внимание",
					MessageBoxButton.OK,
					MessageBoxImage.Asterisk
				);
			}

			SetResolution(fData.Resolution);
			CheckAutoCalc();
		}

		private static int NormalizeLoadedResolution(int resolution)
		{
			return resolution == 2 ? 2 : 1;
		}

		/// <summary>
		/// Логика перезагрузки гтд
		/// </summary>
		private void PrepareGTDToLoadClearData()
		{
			// This mirrors the teardown at the start of LoadGTD, but it also unregisters the PGC
			// document's handlers before clearing it.
			if (fData != null)
			{
				fGTDAutoSaver.Stop();
				DocLocker.Close(fData.ID, DocumentType.ADT);
				DoUnlinkSavingHandlers(fData);
				fData.UnregisterEventHandlers();
			}


			fDTSAutoSaver.Stop();
			fKTSAutoSaver.Stop();
			fKDTAutoSaver.Stop();
			fKDTKTSAutoSaver.Stop();
			fPGCAutoSaver.Stop();
			InitSyncInfo();
			fKTS = null;
			fDTS = null;
			fDTS2 = null;
			fKDT = null;
			fKdtkts?.UnregisterEventHandlersKDT();
			fKdtkts = null;
			fPGC?.UnregisterEventHandlersKDT();
			fPGC = null;
		}

		/// <summary>
		/// Nothing is torn down if the user cancels the save prompt for the current document.
		/// Returns whether a new declaration is open: false when the save prompt is cancelled or
		/// the direction declined.
		/// </summary>
		public bool NewGtd(bool isNotImportedVedGTD = false)
		{
			// The save prompt comes first, so a Cancel leaves the current declaration fully
			// intact.
			if (SaveGTD(true, true) == MessageBoxResult.Cancel)
				return false;

			if (fData != null)
			{
				fGTDAutoSaver.Stop();
				DocLocker.Close(fData.ID, DocumentType.ADT);
				DoUnlinkSavingHandlers(fData);
				fData.UnregisterEventHandlers();
			}

			fDTSAutoSaver.Stop();
			fKTSAutoSaver.Stop();
			fKDTAutoSaver.Stop();
			fKDTKTSAutoSaver.Stop();
			fPGCAutoSaver.Stop();
			fKTS = null;
			fDTS = null;
			fDTS2 = null;
			fKDT = null;
			fKdtkts?.UnregisterEventHandlersKDT();
			fKdtkts = null;
			fPGC?.UnregisterEventHandlersKDT();
            fPGC = null;
            fData = new BrokerDataClasses.GTD(null, this);
			// Handlers are linked and defaults loaded before IsDataLoading is set, so the
			// direction dialog below runs while loading is flagged.
			fData.IsNewFormatGoodys = true;

			DoLinkSavingHandlers(fData);
			fData.NumID = "";
			fData.PropertyChanged += fData_PropertyChanged;
			fData.NeedCloseTabListGoodys += fData_NeedCloseTabListGoodys;
			fData.LoadDefaultsGTD();
			fData.IsDataLoading = true;
			if (!isNotImportedVedGTD)
			{
				fData.IsCreatingNewDT = true;
				try
				{
					// If the direction is declined, the new object is unhooked and dropped. The
					// old declaration is already gone, so the window is left with no declaration.
					// The finally block resets IsCreatingNewDT only on an object that survived.
					var directionAccepted = AppData.Dictionarys.GetDictionary(9).Exec(fData.Regime);
					if (!directionAccepted)
					{
						fData.PropertyChanged -= fData_PropertyChanged;
						fData.NeedCloseTabListGoodys -= fData_NeedCloseTabListGoodys;
						fData.UnregisterEventHandlers();
						fData = null;
						return false;
					}

					InitSyncInfo();
					// InitSyncInfo runs only on this path, after a direction is accepted. The
					// metric name embeds the direction's integer value and the regime code; for
					// example, direction 1 with code 40 gives dt_new_direction_1_code_40.
					Metrics.Inc($"dt_new_direction_{(int)fData.Regime.Direction}_code_{fData.Regime.RegimeCode}");
				}
				finally
				{
					if (fData != null)
						fData.IsCreatingNewDT = false;
				}
			}
			fData.Goodys.ListChanged += Goodys_ListChanged;
			fData.IsDataLoading = false;
			// The G47 recalculation runs after IsDataLoading is cleared, and a routing flag
			// chooses between the new request-based mechanism and the direct ReCalcG47.
			if (G47RecalcRouting.UseNewMechanism)
            {
				fData.RequestG47RecalcNew(false);
			}
			else
                fData.ReCalcG47();
            fGTDAutoSaver.Start(fData);
			SaveStartPageState();

			Tabs.Items.Clear();

			OpenGTDMain();

			RefreshStateButtons();

			fData.AllowShowPromotion = true;
			return true;
		}

		/// <summary>
		/// Reopens the goods tab when more than one goods item exists, then relinks the declaration
		/// with ReLinkGTD.
		/// </summary>
		void fData_NeedCloseTabListGoodys(object sender, EventArgs e)
		{
			if (fData.Goodys.Count > 1)
				OpenGTDGoodys();

			ReLinkGTD();
		}

		/// <summary>
		/// Removing each handler before adding it keeps at most one subscription per object, even
		/// if this is called twice. Removing a handler that was never attached has no effect.
		/// </summary>
		void DoLinkSavingHandlers(Sector.Core.SaveObject obj)
		{
			obj.Saving -= fData_Saving;
			obj.Saved -= fData_Saved;
			obj.Saving += fData_Saving;
			obj.Saved += fData_Saved;
		}

		void DoUnlinkSavingHandlers(Sector.Core.SaveObject obj)
		{
			obj.Saving -= fData_Saving;
			obj.Saved -= fData_Saved;
		}

		void fData_Saved(object sender, EventArgs e)
		{
		}

		void fData_Saving(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// On "HeaderName", every GTDMain tab takes the new header. On "ID", each loaded dependent
		/// document's OwnerID is set to the declaration's ID so the two stay equal.
		/// </summary>
		void fData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HeaderName")
			{
				for (int i = 0; i < Tabs.Items.Count; i++)
				{
					foreach (DXTabItem item in Tabs.Items)
					{
						if ((item.Tag as PageInfo).Type == PageInfo.PageType.GTDMain)
							item.Header = fData.HeaderName;
					}
				}

				return;
			}
			else if (e.PropertyName == "ID")
			{
				if (fDTS != null)
					fDTS.OwnerID = fData.ID;

				if (fDTS2 != null)
					fDTS2.OwnerID = fData.ID;

				if (fKDT != null)
					fKDT.OwnerID = fData.ID;

				if (fKdtkts != null)
					fKdtkts.OwnerID = fData.ID;

				if (fKTS != null)
					fKTS.OwnerID = fData.ID;

				if (fPGC != null)
					fPGC.OwnerID = fData.ID;
			}
		}

		/// <summary>
		/// The buttons refresh on every change. Customs value is reassigned only when the DTS
		/// document is a DTS1 and a goods item was added or deleted, or its g45 property changed.
		/// Example: editing g45 recalculates, while editing any other property does not.
		/// </summary>
		void Goodys_ListChanged(object sender, ListChangedEventArgs e)
		{
			RefreshStateButtons();
			if (fDTS != null)
			{
				if ((e.ListChangedType == ListChangedType.ItemAdded ||
					 e.ListChangedType == ListChangedType.ItemDeleted ||
					 (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null && e.PropertyDescriptor.Name == "g45")) &&
					 fDTS is DTS1)
					(fDTS as DTS1).AssignCustomsValue(fData);
			}
		}

		/// <summary>
		/// Replaces any open rate window with a new one whose list is chosen by the selected tab's
		/// page type. With no selected tab, or a tab without a PageInfo, it shows a message and
		/// returns. Only the KDT/KTS pages and the default declaration case bind the date editor
		/// two-way to CurrencyDate.
		/// </summary>
		private void bViewCurrencyRate_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_view_currency_rate");
			SaveFocusedElement();
			if (frmFormViewCurrencyRate != null)
			{
				frmFormViewCurrencyRate.Close();
				frmFormViewCurrencyRate = null;
			}

			DXTabItem tabElement = Tabs.SelectedItem as DXTabItem;

			PageInfo data = null;
			if (tabElement != null)
				data = tabElement.Tag as PageInfo;

			if (data == null)
			{
				DXMessageBox.Show("Нет открытого документа", "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			frmFormViewCurrencyRate = new FormViewCurrencyRate();
			frmFormViewCurrencyRate.Closed += new EventHandler(frmFormViewCurrencyRate_Closed);
			frmFormViewCurrencyRate.Owner = this;

			switch (data.Type)
			{
				case PageInfo.PageType.KDT:
				case PageInfo.PageType.KDTGoodys:
				case PageInfo.PageType.KDTListGoodys:
					frmFormViewCurrencyRate.DataSource = fKDT.CurrencyList;
					frmFormViewCurrencyRate.Title = "Курсы валют (КДТ)";
					break;
				case PageInfo.PageType.PGC:
				case PageInfo.PageType.PGCGoodys:
				case PageInfo.PageType.PGCListGoodys:
					frmFormViewCurrencyRate.DataSource = fPGC.CurrencyList;
					frmFormViewCurrencyRate.Title = "Курсы валют (расчет обеспечения)";
					break;
				case PageInfo.PageType.KTS:
				case PageInfo.PageType.KTSGoody:
				case PageInfo.PageType.KTSListGoodys:
					frmFormViewCurrencyRate.DataSource = fKTS.CurrencyList;
					frmFormViewCurrencyRate.Title = "Курсы валют (КТС)";
					break;
				case PageInfo.PageType.KDTKTSMain:
				case PageInfo.PageType.KDTKTSGoodys:
				case PageInfo.PageType.KDTKTSListGoodys:
					frmFormViewCurrencyRate.DataSource = fKdtkts.CurrencyList;
					frmFormViewCurrencyRate.Title = "Курсы валют (КДТ)";
					frmFormViewCurrencyRate.DateEditor.Visibility = Visibility.Visible;

					frmFormViewCurrencyRate.DateEditor.SetBinding(BaseEdit.EditValueProperty, new Binding("CurrencyDate") { Source = fKdtkts, Mode = BindingMode.TwoWay });
					break;
				case PageInfo.PageType.DTS2Main:
				case PageInfo.PageType.DTS236:
				case PageInfo.PageType.DTS46:
				case PageInfo.PageType.DTS56:
				case PageInfo.PageType.DTS61:
					// The window was just created, so the inner check on frmFormViewCurrencyRate
					// always passes. When fDTS2 is null, the window is shown with no data source.
					if (fDTS2 != null)
					{
						if (fCurrencyWindow != null)
						{
							fCurrencyWindow.DataSource = fDTS2.CurrencyList.List;
							fCurrencyWindow.Title = "Курсы валют (ДТС)";
						}

						if (frmFormViewCurrencyRate != null)
						{
							frmFormViewCurrencyRate.DataSource = fDTS2.CurrencyList;
							frmFormViewCurrencyRate.Title = "Курсы валют (ДТС)";
						}
					}
					break;
				default:
					frmFormViewCurrencyRate.DataSource = fData.CurrencyList;
					frmFormViewCurrencyRate.Title = "Курсы валют (ДТ)";
					frmFormViewCurrencyRate.DateEditor.Visibility = Visibility.Visible;

					frmFormViewCurrencyRate.DateEditor.SetBinding(BaseEdit.EditValueProperty, new Binding("CurrencyDate") { Source = fData, Mode = BindingMode.TwoWay });
					break;
			}

			frmFormViewCurrencyRate.Show();
		}

		/// <summary>
		/// Clearing the reference makes the next click create a new window instead of reusing a
		/// closed one.
		/// </summary>
		void frmFormViewCurrencyRate_Closed(object sender, EventArgs e)
		{
			frmFormViewCurrencyRate = null;
		}

		private void bDocOptions_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			// The metric counts only a confirmed dialog. The dialog edits fData directly.
			var frm = new dlgGTDOptions { Owner = this, DataSource = fData };
			if (frm.ShowDialog() == true)
			{
				Metrics.Inc("dt_tools_doc_options");
			}
		}

		/// <summary>
		/// Counts en dash characters whose index is 14 or less. Example: "A–B–C" gives 2, and a
		/// dash at index 15 ends the scan without being counted. An empty string gives 0.
		/// </summary>
		private int SymbolinString(string name)
		{
			if (name.Length == 0) return 0;

			var z = 0;
			var x = 0;

			while (z > -1)
			{
				z = name.IndexOf("–", z, StringComparison.Ordinal);
				if (z == -1 || z > 14) break;
				x++;
				z++;
			}
			return x;
		}



		private void bSprCurrencyRate_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_spr_currency_rate");
			SaveFocusedElement();
			var frm = new Broker.SprDlg.frmCurrencyRate();
			frm.Owner = this;
			frm.ShowDialog();
		}

		/// <summary>
		/// This records the metric and saves focus, and has no further effect.
		/// </summary>
		private void bLoadCurrencyRate_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_load_currency_rate");
			SaveFocusedElement();
		}

		private void bNew_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_new");
			// Nothing changes when the creation workflow does not succeed. The chosen resolution
			// is applied only after NewGtd reports that a declaration is open.
			var result = DocumentCreationWorkflow.CreateDeclaration();
			if (result.Status != DocumentCreationStatus.Success)
			{
				return;
			}

			SaveFocusedElement();
			if (!NewGtd())
				return;
			SetResolution(result.IntResolution);
		}
	}
}

/*
 * Handles printing, auxiliary windows, deletion of linked documents, launching the format-logic
 * check, and saving for the main window. The print handlers choose what to print from the PageInfo
 * type of the selected tab or from the open document fields, build PrintDocument objects (some
 * behind a progress window), and hand them to ShowPrintDlg. ShowPrintDlg adds numbered copies and
 * extra sheets, then updates counters and statistics once the dialog closes. Deletion handlers
 * send a document to trash, clear its field and remove its tabs while isLock is set. Save methods
 * save fData, protected or plain, record it in the recent list, and may then sync it to the cloud
 * between BeginSync and EndSync.
 */
using BrokerDataClasses;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using Broker.DocSync;
using Broker.GTD;
using Broker.Services;
using Broker.Stat;
using CommonLib;
using CommonLib.Notifications;
using CommonLib.Services;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using RepoLibrary;
using Sector.Account;
using Sector.Core;
using Sender;
using Stat.Client;
using Stat.Contract;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ProxySettingsProvider;

namespace Broker
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, Core.IProgress, IOpenDocuments
  {
    #region Печать

    /// <summary>
    /// Routes printing by the PageInfo type of the selected tab; types with no case print nothing.
    /// Focus is saved and graphs are closed before any check.
    /// </summary>
    private void bPrint_ItemClick(object sender, ItemClickEventArgs e)
    {
      SaveFocusedElement();

      CloseGraphs();

      // An unsaved new declaration must be saved first. Cancel aborts printing, and OK calls
      // SaveGTD(false), which saves without asking a second time.
      if (fData != null && fData.IsNew)
      {
        if (MessageBox.Show(this, "Перед печатью необходимо сначала сохранить документ. Сохранить документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
        {
          SaveGTD(false);
        }
        else
          return;
      }

      // Tabs that are not DXTabItem, or whose Tag is not a PageInfo, leave the handler without
      // printing.
      DXTabItem t = Tabs.SelectedItem as DXTabItem;
      if (t == null)
        return;
      PageInfo p = t.Tag as PageInfo;
      if (p == null)
        return;
      switch (p.Type)
      {
        case PageInfo.PageType.GTDMain:
        case PageInfo.PageType.GTDGoodys:
        case PageInfo.PageType.ListGoodys:
          // Declaration pages print three copies and are the only case that adds the accountant
          // report and may send statistics.
          ShowPrintDlg(new PrintDocument[] { RunPrintingWithProgress(fData.PrintWithProgress) },
            3,
            addBuhReport: true,
            allowSendStat: true);
          break;
        case PageInfo.PageType.DTS1:
        case PageInfo.PageType.DTS2:
        case PageInfo.PageType.DTS3:
        case PageInfo.PageType.DTS4:
          // CheckDTS1 runs before fDTS.Print() builds the sheets.
          CheckDTS1();
          ShowPrintDlg(new PrintDocument[] { fDTS.Print() }, 2);
          break;
        case PageInfo.PageType.DTS2Main:
        case PageInfo.PageType.DTS236:
        case PageInfo.PageType.DTS46:
        case PageInfo.PageType.DTS56:
        case PageInfo.PageType.DTS61:
          ShowPrintDlg(new PrintDocument[] { fDTS2.Print() }, 2);
          break;
        case PageInfo.PageType.KDT:
        case PageInfo.PageType.KDTGoodys:
        case PageInfo.PageType.KDTListGoodys:
          ShowPrintDlg(new PrintDocument[] { fKDT.Print() }, 2);
          break;
        case PageInfo.PageType.KDTKTSMain:
        case PageInfo.PageType.KDTKTSGoodys:
        case PageInfo.PageType.KDTKTSListGoodys:
          ShowPrintDlg(new PrintDocument[] { RunPrintingWithProgress(fKdtkts.PrintWithProgress) }, 3);
          break;
        case PageInfo.PageType.PGC:
        case PageInfo.PageType.PGCGoodys:
        case PageInfo.PageType.PGCListGoodys:
          // If the PGC has no goods to print, the user is warned and no dialog opens.
          if (fPGC.GetPrintGoodys().Count == 0)
          {
            MessageBox.Show(this, "Нет товаров для печати.", "Внимание.", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
          }
          ShowPrintDlg(new PrintDocument[] { fPGC.Print() }, 2, isPGC: true);
          break;
        case PageInfo.PageType.KTS:
        case PageInfo.PageType.KTSGoody:
        case PageInfo.PageType.KTSListGoodys:
          // KTS uses its own dialog in PrintKTS, with its own checks and copy list, rather than
          // ShowPrintDlg.
          PrintKTS();
          break;
      }
    }

    /// <summary>
    /// Prints whichever DTS form is open; fDTS takes precedence over fDTS2. Both branches save with
    /// SaveDTS(true) before building the print.
    /// </summary>
    private void bPrint_DTS_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (fDTS == null && fDTS2 == null)
        return;
      if (fDTS != null)
      {
        SaveDTS(true);
        CheckDTS1();
        ShowPrintDlg(new PrintDocument[] { fDTS.Print() }, 2);
      }
      else if (fDTS2 != null)
      {
        SaveDTS(true);
        ShowPrintDlg(new PrintDocument[] { fDTS2.Print() }, 2);
      }
    }

    /// <summary>
    /// Unlike bPrint_ItemClick, this handler ignores the selected tab and returns at once when no
    /// declaration is loaded.
    /// </summary>
    private void bPrint_DT_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (fData == null) return;

      CloseGraphs();

      if (fData.IsNew)
      {
        if (MessageBox.Show(this, "Перед печатью необходимо сначала сохранить документ. Сохранить документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
        {
          SaveGTD(false);
        }
        else
          return;
      }

      ShowPrintDlg(new PrintDocument[] { RunPrintingWithProgress(fData.PrintWithProgress) }, 3, addBuhReport: true, allowSendStat: true);
    }

    /// <summary>
    /// Runs printOperation synchronously on the calling thread while a non-async progress window is
    /// shown, and returns whatever document the operation builds.
    /// </summary>
    private PrintDocument RunPrintingWithProgress(
      Func<System.IProgress<double>, PrintDocument> printOperation,
      string caption = "Формирование печатных листов…")
    {
      if (printOperation == null) throw new ArgumentNullException(nameof(printOperation));

      var win = new ProgressWindow(isAsync: false, strMessage: caption);
      win.Show();

      try
      {
        // Each reported value is passed to the application dispatcher at ApplicationIdle priority
        // and then set on the progress window.
        var progress = new System.Progress<double>(v =>
        {
          Application.Current.Dispatcher.Invoke(
            DispatcherPriority.ApplicationIdle,
            new Action(() => win?.SetValue(v)));
        });

        return printOperation(progress);
      }
      finally
      {
        // Closing in finally keeps the progress window from staying open when printOperation
        // throws.
        win.Close();
      }
    }


    /// <summary>
    /// Opens the print dialog for the given documents with count numbered copy entries, all
    /// checked. For example, count 3 adds "Экземпляр №1" to "Экземпляр №3" with titles 1, 2 and 3.
    /// </summary>
    private void ShowPrintDlg(
        PrintDocument[] documents,
        int count,
        bool addBuhReport = false,
        bool allowSendStat = false,
        bool isPGC = false)
    {
      if (documents == null)
        return;

      // Only the first document is tested. A null one means its Print call produced nothing, so no
      // dialog is shown; an empty array still opens it.
      if (documents.Length > 0 && documents[0] == null)
        return;

      fmPrintDialog fm = new fmPrintDialog();
      foreach (PrintDocument d in documents)
        fm.Documents.Add(d);

      for (int i = 1; i <= count; i++)
      {
        ExampleInfo e = new ExampleInfo();
        e.Name = "Экземпляр №" + i.ToString();
        e.Title = i.ToString();
        e.IsChecked = true;
        fm.Examples.Add(e);
      }

      if (addBuhReport)
      {
        // The accountant report is built from fData and offered as an extra document with a note
        // about merging the declaration first.
        BuhReport r = new BuhReport(fData);
        fm.AddOtherDocument(r, "Отчет бухгалтеру", "Перед тем, как сформировать отчет" + Environment.NewLine + "убедитесь, что декларация" + Environment.NewLine + "объединена с КТС или КДТ");
      }

      // The extra info sheet for the accountant appears only outside PGC printing, when its
      // setting is on and the declaration is an export with regime code "40" that has at least one
      // good where IsSupportVTO is true; it is passed true as the last argument.
      if (!isPGC
        && AppData.Properties.PrintProperty.ShowMsg_VTOgoodys
        && fData != null
        && fData.Regime.Direction == Direction.Export
        && fData.Regime.RegimeCode == "40"
        && fData.Goodys.Any(s => s.IsSupportVTO()))
      {
        fm.AddOtherDocument(
          new PrintGtd_BuhInfoPage(fData), "Дополнительный информационный лист",
          "Внимание!!! Информация для бухгалтера!",
          true);
      }
      
      if (!isPGC && AppData.IsAllowPrintQrCode())
      {
        // The declarant info sheet depends on AppData.IsAllowPrintQrCode, and its last argument
        // comes from the IsCheckedInfolistPrint setting.
        fm.AddOtherDocument(new PrintGtd_DeclarantInfo(fData),"Информационный лист декларанта","", AppData.Properties.PrintProperty.IsCheckedInfolistPrint);
      }

      fm.Owner = this;
      fm.ShowDialog();

      // After the dialog closes, SbuhMakeCount is called only if the accountant report was made
      // and a declaration is loaded.
      if (fm.isbuhreport && fData != null)
        fData.SbuhMakeCount();

      // Statistics are sent only when the caller allows them and printing completed. They require
      // exactly three checked copies: unchecking copy 2 leaves 2, so nothing is sent, though the
      // metric below is still incremented. SaveAndSendDTAsync is not awaited.
      if (allowSendStat && fData != null && fm.IsPrintComplete)
      {
        if (fm.Examples.Count(e => e.IsChecked) == 3)
        {
          var statistic = new Stat.PaymentStatistic(GetProxy(), AppData.Connection);
          statistic.SaveAndSendDTAsync(fData, AppData.ActiveKeyNum);
        }
        CommonLib.Services.Metrics.Inc("dt_tools_print");
      }
    }

    /// <summary>
    /// Loads proxy settings again on every call and returns the proxy they give.
    /// </summary>
    private IWebProxy GetProxy()
    {
      var settings = new ProxySettingsProvider.ProxySettings();
      settings.LoadSettings();
      var proxy = settings.GetProxy();
      return proxy;
    }

    /// <summary>
    /// Печать КТС.
    /// </summary>
    private void PrintKTS()
    {
      #region Проверка наличия исправлений
      // Printing KTS requires at least one good marked IsCorrected; otherwise the user is told and
      // nothing is printed.
      bool ktsIsCorrected = false;
      for (int i = 0; i < fKTS.Goodys.Count; i++)
      {
        if (fKTS.Goodys[i].IsCorrected)
        {
          ktsIsCorrected = true;
          break;
        }
      }
      if (!ktsIsCorrected)
      {
        MessageBox.Show(this, "Не скорректирован ни один товар!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
        return;
      }
      #endregion
      PrintDocument d = fKTS.Print();
      if (d == null)
        return;


      // Always offers exactly two checked copies. Unlike ShowPrintDlg, no Owner is set and nothing
      // runs after the dialog closes.
      fmPrintDialog fm = new fmPrintDialog();
      fm.Documents.Add(d);
      ExampleInfo e;
      e = new ExampleInfo();
      e.Name = "Экземпляр №1";
      e.Title = "1";
      e.IsChecked = true;
      fm.Examples.Add(e);
      e = new ExampleInfo();
      e.Name = "Экземпляр №2";
      e.Title = "2";
      e.IsChecked = true;
      fm.Examples.Add(e);

      fm.ShowDialog();
    }

    #endregion

    #region Работа с внешними окнами

    private void bProperties_ItemClick(object sender, ItemClickEventArgs e)
    {
      CommonLib.Services.Metrics.Inc("dt_tools_properties");
      SaveFocusedElement();

      // The properties dialog is modal and its result is not read here.
      var fm = new fmProperties();
      fm.ShowDialog();
    }

    private void bTotalTableCosts_ItemClick(object sender, ItemClickEventArgs e)
    {
      CommonLib.Services.Metrics.Inc("dt_tools_total_table_costs");

      // The total cost table belongs to the declaration, so without fData the user is only told to
      // create one.
      if (fData == null)
      {
        MessageBox.Show("Для открытия общей таблицы расходов необходимо создать ДТ!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
        return;
      }
      OpenDTTotalTableCostsDialog();
    }

    void OpenDTTotalTableCostsDialog()
    {
      // Resolution 2 opens the R2 window; any other value opens the first variant.
      if (fData.Resolution == 2)
        OpenDTTotalTableCostsResolutionTwo();
      else
        OpenDTTotalTableCostsResolutionOne();
    }

    void OpenDTTotalTableCostsResolutionOne()
    {
      var windows = new TotalTableCostsWindow(false)
      {
        Owner = this,
        DataSource = fData.TableCosts
      };
      windows.ShowDialog();
    }

    void OpenDTTotalTableCostsResolutionTwo()
    {

      // The callback gets a new place value and pushes it into the open DTS. For a DTS1 it sets
      // MestoPribitia on every good and stops there; otherwise it sets BorderPlace61 on fDTS2 only
      // when its Method is 61. In every other case the value is ignored.
      var windows = new Broker.R2.TotalTableCostsWindow_R2
      (
        false,
        (newDTSPlaceNameValue) =>
        {
          if (fDTS == null && fDTS2 == null)
            return;

          if (fDTS != null && fDTS is DTS1 dTS1)
          {
            dTS1.MestoPribitia = newDTSPlaceNameValue;
            dTS1.ApplyMestoPribitiaToAllGoods();
            return;
          }

          if (fDTS2 != null && fDTS2.Method == 61)
          {
            fDTS2.BorderPlace61 = newDTSPlaceNameValue;
            fDTS2.ApplyBorderPlace61ToAllGoods();
          }
        }
      )
      {
        Owner = this,
        DataSource = fData.TableCosts
      };

      windows.ShowDialog();
    }

    /// <summary>
    /// Only Yes deletes; No and Cancel both leave everything as it is. If both DTS fields are set,
    /// both are deleted, and the ribbon buttons are refreshed afterwards.
    /// </summary>
    private async void bDeleteDTS_ItemClick(object sender, ItemClickEventArgs e)
    {
      SaveFocusedElement();

      MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить ДТС?",
        "Внимание!",
        MessageBoxButton.YesNoCancel,
        MessageBoxImage.Question);

      if (result == MessageBoxResult.Yes)
      {
        if (fDTS != null)
          await DeleteDTS1Async();
        if (fDTS2 != null)
          DeleteDTS2();
        RefreshStateButtons();
      }
    }

    /// <summary>
    /// Sends fDTS2 to trash by its ID, removes its tabs and clears the field; fDTS2 must be
    /// non-null.
    /// </summary>
    private void DeleteDTS2()
    {
      BrokerDataClasses.DTS.DTS.DeleteDTSToTrash(fDTS2.ID);
      isLock = true;
      try
      {
        // Tabs are walked from the last index down so RemoveAt does not shift items not yet
        // visited. isLock is held during removal and reset in finally.
        for (int i = Tabs.Items.Count - 1; i >= 0; i--)
        {
          // Every tab is assumed to be a DXTabItem tagged with a PageInfo; any other item would
          // throw here.
          PageInfo p = (Tabs.Items[i] as DXTabItem).Tag as PageInfo;
          if (p.Type == PageInfo.PageType.DTS2Main
            || p.Type == PageInfo.PageType.DTS236
            || p.Type == PageInfo.PageType.DTS46
            || p.Type == PageInfo.PageType.DTS56
            || p.Type == PageInfo.PageType.DTS61)
            Tabs.Items.RemoveAt(i);
        }
      }
      finally
      {
        isLock = false;
      }

      fDTS2 = null;
    }

    /// <summary>
    /// Stops the DTS autosaver and awaits SetIsLocalChangedOnlyAsync(true) on the declaration
    /// before the DTS goes to trash; then its four tab types are removed and fDTS is cleared.
    /// </summary>
    private async System.Threading.Tasks.Task DeleteDTS1Async()
    {
      fDTSAutoSaver.Stop();
      await fData.SetIsLocalChangedOnlyAsync(true);

      BrokerDataClasses.DTS.DTS.DeleteDTSToTrash(fDTS.ID);
      isLock = true;
      try
      {
        for (int i = Tabs.Items.Count - 1; i >= 0; i--)
        {
          PageInfo p = (Tabs.Items[i] as DXTabItem).Tag as PageInfo;
          if (p.Type == PageInfo.PageType.DTS1
            || p.Type == PageInfo.PageType.DTS2
            || p.Type == PageInfo.PageType.DTS3
            || p.Type == PageInfo.PageType.DTS4)
            Tabs.Items.RemoveAt(i);
        }
      }
      finally
      {
        isLock = false;
      }

      fDTS = null;
    }

    private void bDeleteKTS_ItemClick(object sender, ItemClickEventArgs e)
    {
      CommonLib.Services.Metrics.Inc("dt_tools_delete_kts");
      SaveFocusedElement();

      MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить КТС?",
        "Внимание!",
        MessageBoxButton.YesNoCancel,
        MessageBoxImage.Question);

      if (result == MessageBoxResult.Yes)
      {
        // The autosaver is stopped before the KTS goes to trash, and fKTS is cleared before its
        // tabs are removed under isLock.
        fKTSAutoSaver.Stop();
        KTS2.DeleteKTSToTrash(fKTS.ID);
        fKTS = null;
        isLock = true;
        try
        {
          for (int i = Tabs.Items.Count - 1; i >= 0; i--)
          {
            PageInfo p = (Tabs.Items[i] as DXTabItem).Tag as PageInfo;
            if (p.Type == PageInfo.PageType.KTS
              || p.Type == PageInfo.PageType.KTSGoody
              || p.Type == PageInfo.PageType.KTSListGoodys)
              Tabs.Items.RemoveAt(i);
          }
        }
        finally
        {
          isLock = false;
        }
      }
    }

    /// <summary>
    /// Starts the format-logic check. A bool passed as sender becomes selectTable; a normal ribbon
    /// click leaves it false.
    /// </summary>
    private void bFLK_ItemClick(object sender, ItemClickEventArgs e)
    {
      bool selectTable = false;
      if (sender is bool)
      {
        selectTable = (bool)sender;
      }
      DXTabItem tab = Tabs.SelectedItem as DXTabItem;
      if (tab == null)
        return;
      PageInfo page = tab.Tag as PageInfo;
      if (page == null)
        return;

      // On declaration header or goods pages, focus is moved across fixed editors and then to Tabs
      // before SaveFocusedElement runs.
      if (page.UC is GTDMain main)
      {
        main.g1_3.Focus();
        main.g1_2.Focus();
        main.g1_1.Focus();
      }
      else if (page.UC is Broker.GTD.GTDGoods goods)
      {
        goods.eGoods1.g33_1.Focus();
        goods.eGoods1.g32_2.Focus();
        goods.eGoods1.g33_1.Focus();
      }
      Tabs.Focus();
      SaveFocusedElement();

      bool allowCloud = AppData.ActiveKey != null && AppData.ActiveKey.IsAllowCloud; //Разрешена облачная проверка в базе
      bool isGTD = (page.Type == PageInfo.PageType.GTDMain
        || page.Type == PageInfo.PageType.GTDGoodys
        || page.Type == PageInfo.PageType.ListGoodys);
      // An open cloud check window is reused for declaration pages (activated and expanded if
      // collapsed). For any other page it is closed and dropped so a new check can open.
      if (fCloudFLKWindow != null)
      {
        if (isGTD)
        {
          fCloudFLKWindow.Activate();
          if (!fCloudFLKWindow.IsWindowExpanded)
            fCloudFLKWindow.ChangeWindowSizeLogic(false);
          return;
        }
        else
        {
          fCloudFLKWindow.Close();
          fCloudFLKWindow = null;
        }
      }

      // check stays true unless the save below finishes without throwing. If saving throws, the
      // error is shown and the check still runs with check true; declining the prompt cancels the
      // check.
      bool check = true; // если есть то, что сохранить
      if ((fData != null && fData.IsNew)
        || (fKDT != null && fKDT.ID.Equals(Guid.Empty))
        || (fKTS != null && fKTS.ID.Equals(Guid.Empty)))
      {
        if (MessageBox.Show(this, "Перед выполнением проверки ФЛК, необходимо сначала сохранить документ. Сохранить документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
        {
          try
          {
            bSaveAll_ItemClick(null, null);
            check = false;
          }
          catch (Exception ex)
          {
            MessageBox.Show(this, "Во время сохранения нового документа произошла ошибка.\r\n" + ex.Message, "Ошибка", MessageBoxButton.OKCancel, MessageBoxImage.Error);
          }
        }
        else
          return;
      }

      // The cloud check is used only on declaration pages and only when the active key allows
      // cloud use.
      OpenDTFLK(
        isGTD && allowCloud,
        check,
        selectTable);
    }

    /// <summary>
    /// Returns the first tab whose PageInfo has the given type, or null; every tab must carry a
    /// PageInfo Tag.
    /// </summary>
    public DXTabItem GetPage(PageInfo.PageType pageType)
    {
      foreach (DXTabItem t in Tabs.Items)
        if ((t.Tag as PageInfo).Type == pageType)
          return t;
      return null;
    }

    private void bNR_ItemClick(object sender, ItemClickEventArgs e)
    {
      CommonLib.Services.Metrics.Inc("dt_tools_netarifka");
      SaveFocusedElement();
      // Opens the tariff window with -1 and false as arguments.
      OpenNR(-1, false);
    }

    private void bPrintDTS_ItemClick(object sender, ItemClickEventArgs e)
    {

    }

    private void bOpen_ItemClick(object sender, ItemClickEventArgs e)
    {
      CommonLib.Services.Metrics.Inc("dt_tools_open");
      SaveFocusedElement();
      OpenGTD();
    }
    #endregion
    #region Сохранение

    /// <summary>
    /// A failed protected save stops everything, so nothing is recorded or synced. A plain save is
    /// not checked. The cloud sync is skipped for read-only declarations.
    /// </summary>
    private void SaveGTDWithCloud(bool protectedSave, bool allowCloud)
    {
      if (protectedSave)
      {
        bool savedOk = SaveService.SaveProtected(fData, this);
        if (!savedOk)
          return;
      }
      else
      {
        fData.Save();
      }
      BrokerDataClasses.AppData.LastDocumentsList.Record(fData);

      if (allowCloud && !fData.IsReadOnly)
        SaveGTDToCloud();
    }

    /// <summary>
    /// Saves a related document, then syncs the declaration when allowed, authorized and not
    /// read-only. Unlike the declaration save, nothing is recorded in the recent list.
    /// </summary>
    private void SaveRelationWithCloud(SaveObject saveObject, bool isGtdSaved, bool protectedSave, bool allowCloud = true)
    {
      if (protectedSave)
      {
        bool savedOk = SaveService.SaveProtected(saveObject, this);
        if (!savedOk)
          return;
      }
      else
      {
        saveObject.Save();
      }

      if (!allowCloud
        || !BrokerDataClasses.AppData.IsAuthorized
        || fData.IsReadOnly)
        return;

      SaveGTDToCloud();
    }

    /// <summary>
    /// Same flow as SaveGTDWithCloud but through save-as. The read-only and authorization checks
    /// are left to SaveGTDToCloud.
    /// </summary>
    private void SaveAsGTDWithCloud(bool protectedSave, bool allowCloud)
    {
      if (protectedSave)
      {
        bool isSavedAs = SaveService.SaveAsProtected(fData, this);
        if (!isSavedAs)
          return;
      }
      else
      {
        fData.SaveAs();
      }
      BrokerDataClasses.AppData.LastDocumentsList.Record(fData);

      if (allowCloud)
        SaveGTDToCloud();
    }

    /// <summary>
    /// Sync needs authorization and a writable declaration. BeginSync and EndSync wrap the modal
    /// sync window, and EndSync gets the window's ResultState.
    /// </summary>
    private void SaveGTDToCloud()
    {
      if (!BrokerDataClasses.AppData.IsAuthorized || fData.IsReadOnly)
        return;

      BeginSync();

      var declarationSyncOverSaveWindow = new DeclarationSyncOverSaveWindow(fData, GetDeclarationSyncContext(), true)
      {
        Owner = this,
      };
      declarationSyncOverSaveWindow.ShowDialog();

      EndSync(declarationSyncOverSaveWindow.ResultState);
    }

    private DeclarationSyncContext GetDeclarationSyncContext()
    {
      // The context holds the current related-document fields; any that are closed are passed as
      // null.
      return new DeclarationSyncContext(fDTS, fDTS2, fKdtkts, fPGC, fKTS);
    }

    /// <summary>
    /// Сохранение всех перед печатью
    /// </summary>
    public void SaveWithoutMessages()
    {
      if (fData.IsReadOnly)
        return;

      // The declaration is always saved through the protected save (its result is ignored) and its
      // autosave data cleared. fDTS (DTS1) is saved only if changed or new, fDTS2 is always saved,
      // and KDT and PGC are saved only if changed or new. KTS and fKdtkts are not saved here. The
      // first exception shows one message and skips the remaining saves.
      try
      {
        fData.BuildXmlProperties();
        _isNeedSave = fData.IsNeedSave();
        SaveObject.GCCollect();
        SaveService.SaveProtected(fData, this);
        fGTDAutoSaver.ClearAutoSaveData();
        // fDTS is cast to DTS1; any other type throws and lands in the catch below.
        if (fDTS != null)
        {
          ((DTS1)fDTS).BuilXmlProperties();
          if (((DTS1)fDTS).isNeedSave()
            || fDTS.ID == Guid.Empty)
          {
            fDTS.Save();
          }
        }
        else if (fDTS2 != null)
        {
          fDTS2.Save();
        }

        if (fKDT != null)
        {
          fKDT.BuildXmlProperties();
          if (fKDT.IsNeedSave() || fKDT.ID == Guid.Empty)
          {
            fKDT.Save();
          }
        }

        if (fPGC != null)
        {
          fPGC.BuildXmlProperties();
          if (fPGC.IsNeedSave() || fPGC.ID == Guid.Empty)
          {
            fPGC.Save();
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, "Во время сохранения документа произошла ошибка.\r\n" + ex.Message, "Ошибка", MessageBoxButton.OKCancel, MessageBoxImage.Error);
      }
    }


    /// <summary>
    /// Returns Yes when saved, No when nothing was saved or there was nothing to save, and Cancel
    /// when saving failed or was cancelled. Failing the CreateDeclaration access check returns No.
    /// A silent call on a writable declaration uses the protected save. A read-only one falls
    /// through to the prompt, and on Yes its lock is closed and it is saved as a new document.
    /// </summary>
    public MessageBoxResult SaveGTD(bool showdialog = true, bool allowCloud = true)
    {
      if (fData != null)
      {
        if (!BlockFunctionsService.CheckAccessLogic("CreateDeclaration", false, null))
          return MessageBoxResult.No;

        fData.BuildXmlProperties();
        _isNeedSave = fData.IsNeedSave();
        SaveObject.GCCollect();
        if (showdialog == false && fData.IsReadOnly == false)
        {
          if (!SaveService.SaveProtected(fData, this))
            return MessageBoxResult.Cancel;
          BrokerDataClasses.AppData.LastDocumentsList.Record(fData);
          if (allowCloud && !fData.IsReadOnly)
            SaveGTDToCloud();
          fGTDAutoSaver.ClearAutoSaveData();
          return MessageBoxResult.Yes;
        }

        string message;
        if (fData.IsReadOnly)
          message = "Открытый документ имеет аттрибут \"только чтение\". Хотите создать новый документ и сохранить в него изменения?";
        else
          message = "Сохранить документ?";
        if (_isNeedSave)
        {
          var result = MessageBox.Show(message, "Внимание!",
          MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

          if (result == MessageBoxResult.Yes)
          {
            if (fData.IsReadOnly == false)
            {
              SaveGTDWithCloud(true, allowCloud);
              fGTDAutoSaver.ClearAutoSaveData();
            }
            else
            {
              DocLocker.Close(fData.ID, DocumentType.DecGTD);
              SaveAsGTDWithCloud(true, allowCloud);
              fGTDAutoSaver.ClearAutoSaveData();
            }
            return MessageBoxResult.Yes;
          }
          else if (result == MessageBoxResult.No)
          {
            fGTDAutoSaver.ClearAutoSaveData();
            return MessageBoxResult.No;
          }
          else if (result == MessageBoxResult.Cancel)
          {
            return MessageBoxResult.Cancel;
          }
        }
      }
      return MessageBoxResult.No;
    }

    /// <summary>
    /// Runs synchronously like SaveGTD but differs: a blocked save shows the reason, where OK
    /// returns No and Cancel returns Cancel. It sets IsLargeDoc and saves without protection. It
    /// also reads _isNeedSave as left by an earlier call, without recomputing it, so a stale false
    /// skips the prompt and returns No.
    /// </summary>
    public MessageBoxResult SaveGTDAsync(bool showdialog = true, bool allowCloud = true)
    {
      if (fData != null)
      {
        if (!BlockFunctionsService.Instance.CanExecuteFunction("CreateDeclaration", out string reason, new LambdaCondition(() => fData.IsSaveDisabled)))
        {
          var msgResult = MessageBox.Show("Документ не будет сохранен.\r\n\r\n"
                                          + reason,
                                          "Внимание!",
                                          MessageBoxButton.OKCancel,
                                          MessageBoxImage.Warning);

          return msgResult == MessageBoxResult.OK
            ? MessageBoxResult.No
            : MessageBoxResult.Cancel;
        }

        fData.IsLargeDoc = GTDService.IsLarge(fData);

        if (showdialog == false && fData.IsReadOnly == false)
        {
          SaveGTDWithCloud(false, allowCloud);
          fGTDAutoSaver.ClearAutoSaveData();
          return MessageBoxResult.Yes;
        }

        string message;

        if (fData.IsReadOnly)
          message = "Открытый документ имеет аттрибут \"только чтение\". Хотите создать новый документ и сохранить в него изменения?";
        else
          message = "Сохранить документ?";

        if (_isNeedSave)
        {
          var result = MessageBox.Show(message, "Внимание!",
          MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

          if (result == MessageBoxResult.Yes)
          {
            if (fData.IsReadOnly == false)
            {
              SaveGTDWithCloud(false, allowCloud);
              fGTDAutoSaver.ClearAutoSaveData();
            }
            else
            {
              DocLocker.Close(fData.ID, DocumentType.DecGTD);
              SaveAsGTDWithCloud(false, allowCloud);
              fGTDAutoSaver.ClearAutoSaveData();
            }
            return MessageBoxResult.Yes;
          }
          else if (result == MessageBoxResult.No)
          {
            fGTDAutoSaver.ClearAutoSaveData();
            return MessageBoxResult.No;
          }
          else if (result == MessageBoxResult.Cancel)
          {
            return MessageBoxResult.Cancel;
          }
        }
      }
      return MessageBoxResult.No;
    }

    /// <summary>
    /// True only when a declaration is loaded and its ID equals id.
    /// </summary>
    public bool GTDAlreadyOpened(Guid id)
    {
      if (fData != null)
      {
        if (fData.ID.Equals(id))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Спрашивает об актуальности загружаемой ДТ. Если она устарела, загружает актуальную ДТ.
    /// </summary>
    /// <param name="id">ID загружаемой ДТ.</param>
    /// <returns>ID ДТ, актуальной на текущий момент.</returns>
    private Guid SyncGTDOnOpen(Guid id)
    {
      // Unauthorized users open the requested ID unchanged. Cancel returns Guid.Empty. A different
      // ID chosen in the window is checked again recursively until the window keeps the same one:
      // A leads to B, B is kept, so B is returned.
      if (!BrokerDataClasses.AppData.IsAuthorized)
        return id;

      var declarationSyncOverOpenWindow = new DeclarationSyncOverOpenWindow(id)
      {
        Owner = this
      };
      declarationSyncOverOpenWindow.ShowDialog();
      if (declarationSyncOverOpenWindow.CancelOpening == true)
        return Guid.Empty;

      return declarationSyncOverOpenWindow.DeclarationIdToUse != id
        ? SyncGTDOnOpen(declarationSyncOverOpenWindow.DeclarationIdToUse)
        : id;
    }

    #endregion
  }
}

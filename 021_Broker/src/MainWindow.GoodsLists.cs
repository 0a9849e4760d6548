/*
 * Ribbon handlers on the main window that act on the open documents fData, fKDT and fKTS. They
 * export a notification blank, create transit, statement and MDP documents from the DT, sort graph
 * 44 entries, round graphs 42 and 45, group goods into lists and turn them back, and open
 * instruction files. Most handlers read the selected tab's PageInfo.Type to choose which document
 * and which branch to use. When the set of goods changes, goods tabs are removed with isLock held
 * around each removal, and the remaining pages are re-bound through ReLinkGTD or ReLinkKDT. The
 * paste helpers attach a handler that replaces an editor's whole text with the clipboard text.
 */
using CommonLib.Notifications;
using CommonLib.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using System.Windows.Threading;
using System.Diagnostics;

using System.IO;
using static BrokerDataClasses.AppData;
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using Sector.Core;

namespace Broker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, Core.IProgress, IOpenDocuments
	{
		/// <summary>
		/// The options dialog is shown before the selected tab is checked, and its checkbox values
		/// replace isExcel and isWord. The export runs only when the selected tab is a DT main,
		/// goods or list-goods page. On any other tab the handler returns without saving anything.
		/// </summary>
		private void bNotification_ItemClick(object sender, ItemClickEventArgs e)
		{
			bool isExcel = true;
			bool isWord = true;
			NotifDialog dialog = new NotifDialog(isExcel, isWord);
			dialog.ShowDialog();
			isExcel = dialog.bexcel;
			isWord = dialog.bword;

			SaveFocusedElement();
			DXTabItem item = Tabs.SelectedItem as DXTabItem;
			if (item == null)
				return;
			PageInfo info = item.Tag as PageInfo;
			if (info == null)
				return;
			switch (info.Type)
			{
				case PageInfo.PageType.GTDMain:
				case PageInfo.PageType.GTDGoodys:
				case PageInfo.PageType.ListGoodys:
					var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
					// Word takes priority. The filter is .docx whenever isWord is true, and .xlsx
					// only when it is false. For example, isWord false with isExcel true offers
					// *.xlsx.
					if (!isWord)
						saveFileDialog.Filter = "*.xlsx|*.xlsx";
					else
						saveFileDialog.Filter = "*.docx|*.docx";
					// The yyyyMMddHHmmssfff stamp goes down to milliseconds, so two exports within
					// the same second still get different default names.
					saveFileDialog.FileName = string.Format("NOTIF_{0}", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
					saveFileDialog.Title = "Укажите путь сохранения для бланка описи документов";
					// ShowDialog returns bool?, and Value is false when the user cancels, which
					// ends the handler before the metric is counted.
					if (!saveFileDialog.ShowDialog().Value)
						return;

                    Metrics.Inc("dt_tools_notification");
                    try
					{
						// The notif.docx template is read from the Templates folder under
						// GetPath(). Both format flags and the dialog's mask text are passed on.
						// Any exception is shown in a message box and ends the handler.
						PrintNotification.Print(fData, GetPath() + "Templates\\notif.docx", saveFileDialog.FileName, isWord, isExcel, GetPath(), dialog.tb_OpisMask.Text);
					}
					catch (Exception ex)
					{
						MessageBox.Show(this, ex.Message, "Внимание", MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
					break;
			}
		}
		/// <summary>
		/// Only TextBox and DevExpress TextEdit controls get the paste handler. Every other control
		/// type is left unchanged.
		/// </summary>
		private static void SetPasteHandler(Control c)
		{
			if (c is System.Windows.Controls.TextBox || c is DevExpress.Xpf.Editors.TextEdit)
			{
				System.Windows.DataObject.AddPastingHandler(c, PasteHandler);
			}
		}
		/// <summary>
		/// The paste replaces the control's entire text rather than inserting at the caret. The
		/// default paste is always cancelled, so pasting does nothing when the clipboard holds no
		/// text.
		/// </summary>
		private static void PasteHandler(Object sender, System.Windows.DataObjectPastingEventArgs e)
		{
			var ido = System.Windows.Clipboard.GetDataObject();
			if (ido.GetDataPresent(System.Windows.DataFormats.Text))
			{
				string text = (string)ido.GetData(System.Windows.DataFormats.Text);
				if (sender is System.Windows.Controls.TextBox)
					(sender as System.Windows.Controls.TextBox).Text = text;
				else if (sender is DevExpress.Xpf.Editors.TextEdit)
					((DevExpress.Xpf.Editors.TextEdit)sender).Text = text;
			}
			e.CancelCommand();
		}

		/// <summary>
		/// Walks the logical tree depth-first and applies the action to a node before its children.
		/// Non-Control DependencyObjects are still descended into, while plain objects such as
		/// strings end the recursion.
		/// </summary>
		private static void IterateChilds(object root, Action<Control> action)
		{
			Control control = root as Control;
			if (control != null)
			{
				action.Invoke(control);
			}
			if (root is DependencyObject)
			{
				foreach (object child in LogicalTreeHelper.GetChildren((DependencyObject)root))
				{
					IterateChilds(child, action);
				}
			}
		}

		/// <summary>
		/// Refused while list goods exist, because the lists must be dissolved first.
		/// </summary>
		private void bCreateTransit_ItemClick(object sender, ItemClickEventArgs e)
		{
            Metrics.Inc("dt_tools_create_transit");
            if (fData != null && fData.ListGoodys.Any())
			{
				MessageBox.Show("Имеются списочные товары. Необходимо расформировать Списки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
			try
			{
				// Only a return value of 2 leads to the question window. Any other value ends the
				// handler with no further action.
				int findResult = DocumentDispatcher.CreateTransitFromDT(fData);
				if (findResult == 2)
				{
					var win = new Broker.Transit.Transit_CreationbyDT_askWindow() { Owner = this };
					win.ShowDialog();
					if(win.DialogResult == true)
					{
						// Editing an existing document passes 10 plus the selected index, so an
						// index of 3 sends 13. Adding a new document passes 1.
						if (win.DoWIthExistTD)
						{
							// редактируем
							DocumentDispatcher.CreateTransitFromDT(fData, false, 10 + win.G44_selectedWork);
						}
						else
						{
							// добавляем новый
							DocumentDispatcher.CreateTransitFromDT(fData, false, 1);

						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void bCreateStatementDt_ItemClick(object sender, ItemClickEventArgs e)
		{
            Metrics.Inc("dt_tools_create_statement_dt");
            // Requires an active license that is not stopped and that allows GTM. Otherwise the
            // user only sees a warning.
            bool showGTM = (!BrokerDataClasses.AppData.ActiveKey.IsLicenseStop) && ((BrokerDataClasses.AppData.ActiveKey.IsAllowGTM));
			if (!showGTM)
			{
				MessageBox.Show("Данная функция доступна в пакете Эксперт ВЭД+", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			// Same guard as transit creation: list goods must be dissolved first.
			if (fData != null && fData.ListGoodys.Any())
			{
				MessageBox.Show("Имеются списочные товары. Необходимо расформировать Списки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}
			// The wait cursor is set before the dispatcher call. The finally block restores the
			// arrow cursor even when creation throws.
			Mouse.OverrideCursor = Cursors.Wait;
			try
            {
                DocumentDispatcher.CreateStatementDtFromDT(fData);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				Mouse.OverrideCursor = Cursors.Arrow;
			}
		}

        // Клик кнопки "Отправить в МДП"
        private void bSendToMDP_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_send_to_mdp");
            // Sending to MDP uses the same list-goods guard as the other document-creation
            // commands.
            if (fData != null && fData.ListGoodys.Any()) {
                MessageBox.Show("Имеются списочные товары. Необходимо расформировать Списки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try 
            { 
                DocumentDispatcher.CreateMDPFromDT(fData);
            } 
            catch (Exception ex) 
            { 
                MessageBox.Show(this, ex.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Сортировка 44-х граф
        private void bSortG44_ItemClick(object sender, ItemClickEventArgs e)
        {
            Metrics.Inc("dt_tools_sort_g44");
            // Step is one percent of the goods count, so i / Step gives a percentage. For example,
            // 250 goods give Step 2.5, and i = 125 reports 50.
            double Step = 0;

            // With no selected tab, or a tab with no PageInfo, the handler does nothing.
            DXTabItem item = Tabs.SelectedItem as DXTabItem;
            if (item != null)
            {
                PageInfo info = item.Tag as PageInfo;
                if (info == null)
                    return;

                // The three branches differ only in the document whose goods are sorted. Page
                // types not listed here, such as KTSListGoodys, fall through without sorting.
                switch (info.Type)
                {
                    case PageInfo.PageType.GTDMain:         
                    case PageInfo.PageType.GTDGoodys:       // доп. наименование
                    case PageInfo.PageType.ListGoodys:      // списочный товар           
                        BeginProgressBar("Сортировка 44-х граф...");
                        try
                        {
                            // With no goods the loop never runs, so the zero Step is never used as
                            // a divisor.
                            Step = (double)fData.Goodys.Count / 100;
                            for (int i = 0; i < fData.Goodys.Count; i++)
                            {
                                fData.Goodys[i].g44.SortByCode();
                                DoProgressBar((double)i / Step);                            
                            }
                        }
                        finally
                        {
                            // EndProgressBar runs in finally so the bar closes even if SortByCode
                            // throws partway through.
                            EndProgressBar();
                        }
                        break;

                    case PageInfo.PageType.KDT:             // КДТ
                    case PageInfo.PageType.KDTGoodys:       // доп. наименование
                    case PageInfo.PageType.KDTListGoodys:   // списочный товар
                        BeginProgressBar("Сортировка 44-х граф...");
                        try
                        {
                            Step =  (double)fKDT.Goodys.Count / 100;
                            for (int i = 0; i < fKDT.Goodys.Count; i++)
                            {
                                fKDT.Goodys[i].g44.SortByCode();
                                DoProgressBar((double)i / Step);
                            }
                        }
                        finally
                        {
                            EndProgressBar();
                        }
                        break;

                    case PageInfo.PageType.KTS:             // КТС      
                    case PageInfo.PageType.KTSGoody:        // доп. наименование
                        BeginProgressBar("Сортировка 44-х граф...");
                        try
                        {
                            Step = (double)fKTS.Goodys.Count / 100;
                            for (int i = 0; i < fKTS.Goodys.Count; i++)
                            {
                                fKTS.Goodys[i].g44.SortByCode();
                                DoProgressBar((double)i / Step);
                            }
                        }
                        finally
                        {
                            EndProgressBar();
                        }
                        break;
                }
            }
        }

		/// <summary>
		/// The bar item is made visible even when tG47RecalcInfo is null. In that case the message
		/// text is simply not written.
		/// </summary>
		private void OnG47RecalcCompleted(object sender, BrokerDataClasses.Service.G47Recalc.G47RecalcCompletedEventArgs e)
		{
			bG47RecalcInfo.IsVisible = true;
			if (tG47RecalcInfo != null)
				tG47RecalcInfo.Text = e.Message;
		}

        private void bRound_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Rounding works only on the DT document, so there is nothing to do without one.
			if (fData == null)
				return;
			// The warning does not stop the operation. The user can still continue to the rounding
			// window.
			if (!fData.AutoCalcG47)
				MessageBox.Show(this, "Отключен авторасчет графы 47!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
			RoundWindow window = new RoundWindow();
			window.Owner = this;
			if (window.ShowDialog() == true)
			{
                Metrics.Inc("dt_tools_round");
                // The state returned here is handed back to EndLongOperChangeg42g45 in the outer
                // finally, so it is restored even if rounding throws.
                bool longOperState = fData.StartLongOperWith47();
				try
				{
					double Step = (double)fData.Goodys.Count / 100;
					BeginProgressBar("Округление граф");
					try
					{
						for (int i = 0; i < fData.Goodys.Count; i++)
						{
							// Each goods item's rounding is bracketed by BeginRound and EndRound.
							// EndRound sits in finally so an exception on one item cannot leave
							// that item inside its round.
							fData.Goodys[i].BeginRound();
							try
							{
								if (window.cbG42.IsChecked == true)
								{
									// Quantities of 0.5 or less keep DecimalsCosts decimal places.
									// Larger quantities are rounded to a whole number, so a count
									// of 12.6 gets 0 decimals while 0.4567 keeps DecimalsCosts
									// places.
									if (fData.Goodys[i].g42.Count <= (decimal)0.5)
										fData.Goodys[i].g42.Count = Sector.Core.Utils.Round(fData.Goodys[i].g42.Count, AppData.Properties.GeneralProperty.DecimalsCosts).Normalize();
									else
										fData.Goodys[i].g42.Count = Sector.Core.Utils.Round(fData.Goodys[i].g42.Count, 0).Normalize();
								}
								if (window.cbG45.IsChecked == true)
								{
									// Graph 45 is always rounded to zero decimals when its
									// checkbox is set.
									fData.Goodys[i].g45 = Sector.Core.Utils.Round(fData.Goodys[i].g45, 0).Normalize();
								}
								// The progress bar updates only at whole multiples of 5 percent.
								// With 250 goods (Step 2.5), i = 10 gives 4 and is skipped, while
								// i = 13 gives 5 and updates.
								int ic = (int)(i / Step);
								if (ic % 5 == 0)
									DoProgressBar(ic);
							}
							finally
							{
								fData.Goodys[i].EndRound();
							}
						}
					}
					finally
					{
						EndProgressBar();
					}
				}
				finally
				{
					fData.EndLongOperChangeg42g45(longOperState);
				}
			}
		}

		/// <summary>
		/// Before either branch runs, a backup copy is saved when the DT has more than 50 goods.
		/// </summary>
		private async void bListGoodys_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (fData?.CountGoody > 50)
                {
                    string reservpath = "";
                    // If the configured backup folder is missing, it is created. If creation
                    // fails, the backup goes to Sector\Автосохранения under the user's Personal
                    // folder instead.
                    if (!Directory.Exists(AppData.Properties.SaveProperty.PathToReservCopy))
                    {
                        try
                        {
                            Directory.CreateDirectory(AppData.Properties.SaveProperty.PathToReservCopy);
                            reservpath = AppData.Properties.SaveProperty.PathToReservCopy;
                        }
                        catch (Exception) 
                        {
                            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "//Sector//Автосохранения//");
                            reservpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "//Sector//Автосохранения//";
                        }
                    }
                    else
                        reservpath = AppData.Properties.SaveProperty.PathToReservCopy;

                    // The name is the NumID, or "безномера" when absent, plus a sortable "s"
                    // timestamp. Colons are replaced because Windows file names cannot contain
                    // them. Only the file name is affected, since reservpath is combined
                    // afterwards.
                    string filePath = System.IO.Path.Combine(reservpath, $"{fData?.NumID ?? "безномера"}_{DateTime.Now:s}.xd3".Replace(":", "-"));
                    fData.SaveToFileFromXmlProperties(filePath);
                }
            }
            catch (Exception) { }
            
            // A DT without lists goes through the grouping window. A DT that already has lists is
            // offered conversion back to additional names.
            if (!fData.IsListGoodys)
            {
                Metrics.Inc("dt_tools_create_list_goodys");
                bool oldGB = fData.AutoCalcGB;
                // Automatic calculation of graph B is switched off while grouping runs. The
                // finally block restores the previous value whether or not the dialog is
                // confirmed.
                fData.AutoCalcGB = false;
                try
                {
                    GroupGoodysWindow window = new GroupGoodysWindow(fData) {Owner = this};
                    if (window.ShowDialog() == true)
                    {
                        // The routing flag is read once before the loop. Each total goods item is
                        // recalculated in order: the async path is awaited one item at a time, and
                        // its exceptions are logged without stopping the loop.
                        var useNewMechanism = BrokerDataClasses.Service.G47Recalc.G47RecalcRouting.UseNewMechanism;
                        for (int i = 0; i < fData.Goodys.Count; i++)
                        {
                            if (fData.Goodys[i].IsTotalGoody)
                            {
                                if (useNewMechanism)
                                {
                                    try
                                    {
                                        await fData.Goodys[i].RecalcG47NewAsync(true);
                                    }
                                    catch (Exception ex)
                                    {
                                        BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
                                    }
                                }
                                else
                                {
                                    fData.Goodys[i].GetRates(false);
                                }
                            }
                        }
                        // Once rates are recalculated, the auto-rate list is cleared and
                        // information messages are shown again.
                        Rates.list_autorate.Clear();
                        Rates.HideInformationMsg = false;
                        // With one goods item or fewer, the goods tabs are closed. When lists
                        // exist, the list tab is opened. Every remaining DT page is then re-bound
                        // to the changed goods.
                        if (fData.Goodys.Count <= 1)
                            RemoveGTDGoods();
                        if (fData.ListGoodys.Count > 0)
                            OpenListGoodys();
                        ReLinkGTD();
                    }
                }
                finally
                {
                    fData.AutoCalcGB = oldGB;
                }
            }
            else
            {
                Metrics.Inc("dt_tools_remove_list_goodys");
                if (MessageBox.Show(this, "Преобразовать списки в доп. наименования?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The lists become additional names. The goods tab opens only when more than
                    // one item remains, and the cost mode is then forced to a rate for each
                    // invoice.
                    fData.CreateDobavLists();
                    if (fData.Goodys.Count > 1)
                        OpenGTDGoodys();
                    ReLinkGTD();
					if (fData.TableCosts.CalcCostMode != CalcCostMode.RateEachInvoice)
						fData.TableCosts.CalcCostMode = CalcCostMode.RateEachInvoice;
				}
			}
			// Runs after either branch, including when the dialog is cancelled or the user answers
			// No.
			ChangeButtonListGoodys();
		}

		/// <summary>
		/// Iterates backwards so RemoveAt does not shift tabs that are still to be visited. Besides
		/// DT goods tabs, it also removes KDT, KDTKTS and PGC goods tabs. isLock is held only
		/// around each removal and reset in finally.
		/// </summary>
		public void RemoveGTDGoods()
		{
			for (int i = Tabs.Items.Count - 1; i >= 0; i--)
			{
				DXTabItem item = Tabs.Items[i] as DXTabItem;
				if (item != null)
				{
					PageInfo info = item.Tag as PageInfo;
					if (info != null)
					{
						if (info.Type == PageInfo.PageType.GTDGoodys)
						{
							isLock = true;
							try
							{
								Tabs.Items.RemoveAt(i);
							}
							finally
							{
								isLock = false;
							}
						}

                        if (info.Type == PageInfo.PageType.KDTGoodys || info.Type == PageInfo.PageType.KDTKTSGoodys || info.Type == PageInfo.PageType.PGCGoodys)
                        {
                            isLock = true;
                            try
                            {
                                Tabs.Items.RemoveAt(i);
                            }
                            finally
                            {
                                isLock = false;
                            }
                        }

                    }
				}
			}
		}

        /// <summary>
        /// Removes only KDT and KDTKTS goods tabs. PGC goods tabs are left open, unlike in
        /// RemoveGTDGoods.
        /// </summary>
        public void RemoveKDTGoods()
        {
            for (int i = Tabs.Items.Count - 1; i >= 0; i--)
            {
                DXTabItem item = Tabs.Items[i] as DXTabItem;
                if (item != null)
                {
                    PageInfo info = item.Tag as PageInfo;
                    if (info != null)
                    {
                        if (info.Type == PageInfo.PageType.KDTGoodys || info.Type == PageInfo.PageType.KDTKTSGoodys)
                        {
                            isLock = true;
                            try
                            {
                                Tabs.Items.RemoveAt(i);
                            }
                            finally
                            {
                                isLock = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ReLink is called only when both the page type and the hosted control's type match. A
        /// page whose control is of another type is skipped.
        /// </summary>
        public void ReLinkGTD()
		{
			for (int i = Tabs.Items.Count - 1; i >= 0; i--)
			{
				DXTabItem item = Tabs.Items[i] as DXTabItem;
				if (item != null)
				{
					PageInfo info = item.Tag as PageInfo;
					if (info != null)
					{ 
						if (info.Type == PageInfo.PageType.GTDMain && info.UC is GTDMain)
						{
							GTDMain gtm = (GTDMain)info.UC;
							gtm.ReLink();
						}
						if (info.Type == PageInfo.PageType.GTDGoodys && info.UC is GTD.GTDGoods)
						{
							GTD.GTDGoods gtm = (GTD.GTDGoods)info.UC;
							gtm.ReLink();
						}
						if (info.Type == PageInfo.PageType.ListGoodys && info.UC is GTD.GTDGoodsList)
						{
							GTD.GTDGoodsList gtm = (GTD.GTDGoodsList)info.UC;
							gtm.ReLink();
						}
					}
				}
			}
		}
		/// <summary>
		/// Covers both the KDT and KDTKTS page families, each for its main, goods and list-goods
		/// pages.
		/// </summary>
		public void ReLinkKDT()
		{
			for (int i = Tabs.Items.Count - 1; i >= 0; i--)
			{
				DXTabItem item = Tabs.Items[i] as DXTabItem;
				if (item != null)
				{
					PageInfo info = item.Tag as PageInfo;
					if (info != null)
					{
						if (info.Type == PageInfo.PageType.KDT && info.UC is KDT.KDTMain)
						{
							KDT.KDTMain gtm = (KDT.KDTMain)info.UC;
							gtm.ReLink();
						}
						if (info.Type == PageInfo.PageType.KDTGoodys && info.UC is KDT.KDTGoods)
						{
							KDT.KDTGoods gtm = (KDT.KDTGoods)info.UC;
							gtm.ReLink();
						}
						if (info.Type == PageInfo.PageType.KDTListGoodys && info.UC is KDT.KDTGoodsList)
						{
							KDT.KDTGoodsList gtm = (KDT.KDTGoodsList)info.UC;
							gtm.ReLink();
						}

						if (info.Type == PageInfo.PageType.KDTKTSMain && info.UC is KDTKTS.KDTKTS_Main)
						{
							KDTKTS.KDTKTS_Main gtm = (KDTKTS.KDTKTS_Main)info.UC;
							gtm.ReLink();
						}
						if (info.Type == PageInfo.PageType.KDTKTSGoodys && info.UC is KDTKTS.KDTGoods)
						{
							KDTKTS.KDTGoods gtm = (KDTKTS.KDTGoods)info.UC;
							gtm.ReLink();
						}
						if (info.Type == PageInfo.PageType.KDTKTSListGoodys && info.UC is KDTKTS.KDTGoodsList)
						{
							KDTKTS.KDTGoodsList gtm = (KDTKTS.KDTGoodsList)info.UC;
							gtm.ReLink();
						}
					}
				}
			}
		}

		private void bInstruction_ItemClick(object sender, ItemClickEventArgs e)
		{
            Metrics.Inc("dt_tools_instruction");
            ShowInstruction();
		}

		/// <summary>
		/// Maps the selected page's family to an instruction file under the Instructions folder and
		/// passes that path to Process.Start. The StartPage shares the DT instruction. A missing
		/// file or an unlisted page type throws, and bInstruction_ItemClick does not catch the
		/// exception.
		/// </summary>
		private void ShowInstruction()
		{
			DXTabItem tabItem = Tabs.SelectedItem as DXTabItem;
			if (tabItem == null)
				return;
			PageInfo info = tabItem.Tag as PageInfo;
			if (info == null)
				return;

			switch (info.Type)
			{
				case PageInfo.PageType.GTDMain:
				case PageInfo.PageType.StartPage:
				case PageInfo.PageType.GTDGoodys:
				case PageInfo.PageType.ListGoodys:
					{
						string instructionFile = Core.FileUtils.GetPath() + "Instructions\\DT_2026.docx";
						if (!File.Exists(instructionFile))
							throw new Exception(string.Format("Не найден файл \"{0}\".", instructionFile));
						Process.Start(new ProcessStartInfo(instructionFile));
					}
					break;

				case PageInfo.PageType.KTS:
				case PageInfo.PageType.KTSGoody:
				case PageInfo.PageType.KTSListGoodys:
					{
						string instructionFile = Core.FileUtils.GetPath() + "Instructions\\KTS.docx";
						if (!File.Exists(instructionFile))
							throw new Exception(string.Format("Не найден файл \"{0}\".", instructionFile));
						Process.Start(new ProcessStartInfo(instructionFile));
					}
					break;

                case PageInfo.PageType.DTS1:
                case PageInfo.PageType.DTS2:
                case PageInfo.PageType.DTS3:
                case PageInfo.PageType.DTS4:
                case PageInfo.PageType.DTS2Main:
                case PageInfo.PageType.DTS236:
                case PageInfo.PageType.DTS46:
                case PageInfo.PageType.DTS56:
                case PageInfo.PageType.DTS61:
                    {
                        string instructionFile = Core.FileUtils.GetPath() + "Instructions\\DTS.docx";
                        if (!File.Exists(instructionFile))
                            throw new Exception(string.Format("Не найден файл \"{0}\".", instructionFile));
                        Process.Start(new ProcessStartInfo(instructionFile));
                    }
                    break;

                case PageInfo.PageType.KDT:
				case PageInfo.PageType.KDTGoodys:
				case PageInfo.PageType.KDTListGoodys:
					{
						string instructionFile = Core.FileUtils.GetPath() + "Instructions\\KDT.docx";
						if (!File.Exists(instructionFile))
							throw new Exception(string.Format("Не найден файл \"{0}\".", instructionFile));
						Process.Start(new ProcessStartInfo(instructionFile));
					}
					break;

				case PageInfo.PageType.KDTKTSMain:
				case PageInfo.PageType.KDTKTSGoodys:
				case PageInfo.PageType.KDTKTSListGoodys:
					{
						string instructionFile = Core.FileUtils.GetPath() + "Instructions\\KDT_2.docx";
						if (!File.Exists(instructionFile))
							throw new Exception(string.Format("Не найден файл \"{0}\".", instructionFile));
						Process.Start(new ProcessStartInfo(instructionFile));
					}
					break;

				case PageInfo.PageType.PGC:
				case PageInfo.PageType.PGCGoodys:
				case PageInfo.PageType.PGCListGoodys:
					{
						// The PGC instruction is a .doc file, while every other family uses .docx.
						string instructionFile = Core.FileUtils.GetPath() + "Instructions\\PGC.doc";
						if (!File.Exists(instructionFile))
							throw new Exception(string.Format("Не найден файл \"{0}\".", instructionFile));
						Process.Start(new ProcessStartInfo(instructionFile));
					}

					break;

				default:
					throw new Exception(string.Format("Не найден файл помощи"));
			}
		}

		/// <summary>
		/// The sort window gets both the goods and the list-goods collections. ReLinkGTD runs
		/// whatever the dialog result, so the pages reflect any reordering.
		/// </summary>
		private void bSortGoodys_ItemClick(object sender, ItemClickEventArgs e)
		{
            Metrics.Inc("dt_tools_sort_goodys");
            var win = new SortGoodysWindow(fData.Goodys, fData.ListGoodys);
			win.Owner = this;
			win.ShowDialog();

			ReLinkGTD();
		}

		private async void bListGoodysKDT_ItemClick(object sender, ItemClickEventArgs e)
		{
			// With no list goods, grouping is offered. With list goods and more than one goods
			// item, the only action offered is to convert the lists back into additional names.
			if (fKDT.ListGoodys.Count > 0 && fKDT.GoodysCount > 1)
			{
				if (MessageBox.Show(this, "Преобразовать списки в доп. наименования?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					fKDT.CreateDobavLists();
					if (fKDT.Goodys.Count > 1)
						OpenKDTGoody();
					ReLinkKDT();
				}
				return;
			}
			// Unlike bListGoodys_ItemClick, this path makes no backup copy, counts no metric and
			// leaves the cost mode unchanged. With list goods but only one goods item, it falls
			// through to the grouping window again.
			bool oldGB = fKDT.AutoCalcGB;
			fKDT.AutoCalcGB = false;
			try
			{
				var win = new GroupGoodysWindow(fKDT) { Owner = this };
				if (win.ShowDialog() == true)
				{
                    // Same recalculation as for the DT: the routing flag is read once, and the new
                    // mechanism's errors are logged per item without stopping the loop.
                    var useNewMechanism = BrokerDataClasses.Service.G47Recalc.G47RecalcRouting.UseNewMechanism;
                    for (int i = 0; i < fKDT.Goodys.Count; i++)
					{
						if (fKDT.Goodys[i].IsTotalGoody)
                        {
                            if (useNewMechanism)
                            {
                                try
                                {
                                    await fKDT.Goodys[i].RecalcG47NewAsync(true);
                                }
                                catch(Exception ex)
                                {
                                    BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
                                }
                            }
                            else
                            {
                                fKDT.Goodys[i].GetRates(false);
                            }
                        }
                            
                    }
					Rates.list_autorate.Clear();
                    Rates.HideInformationMsg = false;
                    // With one goods item or fewer, the KDT goods tabs are closed. When lists
                    // exist, the KDT list tab opens, and the KDT pages are then re-bound.
                    if (fKDT.Goodys.Count <= 1)
                        RemoveKDTGoods();
					if (fKDT.ListGoodys.Count > 0)
                        OpenKDTListGoodys();
                    ReLinkKDT();
                }
			}
			finally
			{
				// Restores the caller's graph B setting whether or not the grouping dialog was
				// confirmed.
				fKDT.AutoCalcGB = oldGB;
			}
			
		}
	}
}

/*
 * Exports the open customs document as an XML electronic copy, optionally runs format-logical
 * control (FLK) on it, and adds extra goods sheets to declaration-like forms. The DTS export
 * button checks that the current customs value declaration still matches the declaration, offers
 * to rebuild it, and then hands the chosen page type to EldocSaveManual. EldocSaveManual saves
 * everything, picks a template, function ID and save object from the page type, writes the file
 * through ElDocSave and then sends its text to ExecFLK. For KDT, KDT-KTS and KTS, FLK can run
 * against a cloned declaration merged with that form. The shared state is the window's document
 * fields (fData, fDTS, fDTS2, fKTS, fKDT, fKdtkts, fPGC) and the selected tab's PageInfo.
 */
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.Dialogs;
using BrokerDataClasses.Service.G47Recalc;
using Broker.GTD;
using Broker.KDT;
using Broker.KTS;
using CommonLib;
using CommonLib.Notifications;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using Microsoft.Win32;
using Sector.Account;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Contexts;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Key = System.Windows.Input.Key;


namespace Broker
{
	public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, Core.IProgress, IOpenDocuments, IComponentConnector, IStyleConnector
	{
		/// <summary>
		/// CloseGraphs runs first so the edit in the active field is taken in before the DTS is
		/// checked or exported.
		/// </summary>
		private async void bbExportDTSKeden_ItemClick(object sender, ItemClickEventArgs e)
		{
			CloseGraphs();
			// fDTS is checked before fDTS2, so if both exist the first variant is exported.
			MainWindow.PageInfo.PageType? dtsPageType = null;
			if (fDTS != null)
            {
				dtsPageType = PageInfo.PageType.DTS1;
			}
			else if (fDTS2 != null)
            {
				dtsPageType = PageInfo.PageType.DTS2Main;
            }
			// Without any DTS object, only an informational message is shown and nothing is
			// exported.
			if (dtsPageType.HasValue)
				if (IsDTSValid(dtsPageType.Value))
					EldocSaveManual(null, dtsPageType);
				else
                {
					// The dialog returns the int attached to the chosen option: 0 rebuilds the DTS
					// from the current declaration, 1 exports the stale DTS anyway, and -1
					// (Cancel) does nothing.
					IDialogService dialogService = Bootstrap.Container.Resolve<IDialogService>();
					int dialogResult = dialogService.ShowOptions(header: "Внимание!", message: "ДТС не соответствует ДТ, т.к. взаимосвязанные поля ДТ изменены", settings: new DialogOptionsSettings { Icon = DialogIcon.Warning, Layout = new DialogLayoutOptions { PrimaryPlacement = PrimaryPlacement.Cancel, CancelOnRight = true } },
						new DialogOption<int>[] { new DialogOption<int>("Пересоздать ДТС", 0), new DialogOption<int>("Все равно выгрузить XML", 1), new DialogOption<int>("Отмена", -1, false, false, DialogOptionEmphasis.Secondary) });
					switch (dialogResult)
					{
						case 0:
							// Recreating does not export afterwards; the user must press the
							// export button again.
							await RecreateDTSAsync(dtsPageType.Value);
							break;
						case 1:
							EldocSaveManual(null, dtsPageType);
							break;
						case -1:
							break;
					}
				}
			else
				MessageBox.Show("Декларация таможенной стоимости (ДТС) не создана.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}

		/// <summary>
		/// Dispatches the freshness check to the matching DTS object; DTS1 compares against fData,
		/// while DTS2 checks itself. Any other page type throws, so callers pass only DTS1 or
		/// DTS2Main.
		/// </summary>
		private bool IsDTSValid(MainWindow.PageInfo.PageType dtsPageType)
        {
			if (dtsPageType == PageInfo.PageType.DTS1)
				return fDTS.CheckActualDTS(fData);
			else if (dtsPageType == PageInfo.PageType.DTS2Main)
				return fDTS2.CheckActualDTS();
			else
				throw new NotImplementedException($"Broker.MainWindow.IsDTSValid: не предусмотрен механизм для другого типа PageType");
		}

		/// <summary>
		/// Rebuilds a DTS with the same settings as the current one. The settings are read into
		/// locals before deletion because the DTS object they come from is removed by the delete
		/// call.
		/// </summary>
		private async Task RecreateDTSAsync(MainWindow.PageInfo.PageType dtsPageType)
        {
			if (dtsPageType == PageInfo.PageType.DTS1)
            {
				// Only the Tss flag is carried over for DTS1; all other contents come from the
				// fresh creation.
				bool DTSTss = fDTS.Tss;
				await DeleteDTS1Async();
				CreateDTS1(DTSTss);
				SaveAndOpenDTS();
				RefreshStateButtons();
			}
			else if (dtsPageType == PageInfo.PageType.DTS2Main)
            {
				// For DTS2 the form number and both method codes are kept, so the recreated
				// declaration uses the same valuation method.
				int formDTS = fDTS2.FormDTS;
				string customsCostMethodCode = fDTS2.CustomsCostMethodCode;
				string baseMethodCode = fDTS2.BaseMethodCode;
				DeleteDTS2();
				CreateDTS2(formDTS, customsCostMethodCode, baseMethodCode);
				SaveAndOpenDTS();
				RefreshStateButtons();
            }
        }

		/// <summary>
		/// Exports the document of the selected tab, or of forcePageType when given, to an XML file
		/// chosen by the user, then optionally runs FLK. Returns early without a selected DXTabItem
		/// or without a PageInfo tag, even when forcePageType is set.
		/// </summary>
		private void EldocSaveManual(string template = null, PageInfo.PageType? forcePageType = null)
		{
			// Saves all open documents before the XML is built from the in-memory objects.
			bSaveAll_ItemClick(null, null);
			string diskF = GetPath();
			DXTabItem dxtabItem = this.Tabs.SelectedItem as DXTabItem;
			if (dxtabItem == null)
			{
				return;
			}
			MainWindow.PageInfo pageInfo = ((FrameworkElement)dxtabItem).Tag as MainWindow.PageInfo;
			if (pageInfo == null)
			{
				return;
			}
			FunctionsID functionID = FunctionsID.Кнопка_выполнения_форматно_логического_контроля;
			ELTemplateID Template = ELTemplateID.Декларация_на_товары;
			bool KDT = false;
			bool KTS = false;
			bool KDTKTS = false;
			bool DTS = false;
			bool forceDTS01 = false;
			string fileName = "";
			string template2 = "";
			string text = "";
			SaveObject so = null;
			bool showListGoodys = false;
			// forcePageType lets the DTS button export the DTS even while another tab, such as the
			// declaration, is selected.
			MainWindow.PageInfo.PageType type = forcePageType ?? pageInfo.Type;
			switch (type)
			{
				case MainWindow.PageInfo.PageType.GTDMain:
				case MainWindow.PageInfo.PageType.GTDGoodys:
				case MainWindow.PageInfo.PageType.ListGoodys:
					// For the declaration the suggested name looks like DT_ followed by date and
					// time with milliseconds, with an underscore between the date and the time
					// parts.
					fileName = string.Format("DT_{0}", DateTime.Now.ToString("yyyyMMdd_HHmmssfff"));
					template2 = TransitionPeriodProperty.GetPathDT();
					so = fData;
					showListGoodys = true;
					break;
				case MainWindow.PageInfo.PageType.DTS1:
				case MainWindow.PageInfo.PageType.DTS2:
				case MainWindow.PageInfo.PageType.DTS3:
				case MainWindow.PageInfo.PageType.DTS4:
					// forceDTS01 marks the DTS1 family. Later it selects the DTS-specific document
					// flags and routes FLK to ExecFLKDTS.
					CheckDTS1();
					forceDTS01 = true;
					string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
					// A break inside try still runs the finally block, so the wait cursor is
					// always restored to the arrow.
					try
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
						functionID = FunctionsID.Кнопка_проверки_полноты_отображения_ДТС_в_ЦУ;
						Template = ELTemplateID.Декларация_на_товары_ДТС_версия_1_5;
						fileName = string.Format("DTS_{0}", timestamp);
						template2 = ResolveDtsElDocTemplate(isDTS1: true);
						// The text path is set in several branches, but the file actually written
						// is the one chosen in the save dialog.
						text = BrokerDataClasses.AppData.Properties.ElCopyProperty.ElCopyPath + fileName + ".xml";
						so = fDTS;
						break;
					}
					catch (Exception exception)
					{
						System.Windows.MessageBox.Show(this, exception.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
						break;
					}
					finally
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
					}
				case MainWindow.PageInfo.PageType.DTS2Main:
				case MainWindow.PageInfo.PageType.DTS236:
				case MainWindow.PageInfo.PageType.DTS46:
				case MainWindow.PageInfo.PageType.DTS56:
				case MainWindow.PageInfo.PageType.DTS61:
					DTS = true;
					string timestamp2 = DateTime.Now.ToString("yyyyMMddHHmmssfff");
					try
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
						functionID = FunctionsID.Кнопка_проверки_полноты_отображения_ДТС_в_ЦУ;
						Template = ELTemplateID.Декларация_на_товары_ДТС_версия_1_5;
						fileName = string.Format("DTS_{0}", timestamp2);
						template2 = ResolveDtsElDocTemplate(isDTS1: false);
						text = BrokerDataClasses.AppData.Properties.ElCopyProperty.ElCopyPath + fileName + ".xml";
						so = fDTS2;
						break;
					}
					catch (Exception exception2)
					{
						System.Windows.MessageBox.Show(this, exception2.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
						break;
					}
					finally
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
					}
				case MainWindow.PageInfo.PageType.KTS:
				case MainWindow.PageInfo.PageType.KTSGoody:
				case MainWindow.PageInfo.PageType.KTSListGoodys:
					// KTS exports Excel printouts first, in their own try block, so a failure
					// there is shown but does not stop the XML settings below.
					KTS = true;
					try
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
						// Here fileName holds only the timestamp. It is shared by the KTS1_ and
						// KTS2_ workbooks and later gets the KTS_ prefix for the XML name.
						fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff");
						template2 = diskF + "Templates\\kts1.xlsx";
						text = BrokerDataClasses.AppData.Properties.ElCopyProperty.ElCopyPath + "KTS1_" + fileName + ".xlsx";
						Broker.PrintKTS.ExportMain(fKTS, template2, text);
						// The second workbook with additional sheets is produced only when
						// PrintKTS.MoreThanTwo reports it for fKTS.
						if (Broker.PrintKTS.MoreThanTwo(fKTS))
						{
							template2 = diskF + "Templates\\kts2.xlsx";
							text = BrokerDataClasses.AppData.Properties.ElCopyProperty.ElCopyPath + "KTS2_" + fileName + ".xlsx";
							Broker.PrintKTS.ExportDobav(fKTS, template2, text);
						}
					}
					catch (Exception ex2)
					{
						System.Windows.MessageBox.Show(this, ex2.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
					}
					finally
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
					}
					try
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
						functionID = FunctionsID.Кнопка_выполнения_форматно_логического_контроля_КТС;
						Template = ELTemplateID.КТС;
						fileName = string.Format("KTS_{0}", fileName);
						// The KTS XML template depends on the transition-period flags, checked in
						// order: DT3 first, then DT2, then the older template.
						if (TransitionPeriodProperty.IsTransitionPeriodDateDT3)
						{
							template2 = diskF + "Templates\\KTS_5_1_0.xml";
						}
						else if (TransitionPeriodProperty.IsTransitionPeriodDateDT2)
						{
							template2 = diskF + "Templates\\kts_5_0_6.xml";
						}
                        else
                        {
							template2 = diskF + "Templates\\ktstesadout3.xml";
                        }
						text = BrokerDataClasses.AppData.Properties.ElCopyProperty.ElCopyPath + fileName + ".xml";
						so = fKTS;
						break;
					}
					catch (Exception ex3)
					{
						System.Windows.MessageBox.Show(this, ex3.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
						break;
					}
					finally
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
					}
				case MainWindow.PageInfo.PageType.KDT:
				case MainWindow.PageInfo.PageType.KDTGoodys:
				case MainWindow.PageInfo.PageType.KDTListGoodys:
				{
					// The KDT branch first writes an Excel copy and then sets up the XML, reusing
					// the same timestamp so both files share the name KDT_<timestamp>.
					KDT = true;
					string kdtTimestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
					
					try
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
						fileName = "KDT_" + kdtTimestamp;
						template2 = diskF + "Templates\\kdt.xlsx";
						text = BrokerDataClasses.AppData.Properties.ElCopyProperty.ElCopyPath + fileName + ".xlsx";
						PrintKDT.ExportExcel(fKDT, template2, text);
					}
					catch (Exception ex2)
					{
						System.Windows.MessageBox.Show(this, ex2.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
					}
					finally
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
					}

					try
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
						functionID = FunctionsID.Кнопка_выполнения_форматно_логического_контроля_КДТ;
						Template = ELTemplateID.КДТ;
						fileName = "KDT_" + kdtTimestamp;
						template2 = TransitionPeriodProperty.GetPathKDT();
						so = fKDT;
						break;
					}
					catch (Exception ex3)
					{
						System.Windows.MessageBox.Show(this, ex3.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
						break;
					}
					finally
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
					}
				}
				case MainWindow.PageInfo.PageType.KDTKTSMain:
				case MainWindow.PageInfo.PageType.KDTKTSGoodys:
				case MainWindow.PageInfo.PageType.KDTKTSListGoodys:
					KDTKTS = true;
					// KDT-KTS is exported with the KDT function ID and the KDT template kind, but
					// with its own template path and the fKdtkts object.
					string timestamp3 = DateTime.Now.ToString("yyyyMMddHHmmssfff");
					try
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
						functionID = FunctionsID.Кнопка_выполнения_форматно_логического_контроля_КДТ;
						Template = ELTemplateID.КДТ;
						fileName = "KDT_" + timestamp3;
						template2 = TransitionPeriodProperty.GetPathKDTKTS();
						so = fKdtkts;
						break;
					}
					catch (Exception ex4)
					{
						System.Windows.MessageBox.Show(this, ex4.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
						break;
					}
					finally
					{
						System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
					}
			}
			// For page types not listed in the switch, fileName stays empty and so stays null, so
			// the suggested name is just ".xml".
			Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
			{
				Filter = "Файл электронной копии|*.xml",
				FileName = fileName + ".xml"
			};
			bool? flag = saveFileDialog.ShowDialog(this);
			if (flag == true)
			{
				CommonLib.Services.Metrics.Inc("dt_tools_export_el");
				string fileName2 = saveFileDialog.FileName;
				// Errors go next to the chosen file with ".txt" appended, so out.xml yields
				// out.xml.txt.
				string text3 = saveFileDialog.FileName + ".txt";
				ElDocSave elDocSave = new ElDocSave();
				elDocSave.XMLTemplate = template2;
				// The third flag is true for every non-declaration form. The last two are true
				// only for the DTS1 and DTS2 families.
				elDocSave.CreateDocument(new List<SaveObject> { so }, fileName2, KTS || DTS || KDT || KDTKTS, 0, false, forceDTS01 || DTS, forceDTS01 || DTS);
				if (elDocSave.ErrorCount > 0)
				{
					// The error file is written only when ElDocSave reported errors; otherwise no
					// .txt file is created.
					string erorrList = elDocSave.GetErorrList();
					File.WriteAllText(text3, erorrList, Encoding.UTF8);
				}
				// Answering anything but Yes ends with a message giving the written file's path.
				MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(this, "Запустить форматно-логический контроль?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (messageBoxResult != MessageBoxResult.Yes)
				{
					MessageBox.Show(this, "Файл сформирован:\n" + fileName2, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					return;
				}
				// The XML is read back from disk so FLK checks exactly what was saved.
				string text4 = File.ReadAllText(fileName2);
				string pathDT = TransitionPeriodProperty.GetPathDT();
				// At most one FLK branch runs, because each one returns. The merged variants need
				// fData; without it they fall through to the plain ExecFLK call at the end.
				if (KDT && FLKProperty.EnabledFLKMergedKDT && fData != null)
				{
					// The merge is applied to the object returned by GetClone, not to fData, and
					// the merged declaration is built in memory with the declaration template.
					BrokerDataClasses.GTD gTD = GTDService.GetClone(fData, false);
					GTDService.MergeWithKDT(gTD, fKDT);
					ElDocSave elDocSave2 = new ElDocSave();
					elDocSave2.XMLTemplate = pathDT;
					string template3 = elDocSave2.CreateDocument(new List<SaveObject> { gTD }, false).OuterXml;
					ExecFLK(functionID, Template, text4, so, makeCommand2: true, template3, elDocSave2.ErrorList, elDocSave.ErrorList);
					// Event handlers of the clone are unregistered after FLK.
					gTD.UnregisterEventHandlers(false);
					return;
				}
				if (KDTKTS && FLKProperty.EnabledFLKMergedKDT && fData != null)
				{
					BrokerDataClasses.GTD gTD2 = GTDService.GetClone(fData, false);
					GTDService.MergeWithKDT(gTD2, fKdtkts);
					ElDocSave elDocSave3 = new ElDocSave();
					elDocSave3.XMLTemplate = pathDT;
					string template4 = elDocSave3.CreateDocument(new List<SaveObject> { gTD2 }, false).OuterXml;
					ExecFLK(functionID, Template, text4, so, makeCommand2: true, template4, elDocSave3.ErrorList, elDocSave.ErrorList);
					gTD2.UnregisterEventHandlers(false);
					return;
				}
				if (KTS && FLKProperty.EnabledFLKMergedKTS && fData != null)
				{
					BrokerDataClasses.GTD gTD3 = GTDService.GetClone(fData, false);
					// A goods count mismatch only warns; the merge and FLK still run.
					if (fKTS.Goodys.Count != fData.Goodys.Count)
					{
						System.Windows.MessageBox.Show("Количество товаров в ДТ не соответствует количеству товаров в КТС.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
					GTDService.MergeWithKTS(gTD3, fKTS);
					ElDocSave elDocSave4 = new ElDocSave();
					elDocSave4.XMLTemplate = pathDT;
					string template5 = elDocSave4.CreateDocument(new List<SaveObject> { gTD3 }, false).OuterXml;
					ExecFLK(functionID, Template, text4, so, makeCommand2: true, template5, elDocSave4.ErrorList, elDocSave.ErrorList);
					gTD3.UnregisterEventHandlers(false);
					return;
				}
				// DTS exports do not use the text read from disk. ExecFLKDTS rebuilds the XML in
				// memory.
				if (DTS || forceDTS01)
				{
					ExecFLKDTS(forceDTS01);
					return;
				}
				// Plain FLK: no merged template and no second error list, only the file text and
				// the export's errors.
				ExecFLK(functionID, Template, text4, so, makeCommand2: false, "", null, elDocSave.ErrorList);
			}
		}

		/// <summary>
		/// Builds the DTS1 or DTS2 document in memory with the same template rule as the export and
		/// runs the DTS completeness check on it.
		/// </summary>
		private void ExecFLKDTS(bool isDTS1)
        {
			List<SaveObject> listSO = new List<SaveObject>();
			ElDocSave elDocSave = new ElDocSave();
			elDocSave.XMLTemplate = ResolveDtsElDocTemplate(isDTS1);
			SaveObject so = isDTS1 ? fDTS : fDTS2;
			listSO.Add(so);
			string template = elDocSave.CreateDocument(listSO, false).OuterXml;
			ExecFLK(FunctionsID.Кнопка_проверки_полноты_отображения_ДТС_в_ЦУ, ELTemplateID.Декларация_на_товары_ДТС_версия_1_5, template, so, false, "", null, elDocSave.ErrorList);
		}

		/// <summary>
		/// Chooses the DTS XML template from the declaration's Resolution value. A value of 2
		/// selects fixed v1_5 templates under the program path; any other value uses the
		/// transition-period paths.
		/// </summary>
		private string ResolveDtsElDocTemplate(bool isDTS1)
		{
			// fData wins when present. Without it, DTS1 assumes 1, and DTS2 uses
			// fDTS2.DT.Resolution, falling back to 1 when fDTS2, its DT or the value is null.
			// Example: fData null, isDTS1 false, DT null gives 1, so the result is GetPathDTS2().
			int resolution = fData == null
				? ((isDTS1 ? 1 : fDTS2?.DT?.Resolution) ?? 1)
				: fData.Resolution;
			string diskF = GetPath();
			if (resolution == 2)
			{
				return diskF + (isDTS1
					? "Templates\\CustomsValueDeclaration_v1_5_DTS1.xml"
					: "Templates\\CustomsValueDeclaration_v1_5_DTS2.xml");
			}
			else
            {
				return (isDTS1) ? TransitionPeriodProperty.GetPathDTS1() : TransitionPeriodProperty.GetPathDTS2();
			}
		}

		/// <summary>
		/// Moves focus to a fixed field of the active declaration, KDT or KTS form and pumps
		/// pending dispatcher work with DoEvents, so the editor that had focus loses it before the
		/// caller continues. Other page types, including DTS pages, are left alone.
		/// </summary>
		private void CloseGraphs()
		{
			DXTabItem dxtabItem = this.Tabs.SelectedItem as DXTabItem;
			if (dxtabItem == null)
			{
				return;
			}
			MainWindow.PageInfo pageInfo = ((FrameworkElement)dxtabItem).Tag as MainWindow.PageInfo;
			if (pageInfo == null)
			{
				return;
			}
			if (pageInfo.UC == null)
			{
				return;
			}
			// Only the first matching control type is handled; each branch returns after DoEvents.
			if (pageInfo.UC is GTDMain gtdmain)
			{
				gtdmain.g1_1.Focus();
				DoEvents();
				return;
			}
			if (pageInfo.UC is GTDGoods gtdgoods)
			{
				gtdgoods.eGoods1.g35.Focus();
				DoEvents();
				return;
			}
			if (pageInfo.UC is GTDGoodsList gtdgoodsList)
			{
				gtdgoodsList.eGoods1.g35.Focus();
				DoEvents();
				return;
			}
			if (pageInfo.UC is KDTMain kdtmain)
			{
				kdtmain.g1_1.Focus();
				DoEvents();
				return;
			}
			if (pageInfo.UC is KDTGoods kdtgoods)
			{
				kdtgoods.eGoods1.g35.Focus();
				DoEvents();
				return;
			}
			if (pageInfo.UC is KDTGoodsList kdtgoodsList)
			{
				kdtgoodsList.eGoods1.g35.Focus();
				DoEvents();
				return;
			}
			if (pageInfo.UC is KTSMain2 ktsmain)
			{
				ktsmain.gTypeCorrect.Focus();
				DoEvents();
				return;
			}
			if (pageInfo.UC is KTSGoods2 ktsgoods)
			{
				ktsgoods.gTypeCorrect.Focus();
				DoEvents();
				return;
			}
			if (pageInfo.UC is KTSGoodsList ktsgoodsList)
			{
				ktsgoodsList.gTypeCorrect.Focus();
				DoEvents();
			}
		}

		/// <summary>
		/// Opens the goods sheets of the active form, offering to create a second goods item when
		/// there is only one. Also bound to F6 with null arguments, so neither sender nor e is
		/// used.
		/// </summary>
		private async void bGoodys_ItemClick(object sender, ItemClickEventArgs e)
		{
			CommonLib.Services.Metrics.Inc("dt_tools_goodys");
			SaveFocusedElement();
			DXTabItem dxtabItem = this.Tabs.SelectedItem as DXTabItem;
			if (dxtabItem == null)
			{
				return;
			}
			MainWindow.PageInfo pageInfo = ((FrameworkElement)dxtabItem).Tag as MainWindow.PageInfo;
			if (pageInfo == null)
			{
				return;
			}
			switch (pageInfo.Type)
			{
				case MainWindow.PageInfo.PageType.GTDMain:
				case MainWindow.PageInfo.PageType.ListGoodys:
				{
					bool flag = true;
					// The prompt appears in non-list mode with fewer than two goods, or in list
					// mode with an empty ListGoodys. No is the default button.
					if ((!this.fData.IsListGoodys && this.fData.Goodys.Count < 2) || (this.fData.IsListGoodys && this.fData.ListGoodys.Count == 0))
					{
						flag = (System.Windows.MessageBox.Show("Дополнительные листы не созданы. Создать их?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes);
					}
					if (flag)
					{
						// A new item is added only when there is exactly one. With zero goods,
						// nothing is added but the goods page is still opened.
						if (this.fData.Goodys.Count == 1)
						{
							GTDGoody gtdgoody = new GTDGoody(this.fData);
							gtdgoody.Key = this.fData.GetNextGoodsKey();
							this.fData.Goodys.Add(gtdgoody);
							// Duty.IsChanging stays true for the whole G47 recalculation and is
							// reset in finally even if the recalculation throws.
							gtdgoody.g36.Duty.IsChanging = true;
							try
							{
								// The catch filter applies only with the new mechanism; exceptions
								// from CalcG47Lines are not caught here.
								if (G47RecalcRouting.UseNewMechanism)
                                {
									await gtdgoody.RecalcG47NewAsync();
								}
								else gtdgoody.CalcG47Lines(true);
							}
							catch (Exception ex) when (G47RecalcRouting.UseNewMechanism)
							{
								GTDService.Logger.GetLogger().LogException(ex);
							}
							finally
							{
								gtdgoody.g36.Duty.IsChanging = false;
							}
						}
						OpenGTDGoodys();
						// The list-goods page is opened in addition, only when ListGoodys has
						// entries.
						if (System.Linq.Enumerable.Any<GTDGoody>(this.fData.ListGoodys))
						{
							OpenListGoodys();
						}
					}
					break;
				}
				case MainWindow.PageInfo.PageType.DTS1:
					OpenDTS3();
					break;
				// KTS never prompts or adds goods; it opens the goods page only when more than one
				// item exists.
				case MainWindow.PageInfo.PageType.KTS:
					if (fKTS.Goodys.Count > 1)
					{
						OpenKTSGoody(false);
					}
					break;
				case MainWindow.PageInfo.PageType.KDT:
				{
					bool flag2 = true;
					if (this.fKDT.Goodys.Count < 2)
					{
						flag2 = (System.Windows.MessageBox.Show("Дополнительные листы не созданны. Создать их?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes);
					}
					if (flag2)
					{
						// Unlike the declaration branch, the new KDT item gets no key here. Only
						// the new-mechanism recalculation is wrapped in try/catch.
						if (this.fKDT.Goodys.Count == 1)
						{
							KDTGoody kdtgoody = new KDTGoody(this.fKDT);
							this.fKDT.Goodys.Add(kdtgoody);
							if (G47RecalcRouting.UseNewMechanism)
							{
								try
								{
									await kdtgoody.RecalcG47NewAsync();
								}
								catch (Exception ex)
								{
									GTDService.Logger.GetLogger().LogException(ex);
								}
							}
							else kdtgoody.CalcG47Lines(true);
						}
						this.OpenKDTGoody();
					}
					break;
				}
				case MainWindow.PageInfo.PageType.KDTKTSMain:
				{
					bool flag3 = true;
					if (this.fKdtkts.Goodys.Count < 2)
					{
						flag3 = (System.Windows.MessageBox.Show("Дополнительные листы не созданны. Создать их?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes);
					}
					if (flag3)
					{
						if (this.fKdtkts.Goodys.Count == 1)
						{
							KDTKTSGoody kdtkts = new KDTKTSGoody(this.fKdtkts);
							this.fKdtkts.Goodys.Add(kdtkts);
							if (G47RecalcRouting.UseNewMechanism)
                            {
								try
                                {
									await kdtkts.RecalcG47NewAsync();
                                }
								catch (Exception ex)
								{
									GTDService.Logger.GetLogger().LogException(ex);
								}
							}
									
							else kdtkts.CalcG47Lines(true);
						}
						// The main page is opened before the goods page for KDT-KTS; PGC below
						// does the same.
						OpenKDTKTSMain();
						OpenKDTKTSGoody();
					}
					break;
				}
				case MainWindow.PageInfo.PageType.PGC:
				{
					bool flag4 = true;
					if (this.fPGC.Goodys.Count < 2)
					{
						flag4 = (System.Windows.MessageBox.Show("Дополнительные листы не созданны. Создать их?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes);
					}
					if (flag4)
					{
						if (this.fPGC.Goodys.Count == 1)
						{
							PGCGoody pgcgoody = new PGCGoody(this.fPGC);
							this.fPGC.Goodys.Add(pgcgoody);
							if (G47RecalcRouting.UseNewMechanism)
                            {
                                try
                                {
									await pgcgoody.RecalcG47NewAsync();
                                }
								catch (Exception ex)
								{
									GTDService.Logger.GetLogger().LogException(ex);
								}
							}
							else pgcgoody.CalcG47Lines(true);
						}
						this.OpenPGCMain();
						this.OpenPGCGoody();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Keyboard shortcuts on key release. Modifiers must equal Control exactly, so Ctrl+Shift+S
		/// does nothing. The handlers are called with null sender and arguments.
		/// </summary>
		private void DXRibbonWindow_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.F1:
					this.ShowHelp();
					break;
				case Key.F6:
					// bGoodys_ItemClick is async void and is not awaited, so this handler returns
					// before the G47 recalculation finishes.
					this.bGoodys_ItemClick(null, null);
					break;
				case Key.O:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						this.bOpen_ItemClick(null, null);
					}
					break;
				case Key.P:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						this.bPrint_ItemClick(null, null);
					}
					break;
				case Key.S:
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
					{
						this.bSaveAll_ItemClick(null, null);
					}
					break;
			}
		}
	}
}

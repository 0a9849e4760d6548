/*
 * Handles closing of document tab groups, merging a DT with KDT or KTS data, G47 recalculation
 * requests and saving of the open documents in the main window. Closing starts in
 * page_IsVisibleChanged. When a tab is hidden, the selected tab's page type decides which document
 * is saved or prompted for, which autosaver stops and which related tabs are removed. The isLock
 * field guards that work against re-entry. The document fields fData, fDTS, fDTS2, fKDT, fKdtkts,
 * fKTS and fPGC are state shared by these handlers, and the closing code sets them to null once
 * their tabs are gone. SaveActivePageDoc saves the DT before the dependent documents, and SaveDTS
 * needs a saved DT ID to link a DTS to its owner.
 */
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Schema;
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.Service;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using CommonLib;
using Sender;
using Broker.KTS;
using System.Windows.Media.TextFormatting;
using DevExpress.Xpf.Printing;
using Microsoft.Win32;
using Sector.Core;
using System.Windows.Automation;
using System.Xml.Linq;
using System.Windows.Media.Effects;
using System.Windows.Automation.Peers;
using DevExpress.XtraPrinting;
using System.Windows.Automation.Provider;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using CommonLib.Services;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using ToolTip = System.Windows.Controls.ToolTip;
using BrokerDataClasses.Service.G47Recalc;
using DevExpress.Xpf.Data;
using IProgress = Core.IProgress;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using DevExpress.Xpf.Editors;

namespace Broker
{
	/// <summary>
	///     Логика взаимодействия для MainWindow.xaml
	/// </summary>
	public partial class MainWindow
		: CommonLib.Notifications.NotifiableRibbonWindow
		, INotifyPropertyChanged
		, IProgress
		, IOpenDocuments
	{
		/// <summary>
		/// Closing a tab arrives here as that tab turning invisible while the tab strip is shown.
		/// The work is chosen by the type of the currently selected tab, not by the sender. That
		/// tab's document is saved or prompted for, and its whole group of tabs is removed. While
		/// this guarded section runs, any other tab hidden by the removals takes the else branch
		/// and is only removed.
		/// </summary>
		private void page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var dxTabItem = (DXTabItem)sender;
			if (Tabs.IsVisible && !((bool)e.NewValue))
			{
				var selectedItem = Tabs.SelectedItem as DXTabItem;
				PageInfo selectedInfo = null;
				if (selectedItem != null)
				{
					selectedInfo = ((DXTabItem)Tabs.SelectedItem).Tag as PageInfo;
				}
				if (selectedInfo != null)
				{
					if (!isLock)
					{
						// Set before the tab removals below, because removing tabs can raise this
						// handler again for them; those nested calls see isLock and only remove
						// their sender.
						isLock = true;
						// The hidden tab is shown again, so an early return on Cancel below leaves
						// the tab strip as it was; the tab disappears only when its group is
						// removed.
						dxTabItem.Visibility = Visibility.Visible;
						Tabs.SelectedItem = selectedItem;
						try
						{
							if (selectedInfo.Type == PageInfo.PageType.StartPage)
							{
								SaveStartPageState(selectedItem);
							}

							// Both the KDT and the KDT-KTS documents are closed from either main
							// page type; each part runs only when its field is set.
							if (selectedInfo.Type == PageInfo.PageType.KDT || selectedInfo.Type == PageInfo.PageType.KDTKTSMain)
							{
								if (fKDT != null)
								{
									fKDT.BuildXmlProperties();
									if (fKDT.IsNeedSave())
									{
										var res = MessageBox.Show("Сохранить КДТ?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
										if (res == MessageBoxResult.Cancel)
										{
											// Cancel keeps every KDT tab open and fKDT set; No
											// goes on to close without saving.
											return;
										}
										if (res == MessageBoxResult.Yes)
										{
											SaveKDT(true);
										}
									}
									// The autosaver is stopped before the tabs are removed and the
									// reference is cleared.
									fKDTAutoSaver.Stop();
									// The loop walks backwards so RemoveAt does not shift tabs
									// still to be checked; e.g. with 5 tabs, removing index 3
									// leaves indices 0 to 2 unchanged for the next steps.
									for (var i = Tabs.Items.Count - 1; i >= 0; i--)
									{
										var info = ((DXTabItem)Tabs.Items[i]).Tag as PageInfo;
										if (info.Type == PageInfo.PageType.KDT || info.Type == PageInfo.PageType.KDTGoodys ||
											info.Type == PageInfo.PageType.KDTListGoodys)
										{
											Tabs.Items.RemoveAt(i);
										}
									}
									fKDT = null;
								}

								// Unlike fKDT, a changed KDT-KTS document is saved without asking.
								if (fKdtkts != null)
								{
									fKdtkts.BuildXmlProperties();
									if (fKdtkts.IsNeedSave())
									{
										SaveKDT(true);
									}
									fKDTKTSAutoSaver.Stop();
									for (var i = Tabs.Items.Count - 1; i >= 0; i--)
									{
										var info = ((DXTabItem)Tabs.Items[i]).Tag as PageInfo;
										if (info.Type == PageInfo.PageType.KDTKTSMain || info.Type == PageInfo.PageType.KDTKTSGoodys ||
											info.Type == PageInfo.PageType.KDTKTSListGoodys)
										{
											Tabs.Items.RemoveAt(i);
										}
									}
									// Event handlers are unregistered before the reference is
									// dropped.
									fKdtkts.UnregisterEventHandlersKDT();
									fKdtkts = null;
								}

							}
							if (selectedInfo.Type == PageInfo.PageType.PGC)
							{
								// A changed PGC is saved without a prompt, then its main, goods
								// and list-goods tabs are removed.
								if (fPGC != null)
								{
									fPGC.BuildXmlProperties();
									if (fPGC.IsNeedSave())
									{
										SavePGC(true);
									}
									fPGCAutoSaver.Stop();
									for (var i = Tabs.Items.Count - 1; i >= 0; i--)
									{
										var info = ((DXTabItem)Tabs.Items[i]).Tag as PageInfo;
										if (info.Type == PageInfo.PageType.PGC || info.Type == PageInfo.PageType.PGCGoodys ||
											info.Type == PageInfo.PageType.PGCListGoodys)
										{
											Tabs.Items.RemoveAt(i);
										}
									}
									fPGC.UnregisterEventHandlersKDT();
									fPGC = null;
								}
							}
							if (selectedInfo.Type == PageInfo.PageType.DTS1)
							{
								if (fDTS != null)
								{
									((DTS1)fDTS).BuilXmlProperties();
									// Yes saves and goes on to remove the DTS1 and DTS3 tabs;
									// Cancel keeps them open.
									if (((DTS1)fDTS).isNeedSave())
									{
										switch (
											MessageBox.Show("Сохранить ДТС?", "Внимание!", MessageBoxButton.YesNoCancel,
												MessageBoxImage.Question))
										{
											case MessageBoxResult.Yes:
												SaveDTS(true);
												break;
											case MessageBoxResult.Cancel:
												return;
											case MessageBoxResult.No:
												return;
										}
									}
									fDTSAutoSaver.Stop();
									for (var i = Tabs.Items.Count - 1; i >= 0; i--)
									{
										var info = ((DXTabItem)Tabs.Items[i]).Tag as PageInfo;
										if (info.Type == PageInfo.PageType.DTS3 || info.Type == PageInfo.PageType.DTS1)

										{
											Tabs.Items.RemoveAt(i);
										}
									}

									fDTS = null;
								}
							}
							if (selectedInfo.Type == PageInfo.PageType.DTS2Main)
							{
								// The DTS2 prompt appears whenever fDTS2 is set, with no
								// need-to-save check, and no autosaver is stopped for it.
								if (fDTS2 != null)
								{
									var res = MessageBox.Show("Сохранить ДТС?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
									if (res == MessageBoxResult.Cancel)
									{
										return;
									}
									if (res == MessageBoxResult.Yes)
									{
										// SaveDTS also saves fDTS when it is set, so its
										// properties are rebuilt first.
										if (fDTS != null)
										{
											((DTS1)fDTS).BuilXmlProperties();
										}
										SaveDTS(true);
									}
									for (var i = Tabs.Items.Count - 1; i >= 0; i--)
									{
										var info = ((DXTabItem)Tabs.Items[i]).Tag as PageInfo;
										if (info.Type == PageInfo.PageType.DTS2Main || info.Type == PageInfo.PageType.DTS236 ||
											info.Type == PageInfo.PageType.DTS46 || info.Type == PageInfo.PageType.DTS56 || info.Type == PageInfo.PageType.DTS61

										)
										{
											Tabs.Items.RemoveAt(i);
										}
									}
									fDTS2 = null;
								}
							}
							if (selectedInfo.Type == PageInfo.PageType.KTS)
							{
								if (fKTS != null)
								{
									fKTS.BuilXmlProperties();
									if (fKTS.isNeedSave())
									{
										var res = MessageBox.Show("Сохранить КТС?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
										if (res == MessageBoxResult.Cancel)
										{
											return;
										}
										if (res == MessageBoxResult.Yes)
										{
											// The KTS is saved through its own Save call after the
											// properties were rebuilt above.
											fKTS.Save();
										}
									}
									fKTSAutoSaver.Stop();
									for (var i = Tabs.Items.Count - 1; i >= 0; i--)
									{
										var info = ((DXTabItem)Tabs.Items[i]).Tag as PageInfo;
										if (info.Type == PageInfo.PageType.KTS || info.Type == PageInfo.PageType.KTSGoody || info.Type == PageInfo.PageType.KTSListGoodys)
										{
											Tabs.Items.RemoveAt(i);
										}
									}
									fKTS = null;
								}
							}
						}
						finally
						{
							// Released even after an early return on Cancel, so later tab closings
							// run the full logic again.
							isLock = false;
						}
					}
					else
					{
						// A nested call raised by the removals in the guarded section, so only
						// this tab is taken out.
						Tabs.Items.Remove(sender);
					}
				}
			}
		}

		/// <summary>
		/// Saves the grid state of a start page; a tab whose content is not IDocStart is ignored.
		/// </summary>
		private void SaveStartPageState(DXTabItem page)
		{
			var sp = page.Content as IDocStart;
			if (sp != null)
			{
				sp.SaveGridState();
			}
		}

		/// <summary>
		/// Finds the first StartPage tab and saves its grid state, then stops searching.
		/// </summary>
		private void SaveStartPageState()
		{
			for (var i = 0; i < Tabs.Items.Count; i++)
			{
				DXTabItem page = Tabs.Items[i] as DXTabItem;
				PageInfo info = null;
				if (page != null)
				{
					info = page.Tag as PageInfo;
				}
				if (info != null && info.Type == PageInfo.PageType.StartPage)
				{
					SaveStartPageState(page);
					return;
				}
			}
		}
		#region Операции над документами
		private void bDTS1_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			OpenDTS(false);
		}

		/// <summary>
		/// Makes the same OpenDTS(false) call as the DTS1 button; only the metric differs.
		/// </summary>
		private async void bDTS3_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_dts3");
			SaveFocusedElement();
			OpenDTS(false);
		}


		private void bDTS2_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			OpenDTS2();
		}

		private void bDTS4_ItemClick(object sender, ItemClickEventArgs e)
		{
			SaveFocusedElement();
			OpenDTS4();
		}

		private void bGTD_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_gtd");
			SaveFocusedElement();
			OpenGTDMain();
		}

		/// <summary>
		/// When a KDT or KDT-KTS is open, a new DT is built from the open DT or from the KDT
		/// owner's DT. The KDT data is merged into it and it is saved under a changed number, then
		/// the user is offered to open it.
		/// </summary>
		private void bGTDAndKDT_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_gtd_and_kdt");
			if (fKDT != null || fKdtkts != null)
			{
				// An unsaved DT must be saved before merging; declining the prompt aborts the
				// merge.
				if (fData != null && fData.IsNew)
				{
					if (MessageBox.Show(this,"Перед объединением необходимо сначала сохранить документ. Сохранить документ?" , "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) ==
						MessageBoxResult.OK) 
					{
						SaveActivePageDoc();
					}
					else
					{
						return;
					}
				}
				BrokerDataClasses.GTD logic = null;
				// With no DT loaded, the DT owning the KDT is read by its ID. The ID is then reset
				// to Guid.Empty, so the saved result is a new document and not the source.
				if (fData == null)
				{
					logic = new BrokerDataClasses.GTD();
					if (fKDT != null)
					{
						logic.ID = fKDT.OwnerID;
					}
					else if (fKdtkts != null)
					{
						logic.ID = fKdtkts.OwnerID;
					}
					logic.Load();
					logic.ID = Guid.Empty;
					// Automatic G47, GB and cost calculation are switched off so the loaded
					// amounts are kept as they are.
					logic.AutoCalcG47 = false;
					logic.AutoCalcGB = false;
					if (logic.TableCosts != null)
					{
						logic.TableCosts.CalcCostMode = CalcCostMode.DontCalc;
					}
				}
				else
				{
					logic = GTDService.GetClone(fData,false);
				}
				// The number is replaced through GetNumIDChangeDT, and this new number is shown in
				// the prompt after saving.
				logic.NumID = GTDService.GetNumIDChangeDT(logic.NumID);
				if (fKDT != null)
				{
					GTDService.MergeWithKDT(logic, fKDT);
				}
				else if (fKdtkts != null)
				{
					GTDService.MergeWithKDT(logic, fKdtkts);
				}
				logic.BuildXmlProperties();
				logic.Save();
				if (MessageBox.Show(this,"Объединенная декларация успешно сохранена под номером '" + logic.NumID + "'.\nОткрыть ее?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					// The ID is kept before the merged object is released, then the document is
					// opened by ID with LoadGTD.
					Guid id = logic.ID;
					logic.UnregisterEventHandlers(false);
					logic = null;
					SaveObject.GCCollect();
					LoadGTD(id);
					LastOpenedDocument = id;
				}
				else
				{
					logic.UnregisterEventHandlers(false);
					logic = null;
					SaveObject.GCCollect();
				}
			}
		}

		/// <summary>
		/// Same merge as for KDT, but with the KTS. Here the save prompt always appears, and OK
		/// saves the DT, the DTS and the KTS before merging.
		/// </summary>
		private void bGTDAndKTS_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_gtd_and_kts");
			if (fKTS != null)
			{
				if (MessageBox.Show(this,"Перед объединением необходимо сначала сохранить документ. Сохранить документ?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
				{
					SaveGTD(false, true);
					SaveDTS();
					// The KTS is linked to the DT only when one is open; otherwise its existing
					// OwnerID is kept for the fData == null branch below.
					if (fData != null)
					{
						// Runs only when a DT is open, so the KTS points at the DT that is cloned
						// below.
						fKTS.OwnerID = fData.ID;
					}
					fKTS.BuilXmlProperties();
					fKTS.Save();
				}
				else
				{
					return;
				}
				BrokerDataClasses.GTD logic = null;
				if (fData == null)
				{
					logic = new BrokerDataClasses.GTD();
					logic.ID = fKTS.OwnerID;
					logic.Load();
					logic.ID = Guid.Empty;
					logic.AutoCalcG47 = false;
					logic.AutoCalcGB = false;
					if (logic.TableCosts != null)
					{
						logic.TableCosts.CalcCostMode = CalcCostMode.DontCalc;
					}
				}
				else
				{
					logic = GTDService.GetClone(fData,false);
				}
				logic.NumID = GTDService.GetNumIDChangeDT(logic.NumID);
				// A goods count mismatch only warns, and the merge still runs; e.g. a DT with 3
				// goods and a KTS with 2 shows the warning and then merges.
				if (fKTS.Goodys.Count != logic.Goodys.Count)
				{
					MessageBox.Show("Количество товаров в ДТ не соответствует количеству товаров в КТС.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
				GTDService.MergeWithKTS(logic, fKTS);                     
				logic.BuildXmlProperties();
				logic.Save();
				if (MessageBox.Show(this,"Объединенная декларация успешно сохранена под номером '" + logic.NumID + "'.\nОткрыть ее?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) ==
					MessageBoxResult.Yes)
				{
					Guid id = logic.ID;
					logic.UnregisterEventHandlers(false);
					logic = null;
					SaveObject.GCCollect();
					LoadGTD(id);
					LastOpenedDocument = id;
				}
				else
				{
					logic.UnregisterEventHandlers(false);
					logic = null;
					SaveObject.GCCollect();
				}
			}
		}

		/// <summary>
		/// Opens a goods page. In per-goods mode, a DT with exactly one goods gets a second one
		/// first, so 1 becomes 2, while 0 or 2 or more are left alone. In list mode, an empty list
		/// gets one goods.
		/// </summary>
		private async void bGTDGoodys_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_gtd_goodys");
			SaveFocusedElement();
			if (!fData.IsListGoodys)
			{
				if (fData.Goodys.Count == 1)
				{
					GTDGoody goody = new GTDGoody(fData);
					fData.Goodys.Add(goody);
					// The new goods gets its G47 lines through whichever mechanism
					// G47RecalcRouting selects; a failure on the async path is logged and the page
					// still opens.
					if (G47RecalcRouting.UseNewMechanism)
					{
						try
						{
							await goody.RecalcG47NewAsync(false);
						}
						catch (Exception exception)
						{
							GTDService.Logger.GetLogger().LogException(exception);
						}
					}
					else
					{
						goody.CalcG47Lines(true);
					}
				}
				OpenGTDGoodys();
			}
			else
			{
				if (fData.ListGoodys.Count == 0)
				{
					GTDGoody goody = new GTDGoody(fData);
					fData.ListGoodys.Add(goody);
				}

				OpenListGoodys();
			}
		}

		/// <summary>
		/// With the old mechanism the trigger just runs. With the new one it runs inside a
		/// user-initiated recalc scope, which the using declaration disposes when the method
		/// returns, after the trigger has finished.
		/// </summary>
		private static void TriggerG47RecalcByButton(Action trigger)
		{
			if (!G47RecalcRouting.UseNewMechanism)
			{
				trigger();
				return;
			}

			using var scope = G47RecalcOrchestrator.Instance.BeginUserInitiatedRecalc();
			trigger();
		}

		/// <summary>
		/// Recalculates G47 for the document behind the selected tab; a tab without PageInfo does
		/// nothing.
		/// </summary>
		private void bGTDG47_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_gtd_g47");
			SaveFocusedElement();
			var item = Tabs.SelectedItem as DXTabItem;
			if (item != null)
			{
				var info = ((DXTabItem)Tabs.SelectedItem).Tag as PageInfo;
				if (info == null)
				{
					return;
				}
				switch (info.Type)
				{
					case PageInfo.PageType.GTDMain:
					case PageInfo.PageType.GTDGoodys:
					case PageInfo.PageType.ListGoodys:
						// If auto-calculation is off, the user is asked to enable it, and
						// declining breaks out before needDialogClearPayments is set. If it is on,
						// switching it off and on again is how a recalculation is requested.
						if (!fData.AutoCalcG47)
						{
							if (MessageBox.Show("Авторасчет графы 47 отключен. Для пересчета необходимо его включить.\nВключить авторасчет графы 47?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
							{
								TriggerG47RecalcByButton(() => fData.AutoCalcG47 = true);
							}
							else
							{
								break;
							}
						}
						else
						{
							TriggerG47RecalcByButton(() =>
							{
								fData.AutoCalcG47 = false;
								fData.AutoCalcG47 = true;
							});
						}
						fData.needDialogClearPayments = true;
						break;
					case PageInfo.PageType.KDT:
					case PageInfo.PageType.KDTGoodys:
					case PageInfo.PageType.KDTListGoodys:
						// Same flow as for the DT, applied to the KDT.
						if (!fKDT.AutoCalcG47)
						{
							if (MessageBox.Show("Авторасчет графы 47 отключен. Для пересчета необходимо его включить.\nВключить авторасчет графы 47?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
							{
								TriggerG47RecalcByButton(() => fKDT.AutoCalcG47 = true);
							}
							else
							{
								break;
							}
						}
						else
						{
							TriggerG47RecalcByButton(() =>
							{
								fKDT.AutoCalcG47 = false;
								fKDT.AutoCalcG47 = true;
							});
						}
						fKDT.needDialogClearPayments = true;
						break;
					case PageInfo.PageType.KDTKTSMain:
					case PageInfo.PageType.KDTKTSGoodys:
					case PageInfo.PageType.KDTKTSListGoodys:
						// For KDT-KTS the flag is set before recalculating. The new mechanism
						// requests a full reassignment instead of toggling AutoCalcG47.
						fKdtkts.needDialogClearPayments = true;
						if (G47RecalcRouting.UseNewMechanism)
						{
							TriggerG47RecalcByButton(() => fKdtkts.RequestG47RecalcNew(forceFullReassign: true));
							break;
						}
						fKdtkts.ReSelectG47Rates(true);
						break;
					case PageInfo.PageType.KTS:
					case PageInfo.PageType.KTSGoody:
					case PageInfo.PageType.KTSListGoodys:
						// KTS follows the DT pattern but sets no needDialogClearPayments flag, so
						// declining simply ends the case.
						if (!fKTS.AutoCalcG47)
						{
							if (MessageBox.Show("Авторасчет графы 47 отключен. Для пересчета необходимо его включить.\nВключить авторасчет графы 47?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
							{
								TriggerG47RecalcByButton(() => fKTS.AutoCalcG47 = true);
							}
						}
						else
						{
							TriggerG47RecalcByButton(() =>
							{
								fKTS.AutoCalcG47 = false;
								fKTS.AutoCalcG47 = true;
							});
						}
						break;
					case PageInfo.PageType.PGC:
					case PageInfo.PageType.PGCGoodys:
					case PageInfo.PageType.PGCListGoodys:
						// Same flow as KDT-KTS, applied to the PGC.
						fPGC.needDialogClearPayments = true;
						if (G47RecalcRouting.UseNewMechanism)
						{
							TriggerG47RecalcByButton(() => fPGC.RequestG47RecalcNew(forceFullReassign: true));
							break;
						}
						fPGC.ReSelectG47Rates(true);
						break;
				}
			}
		}

		private void bKTS_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_kts");
			SaveFocusedElement();

			OpenKTS();
		}

		/// <summary>
		/// Shows a modal table owned by this window and bound to source; ShowDialog blocks until
		/// the window is closed.
		/// </summary>
		private void OpenKTSTableWindow(IBindingList source)
		{
			KTSTableWindow table = new KTSTableWindow();
			table.Owner = this;
			table.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			table.ShowInTaskbar = false;
			table.DataSource = source;
			table.ShowDialog();
		}

		/// <summary>
		/// Only records the metric and commits the focused element.
		/// </summary>
		private void bKTSGoodys_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_kts_goodys");
			SaveFocusedElement();
		}

		/// <summary>
		/// Once a tab with PageInfo is selected, every open document is saved, not only the one on
		/// that tab. A selected tab without PageInfo throws. The DT is saved first because SaveDTS
		/// takes the DTS owner from the DT ID.
		/// </summary>
		private void SaveActivePageDoc()
		{
			SaveFocusedElement();
			CloseGraphs();
			var item = Tabs.SelectedItem as DXTabItem;
			if (item != null)
			{
				var info = item.Tag as PageInfo;
				if (info == null)
				{
					throw new Exception("Не задан PageInfo для страницы");
				}
				SaveGTD(false, false);
				// Properties of the DTS, KDT, KDT-KTS and PGC are rebuilt just before their save
				// calls.
				if (fDTS != null)
				{
					((DTS1)fDTS).BuilXmlProperties();
				}
				SaveDTS(false);
				if (fKDT != null)
				{
					fKDT.BuildXmlProperties();
				}
				if (fKdtkts != null)
				{
					fKdtkts.BuildXmlProperties();
				}

				SaveKDT(false);

				if (fKTS != null)
				{
					fKTS.BuilXmlProperties();
					fKTS.Save();
				}

				if (fPGC != null)
				{
					fPGC.BuildXmlProperties();
				}

				SavePGC(false);
				
				// Runs after the local saves, then the ribbon button states are refreshed.
				SaveGTDToCloud();
				RefreshStateButtons();
				
				
			}
			else
			{
				MessageBox.Show("Нет документа для сохранения!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		private void bSave_ItemClick(object sender, ItemClickEventArgs e)
		{
			Metrics.Inc("dt_tools_save");
			SaveActivePageDoc();
		}

		#endregion

		/// <summary>
		/// Saves whichever of fDTS and fDTS2 is set, each with the DT as its owner. When fDTS.Owner
		/// is 1 and the DT ID is still Guid.Empty, the user must agree to save the DT first. Any
		/// other answer returns without saving the DTS.
		/// </summary>
		public void SaveDTS(bool allowCloud = true)
		{
			bool msgShowed = false;
			if (fDTS != null)
			{
				if (fDTS.Owner == 1)
				{
					if (fData != null && fData.ID == Guid.Empty)
					{
						if (MessageBox.Show("Для сохранения ДТС, необходимо сначало сохранить ДТ!\r\nСохранить ДТ и ДТС?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) ==
							MessageBoxResult.Yes)
						{
							fData.BuildXmlProperties();
							SaveGTDWithCloud(true, allowCloud);
							fDTSAutoSaver.ClearAutoSaveData();
							// msgShowed records that the DT was saved from this prompt; it is
							// passed to SaveRelationWithCloud and stays true for the DTS2 part as
							// well.
							msgShowed = true;
						}
						else
						{
							return;
						}
					}
					// fDataID is used when no DT object is loaded. The DT ID check above is
					// skipped in that case.
					fDTS.OwnerID = fData == null ? fDataID : fData.ID;
				}
				// allowCloud is passed on to both the DT save and the relation save.
				SaveRelationWithCloud(fDTS, msgShowed, false, allowCloud);
				fDTSAutoSaver.ClearAutoSaveData();
				RefreshStateButtons();
			}
			if (fDTS2 != null)
			{
				// The same save-the-DT-first prompt as above, without the Owner check.
				if (fData.ID == Guid.Empty)
				{
					if (MessageBox.Show("Для сохранения ДТС, необходимо сначало сохранить ДТ!\r\nСохранить ДТ и ДТС?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) ==
						MessageBoxResult.Yes)
					{
						SaveGTDWithCloud(true, allowCloud);
						msgShowed = true;
					}
					else
					{
						return;
					}
				}
				fDTS2.OwnerID = fData.ID;
				SaveRelationWithCloud(fDTS2, msgShowed, false, allowCloud);
				RefreshStateButtons();
			}
		}
	}
}

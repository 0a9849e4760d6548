/*
 * Moves a goods item of the open KDT document (fKDT) or KDTKTS document (fKdtkts) into or out of
 * the list attached to a total item, and shows the list of changed items. Each item lives either
 * in Goodys or in ListGoodys, and a list item points to its total through TotalGoodyID. Each move
 * rewrites that link, clears the item's G47 collections, recalculates the list sums for the total,
 * and opens or closes tabs to match. It ends with ReLinkKDT so the open pages are bound again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using BrokerDataClasses;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.Service;
using CommonLib;
using CommonLib.Notifications;
using DevExpress.XtraPrinting;
using System.Windows.Threading;
using BrokerDataClasses.Service.G47Recalc;
using Core;
using DevExpress.Data;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon;
using Microsoft.Win32;
using ProxySettingsProvider;
using Stat.Contract;

// ReSharper disable LocalizableElement
// ReSharper disable AssignNullToNotNullAttribute
// ReSharper disable PossibleNullReferenceException
// ReSharper disable InconsistentNaming
// ReSharper disable LocalizableElement
// ReSharper disable NonLocalizedString

namespace Broker
{
	public partial class MainWindow : IProgress, IOpenDocuments
	{
		/// <summary>
		/// Takes the item shown on the selected list page out of its list and back into Goodys.
		/// This happens only when the document is Broker-owned, has list items and the user
		/// confirms; every other case jumps to default and changes nothing.
		/// </summary>
		private async void bListOut_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
		{
			Services.Metrics.Inc("dt_tools_list_out");
			var tab = Tabs.SelectedItem as DXTabItem;
			if (tab == null)
				return;
			var info = tab.Tag as PageInfo;
			if (info == null)
				return;
			switch (info.Type)
			{
				case PageInfo.PageType.KDT:
				case PageInfo.PageType.KDTGoodys:
				case PageInfo.PageType.KDTListGoodys:
					if (fKDT.OwnerType == KDTOwner.Broker && fKDT.IsListGoodys && (MessageBox.Show("Вывести дополнительное наименование из списка?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK))
					{
						var page = (KDT.KDTGoodsList)info.UC;
						var listid = new List<Guid>();
						// GoodyIndex is 1-based, hence the "- 1". tid is the ID of the total item
						// that all items of this list share.
						var tid = fKDT.ListGoodys[page.GoodyIndex - 1].TotalGoodyID;
						// The count includes the item being removed, so 2 means one item would
						// remain. In that case the user may dissolve the whole list; answering No
						// falls through to the single-item removal below.
						if (fKDT.ListGoodys.Count(s => s.TotalGoodyID == tid) <= 2 && MessageBox.Show("В списке останется меньше двух товаров (либо один товар, либо список будет пуст).\nРасформировать список?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
						{
							// Clears the G47 collections of every item in the list, not just the
							// selected one.
							foreach (var listGoody in fKDT.ListGoodys.Where(s => s.TotalGoodyID == tid))
							{
								((G47Kdt)listGoody.g47).PreviousList.Clear();
								listGoody.g47.List.Clear();
								((G47Kdt)listGoody.g47).ResultList.Clear();
							}
							var listGoodys = fKDT.GetListGoodysByTotalID(tid);
							if (listGoodys.Any())
							{
								listid.AddRange(listGoodys.Select(d => d.ID).ToList());
								// The first item of the result inherits the total's PreviousList
								// entries. If the total is missing, the handler stops after the
								// error, and the G47 collections already cleared above stay
								// cleared.
								var firstG47 = listGoodys[0].g47 as G47Kdt;
								if (firstG47 != null)
								{
									var total = fKDT.Goodys.FirstOrDefault(s => s.ID == tid);
									if (total != null)
										((G47Kdt)total.g47).PreviousList.ToList().ForEach(d => firstG47.PreviousList.Add(d));
									else
									{
										MessageBox.Show(this, "Не найден общий товара для товара списка!", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Hand);
										return;
									}
									// tid is recorded in ListToOutofList before
									// CreateDobavLists(false) rebuilds the lists.
									fKDT.ListToOutofList.Add(tid);
								}
							}
							fKDT.CreateDobavLists(false);
							fKDT.MarkChangedGoodPart_forGoody(s => listid.Contains(s.ID));
							if (fKDT.Goodys.Count > 1)
								OpenKDTGoody();
							ReLinkKDT();
							fKDT.ReloadHandlers();
							// A non-default cost calculation mode is reset to the default, and the
							// user is told to turn column 45 calculation back on by hand.
							if (fKDT.TableCosts != null && fKDT.TableCosts.CalcCostMode != default(CalcCostMode))
							{
								fKDT.TableCosts.CalcCostMode = default(CalcCostMode);
								MessageBox.Show(this, "Для корректного расчета, включите режим \"Рассчитать графу 45\" в общей таблице расходов.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
							}
							return;
						}
						// Single-item removal. The item is added to Goodys while it still sits in
						// ListGoodys. ttid is read before TotalGoodyID is reset to Guid.Empty,
						// because the total update and the sum recalculation below need it.
						var id = fKDT.ListGoodys[page.GoodyIndex - 1].ID;
						fKDT.Goodys.Add(fKDT.ListGoodys[page.GoodyIndex - 1]);
						var ttid = fKDT.ListGoodys[page.GoodyIndex - 1].TotalGoodyID;
						
						fKDT.ListGoodys[page.GoodyIndex - 1].IsListGoodys = false;
						fKDT.ListGoodys[page.GoodyIndex - 1].TotalGoodyID = Guid.Empty;
						((G47Kdt)fKDT.ListGoodys[page.GoodyIndex - 1].g47).PreviousList.Clear();
						fKDT.ListGoodys[page.GoodyIndex - 1].g47.List.Clear();
						((G47Kdt)fKDT.ListGoodys[page.GoodyIndex - 1].g47).ResultList.Clear();

						// Order: the total is notified, the item leaves ListGoodys, then the sums
						// for ttid are recalculated and both the item and its total are marked
						// changed.
						fKDT.DoChangeTotalGoody(ttid);
						fKDT.ListGoodys.RemoveAt(page.GoodyIndex - 1);
						fKDT.CalcSumListGoodys(ttid);
						fKDT.MarkChangedGoodPart_forGoody(s => s.ID == id);
						fKDT.MarkChangedGoodPart_forGoody(s => s.ID == ttid);
						// An empty list closes its tab; otherwise the page moves to the last item
						// so its index stays in range. Example: 3 items with GoodyIndex 3; after
						// removal 2 remain and GoodyIndex becomes 2.
						if (fKDT.ListGoodys.Count == 0)
							Tabs.Items.Remove(Tabs.SelectedItem);
						else
							page.GoodyIndex = fKDT.ListGoodys.Count;

						// One item was just added, so a count of 2 means Goodys grew from 1 to 2
						// and the goods page is opened.
						if (fKDT.Goodys.Count == 2)
						{
							OpenKDTGoody();
						}
						// Chooses between the async G47 recalculation and the older synchronous
						// one. Errors from the async path are only logged, and the handler still
						// reaches ReLinkKDT.
						if (G47RecalcRouting.UseNewMechanism)
						{
							try
							{
								await fKDT.ReCalcG47KDTNewAsync();
							}
							catch (Exception exception)
							{
								GTDService.Logger.GetLogger().LogException(exception);
							}
						}
						else
							fKDT.ReCalcG47KDT();
						ReLinkKDT();
					}
					else
						goto default;
					break;
				case PageInfo.PageType.KDTKTSMain:
				case PageInfo.PageType.KDTKTSGoodys:
				case PageInfo.PageType.KDTKTSListGoodys:
					if (fKdtkts.OwnerType == KDTOwner.Broker && fKdtkts.IsListGoodys && (MessageBox.Show("Вывести дополнительное наименование из списка?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK))
					{
						// KDTKTS variant: the item is prepared while it is still in the list, and
						// only afterwards moved to Goodys.
						var page = (Broker.KDTKTS.KDTGoodsList)info.UC;

						var Goody = fKdtkts.ListGoodys[page.GoodyIndex - 1];
						((KDTKTSGoody)Goody).DoChangeAllGraph(true);
						((G47KDTKTS)((KDTKTSGoody)Goody).g47).PreviousList.Clear();
						((G47KDTKTS)((KDTKTSGoody)Goody).g47).List.Clear();
						((G47KDTKTS)((KDTKTSGoody)Goody).g47).ResultList.Clear();
						// When the total is found, the item copies its fee, duty, excise, NDS and
						// related selections. When it is not found, rates are recalculated
						// instead.
						var tot = fKdtkts.Goodys.FirstOrDefault(s => s.ID == ((KDTKTSGoody)Goody).TotalGoodyID);
						if (tot != null)
						{
							//формируем настройки выбора кодов сборов, аналогичные как у общего товара
							((KDTKTSGoody)Goody).SelectedSborOsn = tot.SelectedSborOsn;
							((KDTKTSGoody)Goody).SelectedSborDop = tot.SelectedSborDop;
							((KDTKTSGoody)Goody).SelectedDuty = tot.SelectedDuty;
							((KDTKTSGoody)Goody).SelectedExcise = tot.SelectedExcise;
							((KDTKTSGoody)Goody).SelectedExcise2 = tot.SelectedExcise2;
							((KDTKTSGoody)Goody).SelectedAntideping = tot.SelectedAntideping;
							((KDTKTSGoody)Goody).SelectedNDS = tot.SelectedNDS;
							((KDTKTSGoody)Goody).SelectedSafeDuty = tot.SelectedSafeDuty;
							((KDTKTSGoody)Goody).SelectedSpecial = tot.SelectedSpecial;
						}
						else
						{
							//если такой случай все-таки возник, то производим расчет (в общем случае может быть много операций расчетов, но это проще чем дублировать код)
							if (G47RecalcRouting.UseNewMechanism)
							{
								try
								{
									await ((KDTKTSGoody)Goody).RecalcG47NewAsync(true);
								}
								catch (Exception exception)
								{
									GTDService.Logger.GetLogger().LogException(exception);
								}
							}
							else
								((KDTKTSGoody)Goody).GetRates(false);
						}

						// G47 lines are recalculated only when the main GTD object has AutoCalcG47
						// set.
						if (((BrokerDataClasses.GTD)Goody.MainObject).AutoCalcG47)
						{
							if (G47RecalcRouting.UseNewMechanism)
							{
								try
								{
									await ((KDTKTSGoody)Goody).RecalcG47NewAsync();
								}
								catch (Exception exception)
								{
									GTDService.Logger.GetLogger().LogException(exception);
								}
							}
							else
								((KDTKTSGoody)Goody).CalcG47Lines();
						}

						fKdtkts.Goodys.Add(Goody);
						// The item is still at GoodyIndex - 1 here, so ttid comes from the same
						// item.
						var ttid = fKdtkts.ListGoodys[page.GoodyIndex - 1].TotalGoodyID;

						fKdtkts.ListGoodys[page.GoodyIndex - 1].IsListGoodys = false;
						fKdtkts.ListGoodys[page.GoodyIndex - 1].TotalGoodyID = Guid.Empty;

						fKdtkts.DoChangeTotalGoody(ttid);
						fKdtkts.ListGoodys.RemoveAt(page.GoodyIndex - 1);
						fKdtkts.CalcSumListGoodys(ttid);

						if (fKdtkts.ListGoodys.Count == 0)
							Tabs.Items.Remove(Tabs.SelectedItem);
						else
							page.GoodyIndex = fKdtkts.ListGoodys.Count;
						// The goods page opens when Goodys holds more than one item, and the list
						// page is reopened while list items remain.
						if (fKdtkts.Goodys.Count > 1)
						{
							OpenKDTKTSGoody();
						}
						if (fKdtkts.ListGoodys.Count > 0)
						{
							OpenKDTKTSListGoodys();
						}
						ReLinkKDT();
					}
					else
						goto default;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Shows the change list for the open document: one entry for the document, then one per
		/// item labeled with its 1-based number. fKDT is used when both documents are set.
		/// </summary>
		private void bListModify_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
		{
			Services.Metrics.Inc("dt_tools_modify_list");
			if (fKDT != null)
			{
				ChangeListShow changed = new ChangeListShow();
				changed.Add("КДТ", fKDT);
				for (int i = 0; i < fKDT.Goodys.Count; i++)
				{
					string goodyNum = string.Format("КДТ (товар {0})", i + 1);
					((KDTGoody)fKDT.Goodys[i]).NeedPrint = fKDT.Goodys[i].WasChanged();
					changed.Add(goodyNum, fKDT.Goodys[i]);
				}
				ChangeListWindow wndlist = new ChangeListWindow();
				wndlist.DataSource = changed.Next;
				wndlist.ShowDialog();
				for (int i = 0; i < fKDT.Goodys.Count; i++)
				{
					((KDTGoody)fKDT.Goodys[i]).NeedPrint = fKDT.Goodys[i].WasChanged();
				}
			}
			else if (fKdtkts != null)
			{
				ChangeListShow changed = new ChangeListShow();
				changed.Add("КДТ", fKdtkts);
				for (int i = 0; i < fKdtkts.Goodys.Count; i++)
				{
					string goodyNum = string.Format("КДТ (товар {0})", i + 1);
					((KDTKTSGoody)fKdtkts.Goodys[i]).NeedPrint = fKdtkts.Goodys[i].WasChanged();
					changed.Add(goodyNum, fKdtkts.Goodys[i]);
				}
				ChangeListWindow wndlist = new ChangeListWindow();
				wndlist.DataSource = changed.Next;
				wndlist.ShowDialog();
				for (int i = 0; i < fKdtkts.Goodys.Count; i++)
				{
					((KDTKTSGoody)fKdtkts.Goodys[i]).NeedPrint = fKdtkts.Goodys[i].WasChanged();
				}
			}
		}

		/// <summary>
		/// Puts the selected item into an existing list. A matching total item must agree with it
		/// on g33, TnvedDopCode (null and empty count as equal), g34 code, the g36 Tax, Duty,
		/// Excise and NDS codes, and IsCombineDutyAdvalor.
		/// </summary>
		private void bListIn_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
		{
			Services.Metrics.Inc("dt_tools_list_in");
			if (fKDT != null)
			{
				var tab = Tabs.SelectedItem as DXTabItem;
				KDTGoody Goody = null;
				if (tab == null)
					return;
				var info = tab.Tag as PageInfo;
				if (info == null)
					return;
				switch (info.Type)
				{
					case PageInfo.PageType.KDT:
						// The main page stands for the first item.
						Goody = (KDTGoody)fKDT.Goodys[0];
						break;
					case PageInfo.PageType.KDTGoodys:
						var page = (KDT.KDTGoods)info.UC;
						Goody = (KDTGoody)fKDT.Goodys[page.GoodyIndex - 1];
						break;
					default:
						return;
				}
				// Total items themselves cannot be placed into a list.
				if (Goody.IsTotalGoody)
				{
					MessageBox.Show("Этот товар не может быть помещен в список", "Внимание!");
					return;
				}
				// id stays Empty only when no total matches. It is set on a match even if the user
				// declines, so declining does not show the "no lists" message. After a decline the
				// loop goes on and may offer a later matching total.
				Guid id = Guid.Empty;
				for (int i = 0; i < fKDT.Goodys.Count; i++)
					if ((fKDT.Goodys[i].IsTotalGoody) && (fKDT.Goodys[i].g33 == Goody.g33))
						if ((fKDT.Goodys[i].TnvedDopCode == Goody.TnvedDopCode) || ((string.IsNullOrEmpty(fKDT.Goodys[i].TnvedDopCode)) && (string.IsNullOrEmpty(Goody.TnvedDopCode))))
							if ((fKDT.Goodys[i].g34.Code == Goody.g34.Code) && (fKDT.Goodys[i].g36.Tax.Code == Goody.g36.Tax.Code) && (fKDT.Goodys[i].g36.Duty.Code == Goody.g36.Duty.Code) && (fKDT.Goodys[i].g36.Excise.Code == Goody.g36.Excise.Code) && (fKDT.Goodys[i].g36.NDS.Code == Goody.g36.NDS.Code) && (fKDT.Goodys[i].g47.IsCombineDutyAdvalor == Goody.g47.IsCombineDutyAdvalor))
							{
								id = fKDT.Goodys[i].ID;
								if (MessageBox.Show("Есть список для товара. Включить?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
								{
									// Captured before adding, so the list page is opened only when
									// this is the first list item.
									var needOpenListGoodys = fKDT.ListGoodys.Count == 0;
									Goody.IsListGoodys = true;
									Goody.TotalGoodyID = id;
									fKDT.ListGoodys.Add(Goody);
									fKDT.Goodys.Remove(Goody);
									fKDT.CalcSumListGoodys(id);
									// Once one item is left in Goodys, the separate goods tab is
									// closed.
									if (fKDT.Goodys.Count == 1)
									{
										var goodsTab = Tabs.Items.OfType<DXTabItem>().FirstOrDefault(t => (t.Tag as PageInfo)?.Type == PageInfo.PageType.KDTGoodys);
										if (goodsTab != null)
											Tabs.Items.Remove(goodsTab);
									}
									if (needOpenListGoodys)
									{
										OpenKDTListGoodys();
									}
									ReLinkKDT();
									// Leaves the for loop after the first accepted total.
									break;
								}
							}
				if (id.Equals(Guid.Empty))
				{
					MessageBox.Show("Списков для товара НЕТ", "Внимание!");
					return;
				}
			}
			else if (fKdtkts != null)
			{
				// KDTKTS variant of the same matching and move, using the KDTKTS page types.
				var tab = Tabs.SelectedItem as DXTabItem;
				KDTKTSGoody Goody = null;
				if (tab == null)
					return;
				var info = tab.Tag as PageInfo;
				if (info == null)
					return;
				switch (info.Type)
				{
					case PageInfo.PageType.KDTKTSMain:
						Goody = (KDTKTSGoody)fKdtkts.Goodys[0];
						break;
					case PageInfo.PageType.KDTKTSGoodys:
						var page = (Broker.KDTKTS.KDTGoods)info.UC;
						Goody = (KDTKTSGoody)fKdtkts.Goodys[page.GoodyIndex - 1];
						break;
					default:
						return;
				}
				if (Goody.IsTotalGoody)
				{
					MessageBox.Show("Этот товар не может быть помещен в список", "Внимание!");
					return;
				}
				Guid id = Guid.Empty;
				for (int i = 0; i < fKdtkts.Goodys.Count; i++)
					if ((fKdtkts.Goodys[i].IsTotalGoody) && (fKdtkts.Goodys[i].g33 == Goody.g33))
						if ((fKdtkts.Goodys[i].TnvedDopCode == Goody.TnvedDopCode) || ((string.IsNullOrEmpty(fKdtkts.Goodys[i].TnvedDopCode)) && (string.IsNullOrEmpty(Goody.TnvedDopCode))))
							if ((fKdtkts.Goodys[i].g34.Code == Goody.g34.Code) && (fKdtkts.Goodys[i].g36.Tax.Code == Goody.g36.Tax.Code) && (fKdtkts.Goodys[i].g36.Duty.Code == Goody.g36.Duty.Code) && (fKdtkts.Goodys[i].g36.Excise.Code == Goody.g36.Excise.Code) && (fKdtkts.Goodys[i].g36.NDS.Code == Goody.g36.NDS.Code) && (fKdtkts.Goodys[i].g47.IsCombineDutyAdvalor == Goody.g47.IsCombineDutyAdvalor))
							{
								id = fKdtkts.Goodys[i].ID;
								if (MessageBox.Show("Есть список для товара. Включить?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
								{
									var needOpenListGoodys = fKdtkts.ListGoodys.Count == 0;
									Goody.IsListGoodys = true;
									Goody.TotalGoodyID = id;
									fKdtkts.ListGoodys.Add(Goody);
									fKdtkts.Goodys.Remove(Goody);
									fKdtkts.CalcSumListGoodys(id);
									if (fKdtkts.Goodys.Count == 1)
									{
										var goodsTab = Tabs.Items.OfType<DXTabItem>().FirstOrDefault(t => (t.Tag as PageInfo)?.Type == PageInfo.PageType.KDTKTSGoodys);
										if (goodsTab != null)
											Tabs.Items.Remove(goodsTab);
									}
									if (needOpenListGoodys)
									{
										OpenKDTKTSListGoodys();
									}
									ReLinkKDT();
									break;
								}
							}
				// No match found among the total items.
				if (id.Equals(Guid.Empty))
				{
					MessageBox.Show("Списков для товара НЕТ", "Внимание!");
				}
			}
		}
	}
}

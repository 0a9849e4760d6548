/*
 * Handles the ribbon command that switches an open KDT or KDTKTS declaration between grouped list
 * goods and plain goods with added names, choosing the direction from whether the declaration
 * already uses lists. fKDT is checked first, so fKdtkts is handled only when fKDT is null. For
 * grouping, a GroupGoodysWindow dialog builds the lists, total goods get their column 47 rates
 * recomputed by either the new async path or GetRates, the views are re-linked, and the user is
 * offered a full column 47 recalculation. For the reverse, the dialog in conversion mode fills
 * ListToOutofList, column 47 data moves from each chosen total good to its first list good, and
 * added-name lists are rebuilt. The list button state is refreshed at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Linq;
using System.Windows;
using BrokerDataClasses;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.G47Recalc;
using CommonLib.Notifications;
using CommonLib.Services;
using Core;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для Main_Window.xaml
    /// </summary>
    public partial class MainWindow : NotifiableRibbonWindow, INotifyPropertyChanged, IProgress, IOpenDocuments
    {
        private delegate void noarg();

        private async void ListGoodsButton_OnItemClick(object sender, RoutedEventArgs e)
        {
            // Counts each use of this command.
            Metrics.Inc("dt_tools_list_goodys_kdt");

            if (fKDT != null)
            {

                // No lists yet, so this branch groups goods into lists.
                if (!fKDT.IsListGoodys)
                {

                    // AutoCalcGB is switched off before the dialog and the saved value is put back
                    // after the recalculation prompt, whether or not the dialog was accepted.
                    bool tmp = fKDT.AutoCalcGB;
                    fKDT.AutoCalcGB = false;

                    // An exception from the grouping step is held here instead of propagating at
                    // once, so the recalculation prompt and the AutoCalcGB restore still run
                    // before it is rethrown.
                    Exception exception = null;

                    try
                    {

                        GroupGoodysWindow w = new GroupGoodysWindow(fKDT);
                        w.Owner = this;
                        bool? res = w.ShowDialog();

                        if (res == true)
                        {
                            // Read once so the whole loop over goods uses one mechanism.
                            var useNewMechanism = G47RecalcRouting.UseNewMechanism;

                            for (int i = 0; i < fKDT.Goodys.Count; i++)
                            {
                                // Only total goods are recalculated here.
                                if (fKDT.Goodys[i].IsTotalGoody)
                                {
                                    if (useNewMechanism)
                                    {
                                        try
                                        {
                                            // A failure on one good is logged and the loop moves
                                            // on to the next good.
                                            await fKDT.Goodys[i].RecalcG47NewAsync(true);
                                        }
                                        catch (Exception e1)
                                        {
                                            GTDService.Logger.GetLogger().LogException(e1);
                                        }
                                    }
                                    else
                                    {
                                        fKDT.Goodys[i].GetRates(false);
                                    }
                                }
                            }
                            // Resets shared Rates state after the per-good rate calls.
                            Rates.list_autorate.Clear();
                            Rates.HideInformationMsg = false;

                            // With one good or none the separate goods view is removed, and the
                            // list view opens only when grouping produced list goods.
                            if (fKDT.Goodys.Count <= 1)
                                RemoveKDTGoods();
                            if (fKDT.ListGoodys.Count > 0)
                                OpenKDTListGoodys();
                            // Run after the goods collections and views have changed.
                            ReLinkKDT();
                            fKDT.ReloadHandlers();
                        }

                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    // In this branch the prompt appears even when the dialog was cancelled or
                    // threw, unlike the KDTKTS branch, which asks only after a completed grouping.
                    if (MessageBox.Show(this, "Необходимо пересчитать 47 графу.\n" +
                                         "Если стоит авторасчет графы В, она тоже будет расчитана.\n" +
                                        "Пересчитать?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        if (G47RecalcRouting.UseNewMechanism)
                        {
                            try
                            {
                                // Errors are logged and not rethrown, so AutoCalcGB is still
                                // restored afterwards.
                                await fKDT.ReCalcG47KDTNewAsync();
                            }
                            catch (Exception e1)
                            {
                                GTDService.Logger.GetLogger().LogException(e1);
                            }
                        }
                        else
                        {
                            fKDT.ReCalcG47KDT();
                        }

                    }
                    fKDT.AutoCalcGB = tmp;

                    // Capture(...).Throw() rethrows the saved exception with its original stack
                    // trace; because the handler is async void, it surfaces on the UI
                    // synchronization context.
                    if (exception != null)
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    exception = null;
                }
                else
                {
                    // The declaration already has lists; after confirmation the dialog, opened
                    // with true, selects which total goods to turn back into goods with added
                    // names.
                    if (MessageBox.Show(this, "Преобразовать списки в доп. наименования?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        GroupGoodysWindow w = new GroupGoodysWindow(fKDT, true);
                        w.Owner = this;
                        bool? res = w.ShowDialog();

                        // Cancelling returns early, which also skips the button refresh at the
                        // end.
                        if (res != true)
                            return;

                        // ListToOutofList holds the IDs of the chosen total goods; each list good
                        // belonging to one of them has its column 47 previous, current and result
                        // lists cleared before data is moved.
                        foreach (var good in fKDT.ListGoodys.Where(s => fKDT.ListToOutofList.Any(d => d == s.TotalGoodyID)))
                        {
                            (good.g47 as G47Kdt).PreviousList.Clear();
                            good.g47.List.Clear();
                            (good.g47 as G47Kdt).ResultList.Clear();
                        }
                        // listid gathers the IDs of all affected list goods so they can be marked
                        // changed after the rebuild. Example: total good A with three list goods
                        // adds three IDs, and A's PreviousList entries are appended to the first
                        // of those three.
                        List<Guid> listid = new List<Guid>();
                        fKDT.Goodys.Where(s => s.IsTotalGoody && fKDT.ListToOutofList.Any(d => d == s.ID)).ToList().ForEach(s =>
                        {
                            var listgoodys = fKDT.GetListGoodysByTotalID(s.ID);
                            if (listgoodys.Any())
                            {
                                listid.AddRange(listgoodys.Select(d => d.ID).ToList());
                                var n = listgoodys[0].g47 as G47Kdt;
                                // If the first list good's g47 is not a G47Kdt, nothing is copied,
                                // but its ID is still recorded.
                                if (n != null)
                                    (s.g47 as G47Kdt).PreviousList.ToList().ForEach(d =>
                                    {
                                        n.PreviousList.Add(d);
                                    });
                            }
                        });

                        // Called only after column 47 data has been cleared and moved.
                        fKDT.CreateDobavLists(false);

                        fKDT.MarkChangedGoodPart_forGoody(s => listid.Contains(s.ID));

                        // Cleared so this selection does not carry into the next conversion.
                        fKDT.ListToOutofList.Clear();

                        if (fKDT.Goodys.Count > 1)
                            OpenKDTGoody();
                        ReLinkKDT();
                        fKDT.ReloadHandlers();

                        if (fKDT.TableCosts != null)
                        {
                            // The cost table is switched to CalcG45 without asking and the user is
                            // told; the KDTKTS branch asks first.
                            if (fKDT.TableCosts.CalcCostMode != CalcCostMode.CalcG45)
                            {
                                fKDT.TableCosts.CalcCostMode = CalcCostMode.CalcG45;
                                MessageBox.Show(
                            this,
                            "Для корректного расчета, включите режим \"Рассчитать графу 45\" в общей таблице расходов.",
                            "Внимание!",
                            MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                            }
                        }
                    }
                }


            }
            else if (fKdtkts != null)
            {

                if (!fKdtkts.IsListGoodys)
                {

                    // Unlike the KDT branch, AutoCalcGB is switched off only once the dialog is
                    // accepted, and the saved value is put back only inside the prompt block.
                    bool tmp = fKdtkts.AutoCalcGB;

                    Exception exception = null;
                    // Stays true unless the whole grouping block completes; while true, the
                    // recalculation prompt and the AutoCalcGB restore are both skipped.
                    bool recalcSkipped = true;

                    try
                    {

                        GroupGoodysWindow w = new GroupGoodysWindow(fKdtkts);
                        w.Owner = this;
                        bool? res = w.ShowDialog();

                        if (res == true)
                        {
                            fKdtkts.AutoCalcGB = false;

                            var useNewMechanism = G47RecalcRouting.UseNewMechanism;

                            for (int i = 0; i < fKdtkts.Goodys.Count; i++)
                            {
                                if (fKdtkts.Goodys[i].IsTotalGoody)
                                {
                                    if (useNewMechanism)
                                    {
                                        try
                                        {
                                            // A failure on one good is logged and the loop moves
                                            // on to the next good.
                                            await fKdtkts.Goodys[i].RecalcG47NewAsync(true);
                                        }
                                        catch (Exception e1)
                                        {
                                            GTDService.Logger.GetLogger().LogException(e1);
                                        }
                                    }
                                    else
                                    {
                                        fKdtkts.Goodys[i].GetRates(false);
                                    }
                                }
                            }
                            Rates.list_autorate.Clear();
                            Rates.HideInformationMsg = false;

                            if (fKdtkts.Goodys.Count <= 1)
                                RemoveKDTGoods();
                            if (fKdtkts.ListGoodys.Count > 0)
                                OpenKDTKTSListGoodys();
                            ReLinkKDT();
                            fKdtkts.ReloadHandlers();

                            recalcSkipped = false;
                        }

                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    // Reached only after an accepted dialog and a grouping with no exception.
                    if (!recalcSkipped)
                    {
                        if (MessageBox.Show(this, "Необходимо пересчитать 47 графу.\n" +
                                  "Если стоит авторасчет графы В, она тоже будет расчитана.\n" +
                                 "Пересчитать?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            if (G47RecalcRouting.UseNewMechanism)
                            {
                                try
                                {
                                    // Errors are logged and not rethrown, so AutoCalcGB is still
                                    // restored afterwards.
                                    await fKdtkts.ReCalcG47KDTNewAsync();
                                }
                                catch (Exception e1)
                                {
                                    GTDService.Logger.GetLogger().LogException(e1);
                                }
                            }
                            else
                            {
                                fKdtkts.ReCalcG47KDT();
                            }

                        }
                        fKdtkts.AutoCalcGB = tmp;
                    }

                    // Rethrown with its original stack trace after the prompt logic has run.
                    if (exception != null)
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    exception = null;
                }
                else
                {
                    if (MessageBox.Show(this, "Преобразовать списки в доп. наименования?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        GroupGoodysWindow w = new GroupGoodysWindow(fKdtkts, true);
                        w.Owner = this;
                        bool? res = w.ShowDialog();

                        if (res != true)
                            return;

                        // Same clearing as in the KDT branch, using G47KDTKTS for the column 47
                        // data.
                        foreach (var good in fKdtkts.ListGoodys.Where(s => fKdtkts.ListToOutofList.Any(d => d == s.TotalGoodyID)))
                        {
                            (good.g47 as G47KDTKTS).PreviousList.Clear();
                            good.g47.List.Clear();
                            (good.g47 as G47KDTKTS).ResultList.Clear();
                        }
                        List<Guid> listid = new List<Guid>();
                        // Example: total good A with three list goods adds three IDs to listid,
                        // and A's PreviousList entries are appended to the first of them.
                        fKdtkts.Goodys.Where(s => s.IsTotalGoody && fKdtkts.ListToOutofList.Any(d => d == s.ID)).ToList().ForEach(s =>
                        {
                            var listgoodys = fKdtkts.GetListGoodysByTotalID(s.ID);
                            if (listgoodys.Any())
                            {
                                listid.AddRange(listgoodys.Select(d => d.ID).ToList());
                                var n = listgoodys[0].g47 as G47KDTKTS;
                                // If the first list good's g47 is not a G47KDTKTS, nothing is
                                // copied, but its ID is still recorded.
                                if (n != null)
                                    (s.g47 as G47KDTKTS).PreviousList.ToList().ForEach(d =>
                                    {
                                        n.PreviousList.Add(d);
                                    });
                            }
                        });

                        fKdtkts.CreateDobavLists(false);

                        fKdtkts.MarkChangedGoodPart_forGoody(s => listid.Contains(s.ID));

                        // Cleared so this selection does not carry into the next conversion.
                        fKdtkts.ListToOutofList.Clear();

                        if (fKdtkts.Goodys.Count > 1)
                            OpenKDTKTSGoody();
                        ReLinkKDT();
                        fKdtkts.ReloadHandlers();

                        if (fKdtkts.TableCosts != null)
                        {
                            if (fKdtkts.TableCosts.CalcCostMode != CalcCostMode.CalcG45)
                            {
                                // Here the user decides; answering No leaves the cost mode
                                // unchanged.
                                if (MessageBox.Show(this, "Для корректного расчета, необходимо включить режим \"Рассчитать графу 45\" в общей таблице расходов.\n Включить \"Рассчитать графу 45\"?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    fKdtkts.TableCosts.CalcCostMode = CalcCostMode.CalcG45;
                                }
                                    
                            }
                        }
                    }
                }


            }
            // Runs after either branch and also when no declaration is open; it is skipped by the
            // early returns on cancel and when a saved exception is rethrown.
            ChangeButtonListGoodys();
        }
    }
}

/*
 * Lists the goods of a customs declaration as groups of matching goods and lets the user tick
 * groups in a grid bound to the GroupGoodys collection. In the default mode, goods with an empty
 * goods condition are grouped by their codes and preference fields, and single-item groups are
 * dropped. On OK, all existing list goods are cleared and one list is created for each ticked
 * group, followed by a column 47 recalculation. In total-goody mode, only total goods are shown,
 * and OK stores the ticked IDs in the declaration's ListToOutofList. The Enabled flag on each
 * group is the state shared between the checkboxes and OK.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using DevExpress.Xpf.Grid;

namespace Broker
{
    public partial class GroupGoodysWindow : Window
    {
        private BrokerDataClasses.GTD fData;
        /// <summary>
        /// Set before InitializeComponent and read later by AddGoody for the initial count and by
        /// bOK_Click to choose the OK behaviour.
        /// </summary>
        private bool isModeTotalGoody;
        private bool isKdt;
        private bool isKdtkts;

        public GroupGoodysWindow(BrokerDataClasses.GTD data, bool isshowTotalGoodyMode = false)
        {
            isModeTotalGoody = isshowTotalGoodyMode;
            InitializeComponent();
            if (isModeTotalGoody)
            {
                Title = "Расформирование списков";
                Loc_title.Text = "Выберите общие товары, для которых требуется расформировать списки товаров";
            }
            fData = data;
            // Checked once here so that CreateLists knows which document type needs its changed
            // goods marked.
            isKdt = fData is BrokerDataClasses.KDT.KDT;
            isKdtkts = fData is BrokerDataClasses.KDTKTS.KDTKTS;
            // Must exist before either fill method runs, because AddGoody searches this collection
            // for a matching group.
            GroupGoodys = new BindingList<GroupGoody>();
            if (isshowTotalGoodyMode)
            {
                FillTotalGoody(data);
            }
            else
            {
                FillGroupGoodys(data);
            }
            gridControl1.ItemsSource = GroupGoodys;
        }

        private void FillTotalGoody(BrokerDataClasses.GTD data)
        {
            GroupGoodys.Clear();
            data.Goodys.Where(s => s.IsTotalGoody).ToList().ForEach(AddGoody);
        }

        public BindingList<GroupGoody> GroupGoodys { get; private set; }

        private void FillGroupGoodys(BrokerDataClasses.GTD data)
        {
            GroupGoodys.Clear();
            // Only goods whose GoodsCondition string is null or empty take part in list grouping.
            foreach (GTDGoody goody in data.Goodys.Where(s => string.IsNullOrEmpty(s.g31.GoodsCondition.StringValue)))
            {
                AddGoody(goody);
            }
            // Walks backwards so that RemoveAt does not shift entries not yet visited. For
            // example, counts [3, 1, 2] become [3, 2], so only groups of two or more goods can
            // form a list.
            for (int index = GroupGoodys.Count - 1; index >= 0; index--)
            {
                if (GroupGoodys[index].Count == 1)
                {
                    GroupGoodys.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Skips goods with a blank g33. Otherwise it adds one to the Count of each existing group
        /// that matches on every key field, or appends a new group. Null text codes are normalised
        /// to "" so that null and empty compare equal, while the preference codes are compared as
        /// they are. Restriction signs only take part in the key when the document date is on or
        /// after the configured start date.
        /// </summary>
        private void AddGoody(GTDGoody data)
        {
            if (data.g33 == null || data.g33.Trim() == "")
            {
                return;
            }
            BrokerDataClasses.GTD document = data.MainObject as BrokerDataClasses.GTD;
            bool UserestrictionSign = document != null
                && document.gA.Date.Date >= BrokerDataClasses.AppData.Properties.G33Property.StartDateTimeOfUseRestrictionSign.Date;
            string tnvedDopCode = data.TnvedDopCode ?? "";
            string g34 = data.g34.Code ?? "";
            bool found = false;
            var matches = GroupGoodys.Where(t =>
                t.G33 == data.g33
                && data.g33_1_3 == t.G33_1_3
                && t.TnvedDopCode == tnvedDopCode
                && t.G34 == g34
                && t.PrefSbor == data.g36.Tax.Code
                && t.PrefDuty == data.g36.Duty.Code
                && (t.IPORegistryNumber ?? "") == (data.g31.GoodsGroupDescription.IPORegistryNumber ?? "")
                && t.PrefExcise == data.g36.Excise.Code
                && t.PrefNDS == data.g36.NDS.Code
                && data.g47.IsCombineDutyAdvalor == t.IsDutyAdvalor
                && (!UserestrictionSign
                    || ((data.RestrictionSign ?? "") == (t.RestrictionSign ?? "")
                        && (data.RestrictionSign_lorlavio ?? "") == (t.RestrictionSign_lorlavio ?? ""))));
            // The Where query is deferred, so the search runs here, and any match increments that
            // group's Count.
            foreach (GroupGoody group in matches)
            {
                found = true;
                group.Count++;
            }
            if (found)
            {
                return;
            }
            // A new group takes the goody's ID and starts unticked. In total-goody mode its Count
            // is the number of list goods whose TotalGoodyID equals that ID; otherwise it starts
            // at 1.
            GroupGoody newGroup = new GroupGoody
            {
                G33 = data.g33,
                G33_1_3 = data.g33_1_3,
                IPORegistryNumber = data.g31.GoodsGroupDescription.IPORegistryNumber ?? "",
                TnvedDopCode = tnvedDopCode,
                G34 = data.g34.Code ?? "",
                IsDutyAdvalor = data.g47.IsCombineDutyAdvalor,
                PrefSbor = data.g36.Tax.Code,
                PrefDuty = data.g36.Duty.Code,
                PrefExcise = data.g36.Excise.Code,
                PrefNDS = data.g36.NDS.Code,
                Count = isModeTotalGoody ? fData.ListGoodys.Count(s => s.TotalGoodyID == data.ID) : 1,
                Enabled = false,
                Id = data.ID,
                RestrictionSign = data.RestrictionSign ?? "",
                RestrictionSign_lorlavio = data.RestrictionSign_lorlavio ?? ""
            };
            GroupGoodys.Add(newGroup);
        }

        /// <summary>
        /// Shows a warning when auto-calculation of column 47 is off. It then clears every list
        /// goody and creates lists only for ticked groups. The long operation is opened and closed
        /// in try/finally, so EndLongOperChangeg42g45 receives the start flag even when creation
        /// throws.
        /// </summary>
        private void CreateLists()
        {
            if (!fData.AutoCalcG47)
            {
                MessageBox.Show(this, "Автоматический расчет графы 47 отключен, после создания списков сбор не рассчитается.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            bool longOperStarted = fData.StartLongOperWith47();
            try
            {
                fData.ListGoodys.Clear();
                foreach (GroupGoody group in GroupGoodys)
                {
                    if (!group.Enabled)
                    {
                        continue;
                    }
                    // The returned ID is used to mark as changed both the goody with that ID and
                    // the list goods whose TotalGoodyID equals it.
                    Guid id = fData.CreateListGoodys(group);
                    if (isKdt)
                    {
                        var kdt = fData as BrokerDataClasses.KDT.KDT;
                        if (kdt != null)
                        {
                            kdt.MarkChangedGoodPart_forGoody(s => s.ID == id);
                            kdt.MarkChangedGoodPart_forListGoody(s => s.TotalGoodyID == id);
                        }
                    }
                    else if (isKdtkts)
                    {
                        var kdtkts = fData as BrokerDataClasses.KDTKTS.KDTKTS;
                        if (kdtkts != null)
                        {
                            kdtkts.MarkChangedGoodPart_forGoody(s => s.ID == id);
                            kdtkts.MarkChangedGoodPart_forListGoody(s => s.TotalGoodyID == id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the message and rethrows, so bOK_Click can report the error and keep the
                // window open.
                DevExpress.Charts.Native.Debug.WriteLine(ex.Message);
                throw;
            }
            finally
            {
                fData.EndLongOperChangeg42g45(longOperStarted);
                // The recalculation runs only after the long operation has ended, and only when
                // auto-calculation is on. G47RecalcRouting selects between the two recalculation
                // paths.
                if (fData.AutoCalcG47)
                {
                    if (BrokerDataClasses.Service.G47Recalc.G47RecalcRouting.UseNewMechanism)
                    {
                        fData.RequestG47RecalcNew(false);
                    }
                    else
                    {
                        fData.ReCalcG47();
                    }
                }
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// In total-goody mode, the dialog returns true only if at least one group was ticked. In
        /// list mode, at least one ticked group is required; a wait cursor is shown, and
        /// DialogResult is set to true only if CreateLists finishes without an exception.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (isModeTotalGoody)
            {
                if (fData == null)
                {
                    DialogResult = false;
                    return;
                }
                // The list is cleared first, so it holds exactly the IDs ticked in this session.
                fData.ListToOutofList.Clear();
                GroupGoodys.Where(s => s.Enabled).ToList().ForEach(s => fData.ListToOutofList.Add(s.Id));
                DialogResult = fData.ListToOutofList.Any();
                return;
            }
            if (!GroupGoodys.Any(group => group.Enabled))
            {
                MessageBox.Show(this, "Включите товары, на основе которых хотите создать списки!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                CreateLists();
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Во время создания списков товаров произошла ошибка: \"" + ex.Message + "\"");
            }
            finally
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        private void gridControl1_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "clmNum" && e.IsGetData)
            {
                // Numbers rows by their position in the grid rather than in the source list, so a
                // source item shown at row handle 0 is displayed as 1.
                e.Value = gridControl1.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        private void chkAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (GroupGoody group in GroupGoodys)
            {
                group.Enabled = true;
            }
            // Refreshes the grid after setting every Enabled flag, so the checkboxes show the new
            // values.
            gridControl1.RefreshData();
        }

        private void chkAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (GroupGoody group in GroupGoodys)
            {
                group.Enabled = false;
            }
            gridControl1.RefreshData();
        }
    }

    /// <summary>
    /// Turns a duty-mode flag into a short label: null gives an empty string, true gives the ad
    /// valorem label and false gives the specific label. ConvertBack returns true whatever value it
    /// receives.
    /// </summary>
    public class DutyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? isAdvalor = value as bool?;
            if (!isAdvalor.HasValue)
            {
                return "";
            }
            return isAdvalor.Value ? "Адвалор." : "Специф.";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}

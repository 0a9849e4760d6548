/*
 * Code-behind for a user control built around a DevExpress grid of code ranges. The constructor
 * fills a lookup editor with five fixed marking-level options. It also attaches preview mouse
 * handlers that turn a plain left click on an IsATK cell into a call to the view model's
 * ToggleAtk. Whenever DataContext changes, the new G31_13_R2ViewModel gets a delegate that runs
 * its bulk changes inside one BeginDataUpdate/EndDataUpdate pair, and the old view model loses its
 * delegate. An unbound NumRow column shows each row's 1-based position in the grid's current
 * display order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using BrokerDataClasses.R2;
using Broker.GTD.R2.G31Components.ViewModels;
using BrokerDataClasses;


namespace Broker.GTD.R2.G31Components.Views
{
    /// <summary>
    /// Interaction logic for G31_13_R2.xaml  code behind
    /// </summary>
    public partial class G31_13_R2 : System.Windows.Controls.UserControl
    {
        // Row handle captured on preview mouse down. Used to detect a single
        // left click on a cell of the IsATK column.
        private int? _atkPressedRowHandle;

        #region Constructors
        public G31_13_R2()
        {
            InitializeComponent();
            
            // The list is static, so every instance of this control shares the same option
            // objects.
            eMarkLevelCode.ItemsSource = MarkLevelCodes;

            // Wire the view model's bulk-update action to DXGrid's BeginDataUpdate/EndDataUpdate.
            this.DataContextChanged += OnDataContextChanged;

            // Subscribe to the PREVIEW mouse events so we capture the row
            // handle on press and resolve the click on release.
            // Preview events fire before DXGrid's own click handlers, which
            // would otherwise mark the event Handled.
            CodeRangesGrid.AddHandler(UIElement.PreviewMouseDownEvent,
                new MouseButtonEventHandler(CodeRangesGrid_PreviewMouseDown), true);
            CodeRangesGrid.AddHandler(UIElement.PreviewMouseUpEvent,
                new MouseButtonEventHandler(CodeRangesGrid_PreviewMouseUp), true);
        }

        /// <summary>
        /// Hands the view model a scope that wraps bulk changes inside BeginDataUpdate / EndDataUpdate,
        /// so the grid recomputes once instead of per change.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model has its scope cleared so it can no longer open update blocks on
            // this control's grid after the context moves elsewhere.
            if (e.OldValue is G31_13_R2ViewModel oldVm)
                oldVm.BulkUpdateScope = null;
            if (e.NewValue is G31_13_R2ViewModel newVm)
                newVm.BulkUpdateScope = RunBulkUpdate;
        }

        /// <summary>
        /// The finally block makes EndDataUpdate run even if the work throws, so the grid is never
        /// left stuck in update mode.
        /// </summary>
        private void RunBulkUpdate(Action work)
        {
            CodeRangesGrid.BeginDataUpdate();
            try
            {
                work();
            }
            finally
            {
                CodeRangesGrid.EndDataUpdate();
            }
        }
        #endregion

        #region Event handlers

        private void CodeRangesGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button matters; a right or middle press leaves any pending value
            // untouched.
            if (e.ChangedButton != MouseButton.Left)
                return;
            // A press with any modifier key held, or one outside an IsATK data cell, stores null,
            // which cancels a pending click.
            _atkPressedRowHandle = (Keyboard.Modifiers != ModifierKeys.None)
                ? null
                : GetAtkCellRowHandle(e);
        }

        private void CodeRangesGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            // The stored handle is read and cleared first, so every left release consumes it even
            // when the click is then rejected.
            var pressRow = _atkPressedRowHandle;
            _atkPressedRowHandle = null;

            if (!pressRow.HasValue)
                return;
            // Modifiers are checked again at release, so holding Ctrl or Shift when letting go
            // also cancels the toggle.
            if (Keyboard.Modifiers != ModifierKeys.None)
                return;

            var releaseRow = GetAtkCellRowHandle(e);
            // Press and release must land on the same IsATK row, e.g. a press on row handle 3 and
            // a release on handle 4, or outside the column (null), gives no toggle.
            if (releaseRow != pressRow)
                return;

            if (DataContext is G31_13_R2ViewModel vm)
                vm.ToggleAtk(CodeRangesGrid.GetRow(pressRow.Value) as G31_13Range);
        }

        /// <summary>
        /// Hit-tests the event's original source and returns its row handle only for a data cell of
        /// the IsATK column; any other spot gives null.
        /// </summary>
        private int? GetAtkCellRowHandle(MouseButtonEventArgs e)
        {
            var dependencyOrigin = e.OriginalSource as DependencyObject;
            // A source that is not a DependencyObject cannot be hit-tested, so it counts as a
            // miss.
            if (dependencyOrigin == null)
                return null;
            var hitInfo = CodeRangesView.CalcHitInfo(dependencyOrigin);
            // Negative row handles are rejected, so only ordinary data rows qualify.
            if (!hitInfo.InRowCell ||
                hitInfo.Column == null ||
                hitInfo.Column.FieldName != "IsATK" ||
                hitInfo.RowHandle < 0)
            {
                return null;
            }
            return hitInfo.RowHandle;
        }

        /// <summary>
        /// Fills the unbound NumRow column; requests to store a value (IsGetData false) and other
        /// columns are ignored.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow")
            {
                if (e.IsGetData)
                {
                    // The list index is mapped to its visible row handle, so numbering follows the
                    // current sort rather than list order, e.g. list item 5 shown first gets
                    // handle 0 and value 1.
                    var row = CodeRangesGrid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
                    e.Value = row;
                }
            }
        }

        #endregion
        /// <summary>
        /// Five options with codes "0" to "4", each paired with its full display text for the
        /// lookup editor.
        /// </summary>
        private static readonly List<MarkLevelCodeOption> MarkLevelCodes = new List<MarkLevelCodeOption>
        {
            new MarkLevelCodeOption{Code = "0", DisplayText = "Средство идентификации нанесено на товар, или на потребительскую упаковку (за исключением потребительских упаковок, имеющих кодовые обозначения уровня маркировки «3» и «4») (а в случае ее отсутствия - на первичную упаковку), или на материальный носитель, расположенный на товаре, первичной или потребительской упаковке (за исключением потребительских упаковок, имеющих кодовые обозначения уровня маркировки «3» и «4»)"},
            new MarkLevelCodeOption{Code = "1", DisplayText = "Средство идентификации нанесено на групповую упаковку или на материальный носитель, расположенный на такой групповой упаковке"},
            new MarkLevelCodeOption{Code = "2", DisplayText = "Код идентификации транспортной упаковки нанесен на транспортную упаковку"},
            new MarkLevelCodeOption{Code = "3", DisplayText = "Средство идентификации нанесено на потребительскую упаковку товара, представляющего собой набор для розничной продажи и классифицируемого одним кодом в соответствии с ТН ВЭД ЕАЭС, или на материальный носитель, расположенный на такой потребительской упаковке"},
            new MarkLevelCodeOption{Code = "4", DisplayText = "Средство идентификации нанесено на потребительскую упаковку, объединяющую несколько товаров, классифицируемых различными кодами в соответствии с ТН ВЭД ЕАЭС и декларируемых в разных ДТ либо в качестве отдельных товаров в одной ДТ, или на материальный носитель, расположенный на такой упаковке), а также (через знак разделителя «/» при подаче ДТ в виде документа на бумажном носителе) коды идентификации товаров, или коды идентификации, содержащиеся в средствах идентификации, нанесенных на групповую упаковку (далее - коды идентификации групповой упаковки), или коды идентификации транспортной упаковки"},
        };


        /// <summary>
        /// Item type for the lookup editor: Code is the stored value and DisplayText is the shown
        /// description.
        /// </summary>
        public sealed class MarkLevelCodeOption
        {
            public string Code { get; set; }
            public string DisplayText { get; set; }
        }
    }
}

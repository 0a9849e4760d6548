/*
 * Shows a grid of NRGoody rows filtered by trade direction, can collapse matching rows into
 * groups, and copies the selected rows to the clipboard as tab-separated text. The constructor
 * binds the caller's list. Setting Direction and changing the selector both go through SetFilter,
 * so the grid filter follows the selection either way. Checking the group box points the grid at a
 * grouped list that is built the first time it is needed and then kept in fgroupdata; unchecking
 * points it back at the caller's list. Ctrl+C runs the same copy code as the button, and focus
 * changes switch that button on or off.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BrokerDataClasses;

namespace Broker
{
    public partial class NRWindow : Window
    {
        /// <summary>
        /// Caller's rows: shown while grouping is off and read when the grouped list is built.
        /// </summary>
        BindingList<NRGoody> fdata;
        Direction fDirection;

        /// <summary>
        /// Grouped copies. The list is built by GetGroupdata while it is empty, and nothing here
        /// clears it, so once filled it is reused on every later grouping.
        /// </summary>
        BindingList<NRGoody> fgroupdata;

        public NRWindow(BindingList<NRGoody> data)
        {
            // Rejected before InitializeComponent, so a window is never built without data to
            // bind.
            if (data == null)
                throw new Exception("NRWindow: data не может быть null");

            InitializeComponent();

            fgroupdata = new BindingList<NRGoody>();
            fdata = data;
            this.grid.ItemsSource = fdata;
            // The filter panel is hidden, so the direction selector is the only thing that sets
            // the filter.
            this.view.ShowFilterPanelMode = DevExpress.Xpf.Grid.ShowFilterPanelMode.Never;
        }

        public Direction Direction
        {
            get { return fDirection; }
            // Keeps the selector in step with the value: Import selects index 1 and any other
            // direction selects index 0. SetFilter is then called directly, so the filter is
            // applied even when the index did not change.
            set
            {
                fDirection = value;
                if (fDirection == Direction.Import)
                    this.eDirection.SelectedIndex = 1;
                else
                    this.eDirection.SelectedIndex = 0;
                SetFilter(fDirection);
            }
        }

        public bool DirectionEnabled
        {
            get { return this.eDirection.IsEnabled; }
            set { this.eDirection.IsEnabled = value; }
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Mirror of the Direction setter: index 0 means Export and any other index means Import.
        /// </summary>
        private void eDirection_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if( this.eDirection.SelectedIndex == 0)
                this.fDirection = Direction.Export;
            else
                this.fDirection = Direction.Import;
            SetFilter(this.fDirection);
        }

        private void SetFilter(Direction dir)
        {
            // Import filters the Direction column to 2, and every other value filters it to 1.
            if (dir == Direction.Import)
                this.grid.FilterString = "Direction=2";
            else
                this.grid.FilterString = "Direction=1";
            // Turns the filter on in case it was off, so a newly set FilterString takes effect.
            this.grid.IsFilterEnabled = true;
        }

        private void bCopy_Click(object sender, RoutedEventArgs e)
        {
            // Builds one line per selected row in the form
            // "GoodyNum\tGoodyCode\tMeraName\tActName\r\n", which keeps four columns per line when
            // pasted into a table.
            StringBuilder s = new StringBuilder();
            foreach (NRGoody item in this.view.SelectedRows)
            {
                string meraName = item.NRItem.MeraName;
                // Tabs and line breaks inside a name would break the columns and rows, so each
                // becomes a space. A null name is kept, and AppendFormat writes it as empty text.
                if (meraName != null)
                {
                    meraName = meraName.Replace("\t", " ");
                    // "\r\n" is replaced before the lone "\r" and "\n", so "a\r\nb" becomes "a b"
                    // with one space instead of "a  b" with two.
                    meraName = meraName.Replace("\r\n", " ");
                    meraName = meraName.Replace("\r", " ");
                    meraName = meraName.Replace("\n", " ");
                }

                string actName = item.NRItem.ActName;
                if (actName != null)
                {
                    actName = actName.Replace("\t", " ");
                    actName = actName.Replace("\r\n", " ");
                    actName = actName.Replace("\r", " ");
                    actName = actName.Replace("\n", " ");
                }

                // заполняем строку для копирования
                // номер товара, код товара, меры, действия
                s.AppendFormat("{0}\t{1}\t{2}\t{3}\r\n",
                    item.Goody.GoodyNum,
                    item.Goody.GoodyCode,
                    meraName,
                    actName);
            }
            String copyText = s.ToString();
            // With no selected rows the text is empty, and the clipboard is left as it was.
            if (!String.IsNullOrEmpty(copyText))
            {
                System.Windows.Clipboard.Clear();
                System.Windows.Clipboard.SetText(copyText);
            }
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control alone, so Ctrl+Shift+C does not match. Handled stops
            // the key from being routed further once the copy is done.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control &&
                    e.Key == Key.C)
            {
                this.bCopy_Click(null, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Linear search for a group with the same goods code, measure name, action name and
        /// direction, returning the first match or null.
        /// </summary>
        NRGoody FindNRinGroup(NRGoody find)
        {
            if (this.fgroupdata == null)
                return null;

            foreach (NRGoody item in this.fgroupdata)
                if (item.Goody.GoodyCode == find.Goody.GoodyCode &&
                    item.NRItem.MeraName == find.NRItem.MeraName &&
                    item.NRItem.ActName == find.NRItem.ActName &&
                    item.Direction == find.Direction)
                    return item;
            return null;
        }

        BindingList<NRGoody> GetGroupdata()
        {
            // Built only while empty. Each row either becomes a new group (a copy made with
            // Assign) or adds its GoodyNumList entries to the group it matches. Example: three
            // rows with the same code, measure, action and direction and numbers 1, 2 and 3 give
            // one group, whose copy of the first row also gets 2 and 3. Each row rescans the
            // groups, so the cost grows with rows times groups.
            if (this.fgroupdata.Count == 0)
            {
                foreach (NRGoody i in fdata)
                {
                    NRGoody groupItem = FindNRinGroup(i);
                    if (groupItem == null)
                    {
                        //клонируем как есть
                        NRGoody group = new NRGoody();
                        group.Assign(i);
                        this.fgroupdata.Add(group);
                    }
                    else
                    {
                        //добавляем номер в группу
                        foreach (int num in i.Goody.GoodyNumList)
                            groupItem.Goody.GoodyNumList.Add(num);
                    }
                }
            }
            return fgroupdata;
        }

        void SetGrouping(bool isGroup)
        {
            // Only ItemsSource is swapped; the grid keeps its FilterString, so the direction
            // filter also applies to the grouped rows.
            if (isGroup)
                this.grid.ItemsSource = this.GetGroupdata();
            else
                this.grid.ItemsSource = fdata;
        }

        private void chbGroup_Checked(object sender, RoutedEventArgs e)
        {
            SetGrouping(true);
        }

        private void chbGroup_Unchecked(object sender, RoutedEventArgs e)
        {
            SetGrouping(false);
        }

        private void View_fCC(object sender, DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e)
        {
            // The copy button is enabled only while a row has focus.
            if (this.grid.View.FocusedRow != null)
            {
                Showbtn();
                return;
            }
            else
            {
                Hidebtn();
            }
        }
        private void Hidebtn()
        {
            if (this.bCopy != null)
            {
                this.bCopy.IsEnabled = false;
            }
        }
        private void Showbtn()
        {
            if (this.bCopy != null)
            {
                this.bCopy.IsEnabled = true;
            }
        }
    }
}

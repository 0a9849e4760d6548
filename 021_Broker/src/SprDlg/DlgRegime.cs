/*
 * Lists customs regime records in a grid that is filtered by Direction through the cbDirection
 * combo: index 0 shows Direction 1 and index 1 shows Direction 2. The four fee columns share one
 * RegimeTemplateSelector. Picker mode hides those columns and the edit button. In view mode, a
 * record is edited as a shallow copy in the dictionary's edit dialog. On acceptance the copy is
 * written back to the grid row and saved through GtdRegimeRepository, by update or insert
 * depending on the record's DatabaseType.
 */
using BaseDict;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Spr.Enums;
using BrokerDataClasses.Repositories;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Sector.Core;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для DlgRegime.xaml
    /// </summary>
    public partial class DlgRegime : BaseDictWindow
    {
        private bool fIsModal;
        /// <summary>
        /// One selector instance is shared by all four columns. It is created only in the
        /// BaseDictionary constructor.
        /// </summary>
        private System.Windows.Controls.DataTemplateSelector templateSelector = null;

        public DlgRegime() : base()
        {
            InitializeComponent();
        }

        public DlgRegime(BaseDictionary aDict) 
            : base(aDict)
        {
            InitializeComponent();

            // The filter panel is never shown, even though the direction combo always sets a
            // FilterString on the grid.
            view.ShowFilterPanelMode = ShowFilterPanelMode.Never;

            templateSelector = new RegimeTemplateSelector();

            clmSbor.CellTemplateSelector = templateSelector;
            clmDuty.CellTemplateSelector = templateSelector;
            clmExcise.CellTemplateSelector = templateSelector;
            clmNDS.CellTemplateSelector = templateSelector;
        }

        public override IBindingList DataSource
        {
            get
            {
                return grid.ItemsSource as IBindingList;
            }
            set
            {
                grid.ItemsSource = value;
                // The handler is also called directly, so the filter [Direction]=1 is applied even
                // when the index was already 0 and no change is raised.
                cbDirection.SelectedIndex = 0;
                cbDirection_SelectedIndexChanged(null, null);
            }
        }

        public override object SelectedRow
        {
            get
            {
                return grid.GetFocusedRow();
            }
            set
            {
                var rec = value as sprRegimeRec;
                // A null value or a value of another type leaves both the focus and the direction
                // unchanged.
                if (rec != null)
                {
                    // Direction 1 selects index 0, and any other value selects index 1. For
                    // example, Direction 2 gives index 1, whose filter is [Direction]=2. The combo
                    // is set before the row is focused.
                    if (rec.Direction == 1)
                        cbDirection.SelectedIndex = 0;
                    else
                        cbDirection.SelectedIndex = 1;

                    view.FocusedRow = (object)rec;
                }
            }
        }

        public override bool IsModal
        {
            get
            {
                return fIsModal;
            }
            set
            {
                fIsModal = value;
                if (fIsModal)
                {
                    bOK.Visibility = Visibility.Visible;
                    bCancel.Content = "Отмена";

                    // Picker mode hides the four fee columns and view mode shows them.
                    clmSbor.Visible = false;
                    clmDuty.Visible = false;
                    clmExcise.Visible = false;
                    clmNDS.Visible = false;
                }
                else
                {
                    bOK.Visibility = Visibility.Hidden;
                    bCancel.Content = "Закрыть";

                    clmSbor.Visible = true;
                    clmDuty.Visible = true;
                    clmExcise.Visible = true;
                    clmNDS.Visible = true;
                }

                // This reads the IsModal getter, which already returns the new value because
                // fIsModal was assigned first.
                bEdit.Visibility = IsModal ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private void cbDirection_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // Any other index, such as -1 with nothing selected, leaves the previous FilterString
            // in place.
            switch (cbDirection.SelectedIndex)
            {
                case 0: grid.FilterString = "[Direction]=1"; break;
                case 1: grid.FilterString = "[Direction]=2"; break;
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null)
            {
                MessageBox.Show("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            OnOkClicked(System.EventArgs.Empty);

            Close();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
            DoNeedClosing(); //закрываем глобальный список
        }

        private void view_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click acts as OK even in view mode, where the OK button is hidden. With no
            // focused row it shows the warning.
            bOK_Click(null, null);
        }

        private void bEdit_Click(object sender, RoutedEventArgs e)
        {
            object row = grid.GetFocusedRow();

            if (row == null)
                return;

            // The dialog edits a shallow copy, so the grid row stays untouched unless DoEditForm
            // returns true.
            SaveObject so = ((SaveObject)row).ShallowCopy();
            if (DoEditForm(so) == true)
            {
                // The row is looked up again in DataSource. If it is no longer there (-1), nothing
                // is saved or counted.
                int ind = DataSource.IndexOf(row);
                if (ind != -1)
                {
                    sprRegimeRec ar = DataSource[ind] as sprRegimeRec;
                    if (ar != null)
                    {
                        sprRegimeRec asr = so as sprRegimeRec;
                        if (asr != null)
                        {
                            // The comparison runs before Assign, because afterwards ar would match
                            // asr. Its result only drives the metrics counter.
                            bool data_is_changed = !ar.IsEqualTo(asr);

                            GtdRegimeRepository repository = new GtdRegimeRepository(MSSQLUtils.Connection);

                            // Application records are updated. Local records are inserted and then
                            // marked Application, so a later edit goes through Update. Other types
                            // are not saved. A zero result throws, and the grid row has already
                            // received the new values by then.
                            if (asr.DatabaseType == DatabaseTypeEnum.Application)
                            {
                                ar.Assign(asr);
                                int ret = repository.Update(asr);
                                if (ret == 0)
                                    throw new InvalidOperationException("Справочные данные не были обновлены");
                            }
                            else if (asr.DatabaseType == DatabaseTypeEnum.Local)
                            {
                                ar.Assign(asr);
                                int ret = repository.Insert(asr);
                                if (ret == 0)
                                    throw new InvalidOperationException("Справочные данные не были обновлены");
                                ar.DatabaseType = DatabaseTypeEnum.Application;
                            }
                            
                            if (data_is_changed)
                            {
                                if (fDict.GetType().Name != null)
                                {
                                    // The counter name comes from the lowercased dictionary type
                                    // name: a type named Abc gives "dictionary_abc_edit_changed".
                                    MetricsService.Inc("dictionary_" + fDict.GetType().Name.ToLower() + "_edit_changed");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the edit dialog by reflection from fDict.TypeEditDlg, which must have a public
        /// constructor taking a SaveObject, like the payment dialogs above. It passes par to that
        /// constructor and returns the ShowDialog result: true only when the dialog accepted. A
        /// missing type or constructor throws.
        /// </summary>
        protected bool? DoEditForm(object par)
        {
            if (fDict.TypeEditDlg == null)
                throw new Exception("Класс " + fDict.GetType().FullName + ". Не заданна TypeEditDlg. (DoEditForm)");

            var ci = fDict.TypeEditDlg.GetConstructor(new Type[] { typeof(SaveObject) });
            if (ci == null)
                throw new Exception("Класс " + this.GetType().FullName + " у класса " + fDict.TypeEditDlg.FullName + " не найден конструктор с параметром - (SaveObject). (DoEditForm)");

            Window w = ci.Invoke(new object[] { par }) as Window;
            return w.ShowDialog();
        }
    }
}

/*
 * Edits a G8 party record (organization name, short name, address, name language and a contractor
 * flag) and links it to foreign persons dictionary 19. Setting DataSource creates two-way bindings
 * from each editor to the G8's properties, so edits go straight into the object. The constructor
 * loads the dictionary into the grid. Typing a name focuses the first matching entry, and the
 * check-in and check-out buttons copy data either from the form into a new saved entry or from the
 * focused entry back into the form. Closing returns the layer to the LayerManager in Tag.
 */
namespace Broker.GTD
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Grid;
    using System.Windows.Input;
    using DevExpress.Xpf.Editors;
    using BrokerDataClasses;
    using Broker.CommonControls;
    using static BrokerDataClasses.AppData;
    using Sector.Core;
    using BrokerDataClasses.Spr;

    /// <summary>
    /// Адрес
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class eG8 : UserControl
    {
        #region Поля

        /// <summary>
        /// Dictionary 19, loaded once in the constructor; it backs the grid and serves the name
        /// search, check-in, and the double-click and FIO link lookups.
        /// </summary>
        sprForeignPersons fSprForeignPersons;
        #endregion

        #region Конструктор статический
        static eG8()
        {
            PropertyMetadata meta = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G8), typeof(eG8), meta);
        }
        #endregion

        #region Свойства

        #region DataSource
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as the change callback.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        public G8 DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as G8;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        #endregion

        #region Странно
        /// <summary>
        /// Editor meant as the first place for input, the organization name box.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return this.eOrganizationName;
            }
        }
        #endregion

        #endregion

        #region Методы/Функции
        #region Обработчики событий

        #region DataSourceChanged
        /// <summary>
        /// Throws for null or a non-G8 type, then binds five editors two-way to the G8: the
        /// contractor check box, organization name, short name, nested address editor and name
        /// language. The bindings use the G8 as Source and are replaced on each change, so a new
        /// DataSource rebinds every editor.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new System.Exception("eG8.DataSource не может быть null.");
            }
            eG8 ctrl = (eG8)sender;
            if (e.NewValue is G8)
            {
                G8 ds = (G8)e.NewValue;
                Binding binding = new Binding("ContractorIndicator");
                binding.Source = ds;
                binding.Mode = BindingMode.TwoWay;
                ctrl.chkContagent.SetBinding(CheckEdit.IsCheckedProperty, binding);

                binding = new Binding("OrganizationName");
                binding.Source = ds;
                binding.Mode = BindingMode.TwoWay;
                ctrl.eOrganizationName.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("ShortName");
                binding.Source = ds;
                binding.Mode = BindingMode.TwoWay;
                ctrl.eKrName.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("Address");
                binding.Source = ds;
                binding.Mode = BindingMode.TwoWay;
                ctrl.eAddress.SetBinding(eAddress.DataSourceProperty, binding);

                binding = new Binding("NameLang");
                binding.Source = ds;
                binding.Mode = BindingMode.TwoWay;
                ctrl.eLang.SetBinding(TextEdit.EditValueProperty, binding);
            }
            else
            {
                throw new System.Exception("eG8.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }
        #endregion

        #region eOrganizationName_EditValueChanged
        /// <summary>
        /// Case-insensitive substring search: the first dictionary entry whose upper-cased name
        /// contains the upper-cased text is focused and the loop stops. For example, text "ab"
        /// matches "CABLE LTD". Empty text leaves focus where it was.
        /// </summary>
        private void eOrganizationName_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            #region Поиск инофирмы
            if (!string.IsNullOrEmpty(eOrganizationName.Text))
            {
                for (int i = 0; i < fSprForeignPersons.List.Count; i++)
                {
                    if (((sprForeignPersonsRec)fSprForeignPersons.List[i]).Name.ToUpper().Contains(eOrganizationName.Text.ToUpper()))
                    {
                        view.FocusedRow = fSprForeignPersons.List[i];
                        return;
                    }
                }
            }
            #endregion
        }
        #endregion

        #endregion

        #region Конструктор
        /// <summary>
        /// Loads the dictionary before anything reads fSprForeignPersons, binds it to the grid and
        /// focuses the first entry when the list is not empty.
        /// </summary>
        public eG8()
        {
            InitializeComponent();
            fSprForeignPersons = (sprForeignPersons)AppData.Dictionarys.GetDictionary(19); //Адреса нерезидентов
            this.grid.ItemsSource = fSprForeignPersons.List;

            #region Установка фокуса в грид
            if (fSprForeignPersons.List.Count > 0)
            {
                view.FocusedRow = fSprForeignPersons.List[0];
            }
            #endregion
        }
        #endregion

        #region Кнопки
        /// <summary>
        /// Закрыть
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// Добавить в справочник адресов нерезидентов
        /// </summary>
        private void bCheckIn_Click(object sender, RoutedEventArgs e)
        {
            // AddNew appends the record to the dictionary list, Assign copies the form's G8 into
            // it, and Save persists it before it is focused.
            sprForeignPersonsRec newRec = (sprForeignPersonsRec)fSprForeignPersons.List.AddNew();
            newRec.Assign(DataSource);
            newRec.Save();
            view.FocusedRow = newRec;
        }

        /// <summary>
        /// Грабим запись и вывалить её данные на экран (заменив имеющиеся, если они есть)
        /// </summary>
        private void bCheckOut_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing without a focused dictionary entry; otherwise the entry's values are
            // copied into the G8 through Assign.
            sprForeignPersonsRec rec = grid.GetFocusedRow() as sprForeignPersonsRec;
            if (rec != null)
            {
                DataSource.Assign(rec);
            }
        }


        #endregion

        #region Разное
        #region Двойной клик мышкой по гриду
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens the foreign persons dictionary with the current G8 as target, the same call
            // the FIO link makes.
            fSprForeignPersons.Exec(DataSource);
        }
        #endregion

        #region eOrganizationName_KeyUp
        private void eOrganizationName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return refreshes the sender's binding through Broker.Utils and then moves focus
                // to the next control.
                Broker.Utils.RefreshBinding(sender);
                (sender as Control).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        #endregion

        /// <summary>
        /// Устанавливает видимость чекбокса отметки участника ВЭД
        /// </summary>
        /// <param name="value">TRUE - визимый</param>
        public void SetContagentVisible(bool value)
        {
            // Uses Hidden rather than Collapsed, so the check box keeps its layout space when not
            // shown.
            if (value)
            {
                chkContagent.Visibility = Visibility.Visible;
            }
            else
            {
                chkContagent.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Событие нажатия на справочник
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens dictionary 26 with the G8 as target, unlike the FIO link, which uses the
            // preloaded dictionary 19.
            AppData.Dictionarys.GetDictionary(26).Exec(DataSource);
        }

        /// <summary>
        /// Работа с ссылкой ФИО: случай инофирма, открыть соответсвующий справочник, установить соответствующие значения реквизитов
        /// адреса нерезидента, если они заполнены верно 
        /// </summary>
        private void linkFIO_Click(object sender, RoutedEventArgs e)
        {
            fSprForeignPersons.Exec(DataSource);
        }
        #endregion

        #endregion
    }
}

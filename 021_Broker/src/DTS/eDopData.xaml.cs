/*
 * User control that edits a table of AdditionalDataItem rows belonging to an AdditionalData
 * object, with a drop-down of three fixed kind codes. Setting DataSource binds the grid to its
 * List, adds one row if the list is empty, and focuses the first row; a null value or any other
 * type throws. The buttons add a row with goods number 1 and kind code "9", delete the focused row
 * after confirmation, or close the panel. Closing drops blank rows, sorts the list and collapses
 * the control. Validation of the goods number checks it against the goods count of the main
 * object, which is treated as DTS1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BrokerDataClasses.DTS;
using DevExpress.Xpf.Editors;
using static BrokerDataClasses.GTD;

namespace Broker.DTS
{
    public partial class eDopData : UserControl
    {
        /// <summary>
        /// Pairs a kind code with the text shown for it in the kind drop-down.
        /// </summary>
        public sealed class AdditionalInfoKindOption
        {
            public string Code { get; set; }
            public string DisplayText { get; set; }
        }

        /// <summary>
        /// A static list shared by every instance of the control, offering codes "2", "3" and "9".
        /// </summary>
        private static readonly List<AdditionalInfoKindOption> AdditionalInfoKinds = new List<AdditionalInfoKindOption>
        {
            new AdditionalInfoKindOption
            {
                Code = "2",
                DisplayText = "2 - сведения о добавлении суммарной величины лицензионных и иных подобных платежей к цене, фактически уплаченной или подлежащей уплате за ввозимый товар, в отношении которого применяется наибольшая адвалорная ставка ввозной таможенной пошлины или наибольший уровень налогообложения"
            },
            new AdditionalInfoKindOption
            {
                Code = "3",
                DisplayText = "3 - сведения о невключении величины лицензионных и иных подобных платежей в таможенную стоимость ввозимого товара"
            },
            new AdditionalInfoKindOption
            {
                Code = "9",
                DisplayText = "9 - иные дополнительные сведения или расчеты"
            }
        };

        /// <summary>
        /// WPF calls DataSourceChanged only when the value actually changes, so assigning the same
        /// object again does not re-seed or re-focus.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(AdditionalData), typeof(eDopData), new PropertyMetadata(DataSourceChanged));
        public AdditionalData DataSource
        {
            get
            {
                return (AdditionalData)GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        public eDopData()
        {
            InitializeComponent();
            eKindCode.ItemsSource = AdditionalInfoKinds;
            // Starts on "9", the same kind code that new rows receive.
            eKindCode.EditValue = "9";
        }
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null cannot be assigned. The initial default of null never reaches this callback
            // because it is not a change.
            if (e.NewValue == null)
            {
                throw new Exception("eDopData.DataSource не может быть null.");
            }
            eDopData _target = (eDopData)sender;
            if (e.NewValue is AdditionalData)
            {
                AdditionalData _value = (AdditionalData)e.NewValue;
                _target.grid.ItemsSource = _value.List;
                // Adds a starter row so the grid never opens empty, which also makes List[0] below
                // always exist.
                if (_value.List.Count == 0)
                {
                    var _item = new AdditionalDataItem(_value.MainObject);
                    _item.GoodyNum = 1;
                    _item.CVDAdditionalInformationKindCode = "9";
                    _value.List.Add(_item);
                }
                _target.view.FocusedRow = _value.List[0];
            }
            else
            {
                throw new Exception("eDopData.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }

        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift rows that have not been checked yet. With
        /// rows A, blank, C, index 2 is kept, index 1 is removed, and index 0 is kept.
        /// Whitespace-only text counts as blank.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            //Кликнули по кнопке "Закрытие таблицы"
            for (int i = DataSource.List.Count - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(DataSource.List[i].AdditionalInformation) || DataSource.List[i].AdditionalInformation.Trim() == "")
                {
                    DataSource.List.RemoveAt(i);
                }
            }
            // Sorts in whatever order AdditionalData.SortList defines, before the panel is hidden.
            DataSource.SortList();
            Visibility = Visibility.Collapsed;
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            //Кликнули по кнопке "Добавление строки в таблицу "
            var _item = new AdditionalDataItem(DataSource.MainObject);
            _item.GoodyNum = 1;
            _item.CVDAdditionalInformationKindCode = "9";
            DataSource.List.Add(_item);
            // Focuses the new row and moves the keyboard to its goods-number editor so it can be
            // typed at once.
            this.view.FocusedRow = _item;
            this.eGoodyNum.Focus();
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            //Кликнули по кнопке "Удаление строки из таблицы "
            if (this.view.FocusedRow != null && MessageBox.Show("Удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DataSource.List.Remove((AdditionalDataItem)this.view.FocusedRow);
                // If the list becomes empty, the focused row is left to the grid to update.
                if (DataSource.List.Count > 0) this.view.FocusedRow = DataSource.List[0];
            }
        }

        /// <summary>
        /// Enter moves to the next editor, in the same way Tab does.
        /// </summary>
        private void eGoodyNum_KeyUp(object sender, KeyEventArgs e)
        {
            //Нажали Enter для перемещения по элементам карточки 
            if (e.Key == Key.Return) ((TextEdit)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private void eGoodyNum_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            //Проверяем введённый номер товара
            if (DataSource == null || DataSource.List.Count == 0 || view.FocusedRow==null)
            {
                e.IsValid = true;
            }
            else
            {
                int _ix;
                // A null or non-integer value is a critical error, and focus stays in the editor
                // until it is corrected.
                if (e.Value is null || int.TryParse(Convert.ToString(e.Value), out _ix) == false)
                {
                    e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                    e.ErrorContent = "Не правильное значение для номера товара!";
                    e.IsValid = false;
                    eGoodyNum.Focus();
                }
                else
                {
                    // The valid range is 1 to the goods count; with 3 goods, 0 and 4 are rejected.
                    // The cast throws if MainObject is not a DTS1.
                    if (_ix < 1 || _ix > ((DTS1)DataSource.MainObject).Goodys.Count)
                    {
                        e.IsValid = false;
                        e.ErrorContent = "Не существует товар с номером \"" + _ix + "\"!";
                        eGoodyNum.Focus();
                    }
                    else
                    {
                        e.IsValid = true;
                    }
                }
            }
        }

        private void eGoodyNum_EditValueChanging(object sender, DevExpress.Xpf.Editors.EditValueChangingEventArgs e)
        {
        }
    }
}

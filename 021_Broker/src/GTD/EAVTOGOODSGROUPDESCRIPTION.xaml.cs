using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Reflection;
using System.Windows.Input;
using System.ComponentModel;
using BrokerDataClasses;
using DevExpress.Xpf.Grid;
using System.Windows.Automation.Peers;
using CommonControl;
using BrokerDataClasses.KTS;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using System.Windows.Automation.Provider;
using System.Windows.Automation;
using System.Windows.Documents;
using System.Windows.Threading;
using BrokerDataClasses.Service.G47Recalc;
using BrokerDataClasses.StatementDT;

namespace Broker.GTD
{
    using StatementDT = BrokerDataClasses.StatementDT.StatementDT;

    /// <summary>
    /// Логика взаимодействия для eAvtoGoodsGroupDescription.xaml
    /// </summary>
    public partial class eAvtoGoodsGroupDescription : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(GoodsGroupDescription), typeof(eAvtoGoodsGroupDescription), new PropertyMetadata(DataSourceChanged));

        public eAvtoGoodsGroupDescription()
        {
            InitializeComponent();
            LoadStateExpanderTnved();

            AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
            SetCharacterCasing();
            DataObject.AddPastingHandler(eRabV, OnPaste);
            eRabVPopup.Opened += async (o, args) =>
            {
                var p = o as System.Windows.Controls.Primitives.Popup;
                await Task.Delay(3000);
                p.IsOpen = false;
            };
            this.Unloaded += delegate
            {
                AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
                if (DataSource == null)
                    return;
                GTDGoody goody = DataSource.MainObject as GTDGoody;
                if (goody == null)
                    return;
                if (!DataSource.List.Any(s => s.EngineVolume_havechanged && s.old_EngineVolume != s.EngineVolume))
                    return;
                BrokerDataClasses.GTD gtd = goody.MainObject as BrokerDataClasses.GTD;
                if (gtd != null && gtd.AutoCalcG47 && MessageBox.Show("Пересчитать 47 графу?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (G47RecalcRouting.UseNewMechanism)
                    {
                        goody.RequestG47Recalc(false);
                    }
                    else
                    {
                        goody.CalcG47Lines(true);
                    }
                }
                if (gtd == null)
                {
                    KTS2 kts2 = goody.MainObject as KTS2;
                    if (kts2 != null && kts2.AutoCalcG47 && MessageBox.Show("Пересчитать 47 графу?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        if (G47RecalcRouting.UseNewMechanism)
                        {
                            goody.RequestG47Recalc(false);
                        }
                        else
                        {
                            goody.CalcG47Lines(true);
                        }
                    }
                }

                foreach (var item in DataSource.List)
                {
                    item.EngineVolume_havechanged = false;
                }
            };
        }

        private void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppData.Properties.PrintProperty.AllowLowerCase))
            {
                SetCharacterCasing();
            }
        }

        private void EG31_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;

        }

        private void SetCharacterCasing()
        {
            CharacterCasing ch = AppData.Properties.PrintProperty.GetCharacterCasing();

            eGoodsDescription.CharacterCasing = ch;
            TextEdit_regNumI.CharacterCasing = ch;

            g_Loaded(eGoodsMark, null);
            eVIN.CharacterCasing = ch;
            eNumberD.CharacterCasing = ch;

            eNumberS.CharacterCasing = ch;

            eNumberKab.CharacterCasing = ch;

            eCardNum.CharacterCasing = ch;
            eGruzpodIzm.CharacterCasing = ch;
            eGoodsName.CharacterCasing = ch;
            eCodeMar.CharacterCasing = ch;
            eNumberK.CharacterCasing = ch;
        }

        public GoodsGroupDescription DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as GoodsGroupDescription;
            }

            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eAvtoGoodsGroupDescription.DataSource не может быть null.");
            if (e.OldValue is GoodsGroupDescription)
                (e.OldValue as GoodsGroupDescription).List.ListChanged -= List_ListChanged;
            eAvtoGoodsGroupDescription ctrl = (eAvtoGoodsGroupDescription)sender;
            if (e.NewValue is GoodsGroupDescription)
            {
                var data = (e.NewValue as GoodsGroupDescription);

                data.List.ListChanged += List_ListChanged;

                Binding dataBinding;

                dataBinding = new Binding("GoodsDescription") { Source = data, Mode = BindingMode.TwoWay };
                ctrl.eGoodsDescription.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, dataBinding);

                ctrl.TextEdit_regNumI.SetBinding(DevExpress.Xpf.Editors.TextEditBase.EditValueProperty, new Binding(nameof(GoodsGroupDescription.IPORegistryNumber)) { Source = data, Mode = BindingMode.TwoWay });
                ctrl.TextEdit_regNumI.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(GoodsGroupDescription.IsNotListGoody_Active)) { Source = data, Mode = BindingMode.OneWay });


                ctrl.grid.ItemsSource = data.List;
                if (data.List.Count == 0)
                {
                    GoodsGroupInformation item = new GoodsGroupInformation(data.MainObject);
                    data.List.Add(item);
                }
                ctrl.grid.View.FocusedRow = data.List[0];

                ctrl.CalcGoodsName();
                ctrl.UpdateGruzMoshnost();
                if (data.MainObject is GTDGoody)
                {
                    GTDGoody goody = (GTDGoody)(data.MainObject);
                    string code;
                    DateTime date;
                    if (goody.MainObject is BrokerDataClasses.GTD)
                    {
                        BrokerDataClasses.GTD gtd = (BrokerDataClasses.GTD)(goody.MainObject);
                        code = goody.g33;
                        date = gtd.DateCalculate;
                    }
                    else if (goody.MainObject is KTS2)
                    {
                        KTS2 kts2 = (KTS2)(goody.MainObject);
                        code = ((KTSGoody2)goody).GoodsTNVEDCode;
                        date = kts2.DateCalculate;
                    }
                    else
                        throw new Exception("Не определен объект MainObject в eGoodsDescription");

                    BrokerDataClasses.Spr.sprTnved tnved = (BrokerDataClasses.Spr.sprTnved)AppData.Dictionarys.GetDictionary(DictionaryNameEnum.sprTnved, date);
                    ctrl.textBlockTnvedDescription.Text = tnved.GetNameByCode10(code);
                    (ctrl.grid.Columns["GoodsName"] as GridColumnBase).Visible = goody.g31.GoodyKindMode == G31GoodyKindMode.G31GoodyManufacturerDecryption;
                    (ctrl.grid.Columns["Manufacturer"] as GridColumnBase).Visible = goody.g31.GoodyKindMode == G31GoodyKindMode.G31GoodyManufacturerDecryption;
                }
                else if (data.MainObject is StatementDTGoody)
                {
                    StatementDTGoody goody = (StatementDTGoody)(data.MainObject);
                    string code;
                    DateTime date;
                    if (goody.MainObject is StatementDT)
                    {
                        StatementDT sdt = (StatementDT)(goody.MainObject);
                        code = goody.g33;
                        date = sdt.DateCalculate;
                    }
                    else
                        throw new Exception("Не определен объект MainObject в eGoodsDescription");

                    BrokerDataClasses.Spr.sprTnved tnved = (BrokerDataClasses.Spr.sprTnved)AppData.Dictionarys.GetDictionary(DictionaryNameEnum.sprTnved, date);
                    ctrl.textBlockTnvedDescription.Text = tnved.GetNameByCode10(code);
                    (ctrl.grid.Columns["GoodsName"] as GridColumnBase).Visible = false;
                    (ctrl.grid.Columns["QuantityName"] as GridColumnBase).Visible = false;
                    (ctrl.grid.Columns["Manufacturer"] as GridColumnBase).Visible = false;
                }
            }
            else
                throw new Exception("eGoodsGroupDescription.DataSource не поддерживает типданных \"" + e.NewValue.GetType().FullName + "\"");

        }

        private static void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
            {
                eAvtoGoodsGroupDescription ctrl = sender as eAvtoGoodsGroupDescription;
                if (ctrl != null)
                {
                    ctrl.DoUpdateComboBoxes();
                    ctrl.CalcGoodsName();
                }
            }

        }

        private static void UpdateComboBox(ComboBox combo, string property, GoodsGroupDescription data)
        {
            combo.Items.Clear();
            for (int i = 0; i < data.List.Count; i++)
            {
                PropertyInfo prop = data.List[i].GetType().GetProperty(property);
                if (prop == null)
                {
                    throw new Exception("Не найдено свойство \"" + property + "\"");
                }
                string value = prop.GetValue(data.List[i], null) as string;
                if (!string.IsNullOrEmpty(value) && value.Trim() != "")
                {
                    value = value.Trim();
                    bool noContains = false;
                    for (int j = 0; j < combo.Items.Count; j++)
                    {
                        string itemValue = combo.Items[j].ToString();
                        if (itemValue != null && itemValue.ToUpper() == value.ToUpper())
                        {
                            noContains = true;
                            break;
                        }
                    }
                    if (!noContains)
                    {
                        combo.Items.Add(value);
                    }
                }
            }
        }

        private void g_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cCombo = eGoodsMark;

            TextBox textBox = cCombo.Template.FindName("PART_EditableTextBox", cCombo) as TextBox;
            if (textBox != null)
            {
                textBox.CharacterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();
            }
        }

        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && sender == eCodeMar)
            {

                BrokerDataClasses.Spr.sprTransportMarks mark = AppData.Dictionarys.GetDictionary(GlobalDictionaryNameEnum.sprTransportMarks) as BrokerDataClasses.Spr.sprTransportMarks;
                if (mark != null)
                {
                    BrokerDataClasses.Spr.sprTransportMarksRec rec = mark.GetMarkCodeByCode((sender as DevExpress.Xpf.Editors.TextEdit).Text);
                    if (rec != null)
                    {
                        if (view.FocusedRow != null)
                        {
                            (view.FocusedRow as Sector.Core.SaveObject).Assign(rec);
                        }
                    }
                    else
                    {
                        if (view.FocusedRow != null)
                        {
                            AppData.Dictionarys.GetDictionary(GlobalDictionaryNameEnum.sprTransportMarks).Exec(view.FocusedRow, null);
                        }
                    }
                }
            }
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
                {
                    Utils.RefreshBinding(sender);
                    (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = grid.View.FocusedRow as GoodsGroupInformation;
            if (row != null && string.IsNullOrEmpty(row.GoodsName) && string.IsNullOrEmpty(row.DateVypAutoStr) && string.IsNullOrEmpty(row.Dimensions) && string.IsNullOrEmpty(row.EngineId) && string.IsNullOrEmpty(row.EngineVolume) && string.IsNullOrEmpty(row.GoodsMark) && string.IsNullOrEmpty(row.GoodsMarking) && string.IsNullOrEmpty(row.GoodsModel) && string.IsNullOrEmpty(row.GoodsSort) && string.IsNullOrEmpty(row.GoodsStandard) && string.IsNullOrEmpty(row.Manufacturer) && string.IsNullOrEmpty(row.MarkCode) && row.Power == 0 && string.IsNullOrEmpty(row.VIN))
            {
                DataSource.List.Remove(row);
            }
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (this.Tag as LayerManager).LastLayerTypeName = "";
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        private void DoUpdateComboBoxes()
        {
            UpdateComboBox(eGoodsMark, "GoodsModel", DataSource);
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation _new = new GoodsGroupInformation(DataSource.MainObject) { EngineVolume_havechanged = true };
            var gtdGoody = ((DataSource)?.MainObject as GTDGoody);
            var b = (gtdGoody != null && gtdGoody.g31.GoodyKindMode == G31GoodyKindMode.G31GoodyManufacturerDecryption);
            if (b)
            {
                if (chkCopyPrecedingName.IsChecked == true)
                {
                    if (DataSource.List.Count > 0)
                    {
                        _new.GoodsName = DataSource.List[DataSource.List.Count - 1].GoodsName;
                    }
                }
            }
            DataSource.List.Add(_new);

            grid.View.FocusedRow = _new;
            if (b)
            {
                if (chkCopyPrecedingName.IsChecked != true)
                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eGoodsName_);
            }
            else
            {
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eGoodsMark);
            }
            DoUpdateComboBoxes();
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {

            GoodsGroupInformation selectedRow = grid.GetFocusedRow() as GoodsGroupInformation;
            if (selectedRow == null)
            {

                System.Windows.MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult res = System.Windows.MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                DataSource.List.Remove(selectedRow);
                if (DataSource.List.Count == 0)
                {
                    DataSource.List.Add(new GoodsGroupInformation((Sector.Core.SaveObject)null));
                    view.FocusedRow = DataSource.List[0];
                }

                DoUpdateComboBoxes();
                CalcGoodsName();
            }
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation selectedRow = grid.GetFocusedRow() as GoodsGroupInformation;

            if (DataSource.List.Count > 0)
            {
                MessageBoxResult res = System.Windows.MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new GoodsGroupInformation((Sector.Core.SaveObject)null));
                    view.FocusedRow = DataSource.List[0];
                    DoUpdateComboBoxes();
                }
            }
        }

        private void eGoodsYahre_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
                e.Handled = true;
        }

        private void eRabV_TextInput(object sender, TextCompositionEventArgs e)
        {

        }

        private void eRabV_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text != null && e.Text.Length > 0 && !char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }

        }

        private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateGruzMoshnost();
        }

        private void UpdateGruzMoshnost()
        {
            GoodsGroupInformation row = grid.GetFocusedRow() as GoodsGroupInformation;
            if (row == null)
            {
                return;
            }
            rbGruz.Checked -= rbGruzMoshnost_Checked;
            rbMoshnost.Checked -= rbGruzMoshnost_Checked;
            rbMoshnost.IsChecked = row.IsPower;
            rbGruz.IsChecked = !row.IsPower;
            rbGruz.Checked += rbGruzMoshnost_Checked;
            rbMoshnost.Checked += rbGruzMoshnost_Checked;
        }

        private void rbGruzMoshnost_Checked(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = grid.GetFocusedRow() as GoodsGroupInformation;
            if (row == null)
            {
                return;
            }

            row.IsPower = rbMoshnost.IsChecked == true;
        }
        private void expanderDescriptionTnved_Expanded(object sender, RoutedEventArgs e)
        {
            SaveStateExpanderTnved();
        }

        private void expanderDescriptionTnved_Collapsed(object sender, RoutedEventArgs e)
        {
            SaveStateExpanderTnved();
        }
        private void SaveStateExpanderTnved()
        {
            PropertiesData.SetValue(Property._PropertiesEnum.G31ExpandDescriptionTnved, this.expanderDescriptionTnved.IsExpanded);
            PropertiesData.Save();
        }
        private void LoadStateExpanderTnved()
        {
            this.expanderDescriptionTnved.Expanded -= expanderDescriptionTnved_Expanded;
            this.expanderDescriptionTnved.Collapsed -= expanderDescriptionTnved_Collapsed;
            this.expanderDescriptionTnved.IsExpanded = AppData.Properties.G31Property.G31ExpandDescriptionTnved;
            this.expanderDescriptionTnved.Expanded += expanderDescriptionTnved_Expanded;
            this.expanderDescriptionTnved.Collapsed += expanderDescriptionTnved_Collapsed;
        }

        private void linkMarkCode_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                AppData.Dictionarys.GetDictionary(GlobalDictionaryNameEnum.sprTransportMarks).Exec(view.FocusedRow, null);
                bAdd.Focus();
            }
        }

        private void TNVEDNAME_copy_menuclick(object sender, RoutedEventArgs e)
        {
            RichTextBox rtb = this.textBlockTnvedDescription;
            if (rtb != null && rtb.Document != null)
            {
                rtb.SelectAll();
                rtb.Copy();
            }
        }

        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = grid.GetFocusedRow() as GoodsGroupInformation;
            if (row == null)
            {
                return;
            }
            int i = DataSource.List.IndexOf(row);
            if (i > 0)
            {
                DataSource.List[i] = DataSource.List[i - 1];
                DataSource.List[i - 1] = row;
                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[i - 1];
            }
        }

        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            GoodsGroupInformation row = grid.GetFocusedRow() as GoodsGroupInformation;
            if (row == null)
            {
                return;
            }

            int i = DataSource.List.IndexOf(row);
            if (i < DataSource.List.Count - 1)
            {
                DataSource.List[i] = DataSource.List[i + 1];
                DataSource.List[i + 1] = row;
                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[i + 1];
            }
        }

        private void cbGoodsName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var goods = view.FocusedRow as BrokerDataClasses.GoodsGroupInformation;
            var itemSelected = cbGoodsName.SelectedItem as ComboBoxItem;
            if (itemSelected != null && goods != null)
            {
                goods.GoodsName = itemSelected.Content as string;
            }
        }

        private void CalcGoodsName()
        {
            cbGoodsName.Items.Clear();
            for (int i = 0; i < DataSource.List.Count; i++)
            {
                if (!string.IsNullOrEmpty(DataSource.List[i].GoodsName))
                {
                    bool noContains = false;
                    for (int j = 0; j < cbGoodsName.Items.Count; j++)
                    {
                        var item = cbGoodsName.Items[j] as ComboBoxItem;
                        string itemContent = item.Content as string;
                        if (DataSource.List[i].GoodsName == itemContent)
                        {
                            noContains = true;
                            break;
                        }
                    }
                    if (!noContains)
                    {
                        var item = new ComboBoxItem();
                        item.Content = DataSource.List[i].GoodsName;
                        cbGoodsName.Items.Add(item);
                    }
                }
            }
        }

        private void eRabV_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            string txt = (string)e.DataObject.GetData(DataFormats.UnicodeText);
            if (txt == null)
                return;
            DataObject d = new DataObject();
            if (txt.Any(c => !char.IsDigit(c) && !object.Equals(c, '.')))
            {
                if (eRabVPopup.IsOpen)
                {
                    d.SetData(DataFormats.Text, "");
                    e.DataObject = d;
                    return;
                }
                else
                {
                    eRabVPopup.IsOpen = true;
                    d.SetData(DataFormats.Text, "");
                    e.DataObject = d;
                    return;
                }
            }
            d.SetData(DataFormats.Text, txt);
            e.DataObject = d;
        }

        private void pnlManufacturer_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void ManufacturerChange_hypclick(object sender, RoutedEventArgs e)
        {
            var selected = view.SelectedRows[0];
            var goody = selected as GoodsGroupInformation;
            if (goody != null)
            {
                G31_1_Manufavturer_change_win twin = new G31_1_Manufavturer_change_win();
                twin.TextEdit_old.Text = goody.Manufacturer;
                twin.TextEdit_new.Text = goody.Manufacturer;
                twin.ShowDialog();
                if (twin.DialogResult == true
                    && !string.IsNullOrEmpty(twin.TextEdit_new.Text)
                    && goody.Manufacturer != twin.TextEdit_new.Text)
                {
                    var gtd = DataSource.MainObject.MainObject as BrokerDataClasses.GTD;
                    if (gtd != null)
                    {
                        var findGoodyGroupInfos = gtd.Goodys.SelectMany(s => s.g31.GoodsGroupDescription.List).Where(s => s.Manufacturer == twin.TextEdit_old.Text);
                        foreach (var f in findGoodyGroupInfos)
                        {
                            f.Manufacturer = twin.TextEdit_new.Text;
                        }
                    }
                }
            }
        }

        private void eGoodsName_GotFocus_1(object sender, RoutedEventArgs e)
        {
            ComboBoxAutomationPeer cbap = new ComboBoxAutomationPeer((sender as ComboBox));
            List<AutomationPeer> collection = cbap.GetChildren();
            if (collection != null && collection.Count == 1 && collection[0] is TextBoxAutomationPeer)
            {
                ((collection[0] as TextBoxAutomationPeer).Owner as TextBox).MaxLength = 150;
            }
            UpdateComboBoxManufacturer();
        }
        private void UpdateComboBoxManufacturer()
        {
            ComboBox cCombo = eManufacturer;
            TextBox textBox = cCombo.Template.FindName("PART_EditableTextBox", cCombo) as TextBox;
            if (textBox != null)
            {
                textBox.CharacterCasing = AppData.Properties.PrintProperty.GetCharacterCasing();
            }
            eManufacturer.Items.Clear();
            var g = DataSource?.MainObject as GTDGoody;
            if (g == null)
            {
                return;
            }
            var gtd = g.MainObject as BrokerDataClasses.GTD;
            if (gtd == null)
            {
                return;
            }
            List<string> l = new List<string>();
            foreach (GTDGoody item in gtd.Goodys)
            {
                foreach (var item2 in item.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(item2.Manufacturer))
                        l.Add(item2.Manufacturer.Trim());
                }
            }
            foreach (GTDGoody item in gtd.ListGoodys)
            {
                foreach (var item2 in item.g31.GoodsGroupDescription.List)
                {
                    if (!string.IsNullOrEmpty(item2.Manufacturer))
                        l.Add(item2.Manufacturer.Trim());
                }
            }
            foreach (var item in l.Distinct())
            {
                if (!string.IsNullOrEmpty(item))
                    eManufacturer.Items.Add(item);
            }
        }
    }
}

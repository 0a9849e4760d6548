/*
 * Code-behind for a WPF dialog that edits sprParticipantsVEDRec records in a DevExpress grid, with
 * detail editors and a second grid of filial records from dictionary 21. fDict.IsRussian() drives
 * most choices: the grid filter, which columns are shown, the CountryProgram written into each
 * record's ITN, and which of CheckRow's validation branches runs. The DataSource setter binds the
 * list, and value_ListChanged then validates each changed row through CheckRow and saves it. Focus
 * changes and record PropertyChanged events re-sync the radio buttons, the filial filter and the
 * identity-card options. Adding a row enters an edit state (btnSave shown, grid disabled) that
 * btnSave_Click ends only after CheckRow passes.
 */
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using CommonControl;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Sector.Core;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using UserControl = System.Windows.Controls.UserControl;

namespace Broker.SprDlg
{
    using GTD = BrokerDataClasses.GTD;

    public partial class DlgParticipantsVED
    {
        /// <summary>
        /// Registered in the static constructor with type sprParticipantsVEDRec. It is separate
        /// from the overridden DataSource property below, which reads and writes grid.ItemsSource
        /// and never sets this dependency property.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Set only by the dictionary constructor, so every member that calls fDict.IsRussian() or
        /// reads fDict.List needs that constructor.
        /// </summary>
        private readonly sprParticipantsVED fDict;
        /// <summary>
        /// Static, so it is shared by every instance: DataSourceChnaged stores the sender here, and
        /// the static data_PropertyChanged forwards record changes to whichever instance last had
        /// its DataSource property changed.
        /// </summary>
        private static DlgParticipantsVED fThis;

        /// <summary>
        /// Assigned in gridFilials_Loaded. While it is null, GetCurrID returns -1, so
        /// LinkGridFilials does nothing before the filial grid has loaded.
        /// </summary>
        private GridControl gridFilials;
        private bool fIsModal;
        /// <summary>
        /// Assigned in viewFilials_Loaded; the filial add, edit and delete handlers read its
        /// FocusedRow.
        /// </summary>
        private TableView viewFilials;
        /// <summary>
        /// Set once by DetectIdentityCardContext during construction. It chooses which address
        /// editor is visible and feeds the UseEECIdentityDoc decision.
        /// </summary>
        private bool IsParentResolutionTwo;
        /// <summary>
        /// Becomes true when a changed row fails validation outside edit state, which makes
        /// view_FocusedRowChanged mark its event handled. It is reset after the next successful
        /// save in value_ListChanged.
        /// </summary>
        private bool waswerr = false;

        #region .ctor

        /// <summary>
        /// Runs only the identity-card and address setup; fDict stays null here.
        /// </summary>
        public DlgParticipantsVED()
        {
            InitializeComponent();

            // Must come before the two Apply calls, because both read IsParentResolutionTwo, which
            // this call sets.
            DetectIdentityCardContext();
            ApplyIdentityCardOptions();
            ApplyAddressOptions();
            SetupIdentityCardTip();
        }

        /// <summary>
        /// Main constructor: stores the dictionary, then configures editors and filial columns
        /// according to fDict.IsRussian().
        /// </summary>
        public DlgParticipantsVED(BaseDictionary aDict)
            : base(aDict)
        {
            InitializeComponent();
            
            fDict = (sprParticipantsVED)aDict;
            
            // Runs before Keyboard.Focus(eName) below, so FindParentUserControl starts from
            // whatever element had keyboard focus when the dialog was created.
            DetectIdentityCardContext();
            ApplyIdentityCardOptions();
            ApplyAddressOptions();
            SetupIdentityCardTip();

            // Both dates are cleared to DateTime.MinValue by UpdateDeclarant, so that value is
            // declared as the editors' null value.
            eCertificateDate.NullValue = DateTime.MinValue;
            eContractDate.NullValue = DateTime.MinValue;

            eLangName1.ItemsSource = AppData.Dictionarys.GetDictionary(26, new object[] { 1 }).List;

            System.Windows.Input.Keyboard.Focus(eName);

            // The handler accepts every value; RNN checks happen in CheckRow, which writes
            // RnnErrorText instead. The subscription is removed in BaseDictWindow_Unloaded.
            eITN1.eRNN.Validate += this.eRNN_Validate;
            eITN1.RnnAsLink = false;

            view.ShowFilterPanelMode = ShowFilterPanelMode.Never;

            // The filial grid shows BIN/RNN columns in one mode and OGRN/INN/KPP in the other; the
            // main grid's columns are switched the same way in the DataSource setter.
            if (fDict.IsRussian())
            {
                clmFilialBIN.Visible = false; //скрывает колоноку в DevEpress гриде
                clmFilialRNN.Visible = false;
                clmFilialOGRN.Visible = true;
                clmFilialINN.Visible = true;
                clmFilialKPP.Visible = true;
            }
            else
            {
                clmFilialBIN.Visible = true;
                clmFilialRNN.Visible = true;
                clmFilialOGRN.Visible = false;
                clmFilialINN.Visible = false;
                clmFilialKPP.Visible = false;
            }

        }//eof .ctor

        #endregion .ctor

        /// <summary>
        /// Walks up from the keyboard-focused element, not from this dialog, and returns the first
        /// UserControl it meets, which may be the focused element itself. It returns null when
        /// nothing has focus or no ancestor is a UserControl.
        /// </summary>
        private UserControl FindParentUserControl()
        {
            System.Windows.DependencyObject current = System.Windows.Input.Keyboard.FocusedElement as System.Windows.DependencyObject;
            while (current != null)
            {
                var uc = current as UserControl;
                if (uc != null)
                    return uc;

                current = GetParentSafe(current);
            }
            return null;
        }

        /// <summary>
        /// Picks the parent lookup that suits the node type; a null result ends the walk in
        /// FindParentUserControl.
        /// </summary>
        private DependencyObject GetParentSafe(DependencyObject obj)
        {
            if (obj == null)
                return null;

            // 1. Если это контент-элемент (Paragraph, TextBlock и т.д.)
            var fce = obj as FrameworkContentElement;
            if (fce != null)
                return fce.Parent;

            // 2. Если это Visual или Visual3D — используем VisualTreeHelper
            if (obj is Visual || obj is Visual3D)
            {
                try
                {
                    return VisualTreeHelper.GetParent(obj);
                }
                catch (InvalidOperationException)
                {
                    // Обрабатываем отключённые элементы (Disconnected)
                    return LogicalTreeHelper.GetParent(obj);
                }
            }

            // 3. Для остальных случаев (например Data, Model)
            return LogicalTreeHelper.GetParent(obj);
        }


        /// <summary>
        /// Reads a public DataSource property by reflection from the focused UserControl found
        /// above. If that value is a SaveObject whose parent GTD exists, the flag becomes
        /// Resolution == 2. Any missing link, or any exception, leaves the flag false.
        /// </summary>
        private void DetectIdentityCardContext()
        {
            try
            {
                // 1) Ищем ближайший UserControl в логическом дереве (по фокусу)
                var uc = this.FindParentUserControl();
                if (uc != null)
                {
                    Type t = uc.GetType();
                    PropertyInfo prop = t.GetProperty("DataSource");
                    if (prop != null)
                    {
                        object value = prop.GetValue(uc);
                        if (value is SaveObject so)
                        {
                            GTD parentGtd = so.GetParentObject<GTD>();
                            if (parentGtd != null)
                            {
                                this.IsParentResolutionTwo = parentGtd.Resolution == 2;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Если что-то пошло не так, оставляем false
            }


        }

        /// <summary>
        /// isSprView is true when the dialog is not modal. UseEECIdentityDoc needs a focused
        /// participant with IsFiz plus either a Resolution 2 parent or view mode. Example: modal
        /// dialog, IsFiz record, parent Resolution 1 gives false; the same record in a non-modal
        /// dialog gives true.
        /// </summary>
        private void ApplyIdentityCardOptions()
        {
            if (this.eIdentityCard123 == null)
                return;

            // IsModal is still false while the constructor runs, so the first call treats the
            // dialog as a view until the IsModal setter calls this again.
            bool isSprView = !IsModal;
            BrokerDataClasses.Spr.sprParticipantsVEDRec participant = GetFocusedParticipant();
            bool isFiz = participant != null && participant.IsFiz;

            this.eIdentityCard123.IsSprView = isSprView;
             
            this.eIdentityCard123.UseEECIdentityDoc = isFiz && (IsParentResolutionTwo || isSprView);
             
            // Rerun here because the tip's visibility depends on the IsSprView value just
            // assigned.
            SetupIdentityCardTip();
        }

        /// <summary>
        /// Exactly one of the two address editors is visible: eAddressR2 for a Resolution 2 parent,
        /// eAddress1 otherwise.
        /// </summary>
        private void ApplyAddressOptions()
        {
            if (this.IsParentResolutionTwo)
            {
                eAddress1.Visibility = Visibility.Collapsed;
                eAddressR2.Visibility = Visibility.Visible;
            }
            else
            {
                eAddress1.Visibility = Visibility.Visible;
                eAddressR2.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Called from the constructor and from every ApplyIdentityCardOptions call, so the handler
        /// is removed and re-added to keep a single subscription.
        /// </summary>
        private void SetupIdentityCardTip()
        {
            if (this.vTipIdentity == null)
                return;

            // гарантированно снимаем старого подписчика (если он был)
            this.vTipIdentity.CloseTip -= this.vTipIdentity_CloseTip;
            // и подписываем заново
            this.vTipIdentity.CloseTip += this.vTipIdentity_CloseTip;

            // All four conditions must hold; with no focused participant the last term is false
            // and the tip is collapsed.
            bool shouldShow =
                AppData.Properties.TipsProperty.IsDlgParticipantsVEDIdentityCardTipVisible &&
                this.eIdentityCard123 != null &&
                this.eIdentityCard123.IsSprView &&
                (GetFocusedParticipant()?.IsFiz ?? false);

            this.vTipIdentity.Visibility = shouldShow
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        /// Accepts any RNN at editor level; uniqueness and length are checked in CheckRow.
        /// </summary>
        private void eRNN_Validate(object sender, ValidationEventArgs e)
        {
            e.IsValid = true;
        }

        #region DependencyProperties

        /// <summary>
        /// Registers DataSourceProperty with DataSourceChnaged as its change callback.
        /// </summary>
        static DlgParticipantsVED()
        {
            // регистрация свойства
            var metadata = new PropertyMetadata(DataSourceChnaged);
            DataSourceProperty = DependencyProperty.Register("DataSource",
                typeof(sprParticipantsVEDRec), typeof(DlgParticipantsVED), metadata);
        }

        /// <summary>
        /// fThis is updated before the checks, so even a rejected value retargets
        /// data_PropertyChanged. A null value or any type other than sprParticipantsVEDRec throws.
        /// Otherwise the PropertyChanged subscription moves from the old record to the new one, so
        /// only the current record drives updates.
        /// </summary>
        private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            fThis = (DlgParticipantsVED)sender;
            if (e.NewValue == null)
                throw new Exception("DlgParticipantsVED.DataSource не может быть null.");

            if (e.NewValue is sprParticipantsVEDRec)
            {
                var myThis = (DlgParticipantsVED)sender;
                var newData = (sprParticipantsVEDRec)e.NewValue;
                if (e.OldValue is sprParticipantsVEDRec)
                {
                    ((sprParticipantsVEDRec)e.OldValue).PropertyChanged -= data_PropertyChanged;
                }

                newData.PropertyChanged += data_PropertyChanged;
            }
            else
                throw new Exception("DlgParticipantsVED.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Any property change on the bound record re-syncs the radio buttons, the filial filter
        /// and the identity-card options of the instance held in fThis.
        /// </summary>
        static void data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DlgParticipantsVED myThis = fThis;
            myThis.LinkIsFiz();
            myThis.LinkGridFilials();
            myThis.ApplyIdentityCardOptions();
        }

        /// <summary>
        /// The getter returns grid.ItemsSource as IBindingList, or null if the source is not one.
        /// The setter binds the list, filters and retypes it by mode, hooks ListChanged, and may
        /// start a new record.
        /// </summary>
        public override IBindingList DataSource
        {
            get
            {
                return grid.ItemsSource as IBindingList;
            }
            set
            {
                grid.ItemsSource = value;

                if (fDict.IsRussian())
                {
                    // The filter hides records of the other mode, but the loop below still sets
                    // CountryProgram on every record in the passed list, hidden ones included.
                    grid.FilterString = "[IsRussian]=true";
                    foreach (sprParticipantsVEDRec r in value)
                        r.ITN.CountryProgram = CountryProgram.Russian;

                    clmINN.Visible = false;
                    clmKPP.Visible = false;
                    clmOKATO.Visible = false;
                    clmCOATO.Visible = false;
                    clmRuOGRN.Visible = true;
                    clmRuINN.Visible = true;
                    clmRuKPP.Visible = true;
                }
                else
                {
                    grid.FilterString = "[IsRussian]=false";
                    foreach (sprParticipantsVEDRec r in value)
                        r.ITN.CountryProgram = CountryProgram.Kazah;
                    clmINN.Visible = true;
                    clmKPP.Visible = true;
                    clmOKATO.Visible = true;
                    clmCOATO.Visible = true;
                    clmRuOGRN.Visible = false;
                    clmRuINN.Visible = false;
                    clmRuKPP.Visible = false;
                }
                // value_ListChanged validates and saves each edited row; BaseDictWindow_Unloaded
                // removes this subscription.
                if (value != null)
                    value.ListChanged += this.value_ListChanged;
                // In modal mode, when fDict.List has no record of the current mode, a blank record
                // is started at once. Example: a Russian dictionary whose list holds only
                // non-Russian records leaves result false, so bAdd_Click runs and the setter
                // returns.
                if (this.IsModal)
                {
                    if (this.fDict.IsRussian())
                    {
                        bool result = false;
                        foreach (sprParticipantsVEDRec r in this.fDict.List)
                        {
                            if (r.IsRussian)
                            {
                                result = true;
                                break;
                            }
                        }
                        if (!result)
                        {
                            this.bAdd_Click(null, null);
                            return;
                        }
                    }
                    else
                    {
                        bool result = false;
                        foreach (sprParticipantsVEDRec r in fDict.List)
                        {
                            if (!r.IsRussian)
                            {
                                result = true;
                                break;
                            }
                        }
                        if (!result)
                        {
                            this.bAdd_Click(null, null);
                            return;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Returns true for an empty RNN and for ID -1. Otherwise it scans dictionary 20, reading
        /// RNN and ID by reflection, and returns false if another record has the same RNN. Example:
        /// RNN shared by IDs 5 and 7, checked for ID 5, gives false; if only ID 5 has it, true.
        /// </summary>
        private bool IsRnnUnique(string rnn, int ID)
        {
            if (string.IsNullOrEmpty(rnn))
                return true;
            if (ID == -1)//не провалидируется новая запись, так как ее ID = -1;
                return true;

            BaseDictionary dict = AppData.Dictionarys.GetDictionary(20);
            IBindingList list = dict.List;
            foreach (object obj in list)
            {
                Type t = obj.GetType();
                if (((string)t.GetProperty("RNN").GetValue(obj, null) == rnn) && ((int)t.GetProperty("ID").GetValue(obj, null) != ID))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same scan as IsRnnUnique, but compares the RuINN property.
        /// </summary>
        private bool IsInnUnique(string inn, int ID)
        {
            if (string.IsNullOrEmpty(inn))
                return true;
            if (ID == -1)//не провалидируется новая запись, так как ее ID = -1;
                return true;

            BaseDictionary dict = AppData.Dictionarys.GetDictionary(20);
            IBindingList list = dict.List;
            foreach (object obj in list)
            {
                Type t = obj.GetType();
                if (((string)t.GetProperty("RuINN").GetValue(obj, null) == inn) && ((int)t.GetProperty("ID").GetValue(obj, null) != ID))
                    return false;
            }
            return true;
        }
        #endregion DependencyProperties

        /// <summary>
        /// Edit state is read from btnSave's visibility, which the add paths set. Only ItemChanged
        /// is handled, so the ItemAdded raised when a new row is added is ignored. A passing row is
        /// saved through BeginSave/Save/EndSave. A failing row shows messages and regains focus
        /// only outside edit state; in edit state it waits for btnSave_Click.
        /// </summary>
        void value_ListChanged(object sender, ListChangedEventArgs e)
        {
            bool inEditState = this.btnSave.Visibility == Visibility.Visible;
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                sprParticipantsVEDRec row = this.DataSource[e.NewIndex] as sprParticipantsVEDRec;
                // showErrors is the opposite of the edit state, so message boxes appear only when
                // an existing row is being edited in place.
                if (CheckRow(row, !inEditState))
                {
                    waswerr = false;
                    ((BaseDictionaryRecord)this.DataSource[e.NewIndex]).BeginSave();
                    ((BaseDictionaryRecord)this.DataSource[e.NewIndex]).Save();
                    ((BaseDictionaryRecord)this.DataSource[e.NewIndex]).EndSave();
                }
                else if (!inEditState)
                {
                    waswerr = true;
                    SelectedRow = row;
                }
            }
        }

        /// <summary>
        /// Reads the focused row from the grid and writes through the view; either may be null.
        /// </summary>
        public override object SelectedRow
        {
            get
            {
                return grid.GetFocusedRow();
            }
            set
            {
                view.FocusedRow = value;
            }
        }

        /// <summary>
        /// Hidden, not Collapsed, keeps the OK button's layout space in non-modal mode. The
        /// identity options are re-applied because their view flag is derived from this value.
        /// </summary>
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
                }
                else
                {
                    bOK.Visibility = Visibility.Hidden;
                    bCancel.Content = "Закрыть";
                }

                ApplyIdentityCardOptions();
            }
        }

        /// <summary>
        /// A null row passes. Checks run in order: the name first, then RuINN (non-empty, length 10
        /// or 12, unique) in Russian mode, or RNN otherwise. The first failure returns false, and
        /// only the uniqueness failures and the INN checks show message boxes, and only when
        /// showErrors is set. Success clears RnnErrorText.
        /// </summary>
        private bool CheckRow(sprParticipantsVEDRec row, bool showErrors = false)
        {
            if (row == null)
                return true;
            if (string.IsNullOrEmpty(row.Name))
            {
                if (showErrors)
                {
                    System.Windows.MessageBox.Show("Наименование пусто!", "Внимание", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    eName.Focus();
                }
                return false;
            }
            if (fDict.IsRussian())
            {
                if (string.IsNullOrEmpty(row.RuINN))
                {
                    if (showErrors)
                    {
                        System.Windows.MessageBox.Show("ИНН пусто!", "Внимание", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        eITN1.Focus();
                    }
                    return false;
                }
                if (row.RuINN.Length != 10 && row.RuINN.Length != 12)
                {
                    if (showErrors)
                    {
                        System.Windows.MessageBox.Show("ИНН не валидный!", "Внимание", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        eITN1.Focus();
                    }
                    return false;
                }
                if (!IsInnUnique(row.RuINN, row.ID))
                {
                    if (showErrors)
                    {
                        System.Windows.MessageBox.Show("ИНН не уникальный!", "Внимание", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        eITN1.Focus();
                    }
                    return false;
                }
            }
            else
            {
                // These two RNN branches set RnnErrorText and focus eITN1 whatever showErrors is,
                // and return IsBiNinsteadOfRnn. In the first branch that flag is false, so it
                // returns false. In the second, a 5-character RNN returns false when the flag is
                // false and true when it is set, leaving the error text in place.
                if (string.IsNullOrEmpty(row.RNN) && !row.ITN.IsBiNinsteadOfRnn)
                {
                    row.ITN.RnnErrorText = " - не может быть пусто!";
                    eITN1.Focus();
                    return row.ITN.IsBiNinsteadOfRnn;
                }
                // Only lengths below 12 fail here; an RNN of 12 or more characters passes on to
                // the uniqueness check.
                if (row.RNN != null && row.RNN.Length < 12)
                {
                    row.ITN.RnnErrorText = " - длинна должна быть 12 символов";
                    eITN1.Focus();
                    return row.ITN.IsBiNinsteadOfRnn;
                }
                if (row.RNN != null && !IsRnnUnique(row.RNN, row.ID))
                {
                    row.ITN.RnnErrorText = " - не уникальный: такой РНН уже есть в справочнике";
                    if (showErrors)
                    {
                        System.Windows.MessageBox.Show("РНН не уникальный!", "Внимание", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        eITN1.Focus();
                    }
                    return false;
                }
            }
            row.ITN.RnnErrorText = string.Empty;
            return true;
        }
        /// <summary>
        /// A focused row is required. OkClicked is raised before Close, so listeners get it while
        /// the window is still open.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedRow == null)
            {
                System.Windows.MessageBox.Show("Выберите запись!", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }
            CheckRow(SelectedRow as sprParticipantsVEDRec);
            OnOkClicked(EventArgs.Empty);
            Close();
        }

        /// <summary>
        /// Close raises BaseDictWindow_Closing, which can cancel; DoNeedClosing runs after Close
        /// returns in either case.
        /// </summary>
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            DoNeedClosing();
        }

        /// <summary>
        /// The null-conditional guards calls made before the grid field is set; a non-participant
        /// row also yields null.
        /// </summary>
        private sprParticipantsVEDRec GetFocusedParticipant()
        {
            return grid?.GetFocusedRow() as sprParticipantsVEDRec;
        }

        /// <summary>
        /// The rbOrg handlers are detached while the radio buttons are set from the record, so this
        /// programmatic change does not run rbOrg_Checked with its prompt and data deletion. They
        /// are reattached afterwards.
        /// </summary>
        private void LinkIsFiz()
        {
            rbOrg.Checked -= this.rbOrg_Checked;
            rbOrg.Unchecked -= this.rbOrg_Checked;

            sprParticipantsVEDRec rec = grid.GetFocusedRow() as sprParticipantsVEDRec;
            if (rec != null && rbFiz != null && rbOrg != null)
            {
                rbFiz.IsChecked = rec.IsFiz;
                rbOrg.IsChecked = !rec.IsFiz;
                Redraw();
            }

            rbOrg.Checked += this.rbOrg_Checked;
            rbOrg.Unchecked += this.rbOrg_Checked;
        }

        /// <summary>
        /// waswerr marks the event handled after a failed in-place edit. The detail editors are
        /// enabled only while a row is focused. Then radio buttons, filial filter, the two
        /// checkboxes and the identity options are synced to the new row.
        /// </summary>
        private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (waswerr)
                e.Handled = true;
            var tmp = SelectedRow == null;
            this.eITN1.IsEnabled = !tmp;
            this.eAddress1.IsEnabled = !tmp;
            this.eIdentityCard123.IsEnabled = !tmp;
            this.eCertificateDate.IsEnabled = !tmp;
            this.eCertificateName.IsEnabled = !tmp;
            this.eCertificateNumber.IsEnabled = !tmp;
            this.eProtectedLabelCode.IsEnabled = !tmp;
            this.eContractDate.IsEnabled = !tmp;
            this.eContractNumber.IsEnabled = !tmp;
            this.eCurrencyAccount.IsEnabled = !tmp;
            this.eCurrencyBankAddress.IsEnabled = !tmp;
            this.eCurrencyBankBIN.IsEnabled = !tmp;
            this.eCurrencyBankName.IsEnabled = !tmp;
            this.eKrName.IsEnabled = !tmp;
            this.eLangName1.IsEnabled = !tmp;
            LinkIsFiz();
            LinkGridFilials();

            sprParticipantsVEDRec rec = grid.GetFocusedRow() as sprParticipantsVEDRec;
            if (rec != null)
            {
                chkSvidet.IsChecked = rec.IsSvidet;
                chkDogovor.IsChecked = !rec.IsSvidet;
                // UpdateDeclarant also writes empty values into whichever group (contract or
                // certificate) the record's IsSvidet does not select.
                UpdateDeclarant(rec);
            }

            ApplyIdentityCardOptions();
        }

        /// <summary>
        /// Returns -1 when there is no grid, no focused participant, or the filial grid has not
        /// loaded. LinkGridFilials treats -1 as no selection, while HasInternalData and
        /// DeleteInternalData compare OrgID to it directly.
        /// </summary>
        private int GetCurrID()
        {
            if (grid != null)
            {
                sprParticipantsVEDRec r = grid.GetFocusedRow() as sprParticipantsVEDRec;
                if (r != null && gridFilials != null)
                {
                    return r.ID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Filters the filial grid to the focused participant and sets the mode's CountryProgram on
        /// that participant's filials in FullList. Example: participant ID 42 gives FilterString
        /// "[OrgID]=42" and updates only records with OrgID 42.
        /// </summary>
        private void LinkGridFilials()
        {
            int id = GetCurrID();
            if (id != -1)
            {
                gridFilials.FilterString = "[OrgID]=" + id.ToString();
                BindingList<sprFilialRec> items = ((sprFilials)AppData.Dictionarys.GetDictionary(21)).FullList;
                if (fDict.IsRussian())
                {
                    foreach (sprFilialRec r in items)
                    {
                        if (r.OrgID == id)
                        {
                            r.ITN.CountryProgram = CountryProgram.Russian;
                        }
                    }
                }
                else
                {
                    foreach (sprFilialRec r in items)
                    {
                        if (r.OrgID == id)
                        {
                            r.ITN.CountryProgram = CountryProgram.Kazah;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binds the filial grid to dictionary 21's FullList and applies the filter; gridFilials
        /// becomes non-null only here.
        /// </summary>
        private void gridFilials_Loaded(object sender, RoutedEventArgs e)
        {
            gridFilials = (GridControl)sender;
            gridFilials.ItemsSource = ((sprFilials)AppData.Dictionarys.GetDictionary(21)).FullList;
            LinkGridFilials();
        }

        /// <summary>
        /// The new filial goes into FullList, OriginalList and List, gets the participant's ID and
        /// the mode's CountryProgram, is refiltered into view and focused, and is then edited in
        /// DlgFilialEdit.
        /// </summary>
        private void bAddFilial_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVEDRec row = grid.GetFocusedRow() as sprParticipantsVEDRec;
            if (row != null)
            {
                sprFilials dict = (sprFilials)AppData.Dictionarys.GetDictionary(21);
                sprFilialRec rec = new sprFilialRec();
                dict.FullList.Add(rec);
                dict.OriginalList.Add(rec);
                dict.List.Add(rec);
                rec.OrgID = row.ID;

                if (fDict.IsRussian())
                {
                    rec.ITN.CountryProgram = CountryProgram.Russian;
                }
                else
                {
                    rec.ITN.CountryProgram = CountryProgram.Kazah;
                }

                LinkGridFilials();
                viewFilials.FocusedRow = rec;
                try
                {
                    DlgFilialEdit dlg = new DlgFilialEdit(rec);
                    bool? res = dlg.ShowDialog();
                    // Any result other than true, false or null, undoes the add. The grid's
                    // ItemsSource is FullList, bound in gridFilials_Loaded, so the record leaves
                    // all three lists. On an exception only the ItemsSource removal runs before
                    // the exception is rethrown.
                    if (res == true)
                    {
                        // The language is copied from the participants dictionary before saving.
                        rec.Lang = this.fDict.Language;
                        rec.Save();
                    }
                    else
                    {
                        ((BindingList<sprFilialRec>)gridFilials.ItemsSource).Remove(rec);
                        dict.List.Remove(rec);
                        dict.OriginalList.Remove(rec);
                    }
                }
                catch (Exception exc)
                {
                    ((BindingList<sprFilialRec>)gridFilials.ItemsSource).Remove(rec);
                    throw exc;
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Выберите участника ВЭД!", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// CountryProgram is reset to the current mode before editing, and the record is saved only
        /// when the dialog returns true.
        /// </summary>
        private void bEditFilial_Click(object sender, RoutedEventArgs e)
        {
            sprFilialRec row = viewFilials.FocusedRow as sprFilialRec;
            if (row != null)
            {
                if (fDict.IsRussian())
                {
                    row.ITN.CountryProgram = CountryProgram.Russian;
                }
                else
                {
                    row.ITN.CountryProgram = CountryProgram.Kazah;
                }
                DlgFilialEdit dlg = new DlgFilialEdit(row);
                bool? res = dlg.ShowDialog();
                if (res == true)
                {
                    row.Save();
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Выберите филиал!", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// After confirmation the record is deleted through dictionary 21 and then removed from its
        /// FullList, which is the filial grid's source.
        /// </summary>
        private void bDeleteFilial_Click(object sender, RoutedEventArgs e)
        {
            SaveObject row = viewFilials.FocusedRow as SaveObject;
            if (row != null)
            {
                MessageBoxResult res = System.Windows.MessageBox.Show("Удалить выбранный филиал?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    AppData.Dictionarys.GetDictionary(21).Delete(row);
                    ((sprFilials)AppData.Dictionarys.GetDictionary(21)).FullList.Remove((sprFilialRec)row);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Выберите филиал!", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
        }

        private void viewFilials_Loaded(object sender, RoutedEventArgs e)
        {
            viewFilials = (TableView)sender;
        }

        /// <summary>
        /// Добавление
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // A new row is added only when nothing is focused or the focused row already has a
            // name, so an unnamed blank row blocks a second add. The edit state disables the grid
            // until btnSave_Click succeeds; unlike eName_KeyDown, the tab control stays enabled.
            sprParticipantsVEDRec row = this.grid.GetFocusedRow() as sprParticipantsVEDRec;
            if (row == null || !string.IsNullOrEmpty(row.Name))
            {
                btnSave.Visibility = Visibility.Visible;
                btnAdd.Visibility = Visibility.Collapsed;
                row = new sprParticipantsVEDRec();
                row.NameLang = 570;
                row.Name = "";
                if (fDict.IsRussian())
                {
                    row.IsRussian = true;
                }
                else
                {
                    row.IsRussian = false;
                }
                // Adding raises ItemAdded, which value_ListChanged ignores; CountryProgram is set
                // after the row is in the list and focused.
                DataSource.Add(row);
                SelectedRow = row;
                if (fDict.IsRussian())
                {
                    row.ITN.CountryProgram = CountryProgram.Russian;
                }
                else
                {
                    row.ITN.CountryProgram = CountryProgram.Kazah;
                }
                grid.IsEnabled = false;
                eName.Focus();
            }
        }//eof f:bAdd_Click

        /// <summary>
        /// Удаление
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // After confirmation the focused participant is deleted through dictionary 20, and
            // focus returns to the grid.
            sprParticipantsVEDRec row = this.grid.GetFocusedRow() as sprParticipantsVEDRec;
            if (row != null)
            {
                MessageBoxResult res = System.Windows.MessageBox.Show("Вы действительно хотите удалить выбранного участника ВЭД?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    AppData.Dictionarys.GetDictionary(20).Delete(row);
                    this.grid.Focus();
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Выберите участника ВЭД!", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// DataSource reads grid.ItemsSource, so the ListChanged handler is detached from whichever
        /// list is bound at unload.
        /// </summary>
        private void BaseDictWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            DataSource.ListChanged -= this.value_ListChanged;
            eITN1.eRNN.Validate -= this.eRNN_Validate;
        }

        /// <summary>
        /// Only double-clicks on a cell editor or TextBlock count, and only while OK is visible
        /// (modal mode); they act like the OK button.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((e.OriginalSource is CellEditor) || (e.OriginalSource is TextBlock))
            {
                if (bOK.Visibility == System.Windows.Visibility.Visible)
                    bOK_Click(null, null);
            }
        }

        /// <summary>
        /// Passes the focused record's Address to dictionary 1's Exec.
        /// </summary>
        private void linkCountryCode_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                AppData.Dictionarys.GetDictionary(1).Exec(((sprParticipantsVEDRec)view.FocusedRow).Address, null);
            }
        }

        #region Заполнение полей из справочника банков Тенге
        /// <summary>
        /// An empty sprBankRec is filled by dictionary 18's Exec. Only when Exec returns true are
        /// the Tenge bank fields copied, with Okpo going into TengeBankBIN.
        /// </summary>
        private void bTengeSprBank_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVEDRec row = this.view.FocusedRow as sprParticipantsVEDRec;
            if (row != null)
            {
                sprBankRec r = new sprBankRec();
                AppData.Dictionarys.GetDictionary(18, 0);
                if (AppData.Dictionarys.GetDictionary(18).Exec(r, null))
                {
                    row.TengeBankName = r.Name;
                    row.TengeBankBIN = r.Okpo;
                    row.TengeBankAddress = r.Address;
                    row.TengeBankBIK = r.BIK;
                }
            }
        }
        #endregion

        #region Клик на кнопке заполнения полей из справочника иностранных банков
        /// <summary>
        /// Same flow as bTengeSprBank_Click, but fills the Currency bank fields.
        /// </summary>
        private void bCurrencySprBank_Click(object sender, RoutedEventArgs e)
        {
            sprParticipantsVEDRec row = this.view.FocusedRow as sprParticipantsVEDRec;
            if (row != null)
            {
                sprBankRec r = new sprBankRec();
                AppData.Dictionarys.GetDictionary(18, 0);
                if (AppData.Dictionarys.GetDictionary(18).Exec(r, null))
                {
                    row.CurrencyBankName = r.Name;
                    row.CurrencyBankBIN = r.Okpo;
                    row.CurrencyBankAddress = r.Address;
                    row.CurrencyBankBIK = r.BIK;
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens dictionary 26's Exec without a record.
        /// </summary>
        private void ButtonLang_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary(26).Exec(null, null);
        }

        /// <summary>
        /// On Enter, the sender's binding is refreshed first, so the typed value reaches the record
        /// before focus moves to the next element.
        /// </summary>
        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.FocusedElement != null)
            {
                Broker.Utils.RefreshBinding(sender);
                ((UIElement)System.Windows.Input.Keyboard.FocusedElement).MoveFocus(
                    new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        }


        #region Резидент

        /// <summary>
        /// Handles both Checked and Unchecked on rbOrg, and is ignored until rbOrg is loaded. The
        /// argument passed on is rbOrg's new state: true checks and clears the focused record's
        /// IdentityCard, false checks and deletes its filials. If the user refuses the deletion,
        /// both radio buttons are restored.
        /// </summary>
        private void rbOrg_Checked(object sender, RoutedEventArgs e)
        {
            if (rbOrg == null || rbFiz == null)
                return;
            if (!rbOrg.IsLoaded)
                return;

            bool b = rbFiz.IsChecked == true;
            if (CanChangeType())
            {
                DeleteInternalData(rbOrg.IsChecked == true);
                rbOrg.IsChecked = !b;
                rbFiz.IsChecked = b;

                sprParticipantsVEDRec rec = grid.GetFocusedRow() as sprParticipantsVEDRec;
                if (rec != null)
                {
                    rec.IsFiz = b;
                    ApplyIdentityCardOptions();
                }
                Redraw();
            }
            else
            {
                rbFiz.IsChecked = !b;
                rbOrg.IsChecked = b;
            }
        }

        /// <summary>
        /// With isFiz true, the focused record's IdentityCard is cleared. Otherwise every filial
        /// whose OrgID equals GetCurrID() is deleted through dictionary 21 and removed from
        /// FullList, iterating backwards so removals do not shift unvisited indices.
        /// </summary>
        private void DeleteInternalData(bool isFiz)
        {
            if (isFiz)
            {
                sprParticipantsVEDRec rec = grid.GetFocusedRow() as sprParticipantsVEDRec;
                if (rec != null)
                {
                    rec.IdentityCard.Clear();
                }
            }
            else
            {
                BaseDictionary dict = AppData.Dictionarys.GetDictionary(21);

                var list = (IBindingList)((sprFilials)dict).FullList;

                if (list == null)
                    return;
                int ID = GetCurrID();
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    sprFilialRec rec = (sprFilialRec)list[i];
                    if (rec.OrgID == ID)
                    {
                        dict.Delete(rec);
                        list.Remove(rec);
                    }
                }
                dict = null;
            }
        }

        /// <summary>
        /// Asks a Yes/No question whose text depends on which data would be lost; only Yes returns
        /// true.
        /// </summary>
        private bool isUserAcceptDelete(bool isFiz)
        {
            string message = "";
            if (isFiz)
            {
                message = "Вы действительно хотите удалить паспортные данные?";
            }
            else
            {
                message = "Вы действительно хотите удалить данные по филиалам?";
            }

            return System.Windows.MessageBox.Show(message, "Внимание Справочник ВЭД", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Returns true without asking when there is nothing to lose.
        /// </summary>
        private bool CanChangeType()
        {
            bool result = true;
            if (this.HasInternalData(rbOrg.IsChecked == true))
            {
                result = this.isUserAcceptDelete(rbOrg.IsChecked == true);
            }
            return result;
        }

        /// <summary>
        /// With isFiz true, reports a non-empty IdentityCard on the focused record. Otherwise
        /// reports any filial in FullList whose OrgID equals GetCurrID().
        /// </summary>
        private bool HasInternalData(bool isFiz)
        {
            if (isFiz)
            {
                sprParticipantsVEDRec rec = grid.GetFocusedRow() as sprParticipantsVEDRec;
                if (rec == null)
                    return false;
                return rec.IdentityCard != null && !rec.IdentityCard.IsEmpty();
            }
            else
            {
                BaseDictionary dict = AppData.Dictionarys.GetDictionary(21);
                IBindingList list = ((sprFilials)dict).FullList;
                if (list == null)
                return false;
                int ID = GetCurrID();
                foreach (sprFilialRec rec in list)
                {
                    if (rec.OrgID == ID)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Shows the identity tab for IsFiz records and the filials tab otherwise, and selects it.
        /// It then restores the previously selected index if that tab is still visible. Example: a
        /// tab at index 3 that stays visible for both types stays selected after switching.
        /// </summary>
        private void Redraw()
        {
            sprParticipantsVEDRec rec = view.FocusedRow as sprParticipantsVEDRec;
            if (rec == null)
            {
                return;
            }
            int selIndex = dXTabControl1.SelectedIndex;
            if (rec.IsFiz)
            {
                tabIdentity.Visibility = Visibility.Visible;
                tabFilials.Visibility = Visibility.Collapsed;
                this.dXTabControl1.SelectedItem = this.tabIdentity;

            }
            else
            {
                tabIdentity.Visibility = Visibility.Collapsed;
                tabFilials.Visibility = Visibility.Visible;
                this.dXTabControl1.SelectedItem = this.tabFilials;
            }
            if (((DXTabItem)dXTabControl1.Items[selIndex]).Visibility == Visibility.Visible)
            {
                dXTabControl1.SelectedIndex = selIndex;
            }
        }

        #endregion Резидент

        /// <summary>
        /// For an index below 3, including -1 when the selected row is not in fDict.List, nothing
        /// is done. Otherwise the row is refocused, moved next and back, then focused again.
        /// </summary>
        private void BaseDictWindow_Loaded(object sender, RoutedEventArgs e)
        {
            viewFilials123.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            int index = this.fDict.List.IndexOf(this.SelectedRow);
            if (index < 3)
                return;
            this.view.FocusedRow = this.grid.GetRowByListIndex(index);
            this.view.MoveNextRow();
            this.view.MovePrevRow();
            this.view.FocusedRow = this.grid.GetRowByListIndex(index);
        }

        /// <summary>
        /// Accepts any name at editor level; an empty name is rejected in CheckRow.
        /// </summary>
        private void eName_Validate(object sender, ValidationEventArgs e)
        {
            e.IsValid = true;
        }

        private void BaseDictWindow_Activated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The focused row is checked without message boxes. If it fails, the user chooses between
        /// deleting it through dictionary 20 and closing, or cancelling the close. A null focused
        /// row passes, so closing proceeds.
        /// </summary>
        private void BaseDictWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!CheckRow(SelectedRow as sprParticipantsVEDRec))
                if (System.Windows.MessageBox.Show("Ошибка в строке. Удалить ее?", "Внимание", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    AppData.Dictionarys.GetDictionary(20).Delete(SelectedRow as sprParticipantsVEDRec);
                    e.Cancel = false;
                }
                else
                    e.Cancel = true;
        }


        /// <summary>
        /// The edit state ends only when the focused row passes CheckRow. The grid and tabs are
        /// re-enabled and the record is saved through SaveObject.Save.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (CheckRow(SelectedRow as sprParticipantsVEDRec))
            {
                btnSave.Visibility = Visibility.Collapsed;
                btnAdd.Visibility = Visibility.Visible;
                grid.IsEnabled = true;
                dXTabControl1.IsEnabled = true;
                (SelectedRow as SaveObject).Save();
            }
        }

        /// <summary>
        /// With no focused row, any key in the name box creates a record from the text present
        /// before this key is processed and enters edit state with the grid and tabs disabled.
        /// ClassKeyUp then handles Enter.
        /// </summary>
        private void eName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (SelectedRow == null)
            {
                string name = eName.Text;
                sprParticipantsVEDRec row = new sprParticipantsVEDRec();
                row.NameLang = 570;
                row.Name = name;
                row.IsRussian = fDict.IsRussian();
                DataSource.Add(row);
                row.ITN.CountryProgram = fDict.IsRussian() ? CountryProgram.Russian : CountryProgram.Kazah;
                view.FocusedRow = row;
                btnSave.Visibility = Visibility.Visible;
                btnAdd.Visibility = Visibility.Collapsed;
                grid.IsEnabled = false;
                dXTabControl1.IsEnabled = false;
                eName.Focus();
            }
            ClassKeyUp(sender, e);
        }


        /// <summary>
        /// Rejects input whose last character is not a digit.
        /// </summary>
        private void eBIN_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
                e.Handled = true;
        }

        /// <summary>
        /// Checking asks before clearing contract data, and unchecking asks before clearing
        /// certificate data; Cancel reverts the box and stops. Otherwise chkDogovor is set to the
        /// opposite value, and the record's IsSvidet is updated and applied through
        /// UpdateDeclarant.
        /// </summary>
        private void chkSvidet_Click(object sender, RoutedEventArgs e)
        {
            if (chkSvidet.IsChecked == true)
            {
                if (!string.IsNullOrEmpty(eContractName.Text) || !string.IsNullOrEmpty(eContractNumber.Text))
                {
                    var res = MessageBox.Show("Данные договора с таможенным представителем будут очищены. Продолжить?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Cancel)
                    {
                        chkSvidet.IsChecked = false;
                        return;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(eCertificateName.Text) || !string.IsNullOrEmpty(eCertificateNumber.Text))
                {
                    var res = MessageBox.Show("Данные свидетельства о включении в реестр таможенных представителей будут очищены. Продолжить?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Cancel)
                    {
                        chkSvidet.IsChecked = true;
                        return;
                    }
                }
            }

            chkDogovor.IsChecked = !chkSvidet.IsChecked;

            sprParticipantsVEDRec r = grid.GetFocusedRow() as sprParticipantsVEDRec;
            if (r != null)
            {
                r.IsSvidet = chkSvidet.IsChecked == true;
                UpdateDeclarant(r);
            }
        }

        /// <summary>
        /// Mirror of chkSvidet_Click. The record's IsSvidet is still taken from chkSvidet after it
        /// has been set opposite to chkDogovor.
        /// </summary>
        private void chkDogovor_Click(object sender, RoutedEventArgs e)
        {
            if (chkDogovor.IsChecked == true)
            {
                if (!string.IsNullOrEmpty(eCertificateName.Text) || !string.IsNullOrEmpty(eCertificateNumber.Text))
                {
                    var res = MessageBox.Show("Данные свидетельства о включении в реестр таможенных представителей будут очищены. Продолжить?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Cancel)
                    {
                        chkDogovor.IsChecked = false;
                        return;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(eContractName.Text) || !string.IsNullOrEmpty(eContractNumber.Text))
                {
                    var res = MessageBox.Show("Данные договора с таможенным представителем будут очищены. Продолжить?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Cancel)
                    {
                        chkDogovor.IsChecked = true;
                        return;
                    }
                }
            }


            chkSvidet.IsChecked = !chkDogovor.IsChecked;

            sprParticipantsVEDRec r = grid.GetFocusedRow() as sprParticipantsVEDRec;
            if (r != null)
            {
                r.IsSvidet = chkSvidet.IsChecked == true;
                UpdateDeclarant(r);
            }
        }

        /// <summary>
        /// Disables all seven editors, then enables one group and clears the other on the record.
        /// Example: IsSvidet true empties the contract name and number, sets ContractDate to
        /// MinValue and ContractIsExportToG44 to false, and enables the certificate editors.
        /// </summary>
        private void UpdateDeclarant(sprParticipantsVEDRec r)
        {
            eCertificateName.IsEnabled = false;
            eCertificateNumber.IsEnabled = false;
            eCertificateDate.IsEnabled = false;
            eContractName.IsEnabled = false;
            eContractNumber.IsEnabled = false;
            eContractDate.IsEnabled = false;
            eContractIsExportToG44.IsEnabled = false;
            if (r.IsSvidet)
            {
                r.ContractName = "";
                r.ContractNumber = "";
                r.ContractDate =DateTime.MinValue;
                r.ContractIsExportToG44 = false;
                eCertificateName.IsEnabled = true;
                eCertificateNumber.IsEnabled = true;
                eCertificateDate.IsEnabled = true;
            }
            else
            {
                r.CertificateName = "";
                r.CertificateNumber = "";
                r.CertificateDate = DateTime.MinValue;
                eContractName.IsEnabled = true;
                eContractNumber.IsEnabled = true;
                eContractDate.IsEnabled = true;
                eContractIsExportToG44.IsEnabled = true;
            }
        }

        /// <summary>
        /// Checking the BuhAutoSend box switches to the contacts tab; unchecking does nothing.
        /// </summary>
        private void CheckEdit_OnChecked(object sender, RoutedEventArgs e)
        {
            if (CheckEdit_BuhAutoSend.IsChecked == true) dXTabControl1.SelectedTabItem = TabItem_contacts;
        }

        /// <summary>
        /// The hidden flag is stored and saved, so SetupIdentityCardTip keeps the tip collapsed in
        /// later dialogs too.
        /// </summary>
        private void vTipIdentity_CloseTip(object sender, System.EventArgs e)
        {
            AppData.Properties.TipsProperty.IsDlgParticipantsVEDIdentityCardTipVisible = false;
            PropertiesData.Save();
            this.vTipIdentity.Visibility = Visibility.Collapsed;
        }
    }
}

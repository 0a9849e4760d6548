/*
 * A WPF user control for editing an identity document: kind code, name, series, number, date,
 * issuing organisation and country code. The document comes through DataSource, as either an
 * IdentityCard or a sprParticipantsVEDRec. Whenever DataSource, DataContext, UseEECIdentityDoc or
 * the owning GTD's Resolution changes, the control rebinds the code and name editors, choosing
 * between plain code properties and EEC code properties by whether the context is a physical
 * person. A code typed into either code editor is looked up on focus loss or link click. A match
 * copies code and name into the model, a miss opens the dictionary, and an empty code clears the
 * fields. Some successful lookups also copy the result into a participant record found by BIN and
 * save it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CommonControl;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Classifire;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Editors;

namespace Broker.CommonControls
{
    /// <summary>
    /// Логика взаимодействия для EIdentityCard.xaml
    /// </summary>
    public partial class eIdentityCard : UserControl
    {
        /// <summary>
        /// Only UpdateResolutionFlags sets this, from the owning GTD. Together with IsSprView and
        /// UseEECIdentityDoc it decides whether the code editor is bound to EEC codes.
        /// </summary>
        public static DependencyProperty IsResolutionTwoProperty = DependencyProperty.Register("IsResolutionTwo", typeof(bool), typeof(eIdentityCard), new PropertyMetadata(false));
        /// <summary>
        /// When true, bindings, lookups and writes go to the participant record first, and the
        /// physical-person path always uses the EEC dictionary.
        /// </summary>
        public static DependencyProperty IsSprViewProperty = DependencyProperty.Register("IsSprView", typeof(bool), typeof(eIdentityCard), new PropertyMetadata(false));
        public bool IsResolutionTwo
        {
            get { return (bool)GetValue(IsResolutionTwoProperty); }
            set { SetValue(IsResolutionTwoProperty, value); }
        }
        public bool IsSprView
        {
            get { return (bool)GetValue(IsSprViewProperty); }
            set { SetValue(IsSprViewProperty, value); }
        }
        /// <summary>
        /// A change rebinds the code and name editors through OnUseEecIdentityDocChanged.
        /// UpdateResolutionFlags turns it on for resolution 2 but never turns it off.
        /// </summary>
        public static readonly DependencyProperty UseEECIdentityDocProperty =
            DependencyProperty.Register(
                "UseEECIdentityDoc",
                typeof(bool),
                typeof(eIdentityCard),
                new PropertyMetadata(false, OnUseEecIdentityDocChanged));

        public bool UseEECIdentityDoc
        {
            get { return (bool)GetValue(UseEECIdentityDocProperty); }
            set { SetValue(UseEECIdentityDocProperty, value); }
        }

        /// <summary>
        /// Rebinds only the code and name editors. The country, series and other bindings made in
        /// DataSourceChanged stay as they are.
        /// </summary>
        private static void OnUseEecIdentityDocChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (eIdentityCard)d;
            control.UpdateDocCodeBinding();
            control.UpdateDocNameBinding();
        }

        private const string EecDocNullText = "Для КЕДЕН";
        private const string AstanaNullText = "Для АСТАНА-1";
        /// <summary>
        /// MaxLength applied to cbVidDoc by ApplyDocCodeSettings: 5 characters for plain document
        /// codes, 7 for EEC codes.
        /// </summary>
        private const int DefaultDocCodeLength = 5;
        private const int EecDocCodeLength = 7;
        /// <summary>
        /// Set by UpdateDocCodeBinding. It drives cbVidDoc's MaxLength and NullText, and decides
        /// which resolver runs when cbVidDoc loses focus.
        /// </summary>
        private bool _isEecBinding;
        /// <summary>
        /// True once UpdateAstanaDocCodeBinding has bound cbVidDocAstana. While it is false,
        /// EnsureAstanaDocCodeResolved does nothing.
        /// </summary>
        private bool _isAstanaBinding;
        /// <summary>
        /// Re-entry guards for the two resolvers. A nested call made while a resolver runs returns
        /// at once, and the finally blocks reset these flags.
        /// </summary>
        private bool _isResolvingEecCode;
        private bool _isResolvingAstanaCode;
        /// <summary>
        /// Cached result of IsPhysicalContext. Most methods recompute it before use, but
        /// TryUpdateParticipantsAstanaFromCard reads the last stored value.
        /// </summary>
        private bool _isPhysicalContext;
        /// <summary>
        /// The GTD whose PropertyChanged is currently subscribed. AttachResolutionOwner keeps
        /// exactly one subscription as the owner changes.
        /// </summary>
        private GTD _resolutionOwner;

        public eIdentityCard()
        {
            InitializeComponent();
            // DateTime.MinValue is the date editor's null value, so a card holding that date shows
            // an empty editor.
            deData.NullValue = DateTime.MinValue;
            this.DataContextChanged += eIdentityCard_DataContextChanged;
            cbVidDoc.LostFocus += cbVidDoc_LostFocus;
            cbVidDocAstana.LostFocus += cbVidDocAstana_LostFocus;
        }

        public static readonly DependencyProperty DataSourceProperty;
        static eIdentityCard()
        {
            // The DataSource change callback does all of the rebinding. Setting DataSource to null
            // runs nothing, so the old bindings remain in place.
            PropertyMetadata dataSourceMetadata = new PropertyMetadata(DataSourceChanged);            
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(Object), typeof(eIdentityCard), dataSourceMetadata);
        }

        /// <summary>
        /// Both supported source types get two-way bindings for name, series, number, date and
        /// organisation. Only IdentityCard also binds the country code. Any other non-null type
        /// throws. The eNameDoc binding made here is replaced at the end by UpdateDocNameBinding.
        /// AttachResolutionOwner runs first so that IsResolutionTwo, and possibly
        /// UseEECIdentityDoc, are current before the code and name bindings are chosen.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;
            eIdentityCard _this = (eIdentityCard)sender;
            if (e.NewValue is IdentityCard)
            {
                IdentityCard dataSource = (IdentityCard)e.NewValue;
                Binding binding = new Binding("IdentityCardName");
                binding.Source = dataSource;
                binding.Mode = BindingMode.TwoWay;
                _this.eNameDoc.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("IdentityCardSeries");
                binding.Source = dataSource;
                binding.Mode = BindingMode.TwoWay;
                _this.eSerDoc.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("IdentityCardNumber");
                binding.Source = dataSource;
                binding.Mode = BindingMode.TwoWay;
                _this.eNomDoc.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("IdentityCardDate");
                binding.Source = dataSource;
                binding.Mode = BindingMode.TwoWay;
                _this.deData.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("OrganizationName");
                binding.Source = dataSource;
                binding.Mode = BindingMode.TwoWay;
                _this.cbOrgDoc.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("Code");
                // The source is the Country object present at this moment. If the card's Country
                // is later replaced by another object, the editor stays bound to the old one until
                // DataSource is set again.
                binding.Source = dataSource.Country;
                binding.Mode = BindingMode.TwoWay;
                _this.eCountryCode.SetBinding(TextEdit.EditValueProperty, binding);
                _this.AttachResolutionOwner();
                _this.UpdateDocCodeBinding();
                _this.UpdateAstanaDocCodeBinding();
                _this.UpdateDocNameBinding();
                _this.AttachParticipantHandlers();
            }
            else if (e.NewValue is sprParticipantsVEDRec)
            {
                sprParticipantsVEDRec dataSource = (sprParticipantsVEDRec)e.NewValue;
                Binding binding = new Binding("IdentityCardName");
                binding.Source = dataSource;

                binding.Mode = BindingMode.TwoWay;
                _this.eNameDoc.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("IdentityCardSeries");
                binding.Source = dataSource;
                binding.Mode = BindingMode.TwoWay;
                _this.eSerDoc.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("IdentityCardNumber");
                binding.Source = dataSource;
                binding.Mode = BindingMode.TwoWay;
                _this.eNomDoc.SetBinding(TextEdit.EditValueProperty, binding);

                binding = new Binding("IdentityCardDate");
                binding.Source = dataSource;
                binding.Mode = BindingMode.TwoWay;
                _this.deData.SetBinding(TextEdit.EditValueProperty, binding);

                // Participant records expose the organisation under IdentityCardOrganizationName
                // instead of OrganizationName. No country binding is made in this branch.
                binding = new Binding("IdentityCardOrganizationName");
                binding.Source = dataSource;
                binding.Mode = BindingMode.TwoWay;
                _this.cbOrgDoc.SetBinding(TextEdit.EditValueProperty, binding);
                _this.AttachResolutionOwner();
                _this.UpdateDocCodeBinding();
                _this.UpdateAstanaDocCodeBinding();
                _this.UpdateDocNameBinding();
                _this.AttachParticipantHandlers();
            }
            else throw new Exception(@"eIdentityCard.DataSouce не поддерживает тип """ + e.NewValue?.GetType().FullName + @"""");
        }

        public Object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private void linkDoc_Click(object sender, RoutedEventArgs e)
        {
            // Opens the DocumentCode dictionary for the whole DataSource, without a document date.
            AppData.Dictionarys.GetDictionary((int)TypeGD.DocumentCode).Exec(this.DataSource, null);
        }

        private void linkDocOrg_Click(object sender, RoutedEventArgs e)
        {
            AppData.Dictionarys.GetDictionary((int) TypeGD.OrganizationCode).Exec(this.DataSource, null);
        }

        /// <summary>
        /// Enter commits the sender's binding through Utils.RefreshBinding and then moves focus to
        /// the next element, so Enter behaves like Tab.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (Keyboard.FocusedElement != null)
                {
                    Utils.RefreshBinding(sender);
                    ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }

        private void cbVidDoc_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Works only when DataSource is an IdentityCard. The dictionary opens for the card's
        /// Country and receives the document date that GTDService derives from the card.
        /// </summary>
        private void linkCountry_Click(object sender, RoutedEventArgs e)
        {
            var dataSource = DataSource as IdentityCard;
            if (dataSource == null) return;
            DateTime d = GTDService.GetDocumentDate(dataSource);
            BaseDictionary gd = AppData.Dictionarys.GetDictionary(1);
            gd.Exec(dataSource.Country, d);
        }

        public void ShowCountryCode()
        {
            txtCountryCode.Visibility = Visibility.Visible;
            eCountryCode.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs the same refresh sequence as DataSourceChanged, because ResolveGtd,
        /// GetParticipantRec and IsPhysicalContext all read DataContext.
        /// </summary>
        private void eIdentityCard_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            AttachResolutionOwner();
            UpdateDocCodeBinding();
            UpdateAstanaDocCodeBinding();
            UpdateDocNameBinding();
            AttachParticipantHandlers();
        }

        /// <summary>
        /// Returns early when the owner is the same object, so flags are not recomputed in that
        /// case. Otherwise the handler moves from the old owner to the new one, and the flags are
        /// recomputed, also when the new owner is null.
        /// </summary>
        private void AttachResolutionOwner()
        {
            var owner = ResolveGtd();
            if (ReferenceEquals(_resolutionOwner, owner)) return;

            if (_resolutionOwner != null)
                _resolutionOwner.PropertyChanged -= ResolutionOwner_PropertyChanged;

            _resolutionOwner = owner;

            if (_resolutionOwner != null)
                _resolutionOwner.PropertyChanged += ResolutionOwner_PropertyChanged;

            UpdateResolutionFlags();
        }

        /// <summary>
        /// Tries these in order: the DataContext itself, the card's MainObject, the nearest GTD
        /// parent of that main object, and finally the nearest GTD parent of a SaveObject
        /// DataContext. Returns null when none is found.
        /// </summary>
        private GTD ResolveGtd()
        {
            if (DataContext is GTD contextGtd)
                return contextGtd;

            var card = GetIdentityCard();
            var owner = card?.MainObject as GTD;
            if (owner == null)
            {
                var mainObj = card?.MainObject;
                if (mainObj is not null)
                    owner = mainObj.GetParentObject<GTD>();
            }

            if (owner == null && DataContext is Sector.Core.SaveObject so)
                owner = so.GetParentObject<GTD>();

            return owner;
        }

        /// <summary>
        /// Only Resolution changes matter; other GTD property changes are ignored.
        /// </summary>
        private void ResolutionOwner_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GTD.Resolution))
                UpdateResolutionFlags();
        }

        /// <summary>
        /// Example: Resolution 2 sets IsResolutionTwo and switches UseEECIdentityDoc on, whose
        /// callback rebinds the editors. A later change to Resolution 1 clears IsResolutionTwo but
        /// leaves UseEECIdentityDoc true. A null owner gives false.
        /// </summary>
        private void UpdateResolutionFlags()
        {
            var isResolutionTwo = _resolutionOwner != null && _resolutionOwner.Resolution == 2;
            SetValue(IsResolutionTwoProperty, isResolutionTwo);
            if (isResolutionTwo && !UseEECIdentityDoc)
                UseEECIdentityDoc = true;
        }

        /// <summary>
        /// A participant record yields its nested IdentityCard. Any other DataSource yields null.
        /// </summary>
        private IdentityCard GetIdentityCard()
        {
            if (DataSource is IdentityCard ic)
                return ic;
            if (DataSource is sprParticipantsVEDRec rec)
                return rec.IdentityCard;
            return null;
        }

        /// <summary>
        /// Checks in order: DataSource, the card's MainObject, DataContext, and then, by
        /// reflection, public properties named "Row" and "DataContext" on the DataContext object.
        /// The first sprParticipantsVEDRec found wins.
        /// </summary>
        private sprParticipantsVEDRec GetParticipantRec()
        {
            if (DataSource is sprParticipantsVEDRec rec)
                return rec;
            if (DataSource is IdentityCard ic && ic.MainObject is sprParticipantsVEDRec mainRec)
                return mainRec;
            if (DataContext is sprParticipantsVEDRec contextRec)
                return contextRec;

            var context = DataContext;
            if (context != null)
            {
                var rowProperty = context.GetType().GetProperty("Row");
                if (rowProperty?.GetValue(context) is sprParticipantsVEDRec rowRec)
                    return rowRec;
                var contextProperty = context.GetType().GetProperty("DataContext");
                if (contextProperty?.GetValue(context) is sprParticipantsVEDRec nestedRec)
                    return nestedRec;
            }

            return null;
        }

        /// <summary>
        /// Precedence: a reachable participant record decides through IsFiz. Otherwise a Declarant
        /// that owns the card decides, found as the main object, as its Declarant parent, or as a
        /// Declarant property holding this same card. Otherwise a Declarant DataContext decides. A
        /// G54 DataContext counts as physical, and everything else as not physical. Example: a card
        /// whose MainObject is a Declarant with IsOrganization false gives true.
        /// </summary>
        private bool IsPhysicalContext()
        {
            var rec = GetParticipantRec();
            if (rec != null)
                return rec.IsFiz;

            var card = GetIdentityCard();
            if (card?.MainObject is Declarant decCard)
                return !decCard.IsOrganization;
            if (card?.MainObject?.GetParentObject<Declarant>() is Declarant parentDec)
                return !parentDec.IsOrganization;

            var mainObj = card?.MainObject;
            if (mainObj is not null)
            {
                // Scans every public property of the main object whose type is Declarant or
                // derived. It takes the first Declarant whose IdentityCard equals this card under
                // ==.
                foreach (var p in mainObj.GetType().GetProperties())
                {
                    if (typeof(Declarant).IsAssignableFrom(p.PropertyType))
                    {
                        if (p.GetValue(mainObj) is Declarant d && d.IdentityCard == card)
                            return !d.IsOrganization;
                    }
                }
            }

            if (DataContext is Declarant ctxDec)
                return !ctxDec.IsOrganization;
            if (DataContext is G54)
                return true;

            return false;
        }

        /// <summary>
        /// Three cases. A physical participant with IsSprView, UseEECIdentityDoc or IsResolutionTwo
        /// binds IdentityCardTypeEEC. A card binds IdentityCardType and marks it as EEC when the
        /// context is physical and EEC is requested. A lone participant binds the plain
        /// IdentityCardType. If no case applies, the existing binding is kept. Example: a physical
        /// declarant's card with UseEECIdentityDoc gives the plain property bound with a
        /// 7-character limit.
        /// </summary>
        private void UpdateDocCodeBinding()
        {
            if (cbVidDoc == null)
                return;

            _isPhysicalContext = IsPhysicalContext();
            // Reset first so that, when no source is found, the editor reverts to plain-code
            // settings.
            _isEecBinding = false;

            Binding binding = null;

            var participant = GetParticipantRec();
            var card = GetIdentityCard();

            var bindEecForPhysicalParticipants = _isPhysicalContext
                                                 && participant != null
                                                 && (IsSprView || UseEECIdentityDoc || IsResolutionTwo);

            if (bindEecForPhysicalParticipants)
            {
                binding = CreateBinding(participant, nameof(sprParticipantsVEDRec.IdentityCardTypeEEC));
                _isEecBinding = true;
            }
            else if (card != null)
            {
                binding = CreateBinding(card, nameof(IdentityCard.IdentityCardType));
                _isEecBinding = _isPhysicalContext && (UseEECIdentityDoc || IsResolutionTwo);
            }
            else if (participant != null)
            {
                binding = CreateBinding(participant, nameof(sprParticipantsVEDRec.IdentityCardType));
                _isEecBinding = false;
            }

            if (binding != null)
                cbVidDoc.SetBinding(TextEdit.EditValueProperty, binding);

            // Must run after the flags above are set, because it derives MaxLength and NullText
            // from them.
            ApplyDocCodeSettings();
        }

        /// <summary>
        /// The EEC name is shown only when the participant already has a non-blank EEC code. With a
        /// blank EEC code, the plain name is shown even in EEC mode. Participant_PropertyChanged
        /// re-runs this method once the EEC code is filled in.
        /// </summary>
        private void UpdateDocNameBinding()
        {
            if (eNameDoc == null) return;

            _isPhysicalContext = IsPhysicalContext();
            var participant = GetParticipantRec();
            var card = GetIdentityCard();

            Binding binding = null;

            if (participant != null && _isPhysicalContext &&
                (IsSprView || UseEECIdentityDoc || IsResolutionTwo) &&
                !string.IsNullOrWhiteSpace(participant.IdentityCardTypeEEC))
            {
                binding = CreateBinding(participant, nameof(sprParticipantsVEDRec.IdentityCardNameEEC));
            }
            else if (card != null)
            {
                binding = CreateBinding(card, nameof(IdentityCard.IdentityCardName));
            }
            else if (participant != null)
            {
                binding = CreateBinding(participant, nameof(sprParticipantsVEDRec.IdentityCardName));
            }

            if (binding != null)
                eNameDoc.SetBinding(TextEdit.EditValueProperty, binding);
        }

        /// <summary>
        /// Removing the handler before adding it keeps one subscription per record, however often
        /// this is called for the same record.
        /// </summary>
        private void AttachParticipantHandlers()
        {
            var participant = GetParticipantRec();
            if (participant == null)
                return;
            participant.PropertyChanged -= Participant_PropertyChanged;
            participant.PropertyChanged += Participant_PropertyChanged;
        }

        /// <summary>
        /// Changes to the EEC code or name can flip which property the code and name editors should
        /// show, so both bindings are recomputed.
        /// </summary>
        private void Participant_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(sprParticipantsVEDRec.IdentityCardTypeEEC) ||
                e.PropertyName == nameof(sprParticipantsVEDRec.IdentityCardNameEEC))
            {
                UpdateDocCodeBinding();
                UpdateDocNameBinding();
            }
        }

        /// <summary>
        /// The second code editor always binds a plain IdentityCardType, never an EEC property.
        /// Only the priority changes: the participant comes first in spr view, otherwise the card
        /// comes first. NullText is set on every call.
        /// </summary>
        private void UpdateAstanaDocCodeBinding()
        {
            if (cbVidDocAstana == null)
                return;

            Binding binding = null;

            _isPhysicalContext = IsPhysicalContext();
            var participant = GetParticipantRec();
            var card = GetIdentityCard();

            // Сначала проверяем IsSprView && participant — этот path маршрутизируется в sprParticipantsVEDRec.IdentityCardType.
            if (IsSprView && participant != null)
            {
                binding = CreateBinding(participant, nameof(sprParticipantsVEDRec.IdentityCardType));
            }
            else if (card != null)
            {
                binding = CreateBinding(card, nameof(IdentityCard.IdentityCardType));
            }
            else if (participant != null)
            {
                binding = CreateBinding(participant, nameof(sprParticipantsVEDRec.IdentityCardType));
            }

            if (binding != null)
            {
                cbVidDocAstana.SetBinding(TextEdit.EditValueProperty, binding);
                _isAstanaBinding = true;
            }
            else
            {
                _isAstanaBinding = false;
            }

            cbVidDocAstana.NullText = AstanaNullText;
        }

        /// <summary>
        /// Example: an EEC binding in a physical spr view gives MaxLength 7 and the EEC
        /// placeholder. An EEC binding outside spr view gives MaxLength 7 and no placeholder. A
        /// plain binding gives MaxLength 5 and no placeholder.
        /// </summary>
        private void ApplyDocCodeSettings()
        {
            if (cbVidDoc == null)
                return;

            cbVidDoc.MaxLength = _isEecBinding ? EecDocCodeLength : DefaultDocCodeLength;
            cbVidDoc.NullText = _isEecBinding && _isPhysicalContext && IsSprView ? EecDocNullText : string.Empty;
        }

        /// <summary>
        /// Bindings built here push each edit to the source immediately, through
        /// UpdateSourceTrigger.PropertyChanged. The bindings built in DataSourceChanged leave the
        /// trigger at its default.
        /// </summary>
        private static Binding CreateBinding(object source, string path)
        {
            return new Binding(path)
            {
                Source = source,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
        }

        /// <summary>
        /// Picks the dictionary by context. In spr view, a non-physical context gets DocumentCode
        /// and a physical one gets the EEC dictionary on the participant. Outside spr view,
        /// resolution 2 on the card's owning GTD, or physical plus UseEECIdentityDoc, gets the EEC
        /// dictionary on the card. Everything else gets DocumentCodeVED. The card falls back to the
        /// participant's nested card.
        /// </summary>
        private void linkDocCode_Click(object sender, RoutedEventArgs e)
        {
            _isPhysicalContext = IsPhysicalContext();

            var participant = GetParticipantRec();
            var card = GetIdentityCard() ?? participant?.IdentityCard;
            if (card == null && participant == null)
                return;

            DateTime d = GTDService.GetDocumentDate(card);

            var gtdOwner = card?.MainObject as GTD;
            // Reads Resolution straight from the card's MainObject instead of from
            // IsResolutionTwo, so a GTD reached only through DataContext or a parent does not
            // count here.
            bool isResolutionTwoContext = gtdOwner?.Resolution == 2 || (_isPhysicalContext && UseEECIdentityDoc);

            if (IsSprView)
            {
                if (!_isPhysicalContext)
                {
                    if (participant != null)
                    {
                        AppData.Dictionarys
                            .GetDictionary((int)TypeGD.DocumentCode, d)
                            .Exec(participant.IdentityCard ?? (object)participant, null);
                        return;
                    }
                    if (card != null)
                        AppData.Dictionarys.GetDictionary((int)TypeGD.DocumentCode, d).Exec(card, null);
                    return;
                }

                // For physical persons in Sprav the EEC dictionary is used independently of toggles.
                var participant2 = GetParticipantRec();
                if (participant2 == null) return;
                var dictEec = AppData.Dictionarys.GetDictionary((int)TypeGD.IdentityCardEEC, d);
                // The code is resolved and copied only when Exec returns true. A false result
                // leaves the fields untouched.
                if (dictEec.Exec(participant2, null))
                {
                    EnsureEecDocCodeResolved();
                    return;
                }
            }
            else if (isResolutionTwoContext)
            {
                if (card != null)
                {
                    var dictEec = AppData.Dictionarys.GetDictionary((int)TypeGD.IdentityCardEEC, d);
                    if (dictEec.Exec(card, null))
                    {
                        EnsureEecDocCodeResolved();
                        // Outside spr view, no participant record is reachable, so the chosen EEC
                        // code is also copied to a participant found by the owner's BIN.
                        TryUpdateParticipantsEecFromCard();
                        return;
                    }
                }
            }
            else
            {
                if (card != null)
                {
                    if (participant != null)
                    {
                        AppData.Dictionarys
                            .GetDictionary((int)TypeGD.DocumentCodeVED, d)
                            .Exec(participant.IdentityCard ?? (object)participant, null);
                    }
                    else if (card != null)
                        AppData.Dictionarys.GetDictionary((int)TypeGD.DocumentCodeVED, d).Exec(card, null);

                    // Outside spr view, EnsureAstanaDocCodeResolved reads cbVidDoc, so this
                    // validates the code just chosen. It runs whether or not a selection was made.
                    EnsureAstanaDocCodeResolved();
                }
            }
        }

        /// <summary>
        /// Requires a card. DocumentCodeVED opens for the card, and only a true Exec result
        /// triggers resolution and participant sync.
        /// </summary>
        private void linkDocCodeAstana_Click(object sender, RoutedEventArgs e)
        {
            var card = GetIdentityCard();
            if (card == null)
                return;

            var participant = GetParticipantRec();
            DateTime d = GTDService.GetDocumentDate(card);

            var dict = AppData.Dictionarys.GetDictionary((int)TypeGD.DocumentCodeVED, d);
            if (dict.Exec(card, null))
            {
                EnsureAstanaDocCodeResolved();
                // Try sync between identity card and single participants record
                TryUpdateParticipantsAstanaFromCard();
            }
        }

        private void cbVidDocAstana_LostFocus(object sender, RoutedEventArgs e)
        {
            EnsureAstanaDocCodeResolved();
        }

        /// <summary>
        /// Reads cbVidDocAstana in spr view and cbVidDoc otherwise. An empty code clears the
        /// fields. A known code is applied and synced. An unknown code opens DocumentCodeVED for
        /// the card (or the participant, if there is no card), then re-reads cbVidDocAstana and
        /// applies or clears. Example: "  ab " is trimmed to "ab" and matches a dictionary code
        /// "AB".
        /// </summary>
        private void EnsureAstanaDocCodeResolved()
        {
            if (_isResolvingAstanaCode)
                return;

            if (!_isAstanaBinding)
                return;

            var code = IsSprView
                ? (cbVidDocAstana?.EditValue as string ?? string.Empty).Trim()
                : (cbVidDoc?.EditValue as string ?? string.Empty).Trim();
            var card = GetIdentityCard();
            var participant = GetParticipantRec();
            var d = GTDService.GetDocumentDate(card ?? participant?.IdentityCard);

            _isResolvingAstanaCode = true;
            try
            {
                if (string.IsNullOrEmpty(code))
                {
                    ClearAstanaDocFields();
                    return;
                }

                var rec = FindAstanaDocByCode(code, d);
                if (rec != null)
                {
                    ApplyAstanaDoc(rec);
                    TryUpdateParticipantsAstanaFromCard();
                    return;
                }

                // Prefers the card as the dialog source, unlike the EEC resolver, which prefers
                // the participant.
                var source = card as object ?? participant;
                if (source == null)
                    return;

                var dict = AppData.Dictionarys.GetDictionary((int)TypeGD.DocumentCodeVED, d);
                if (dict.Exec(source, null))
                {
                    var code2 = (cbVidDocAstana?.EditValue as string ?? string.Empty).Trim();
                    var rec2 = FindAstanaDocByCode(code2, d);
                    if (rec2 != null)
                    {
                        ApplyAstanaDoc(rec2);
                        TryUpdateParticipantsAstanaFromCard();
                    }
                    else
                    {
                        ClearAstanaDocFields();
                    }
                }
                else
                {
                    ClearAstanaDocFields();
                }
            }
            finally
            {
                _isResolvingAstanaCode = false;
            }
        }

        /// <summary>
        /// Scans the DocumentCodeVED list valid at date d in order. It returns the first record
        /// whose Code matches ignoring case, or null.
        /// </summary>
        private sprDocumentCodeRec FindAstanaDocByCode(string code, DateTime d)
        {
            var dict = AppData.Dictionarys.GetDictionary((int)TypeGD.DocumentCodeVED, d);
            foreach (var item in dict.List)
            {
                // ReSharper disable once PossibleNullReferenceException
                if (item is sprDocumentCodeRec rec && string.Equals(rec.Code, code, StringComparison.OrdinalIgnoreCase))
                {
                    return rec;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the code and name to the participant in spr view, otherwise to the card,
        /// otherwise to the participant. For the participant, the name goes to its nested
        /// IdentityCard. The name binding is then recomputed.
        /// </summary>
        private void ApplyAstanaDoc(sprDocumentCodeRec rec)
        {
            if (rec == null) return;
            var participant = GetParticipantRec();
            var card = GetIdentityCard();

            if (IsSprView && participant != null)
            {
                participant.IdentityCardType = rec.Code;
                participant.IdentityCard.IdentityCardName = rec.Name;
            }
            else if (card != null)
            {
                card.IdentityCardType = rec.Code;
                card.IdentityCardName = rec.Name;
            }
            else if (participant != null)
            {
                participant.IdentityCardType = rec.Code;
                participant.IdentityCard.IdentityCardName = rec.Name;
            }

            // Ensure eNameDoc reflects selected doc-name
            UpdateDocNameBinding();
        }

        /// <summary>
        /// Blanks the same targets ApplyAstanaDoc writes, with the same priority, using empty
        /// strings instead of null.
        /// </summary>
        private void ClearAstanaDocFields()
        {
            var participant = GetParticipantRec();
            var card = GetIdentityCard();
            if (IsSprView && participant != null)
            {
                participant.IdentityCardType = string.Empty;
                participant.IdentityCard.IdentityCardName = string.Empty;
            }
            else if (card != null)
            {
                card.IdentityCardType = string.Empty;
                card.IdentityCardName = string.Empty;
            }
            else if (participant != null)
            {
                participant.IdentityCardType = string.Empty;
                participant.IdentityCard.IdentityCardName = string.Empty;
            }
            UpdateDocNameBinding();
        }

        /// <summary>
        /// Runs only in a physical context, with no reachable participant record, with a card, and
        /// with a non-blank BIN or RNN from the card's owner. It copies the plain type and name
        /// into the first participant whose ITN.BIN matches ignoring case, then saves that record.
        /// </summary>
        private void TryUpdateParticipantsAstanaFromCard()
        {
            if (!_isPhysicalContext)
                return;

            var participant = GetParticipantRec();
            if (participant != null)
                return;

            var card = GetIdentityCard();
            if (card == null)
                return;

            var bin = GetBinOrInnFromCardOwner();
            if (string.IsNullOrWhiteSpace(bin))
                return;

            var dictParts = AppData.Dictionarys.GetDictionary((int)TypeGD.ParticipantsVED);
            foreach (var item in dictParts.List)
            {
                if (item is sprParticipantsVEDRec pr &&
                    pr.ITN != null &&
                    string.Equals(pr.ITN.BIN, bin, StringComparison.OrdinalIgnoreCase))
                {
                    pr.IdentityCardType = card.IdentityCardType;
                    pr.IdentityCard.IdentityCardName = card.IdentityCardName;
                    pr.Save();
                    return;
                }
            }
        }

        /// <summary>
        /// Picks the resolver according to the binding mode chosen by UpdateDocCodeBinding.
        /// </summary>
        private void cbVidDoc_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_isEecBinding)
            {
                EnsureEecDocCodeResolved();
                return;
            }

            EnsureAstanaDocCodeResolved();
        }

        /// <summary>
        /// Recomputes the physical flag. It requires an EEC binding in a physical context, plus spr
        /// view, UseEECIdentityDoc or IsResolutionTwo. Example: EEC binding and physical context,
        /// but none of the three switches set, gives false.
        /// </summary>
        private bool ShouldResolveEecCode()
        {
            _isPhysicalContext = IsPhysicalContext();
            if (!_isEecBinding || !_isPhysicalContext)
                return false;
            if (IsSprView)
                return true;
            if (UseEECIdentityDoc)
                return true;
            if (IsResolutionTwo)
                return true;
            return false;
        }

        /// <summary>
        /// Matches on KindCode ignoring case in the EEC list valid at date d. Returns the first
        /// match, or null.
        /// </summary>
        private sprIdentityDocRecEEC FindEecDocByCode(string code, DateTime d)
        {
            var dict = AppData.Dictionarys.GetDictionary((int)TypeGD.IdentityCardEEC, d);
            foreach (var item in dict.List)
            {
                // Признак: dict.List содержит sprIdentityDocRecEEC для справочника EEC.
                if (item is sprIdentityDocRecEEC rec && string.Equals(rec.KindCode, code, StringComparison.OrdinalIgnoreCase))
                {
                    return rec;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing outside a physical context. In spr view it writes only the participant's
        /// EEC fields. Outside spr view it also copies SectionCode into the card's country code.
        /// With no participant, the EEC kind code and name go into the card's plain fields.
        /// </summary>
        private void ApplyEecDoc(sprIdentityDocRecEEC rec)
        {
            // Implementation of applying an EEC identity document
            _isPhysicalContext = IsPhysicalContext();
            if (rec == null) return;
            if (!_isPhysicalContext)
                return;

            var participant = GetParticipantRec();
            var card = GetIdentityCard();

            if (IsSprView && participant != null)
            {
                participant.IdentityCardTypeEEC = rec.KindCode;
                participant.IdentityCardNameEEC = rec.DocumentName;
            }
            else if (participant != null)
            {
                participant.IdentityCardTypeEEC = rec.KindCode;
                participant.IdentityCardNameEEC = rec.DocumentName;
                if (card?.Country != null)
                    card.Country.Code = rec.SectionCode;
            }
            else if (card != null)
            {
                card.IdentityCardType = rec.KindCode;
                card.IdentityCardName = rec.DocumentName;
                if (card.Country != null)
                    card.Country.Code = rec.SectionCode;
            }

            UpdateDocNameBinding();
        }

        /// <summary>
        /// In spr view it clears the participant's EEC fields and country. Otherwise it clears the
        /// card's fields and country, plus the EEC fields of a participant that is the card's
        /// MainObject. A lone participant outside spr view is left unchanged. The name binding is
        /// recomputed in every case.
        /// </summary>
        private void ClearEecDocFields()
        {
            var participant = GetParticipantRec();
            var card = GetIdentityCard();

            if (IsSprView && participant != null)
            {
                participant.IdentityCardTypeEEC = string.Empty;
                participant.IdentityCardNameEEC = string.Empty;
                participant.IdentityCard?.Country?.Clear();
            }
            else if (card != null)
            {
                card.IdentityCardType = string.Empty;
                card.IdentityCardName = string.Empty;
                card.Country?.Clear();

                var part = card.MainObject as sprParticipantsVEDRec;
                if (part != null)
                {
                    part.IdentityCardNameEEC = string.Empty;
                    part.IdentityCardTypeEEC = string.Empty;
                    part.IdentityCard?.Country?.Clear();
                }
            }

            UpdateDocNameBinding();
        }

        /// <summary>
        /// Reads only cbVidDoc. An empty code clears, a known KindCode is applied and synced, and
        /// an unknown code opens the EEC dictionary for the participant (or the card, if there is
        /// no participant), then re-reads the editor and applies or clears. ShouldResolveEecCode
        /// gates the whole method.
        /// </summary>
        private void EnsureEecDocCodeResolved()
        {
            if (_isResolvingEecCode)
                return;

            if (!ShouldResolveEecCode())
                return;

            var code = (cbVidDoc?.EditValue as string ?? string.Empty).Trim();
            var card = GetIdentityCard();
            var participant = GetParticipantRec();
            var srcCard = card ?? participant?.IdentityCard;
            var d = GTDService.GetDocumentDate(srcCard);

            _isPhysicalContext = IsPhysicalContext();
            _isResolvingEecCode = true;
            try
            {
                if (string.IsNullOrEmpty(code))
                {
                    ClearEecDocFields();
                    return;
                }

                var rec = FindEecDocByCode(code, d);
                if (rec != null)
                {
                    ApplyEecDoc(rec);
                    TryUpdateParticipantsEecFromCard();
                    return;
                }
                    

                var source = participant as object ?? card;
                var dict = AppData.Dictionarys.GetDictionary((int)TypeGD.IdentityCardEEC, d);
                if (dict.Exec(source, null))
                {
                    var code2 = (cbVidDoc?.EditValue as string ?? string.Empty).Trim();
                    var rec2 = FindEecDocByCode(code2, d);
                    if (rec2 != null)
                    {
                        ApplyEecDoc(rec2);
                        TryUpdateParticipantsEecFromCard();
                    }
                    else
                    {
                        ClearEecDocFields();
                    }
                }
                else
                {
                    ClearEecDocFields();
                }
            }
            finally
            {
                _isResolvingEecCode = false;
            }
        }

        /// <summary>
        /// Looks for an identifier on the card's MainObject, then on its Declarant parent, then on
        /// Declarant properties holding this same card. Each owner is tried in this order: ITN.BIN,
        /// ITN.RNN, then BIN and RNN properties found by reflection. Example: an ITN with blank BIN
        /// and RNN "X" yields "X". Returns null when the card has no MainObject.
        /// </summary>
        private string GetBinOrInnFromCardOwner()
        {
            string TryFromItn(BrokerDataClasses.ITN itn)
            {
                if (itn == null)
                    return null;
                if (!string.IsNullOrWhiteSpace(itn.BIN))
                    return itn.BIN;
                if (!string.IsNullOrWhiteSpace(itn.RNN))
                    return itn.RNN;
                return null;
            }

            string FromOwner(object obj)
            {
                if (obj == null)
                    return null;
                var owner = obj;
                // Сначала проверяем сам ITN свойство
                var pItn = owner.GetType().GetProperty("ITN");
                var itn = pItn?.GetValue(owner) as BrokerDataClasses.ITN;
                if (itn != null)
                {
                    var fromItn = TryFromItn(itn);
                    if (!string.IsNullOrWhiteSpace(fromItn))
                        return fromItn;
                }
                // Затем проверяем BIN или RNN напрямую
                var pBIN = owner.GetType().GetProperty("BIN");
                var bin = pBIN?.GetValue(owner) as string;
                if (!string.IsNullOrWhiteSpace(bin))
                    return bin;
                var pRNN = owner.GetType().GetProperty("RNN");
                var rnn = pRNN?.GetValue(owner) as string;
                if (!string.IsNullOrWhiteSpace(rnn))
                    return rnn;
                return null;
            }

            var card = GetIdentityCard();
            var mainObj = card?.MainObject;
            if (mainObj == null)
                return null;
            var mainObjFromOwner = FromOwner(mainObj);
            if (!string.IsNullOrWhiteSpace(mainObjFromOwner))
                return mainObjFromOwner;
            if (mainObj is not null)
            {
                var parentDecl = mainObj.GetParentObject<Declarant>();
                if (parentDecl != null)
                {
                    var artifactFrom = FromOwner(parentDecl);
                    if (!string.IsNullOrWhiteSpace(artifactFrom))
                        return artifactFrom;
                }
                foreach (var p in mainObj.GetType().GetProperties())
                {
                    if (typeof(Declarant).IsAssignableFrom(p.PropertyType))
                    {
                        var decl = p.GetValue(mainObj) as Declarant;
                        if (decl != null && decl != null && decl.IdentityCard == card)
                        {
                            var fromDecl = FromOwner(decl);
                            if (!string.IsNullOrWhiteSpace(fromDecl))
                                return fromDecl;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// EEC counterpart of the plain-code sync. It recomputes the physical flag itself and
        /// copies the card's plain type and name into the EEC fields of the first participant whose
        /// ITN.BIN matches, then saves that record.
        /// </summary>
        private void TryUpdateParticipantsEecFromCard()
        {
            // Implementation: update single VED participant from an EEC card
            _isPhysicalContext = IsPhysicalContext();
            if (!_isPhysicalContext)
                return;
            var participant = GetParticipantRec();
            if (participant != null) return;
            var card = GetIdentityCard();
            if (card == null) return;

            var bin = GetBinOrInnFromCardOwner();
            if (string.IsNullOrWhiteSpace(bin))
                return;

            var dictParts = AppData.Dictionarys.GetDictionary((int)TypeGD.ParticipantsVED);
            foreach (var item in dictParts.List)
            {
                // ReSharper disable once PossibleNullReferenceException
                if (item is sprParticipantsVEDRec pr &&
                    pr.ITN != null &&
                    string.Equals(pr.ITN.BIN, bin, StringComparison.OrdinalIgnoreCase))
                {
                    pr.IdentityCardTypeEEC = card.IdentityCardType;
                    pr.IdentityCardNameEEC = card.IdentityCardName;
                    pr.Save();
                    return;
                }
            }
        }

    }
}

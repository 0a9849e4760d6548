/*
 * A WPF user control edits an identity document's name, series, number, date, kind code and
 * country code. It binds DevExpress editors two-way to whichever IdentityCard or
 * sprParticipantsVEDRec is assigned to DataSource. Each change of DataSource or DataContext finds
 * the owning GTD, decides whether the holder is a physical person, and rebinds the kind-code and
 * name editors to either the ordinary card fields or the participant's EEC fields. The flags
 * _isEecBinding and _isPhysicalContext set during that rebinding decide the code editor's length
 * and placeholder. They also decide whether a typed code is looked up in dictionary 74 on focus
 * loss or link click, with a match written back and an empty or unknown code clearing the fields.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;

namespace Broker.CommonControls.R2
{
    /// <summary>
    /// Interaction logic for eIdentityCard_R2.xaml
    /// </summary>
    public partial class eIdentityCard_R2 : UserControl
    {
        #region Depends
        /// <summary>
        /// Set only by UpdateResolutionFlags from the owning GTD. It has no change callback, so a
        /// new value reaches the editors only on the next rebind, which turning UseEECIdentityDoc
        /// on triggers.
        /// </summary>
        public static DependencyProperty IsResolutionTwoProperty =
            DependencyProperty.Register(nameof(IsResolutionTwo), typeof(bool), typeof(eIdentityCard_R2), new PropertyMetadata(false));
        public bool IsResolutionTwo
        {
            get => (bool)GetValue(IsResolutionTwoProperty);
            set => SetValue(IsResolutionTwoProperty, value);
        }

        /// <summary>
        /// Set by the host and read on every rebind and resolution step. With a physical-person
        /// participant it switches the code editor to the participant's EEC code and enables
        /// EecDocNullText; it has no change callback, so setting it after DataSource does not
        /// rebind by itself.
        /// </summary>
        public static DependencyProperty IsSprViewProperty =
            DependencyProperty.Register(nameof(IsSprView), typeof(bool), typeof(eIdentityCard_R2), new PropertyMetadata(false));
        public bool IsSprView
        {
            get => (bool)GetValue(IsSprViewProperty);
            set => SetValue(IsSprViewProperty, value);
        }

        /// <summary>
        /// Unlike the other two flags, a change here immediately rebinds both the code and the name
        /// editors.
        /// </summary>
        public static readonly DependencyProperty UseEECIdentityDocProperty =
            DependencyProperty.Register(
                nameof(UseEECIdentityDoc),
                typeof(bool),
                typeof(eIdentityCard_R2),
                new PropertyMetadata(false, OnUseEecIdentityDocChanged));

        public bool UseEECIdentityDoc
        {
            get => (bool)GetValue(UseEECIdentityDocProperty);
            set => SetValue(UseEECIdentityDocProperty, value);
        }

        private static void OnUseEecIdentityDocChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback runs for any change, true to false included, so turning the flag off
            // also switches the editors back to the ordinary card fields.
            var control = (eIdentityCard_R2)d;
            control.UpdateDocCodeBinding();
            control.UpdateDocNameBinding();
        }


        private const string EecDocNullText = "Для КЕДЕН";
        /// <summary>
        /// MaxLength of cbVidDoc while it holds an ordinary kind code; EecDocCodeLength applies
        /// while _isEecBinding is true.
        /// </summary>
        private const int DefaultDocCodeLength = 5;
        private const int EecDocCodeLength = 7;

        /// <summary>
        /// True when cbVidDoc is treated as holding an EEC code. UpdateDocCodeBinding recomputes
        /// it, and it drives MaxLength and whether losing focus triggers EnsureEecDocCodeResolved.
        /// </summary>
        private bool _isEecBinding;
        /// <summary>
        /// Re-entrancy guard for EnsureEecDocCodeResolved, whose dictionary dialog and field writes
        /// can lead back into it through focus loss or PropertyChanged handlers.
        /// </summary>
        private bool _isResolvingEecCode;
        /// <summary>
        /// Cached result of IsPhysicalContext, recomputed at the start of most methods before use,
        /// so it is not relied on across calls.
        /// </summary>
        private bool _isPhysicalContext;
        /// <summary>
        /// The GTD whose PropertyChanged is currently subscribed, kept so the handler can be
        /// removed when the owner changes.
        /// </summary>
        private GTD _resolutionOwner;
        #endregion

        #region Инициализация

        public eIdentityCard_R2()
        {
            InitializeComponent();

            // An emptied date editor produces DateTime.MinValue instead of null as its edit value.
            deData.NullValue = DateTime.MinValue;

            DataContextChanged += eIdentityCard_DataContextChanged;
            // Leaving the code editor gives a typed EEC code the chance to be resolved against
            // dictionary 74.
            cbVidDoc.LostFocus += cbVidDoc_LostFocus;
        }

        #endregion

        #region Конструктор/Деструктор

        /// <summary>
        /// Registers DataSourceProperty, declared further down, with DataSourceChanged as its
        /// change callback.
        /// </summary>
        static eIdentityCard_R2()
        {
            PropertyMetadata meta = new PropertyMetadata(DataSourceChanged);

            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(object), typeof(eIdentityCard_R2), meta);
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataSource is ignored, so the editors keep their previous bindings.
            if (e.NewValue == null)
                return;

            eIdentityCard_R2 identityCard = (eIdentityCard_R2)sender;

        // An IdentityCard source also gets the country code bound; a participant source leaves
        // eCountryCode unbound here.
        if (e.NewValue is IdentityCard card)
{
    Binding binding = new Binding("IdentityCardName");
    binding.Source = card;
    binding.Mode = BindingMode.TwoWay;
    identityCard.eNameDoc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

    binding = new Binding("IdentityCardSeries");
    binding.Source = card;
    binding.Mode = BindingMode.TwoWay;
    identityCard.eSerDoc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

    binding = new Binding("IdentityCardNumber");
    binding.Source = card;
    binding.Mode = BindingMode.TwoWay;
    identityCard.eNomDoc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

    binding = new Binding("IdentityCardDate");
    binding.Source = card;
    binding.Mode = BindingMode.TwoWay;
    identityCard.deData.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

    // The source is the Country object present at this moment, so the editor follows that object's
    // Code and not a later replacement of card.Country.
    binding = new Binding("Code");
    binding.Source = card.Country;
    binding.Mode = BindingMode.TwoWay;
    identityCard.eCountryCode.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

    // The owner is attached first so that IsResolutionTwo and UseEECIdentityDoc are settled before
    // the code and name bindings read them.
    identityCard.AttachResolutionOwner();
    identityCard.UpdateDocCodeBinding();
    identityCard.UpdateDocNameBinding();
    identityCard.AttachParticipantHandlers();
}
else if (e.NewValue is sprParticipantsVEDRec participant)
{
    Binding binding = new Binding("IdentityCardName");
    binding.Source = participant;
    binding.Mode = BindingMode.TwoWay;
    identityCard.eNameDoc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

    binding = new Binding("IdentityCardSeries");
    binding.Source = participant;
    binding.Mode = BindingMode.TwoWay;
    identityCard.eSerDoc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

    binding = new Binding("IdentityCardNumber");
    binding.Source = participant;
    binding.Mode = BindingMode.TwoWay;
    identityCard.eNomDoc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

    binding = new Binding("IdentityCardDate");
    binding.Source = participant;
    binding.Mode = BindingMode.TwoWay;
    identityCard.deData.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, binding);

    identityCard.AttachResolutionOwner();
    identityCard.UpdateDocCodeBinding();
    identityCard.UpdateDocNameBinding();
    identityCard.AttachParticipantHandlers();
}
else
{
    // Any other DataSource type is rejected with an exception naming the type.
    throw new Exception($"{nameof(eIdentityCard_R2)}.DataSouce не поддерживает тип \"{e.NewValue.GetType().FullName}\"");
}

        }
        #endregion

        #region Реализация pattern implementation

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        #endregion

        #region Реализация Event

        private void linkDoc_Click(object sender, RoutedEventArgs e)
        {
            // Opens dictionary 23 with the whole DataSource as the target object.
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(23).Exec(DataSource, null);
        }

        private void linkDocOrg_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(24).Exec(DataSource, null);
        }
        #endregion

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // On Enter the sender's binding is refreshed through Utils.RefreshBinding before focus
            // moves on to the next element.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        private void cbVidDoc_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void linkCountry_Click(object sender, RoutedEventArgs e)
        {
            // Works only when DataSource is an IdentityCard; the country dictionary opens on the
            // card's Country object at the document date.
            IdentityCard card = DataSource as IdentityCard;
            if (card == null)
                return;

            DateTime d = GTDService.GetDocumentDate(card);

            BrokerDataClasses.AppData.Dictionarys.GetDictionary(1).Exec(card.Country, d);
        }

        public void ShowCountryCode()
        {
            // Nothing in this class hides these elements again, so once shown they stay visible.
            txtCountryCode.Visibility = Visibility.Visible;
            eCountryCode.Visibility = Visibility.Visible;
        }

        #region Dependency properties

        /// <summary>
        /// Assigned in the static constructor, not here.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        #endregion

        private void eIdentityCard_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same four steps in the same order as DataSourceChanged, so a DataContext switch
            // rebinds just like a new DataSource.
            AttachResolutionOwner();
            UpdateDocCodeBinding();
            UpdateDocNameBinding();
            AttachParticipantHandlers();
        }

        private void AttachResolutionOwner()
        {
            GTD owner = ResolveGtd();
            // An unchanged owner returns early, which avoids a duplicate subscription but also
            // skips UpdateResolutionFlags.
            if (ReferenceEquals(_resolutionOwner, owner))
                return;

            if (_resolutionOwner != null)
                _resolutionOwner.PropertyChanged -= ResolutionOwner_PropertyChanged;

            _resolutionOwner = owner;

            if (_resolutionOwner != null)
                _resolutionOwner.PropertyChanged += ResolutionOwner_PropertyChanged;

            UpdateResolutionFlags();
        }

        private GTD ResolveGtd()
        {
            // Lookup order: DataContext as GTD, then the card's MainObject, then a GTD parent of
            // MainObject, then a GTD parent of DataContext; null when none matches.
            GTD owner = DataContext as GTD;
            if (owner != null)
                return owner;

            IdentityCard card = GetIdentityCard();
            GTD ownerFromCard = card?.MainObject as GTD;
            if (ownerFromCard == null)
                ownerFromCard = card?.MainObject?.GetParentObject<GTD>();
            if (ownerFromCard == null)
                ownerFromCard = (DataContext as Sector.Core.SaveObject)?.GetParentObject<GTD>();

            return ownerFromCard;
        }

        private void ResolutionOwner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GTD.Resolution))
                UpdateResolutionFlags();
        }

        private void UpdateResolutionFlags()
        {
            // Example: Resolution 2 sets IsResolutionTwo true and turns UseEECIdentityDoc on,
            // whose callback rebinds the editors. Any other value clears IsResolutionTwo but never
            // turns UseEECIdentityDoc back off.
            bool value = _resolutionOwner != null && _resolutionOwner.Resolution == 2;
            SetValue(IsResolutionTwoProperty, value);
            if (value && !UseEECIdentityDoc)
                UseEECIdentityDoc = true;
        }

        private IdentityCard GetIdentityCard()
        {
            if (DataSource is IdentityCard card)
                return card;

            // For a participant source the card is the participant's own IdentityCard, which may
            // be null.
            if (DataSource is sprParticipantsVEDRec participant)
                return participant.IdentityCard;

            return null;
        }

        /// <summary>
        /// Возвращает запись участника (sprParticipantsVEDRec) из текущего контекста:
        /// DataSource или DataContext (в т.ч. через его свойства Row/DataContext). Позволяет определить вид документа
        /// как для физлица, так и для организации.
        /// </summary>
        private sprParticipantsVEDRec GetParticipantRec()
        {
            // Lookup order: DataSource itself, then the MainObject of a card DataSource, then
            // DataContext, then DataContext's public Row or DataContext properties found by name.
            if (DataSource is sprParticipantsVEDRec rec)
                return rec;

            if (DataSource is IdentityCard dsCard)
            {
                var owner = dsCard.MainObject as sprParticipantsVEDRec;
                if (owner != null)
                    return owner;
            }

            if (DataContext is sprParticipantsVEDRec ctxRec)
                return ctxRec;

            // Пробуем извлечь запись участника из свойств Row/DataContext текущего контекста
            object ctxObj = DataContext;
            if (ctxObj != null)
            {
                // The property is found by name at run time; any type with a Row property
                // qualifies, and a value of another type is skipped by the type test.
                var rowProp = ctxObj.GetType().GetProperty("Row");
                if (rowProp?.GetValue(ctxObj) is sprParticipantsVEDRec rowRec)
                    return rowRec;

                var dataContextProp = ctxObj.GetType().GetProperty("DataContext");
                if (dataContextProp?.GetValue(ctxObj) is sprParticipantsVEDRec nestedRec)
                    return nestedRec;
            }

            return null;
        }

        /// <summary>
        /// Определяет, является ли текущий участник физическим лицом (IsFiz).
        /// </summary>
        private bool IsPhysicalContext()
        {
            // Проверяем через sprParticipantsVEDRec
            sprParticipantsVEDRec participant = GetParticipantRec();
            // A participant record, when found, decides alone through IsFiz; the Declarant checks
            // below run only without one.
            if (participant != null)
                return participant.IsFiz;

            // Проверяем через IdentityCard.MainObject -> Declarant
            IdentityCard card = GetIdentityCard();
            // For a card, the holder is a physical person when its Declarant is not an
            // organization. That Declarant is taken as MainObject itself, then a Declarant parent
            // of MainObject, then any Declarant-typed property of MainObject whose IdentityCard is
            // this same card.
            if (card != null)
            {
                // Прямая связь через MainObject
                var declarantForCard = card.MainObject as Declarant;
                if (declarantForCard != null)
                    return !declarantForCard.IsOrganization;

                // Через родительский Declarant объекта MainObject
                Sector.Core.SaveObject mainObject = card.MainObject;
                if (mainObject != null)
                {
                    Declarant declFromMain = mainObject.GetParentObject<Declarant>();
                    if (declFromMain != null)
                        return !declFromMain.IsOrganization;
                }

                // Через рефлексию ищем ссылку Declarant -> IdentityCard
                mainObject = card.MainObject;
                if (mainObject != null)
                {
                    PropertyInfo[] props = mainObject.GetType().GetProperties();
                    foreach (PropertyInfo prop in props)
                    {
                        // Only a Declarant referring back to this exact card counts, so other
                        // Declarant properties of the same object are passed over.
                        if (typeof(Declarant).IsAssignableFrom(prop.PropertyType))
                        {
                            var decl = prop.GetValue(mainObject) as Declarant;
                            if (decl != null && ReferenceEquals(decl.IdentityCard, card))
                                return !decl.IsOrganization;
                        }
                    }
                }
            }

            // Прямой DataContext — Declarant
            var declarant = DataContext as Declarant;
            if (declarant != null)
                return !declarant.IsOrganization;

            // Для G54 всегда физлицо
            if (DataContext is G54)
                return true;

            // With no participant, Declarant or G54 found, the context counts as an organization.
            return false;
        }

        private void UpdateDocCodeBinding()
        {
            // cbVidDoc can still be null while the control is being built, so the method does
            // nothing then.
            if (cbVidDoc == null)
                return;

            _isPhysicalContext = IsPhysicalContext();
            _isEecBinding = false;

            // Example: a physical-person participant with UseEECIdentityDoc on binds to
            // IdentityCardTypeEEC. An organization participant source has its own card, so it
            // takes the card branch with _isEecBinding false, and the third branch is reached only
            // when no card is found.
            Binding docCodeBinding = null;
            var participantRec = GetParticipantRec();
            var identityCard = GetIdentityCard();

            // EEC-код вида документа у участника-физлица показывается,
            // если задан IsSprView, UseEECIdentityDoc или IsResolutionTwo
            bool useEecView = _isPhysicalContext && participantRec != null
                              && (IsSprView
                                  || UseEECIdentityDoc
                                  || IsResolutionTwo);

            if (useEecView)
            {
                // The participant's EEC code is shown in place of the card's ordinary kind code.
                docCodeBinding = CreateBinding(participantRec, nameof(sprParticipantsVEDRec.IdentityCardTypeEEC));
                _isEecBinding = true;
            }
            else if (identityCard != null)
            {
                docCodeBinding = CreateBinding(identityCard, nameof(IdentityCard.IdentityCardType));
                // Here the editor shows the card's ordinary kind code yet still gets EEC length
                // and lost-focus resolution in a physical context with UseEECIdentityDoc or
                // IsResolutionTwo. IsSprView alone does not count here.
                _isEecBinding = _isPhysicalContext && (UseEECIdentityDoc || IsResolutionTwo);
            }
            else if (participantRec != null)
            {
                docCodeBinding = CreateBinding(participantRec, nameof(sprParticipantsVEDRec.IdentityCardType));
                _isEecBinding = false;
            }

            // With neither source found the previous binding stays, but ApplyDocCodeSettings still
            // runs with _isEecBinding reset to false.
            if (docCodeBinding != null)
                cbVidDoc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, docCodeBinding);

            ApplyDocCodeSettings();
        }

        private void UpdateDocNameBinding()
        {
            if (eNameDoc == null)
                return;

            _isPhysicalContext = IsPhysicalContext();
            var participant = GetParticipantRec();
            var card = GetIdentityCard();

            Binding nameBinding = null;

            // The EEC name is used only when the participant already has a non-blank EEC code.
            // Otherwise the card name is used, or the participant's own name when there is no
            // card.
            if (participant != null && _isPhysicalContext)
            {
                // Физлицо с заполненным EEC-кодом — EEC-наименование документа
                if ((IsSprView || UseEECIdentityDoc || IsResolutionTwo)
                    && !string.IsNullOrWhiteSpace(participant.IdentityCardTypeEEC))
                {
                    nameBinding = CreateBinding(participant, nameof(sprParticipantsVEDRec.IdentityCardNameEEC));
                }
                else if (card != null)
                {
                    // EEC-кода нет → показываем обычное имя документа из карточки
                    nameBinding = CreateBinding(card, nameof(IdentityCard.IdentityCardName));
                }
                else
                {
                    nameBinding = CreateBinding(participant, nameof(sprParticipantsVEDRec.IdentityCardName));
                }
            }
            else
            {
                // Не физлицо — всегда показываем обычное имя документа
                if (card != null)
                    nameBinding = CreateBinding(card, nameof(IdentityCard.IdentityCardName));
                else if (participant != null)
                    nameBinding = CreateBinding(participant, nameof(sprParticipantsVEDRec.IdentityCardName));
            }

            // With no card and no participant the previous name binding is left in place.
            if (nameBinding != null)
                eNameDoc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, nameBinding);
        }

        private void AttachParticipantHandlers()
        {
            // Only the current participant is subscribed; a participant reached earlier keeps its
            // subscription.
            var participant = GetParticipantRec();
            if (participant == null)
                return;

            // Обновляем отображение имени документа при изменениях EEC-полей
            participant.PropertyChanged -= Participant_PropertyChanged;
            // Removing before adding keeps one subscription per participant however often
            // rebinding runs.
            participant.PropertyChanged += Participant_PropertyChanged;
        }

        private void Participant_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writing either EEC field, as ApplyEecDoc and ClearEecDocFields do, triggers a rebind
            // of code and name.
            if (e.PropertyName == nameof(sprParticipantsVEDRec.IdentityCardTypeEEC) ||
                e.PropertyName == nameof(sprParticipantsVEDRec.IdentityCardNameEEC))
            {
                UpdateDocCodeBinding();
                UpdateDocNameBinding();
            }
        }

        private void ApplyDocCodeSettings()
        {
            if (cbVidDoc == null)
                return;

            // Example: EEC binding allows 7 characters, otherwise 5.
            cbVidDoc.MaxLength = _isEecBinding ? EecDocCodeLength : DefaultDocCodeLength;
            // The placeholder appears only for an EEC binding of a physical person in IsSprView
            // mode; every other case gets an empty placeholder.
            cbVidDoc.NullText = (_isEecBinding && _isPhysicalContext && IsSprView) ? EecDocNullText : string.Empty;
        }

        private static Binding CreateBinding(object source, string path)
        {
            // PropertyChanged pushes each edit to the source at once, unlike the DataSourceChanged
            // bindings, which keep the default trigger.
            return new Binding(path)
            {
                Source = source,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
        }

        private void linkDocCode_Click(object sender, RoutedEventArgs e)
        {
            // Without a card or a participant there is nothing to choose a document kind for, so
            // the click is ignored.
            _isPhysicalContext = IsPhysicalContext();
            var participant = GetParticipantRec();
            // For a participant source GetIdentityCard already returns its card, so the fallback
            // adds nothing then; card stays null only when the participant has no card.
            var card = GetIdentityCard() ?? participant?.IdentityCard;
            if (card == null && participant == null)
                return;

            DateTime date = GTDService.GetDocumentDate(card);

            var resolutionOwner = card?.MainObject as GTD;
            // Unlike IsResolutionTwo, this takes Resolution only from a GTD that is the card's
            // MainObject itself, and UseEECIdentityDoc counts only for a physical person.
            bool useEecView = (resolutionOwner != null && resolutionOwner.Resolution == 2)
                              || (_isPhysicalContext && UseEECIdentityDoc);

            // IsSprView: справочник зависит от вида участника
            if (IsSprView)
            {
                // Organizations get dictionary 23 at the document date. Its target is the
                // participant's card or else the participant itself, and without a participant it
                // is the card.
                if (!_isPhysicalContext)
                {
                    // Организации/ИП: основной справочник на дату документа, без проверки по ЕЕК.
                    if (participant != null)
                    {
                        var dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(23, date);
                        dict.Exec(participant.IdentityCard ?? (object)participant, null);
                        return;
                    }

                    // Без участника — открываем справочник для карточки.
                    if (card != null)
                        BrokerDataClasses.AppData.Dictionarys.GetDictionary(23, date).Exec(card, null);
                    return;
                }

                // Физические лица: выбор вида документа из справочника ЕЕК.
                participant = GetParticipantRec();
                if (participant == null)
                    return;

                // When Exec returns true, the code now present in cbVidDoc is resolved and applied
                // through EnsureEecDocCodeResolved.
                if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(74, date).Exec(participant, null))
                {
                    EnsureEecDocCodeResolved();
                }
            }
            else if (useEecView)
            {
                // Without IsSprView and without the EEC view, the click does nothing.
                if (card == null)
                    return;

                // After a successful choice the code is resolved and, when no participant is in
                // context, copied to a matching participant record.
                if (BrokerDataClasses.AppData.Dictionarys.GetDictionary(74, date).Exec(card, null))
                {
                    EnsureEecDocCodeResolved();
                    TryUpdateParticipantsEecFromCard();
                }
            }
        }

        private void cbVidDoc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only an EEC binding is resolved; ordinary kind codes are left as typed.
            if (_isEecBinding)
                EnsureEecDocCodeResolved();
        }

        private bool ShouldResolveEecCode()
        {
            _isPhysicalContext = IsPhysicalContext();
            // Equivalent to an EEC binding, a physical person, and at least one of IsSprView,
            // UseEECIdentityDoc or IsResolutionTwo.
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

        private sprIdentityDocRecEEC FindEecDocByCode(string code, DateTime d)
        {
            // Dictionary 74 is fetched for the given date, so the available records can differ by
            // document date.
            var dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(74, d);
            const StringComparison cmp = StringComparison.OrdinalIgnoreCase;

            // Linear scan returning the first record whose KindCode equals the code ignoring case,
            // or null when none matches.
            foreach (object item in dict.List)
            {
                if (item is sprIdentityDocRecEEC rec
                    && string.Equals(rec.KindCode, code, cmp))
                {
                    return rec;
                }
            }

            return null;
        }

        private void ApplyEecDoc(sprIdentityDocRecEEC rec)
        {
            // Only a physical-person context is written to; a null record or an organization
            // leaves every field untouched.
            _isPhysicalContext = IsPhysicalContext();
            if (rec == null)
                return;

            if (!_isPhysicalContext) return;

            var participant = GetParticipantRec();
            var card = GetIdentityCard();

            // IsSprView: заполняем EEC-поля участника
            if (IsSprView && participant != null)
            {
                // In IsSprView mode only the participant's EEC fields change; the card's country
                // stays as it is.
                participant.IdentityCardTypeEEC = rec.KindCode;
                participant.IdentityCardNameEEC = rec.DocumentName;
            }
            // Физлицо: EEC-поля участника и код страны карточки
            else if (participant != null)
            {
                // Here the card's country also takes the record's SectionCode when the card has a
                // country.
                participant.IdentityCardTypeEEC = rec.KindCode;
                participant.IdentityCardNameEEC = rec.DocumentName;
                if (card?.Country != null)
                    card.Country.Code = rec.SectionCode;
            }
            // Без участника: вид пишется в карточку
            else if (card != null)
            {
                // Without a participant, the EEC record is written into the card's ordinary kind
                // and name fields.
                card.IdentityCardType = rec.KindCode;
                card.IdentityCardName = rec.DocumentName;
                if (card.Country != null)
                    card.Country.Code = rec.SectionCode;
            }

            UpdateDocNameBinding();
        }

        /// <summary>
        /// Runs for an empty or unresolved code. Like the card branch below, the IsSprView branch
        /// skips the country when the participant has no card or the card has no country.
        /// </summary>
        private void ClearEecDocFields()
        {
            var participant = GetParticipantRec();
            var card = GetIdentityCard();

            // IsSprView: очищаем EEC-поля участника
            if (IsSprView && participant != null)
            {
                participant.IdentityCardTypeEEC = string.Empty;
                participant.IdentityCardNameEEC = string.Empty;
                participant.IdentityCard?.Country?.Clear();
            }
            // Очищаем карточку и связанного с ней участника
            else if (card != null)
            {
                card.IdentityCardType = string.Empty;
                card.IdentityCardName = string.Empty;
                card.Country?.Clear();

                // When the card belongs to a participant, that participant's EEC fields and its
                // card's country are cleared as well.
                var owner = card.MainObject as sprParticipantsVEDRec;
                if (owner != null)
                {
                    owner.IdentityCardNameEEC = string.Empty;
                    owner.IdentityCardTypeEEC = string.Empty;
                    owner.IdentityCard?.Country?.Clear();
                }
            }

            UpdateDocNameBinding();
        }

        private void EnsureEecDocCodeResolved()
        {
            // Calls arriving while a resolution is already running are dropped, not queued.
            if (_isResolvingEecCode)
                return;

            if (!ShouldResolveEecCode())
                return;

            // The typed code is trimmed, so surrounding spaces never cause a failed lookup.
            string rawCode = (cbVidDoc.EditValue as string ?? string.Empty).Trim();
            var card = GetIdentityCard();
            if (card == null)
            {
                var participant = GetParticipantRec();
                card = participant?.IdentityCard;
            }
            // Without a participant's card, the card from GetIdentityCard is passed to
            // GTDService.GetDocumentDate as is, possibly null.
            DateTime resolveDate = GTDService.GetDocumentDate(card);
            _isPhysicalContext = IsPhysicalContext();

            // Set before any field write or dialog so that handlers fired by them cannot start a
            // second resolution.
            _isResolvingEecCode = true;
            try
            {
                // An empty code clears the document fields instead of opening the dictionary.
                if (string.IsNullOrEmpty(rawCode))
                {
                    ClearEecDocFields();
                    return;
                }

                // A known code is applied straight away and copied to a matching participant
                // record when none is in context.
                var existing = FindEecDocByCode(rawCode, resolveDate);
                if (existing != null)
                {
                    ApplyEecDoc(existing);
                    TryUpdateParticipantsEecFromCard();
                    return;
                }

                // Справочник ЕЕК открываем для участника, а при его отсутствии — для карточки
                object lookupObject = null;
                var participant2 = GetParticipantRec();
                if (participant2 != null)
                    lookupObject = participant2;
                else
                    lookupObject = card;

                // An unknown code opens dictionary 74 on the participant, or on the card when
                // there is none, so the user can pick a record.
                var dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(74, resolveDate);
                bool selected = dict.Exec(lookupObject, null);

                if (selected)
                {
                    // The editor is read again after the dialog, and the code found there must
                    // exist in dictionary 74 to be applied.
                    string selectedCode = (cbVidDoc.EditValue as string ?? string.Empty).Trim();
                    var selectedDoc = FindEecDocByCode(selectedCode, resolveDate);
                    if (selectedDoc != null)
                    {
                        ApplyEecDoc(selectedDoc);
                        TryUpdateParticipantsEecFromCard();
                        return;
                    }
                }

                // Код не найден в справочнике ЕЕК — очищаем поля
                ClearEecDocFields();
            }
            finally
            {
                // Runs on every return path and on exceptions, so the guard never stays set.
                _isResolvingEecCode = false;
            }
        }

        private string GetBinOrInnFromCardOwner()
        {
            // BIN takes precedence over RNN; both are skipped when blank.
            string TryFromItn(ITN itn)
            {
                if (itn == null)
                    return null;

                if (!string.IsNullOrWhiteSpace(itn.BIN))
                    return itn.BIN;

                if (!string.IsNullOrWhiteSpace(itn.RNN))
                    return itn.RNN;

                return null;
            }

            // Пытаемся взять БИН/ИИН из владельца карты (участник/декларант),
            // где обычно и хранится ITN
            string FromOwner(object obj)
            {
                // Checks, in order, an ITN property, a string BIN property and a string RNN
                // property, all found by name, and returns the first non-blank value.
                if (obj == null)
                    return null;

                // ITN
                var itnProp = obj.GetType().GetProperty("ITN");
                var itn = itnProp?.GetValue(obj) as ITN;
                if (itn != null)
                {
                    string fromItn = TryFromItn(itn);
                    if (!string.IsNullOrWhiteSpace(fromItn))
                        return fromItn;
                }

                // BIN
                var binProp = obj.GetType().GetProperty("BIN");
                var binValue = binProp?.GetValue(obj) as string;
                if (!string.IsNullOrWhiteSpace(binValue))
                    return binValue;

                // RNN
                var rnnProp = obj.GetType().GetProperty("RNN");
                var rnnValue = rnnProp?.GetValue(obj) as string;
                if (!string.IsNullOrWhiteSpace(rnnValue))
                    return rnnValue;

                return null;
            }

            var card = GetIdentityCard();

            // Without a card or a MainObject there is no owner to read an identifier from.
            Sector.Core.SaveObject owner = card?.MainObject;
            if (owner == null)
                return null;

            // Попробуем сразу на MainObject
            string fromMainObject = FromOwner(owner);
            // Search order: MainObject itself, then its Declarant parent, then any Declarant-typed
            // property of MainObject that refers to this same card.
            if (!string.IsNullOrWhiteSpace(fromMainObject))
                return fromMainObject;

            // Подняться к родительскому Declarant через SaveObject
            var saveObj = owner as Sector.Core.SaveObject;
            if (saveObj != null)
            {
                Declarant parent = saveObj.GetParentObject<Declarant>();
                if (parent != null)
                {
                    string fromParent = FromOwner(parent);
                    if (!string.IsNullOrWhiteSpace(fromParent))
                        return fromParent;
                }
            }

            // На самый крайний случай — через рефлексию найти Declarant, ссылающийся на эту карту
            PropertyInfo[] props = owner.GetType().GetProperties();
            // Only Declarant-typed properties whose IdentityCard is this exact card are read.
            foreach (PropertyInfo p in props)
            {
                if (typeof(Declarant).IsAssignableFrom(p.PropertyType))
                {
                    var decl = p.GetValue(owner) as Declarant;
                    if (decl != null && decl != null && ReferenceEquals(decl.IdentityCard, card))
                    {
                        string fromDecl = FromOwner(decl);
                        if (!string.IsNullOrWhiteSpace(fromDecl))
                            return fromDecl;
                    }
                }
            }

            return null;
        }

        private void TryUpdateParticipantsEecFromCard()
        {
            // Runs only for a physical person with no participant record in context, since
            // otherwise ApplyEecDoc has already written the participant's fields.
            _isPhysicalContext = IsPhysicalContext();
            if (!_isPhysicalContext)
                return;

            // Если участника в контексте нет, ищем его в справочнике
            // по БИН/ИИН владельца карточки и переносим на него вид документа.
            var participant = GetParticipantRec();
            if (participant != null)
                return; // участник есть — ничего не делаем, данные уже на месте

            var card = GetIdentityCard();
            if (card == null)
                return;

            // The identifier may come from a BIN or an RNN field but is compared below only with
            // each record's ITN.BIN.
            string bin = GetBinOrInnFromCardOwner();
            if (string.IsNullOrWhiteSpace(bin))
                return;

            // Ищем существующего участника по ИИН/БИН
            var dict = BrokerDataClasses.AppData.Dictionarys.GetDictionary(20);
            // Dictionary 20 is scanned for records whose ITN.BIN equals the identifier ignoring
            // case.
            foreach (object item in dict.List)
            {
                var rec = item as sprParticipantsVEDRec;
                if (rec != null && rec.ITN != null &&
                    string.Equals(rec.ITN.BIN, bin, StringComparison.OrdinalIgnoreCase))
                {
                    // Переносим данные из карточки на участника
                    rec.IdentityCardTypeEEC = card.IdentityCardType;
                    rec.IdentityCardNameEEC = card.IdentityCardName;
                    // The card's ordinary kind code and name become the participant's EEC fields
                    // and are saved.
                    rec.Save();
                    // Only the first matching participant is updated.
                    break;
                }
            }
        }
    }
}

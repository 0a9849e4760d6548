/*
 * Shows a dialog that asks for a transit declaration's resolution and, where one applies, a
 * movement feature, then closes with DialogResult true or false. Switching the resolution rebuilds
 * the feature list: the first resolution gets three fixed choices and needs one, while the other
 * gets an empty choice plus the loaded dictionary entries. On Create, the choice is validated,
 * counted in Metrics and exposed through Resolution and MovementFeature. A caller may set
 * IsMDPFromDT before the window loads to preselect a feature once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Core;
using CommonLib.Services;

namespace Transit
{
    /// <summary>
    /// Логика взаимодействия для CreateTransitWindow.xaml
    /// </summary>
    public partial class CreateTransitWindow
    {
        /// <summary>
        /// Для перенаправлении метрики успешного создания ТД для платного функционала
        /// </summary>
        public bool? IsMDPFromDT { get; set; }

        /// <summary>
        /// Выбранная пользователем резолюция для ТД
        /// </summary>
        public TransitResolution Resolution { get; private set; }

        /// <summary>
        /// Особенность перемещения: код. Null - если резолюция отличная от "ТПО/ПДП"
        /// </summary>
        public string MovementFeature { get; private set; }

        /// <summary>
        /// Read in the constructor and used only by the non-first resolution branch of
        /// ResolutionChanged.
        /// </summary>
        private readonly sprTransitMovementFeatures _sprTransitMovementFeatures;

        public CreateTransitWindow()
        {
            InitializeComponent();

            // Сначала загружаем справочник что бы при заполнении ItemSource не создавать лишнюю работу
            _sprTransitMovementFeatures = (sprTransitMovementFeatures)
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(69, DateTime.Now);
        }

        /// <summary>
        /// If neither box is checked, Resolution keeps its earlier value, starting with the enum
        /// default.
        /// </summary>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            if (chkResolution1.IsChecked == true)
            {
                Resolution = TransitResolution.Resolution1;
            }
            else if (chkResolution2.IsChecked == true)
            {
                Resolution = TransitResolution.Resolution2;
            }

            MovementFeature = edtTransitMovementFeatures.EditValue as string;

            // Only the first resolution needs a feature. A whitespace-only value passes this check
            // but gets no metric suffix below.
            if (Resolution == TransitResolution.Resolution1 && String.IsNullOrEmpty(MovementFeature))
            {
                MessageBox.Show(this, "Выберите особенность перемещения транзита", "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Any resolution other than Resolution1 is counted as code 2.
            var resolutionCode = Resolution == TransitResolution.Resolution1 ? 1 : 2;
            var resolutionFieldPostfix = string.IsNullOrWhiteSpace(MovementFeature)
                ? String.Empty
                : $"_features_{TranslitUtils.RussianToEnglish(MovementFeature)}";

            // Example: Resolution2 with no feature gives "td_create_resolution_2". Resolution1
            // with "МДП" gives "td_create_resolution_1_features_" followed by the transliterated
            // code.
            Metrics.Inc($"td_create_resolution_{resolutionCode}{resolutionFieldPostfix}");

            DialogResult = true; // Можно создавать документ
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false; // Не создавать документ
        }

        /// <summary>
        /// Runs for either resolution box and from Window_Loaded. Each run replaces ItemsSource
        /// with a new list.
        /// </summary>
        private void ResolutionChanged(object sender, RoutedEventArgs e)
        {
            // Вообще интересный момент: эта функция вызывается при иниц. формы ДО конструктора - поэтому нужна заглушка
            if (edtTransitMovementFeatures == null)
            {
                return;
            }

            var listVariantMovementFeatures = new List<sprTransitMovementFeaturesRec>();
            if (chkResolution1.IsChecked == true)
            {
                // Обязательно заполнение особенностей перемещения
                var separator = new sprTransitMovementFeaturesRec() {Code = "ТТ", Name = "Транзитная декларация"};
                var mpoVariant = new sprTransitMovementFeaturesRec() {Code = "МПО", Name = "Международные почтовые отправления"};
                var mdpVariant = new sprTransitMovementFeaturesRec() {Code = "МДП", Name = "Международные дорожные перевозки"};

                listVariantMovementFeatures.Add(separator);
                listVariantMovementFeatures.Add(mpoVariant);
                listVariantMovementFeatures.Add(mdpVariant);
                edtTransitMovementFeatures.ItemsSource = listVariantMovementFeatures;

                if (IsMDPFromDT != null)
                {
                    // One-shot preselection: true picks the "МДП" entry and false picks "ТТ".
                    // Resetting the flag to null stops later resolution toggles from overriding
                    // the user's choice.
                    edtTransitMovementFeatures.SelectedItem = (bool) IsMDPFromDT != false
                        ? (object) mdpVariant
                        : (object) separator;
                    IsMDPFromDT = null;
                }
            }
            else
            {
                // Не обязательно заполнение особенностей перемещения: не выбрали - при заполнении поля CustomsProc "ИМ 40"
                listVariantMovementFeatures.Add(new sprTransitMovementFeaturesRec() { Code = null, Name = "" });
                // OriginalList must be a sequence of sprTransitMovementFeaturesRec. Otherwise the
                // cast gives null and AddRange throws.
                listVariantMovementFeatures.AddRange(_sprTransitMovementFeatures.OriginalList as IEnumerable<sprTransitMovementFeaturesRec>);

                edtTransitMovementFeatures.ItemsSource = listVariantMovementFeatures;  
            }
        }

        /// <summary>
        /// Fills the list once the controls exist, because the call made during initialization
        /// returned early.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ResolutionChanged(this, new RoutedEventArgs());
        }
    }
}

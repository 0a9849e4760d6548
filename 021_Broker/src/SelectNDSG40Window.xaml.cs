/*
 * Dialog that chooses between a base and a reduced rate with two checkboxes kept mutually
 * exclusive. The constructor sets the labels and stores the decimal values, and it can hide the
 * reduced option. OK copies the matching value into SelectedRate and sets DialogResult. Base is
 * ticked at the start.
 */
using System.Windows;

namespace Broker
{
    public partial class SelectNDSG40Window : Window
    {
        private readonly decimal _baseRateValue;
        private readonly decimal _reducedRateValue;

        public decimal? SelectedRate { get; private set; }
        /// <summary>
        /// Guards against re-entry while the handler changes the other checkbox.
        /// </summary>
        private bool _isUpdating;

        public SelectNDSG40Window(
            string baseRate,
            string reducedRate,
            decimal baseRateValue,
            decimal reducedRateValue,
            bool showReduced)
        {
            InitializeComponent();

            chk_base.Content = "Базовая (" + baseRate + ")";
            chk_reduced.Content = "Пониженная (" + reducedRate + ")";

            _baseRateValue = baseRateValue;
            _reducedRateValue = reducedRateValue;

            if (showReduced == false)
                chk_reduced.Visibility = Visibility.Collapsed;

            // Setting this after InitializeComponent raises Checked, so the handler unticks the
            // reduced box.
            chk_base.IsChecked = true;
        }

        private void RateCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_isUpdating)
                return;

            _isUpdating = true;
            try
            {
                if (sender == chk_base)
                {
                    chk_reduced.IsChecked = false;
                }
                else if (sender == chk_reduced)
                {
                    chk_base.IsChecked = false;
                }
            }
            finally
            {
                _isUpdating = false;
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Both boxes can be unticked by clicking the ticked one off, so OK refuses until one
            // is chosen.
            if (chk_base.IsChecked != true && chk_reduced.IsChecked != true)
            {
                MessageBox.Show("Выберите одну из ставок.", "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // With base unticked and reduced ticked, this returns _reducedRateValue.
            SelectedRate = chk_base.IsChecked == true ? _baseRateValue : _reducedRateValue;
            DialogResult = true;
        }
    }
}

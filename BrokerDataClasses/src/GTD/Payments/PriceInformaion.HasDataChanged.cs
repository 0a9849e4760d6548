using System;

namespace BrokerDataClasses
{
    public partial class PriceInformaion
    {
        /// <summary>
        /// Ценовая информация выбрана заново (Select): страницы документа обновляют её показ.
        /// </summary>
        public event EventHandler HasDataChanged;

        private void OnHasDataChanged()
        {
            HasDataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

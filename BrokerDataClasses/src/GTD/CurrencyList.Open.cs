using System;

namespace BrokerDataClasses
{
    public partial class CurrencyList
    {
        /// <summary>
        /// Открывает курсы валют документа на дату курсов date (UIService.OpenCurrencyListDelegate;
        /// без него - ничего).
        /// </summary>
        public void OpenCurrency(DateTime date)
        {
            UIService.OpenCurrencyListDelegate?.Invoke(this);
        }
    }
}

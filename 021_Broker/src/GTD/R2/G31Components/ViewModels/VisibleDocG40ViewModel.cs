/*
 * Wraps one DocG40 with a display number for binding. GoodDescription, SupplementaryGoodsQuantity
 * and NetWeightQuantity read and write straight through to the wrapped object and raise their own
 * notices. Replacing DocG40 re-announces every derived property. PropertyChangedInvoke does the
 * same for the case where the wrapped object was changed in place, which the setter cannot detect
 * because the reference stays equal. SupplementaryGoodsQuantityDisplay turns the quantity into a
 * single text value for display.
 */
using BrokerDataClasses;

namespace Broker.GTD.R2.G31Components.ViewModels
{
    public class VisibleDocG40ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region properties

        private int _number;
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                if (_number == value)
                    return;
                _number = value;
                OnPropertyChanged("Number");
            }
        }

        private DocG40 _docG40;
        public DocG40 DocG40
        {
            get
            {
                return _docG40;
            }
            set
            {
                // Only a different reference passes this check, so edits inside the same DocG40
                // need PropertyChangedInvoke to reach the view.
                if (_docG40 == value)
                    return;
                _docG40 = value;
                OnPropertyChanged("DocG40");
                OnPropertyChanged(nameof(GoodDescription));
                OnPropertyChanged(nameof(SupplementaryGoodsQuantity));
                OnPropertyChanged(nameof(SupplementaryGoodsQuantityDisplay));
                OnPropertyChanged(nameof(NetWeightQuantity));
            }
        }

        public Quantity SupplementaryGoodsQuantity
        {
            get
            {
                // Unlike the display property, these accessors dereference DocG40 without a null
                // check, so it must be set before they are read.
                return DocG40.SupplementaryGoodsQuantity;
            }

            set
            {
                if (DocG40.SupplementaryGoodsQuantity == value)
                    return;

                DocG40.SupplementaryGoodsQuantity = value;

                OnPropertyChanged(nameof(SupplementaryGoodsQuantity));
                OnPropertyChanged(nameof(SupplementaryGoodsQuantityDisplay));
            }
        }

        public string SupplementaryGoodsQuantityDisplay
        {
            get
            {
                // Order of choice: a non-blank StringValue wins outright. Otherwise the unit's
                // ShortName is used, falling back to its Code. Example: 12.5 with ShortName "kg"
                // gives "12.5 kg", and 7 with no unit gives "7". Decimal text follows the current
                // culture.
                var quantity = DocG40?.SupplementaryGoodsQuantity;

                if (quantity == null)
                    return string.Empty;

                if (!string.IsNullOrWhiteSpace(quantity.StringValue))
                    return quantity.StringValue;

                var unitCode = quantity.Unit?.ShortName;

                if (string.IsNullOrWhiteSpace(unitCode))
                    unitCode = quantity.Unit?.Code;

                // Zero is hidden only when there is also no unit, so 0 with unit "kg" still prints
                // "0 kg".
                if (quantity.QuantityGoods == 0m && string.IsNullOrWhiteSpace(unitCode))
                    return string.Empty;

                if (!string.IsNullOrWhiteSpace(unitCode))
                    return $"{quantity.QuantityGoods} {unitCode}";

                return $"{quantity.QuantityGoods}";
            }
        }

        public string GoodDescription
        {
            get
            {
                // The value lives on the shared DocG40, so writes here are seen by any other
                // holder of the same object.
                return DocG40.GoodDecscription;
            }

            set
            {
                if (DocG40.GoodDecscription == value)
                    return;

                DocG40.GoodDecscription = value;

                OnPropertyChanged(nameof(GoodDescription));
            }
        }

        public decimal NetWeightQuantity
        {
            get
            {
                return DocG40.NetWeightQuantity;
            }

            set
            {
                if (DocG40.NetWeightQuantity == value)
                    return;

                DocG40.NetWeightQuantity = value;

                OnPropertyChanged(nameof(NetWeightQuantity));
            }
        }

        #endregion properties

        /// <summary>
        /// Number is not re-announced here because it is stored on this wrapper, not on DocG40.
        /// </summary>
        public void PropertyChangedInvoke()
        {
            OnPropertyChanged("DocG40");
            OnPropertyChanged(nameof(SupplementaryGoodsQuantity));
            OnPropertyChanged(nameof(SupplementaryGoodsQuantityDisplay));
            OnPropertyChanged(nameof(GoodDescription));
            OnPropertyChanged(nameof(NetWeightQuantity));
        }

        public VisibleDocG40ViewModel(DocG40 docG40, int number)
        {
            Number = number;
            DocG40 = docG40; 
        }
        #region INotifyPropertyChanged implementation

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged implementation
    }
}

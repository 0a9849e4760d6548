/*
 * Holds one list entry: a code, an importance level, a message, an optional instruction link, and
 * the goods number and `Box` that `BoxNavigator.Navigate` accepts. `OrderNumber` and the four
 * visibility and visited flags raise `PropertyChanged` through `OnPropertyChanged`, so bound views
 * refresh. The remaining settable properties raise nothing, and the computed texts derive from
 * `ImportanceLevel`, `GoodsNumber` and `GroupItemsCount`.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BrokerDataClasses;

namespace Broker
{
    public class FLKItem : INotifyPropertyChanged
    {
        private int _orderNumber;
        private bool _isVisited;
        private bool _isVisible;
        private bool _isGroupVisible;
        private bool _isHideGroupVisible;
        public int OrderNumber 
        {
            get => _orderNumber;
            set
            {
                _orderNumber = value;
                OnPropertyChanged();
            }
        }
        public string Code { get; set; }
        public ImportanceLevel ImportanceLevel { get; set; }
        /// <summary>
        /// Heading-style label ending in a colon. `LocalImportanceName` below gives the single-item
        /// label for the same level, and both return an empty string for any level other than
        /// Level1 to Level3.
        /// </summary>
        public string ImportanceName => ImportanceLevel switch
        {
            ImportanceLevel.Level3 => "Критические ошибки:",
            ImportanceLevel.Level2 => "Предупреждения:",
            ImportanceLevel.Level1 => "Обратите внимание:",
            _ => "",
        };
        public string LocalImportanceName => ImportanceLevel switch
        {
            ImportanceLevel.Level3 => "Критическая ошибка",
            ImportanceLevel.Level2 => "Предупреждение",
            ImportanceLevel.Level1 => "Обратите внимание",
            _ => "",
        };
        public string Message { get; set; }
        public string UrlTitle { get; set; }
        public string Url { get; set; }
        public int GoodsNumber
        {
            get; set;
        }
        /// <summary>
        /// A goods number of 0 displays as an empty string; any other value shows its digits, so 3
        /// becomes "3".
        /// </summary>
        public string GoodsNumberStr => GoodsNumber == 0 ? "" : GoodsNumber.ToString();
        public Box Box { get; set; }
        public int GroupItemsCount { get; set; }
        /// <summary>
        /// Builds the count followed by one of the three word forms passed in, chosen by
        /// `GetDeclension` from `GroupItemsCount`.
        /// </summary>
        public string GroupDescription => $"{GroupItemsCount} {Sector.Core.Utils.GetDeclension(GroupItemsCount, "схожая позиция", "схожие позиции", "схожих позиций")}";

        /// <summary>
        /// True only when `UrlTitle` has text; `Url` is not checked.
        /// </summary>
        public bool IsVisibleInstructions => !string.IsNullOrEmpty(UrlTitle);

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsVisited
        {
            get => _isVisited;
            set
            {
                _isVisited = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsGroupVisible
        {
            get => _isGroupVisible;
            set
            {
                _isGroupVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsHideGroupVisible
        {
            get => _isHideGroupVisible;
            set
            {
                _isHideGroupVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// An entry with `Box.None` has no target that `Navigate` handles.
        /// </summary>
        public bool AllowVisit => Box != Box.None;
        /// <summary>
        /// `CallerMemberName` fills in the name of the property whose setter calls this method, so
        /// the setters pass no argument.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

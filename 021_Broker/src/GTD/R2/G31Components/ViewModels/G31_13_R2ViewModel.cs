using System;
using System.ComponentModel;
using System.Windows.Controls;
using BrokerDataClasses;

namespace Broker.GTD.R2.G31Components.ViewModels
{
    /// <summary>
    /// Backs the box 31.13 panel of resolution 2: the marking code ranges of one G31_13, the letter
    /// casing of its fields and the ATK mark of a range.
    /// </summary>
    public class G31_13_R2ViewModel : INotifyPropertyChanged
    {
        public G31_13_R2ViewModel(G31_13 g31_13, CharacterCasing characterCasing)
        {
            G31_13 = g31_13;
            CharacterCasing = characterCasing;
        }

        public G31_13 G31_13 { get; }

        public BindingList<G31_13Range> Ranges
        {
            get { return G31_13.Ranges; }
        }

        public CharacterCasing CharacterCasing { get; }

        /// <summary>
        /// Set by the view: runs a change of several rows as one update of the grid. Null runs the
        /// change directly.
        /// </summary>
        public Action<Action> BulkUpdateScope { get; set; }

        /// <summary>
        /// Turns the ATK mark of the range over; null does nothing.
        /// </summary>
        public void ToggleAtk(G31_13Range range)
        {
            if (range == null)
                return;

            Action toggle = () => range.IsATK = !range.IsATK;
            if (BulkUpdateScope != null)
                BulkUpdateScope(toggle);
            else
                toggle();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

/*
 * Holds a trip destination as a place plus a CodeInfo country. StringValue and IsEmpty both read
 * Country.Code.
 */
using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Место назначения рейса: пункт и страна.
    /// </summary>
    public class Destination : SaveObject
    {
        private string fPlace;

        public Destination()
        {
        }

        public Destination(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string Place
        {
            get { return fPlace; }
            set { fPlace = value; DoPropertyChanged(nameof(Place)); }
        }

        public CodeInfo Country { get; set; } = new CodeInfo();

        public string StringValue
        {
            // For Place "Riga" and Code "LV" this gives "Riga (LV)". With an empty code it returns
            // Place unchanged, even if Place is null.
            get { return string.IsNullOrEmpty(Country.Code) ? Place : Place + " (" + Country.Code + ")"; }
        }

        public bool IsEmpty()
        {
            // A country name with no code still makes the destination non-empty.
            return string.IsNullOrEmpty(Place) && string.IsNullOrEmpty(Country.Code) && string.IsNullOrEmpty(Country.Name);
        }
    }
}

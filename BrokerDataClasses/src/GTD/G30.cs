/*
 * Column 30 of a declaration: goods location documents and two lists of vehicle numbers, each a
 * BindingList so bound views follow row changes.
 */
using System.ComponentModel;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 30 ДТ: место нахождения товаров (документы) и номера транспортных средств.
    /// </summary>
    public class G30 : SaveObject
    {
        public G30()
        {
        }

        /// <summary>
        /// Ties the column to its owning object through MainObject.
        /// </summary>
        public G30(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public BindingList<ESADoutGoodsLocation> List { get; set; } = new BindingList<ESADoutGoodsLocation>();

        public BindingList<NumTC> TransportIdentifier { get; set; } = new BindingList<NumTC>();

        public BindingList<NumTC> AutoTransportIdentifier { get; set; } = new BindingList<NumTC>();
    }
}

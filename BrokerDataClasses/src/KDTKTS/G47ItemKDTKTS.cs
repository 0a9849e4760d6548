using Sector.Core;
using BrokerDataClasses.KDT;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Строка графы 47 корректировки таможенной стоимости и платежей.
    /// </summary>
    public class G47ItemKDTKTS : G47Item
    {
        public G47ItemKDTKTS()
        {
        }

        public G47ItemKDTKTS(SaveObject mainObject) : base(mainObject)
        {
        }

        /// <summary>
        /// Код вида платежа строки до корректировки (у строки, перенесённой из прежней графы 47).
        /// </summary>
        public string PrevCode { get; set; }
    }
}

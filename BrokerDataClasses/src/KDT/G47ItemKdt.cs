using Sector.Core;

namespace BrokerDataClasses.KDT
{
    /// <summary>
    /// Строка графы 47 корректировки.
    /// </summary>
    public class G47ItemKdt : G47Item
    {
        public G47ItemKdt()
        {
        }

        public G47ItemKdt(SaveObject mainObject) : base(mainObject)
        {
        }

        /// <summary>
        /// Код вида платежа строки до корректировки (у строки, перенесённой из прежней графы 47).
        /// </summary>
        public string PrevCode { get; set; }
    }
}

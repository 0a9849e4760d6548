/*
 * One dated rate: ForeignQty units of ForeignCode against BaseQty of BaseCode, flagged if manual.
 */
using System;

namespace CurrencyExtension
{
    public class CurrencyRate
    {
        public DateTime EventDate;
        public String ForeignCode;
        public int ForeignQty;

        public String BaseCode;
        public Double BaseQty;

        public Boolean IsManual;
    }
}

using System;
using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Идентификационные сведения лица.
    /// </summary>
    public partial class ITN
    {
        public string BIN { get; set; }

        // Для eITN и участников: нумерация страны CountryProgram (Казахстан - BIN/RNN, Россия -
        // RuIIN/KPP, Беларусь - УНП в BIN); ParentObject/ParentFillType - кого заполняет участник,
        // найденный по номеру; NoFindRNN отключает этот поиск.
        public CountryProgram CountryProgram { get; set; } = AppData.CountryProgram;

        public string RNN { get; set; }

        public string RuIIN { get; set; }

        public string KPP { get; set; }

        public string Kato { get; set; }

        public string Kat { get; set; }

        public string RnnErrorText { get; set; }

        public bool IsBiNinsteadOfRnn { get; set; }

        public bool NoFindRNN { get; set; }

        public object ParentObject { get; set; }

        public FillDecl ParentFillType { get; set; }

        public void Assign(ITN source)
        {
            if (source == null)
            {
                Clear();
                return;
            }
            CountryProgram = source.CountryProgram;
            BIN = source.BIN;
            RNN = source.RNN;
            RuIIN = source.RuIIN;
            KPP = source.KPP;
            Kato = source.Kato;
            Kat = source.Kat;
            IsBiNinsteadOfRnn = source.IsBiNinsteadOfRnn;
        }

        public void Clear()
        {
            BIN = null;
            RNN = null;
            RuIIN = null;
            KPP = null;
            Kato = null;
            Kat = null;
            RnnErrorText = null;
        }

        /// <summary>
        /// Номер, которым лицо определяется в нумерации своей страны.
        /// </summary>
        public override string ToString()
        {
            if (CountryProgram == CountryProgram.Russian)
            {
                return RuIIN;
            }
            return string.IsNullOrEmpty(BIN) ? RNN : BIN;
        }
    }
}

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Код вида корректировки КДТ по знакам: элемент 1 - четыре знака P2-P5, элемент 2 - P6;
    /// полный код "P2P3P4P5/P6". P1 в коде КДТ не участвует.
    /// </summary>
    public class sprTypeKDTCorrectionValue
    {
        public string P1 { get; set; }
        public string P2 { get; set; }
        public string P3 { get; set; }
        public string P4 { get; set; }
        public string P5 { get; set; }
        public string P6 { get; set; }

        public string FullCode
        {
            get { return P2 + P3 + P4 + P5 + "/" + P6; }
            set
            {
                string[] parts = (value ?? string.Empty).Split('/');
                P2 = sprTypeKTSCorrectionValue.Sign(parts[0], 0);
                P3 = sprTypeKTSCorrectionValue.Sign(parts[0], 1);
                P4 = sprTypeKTSCorrectionValue.Sign(parts[0], 2);
                P5 = sprTypeKTSCorrectionValue.Sign(parts[0], 3);
                P6 = parts.Length > 1 ? sprTypeKTSCorrectionValue.Sign(parts[1], 0) : null;
            }
        }

        /// <summary>Полный код под именем, под которым его переносит SaveObject.Assign.</summary>
        public string Value
        {
            get { return FullCode; }
        }
    }
}

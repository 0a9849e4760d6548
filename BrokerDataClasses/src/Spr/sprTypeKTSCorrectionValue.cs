namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Код вида корректировки КТС по знакам: элемент 1 - P1, элемент 2 - четыре знака P2-P5,
    /// элемент 3 - P6; полный код "P1/P2P3P4P5/P6", например "1/0000/1".
    /// </summary>
    public class sprTypeKTSCorrectionValue
    {
        public string P1 { get; set; }
        public string P2 { get; set; }
        public string P3 { get; set; }
        public string P4 { get; set; }
        public string P5 { get; set; }
        public string P6 { get; set; }

        /// <summary>Недостающие знаки при разборе остаются null.</summary>
        public string FullCode
        {
            get { return P1 + "/" + P2 + P3 + P4 + P5 + "/" + P6; }
            set
            {
                string[] parts = (value ?? string.Empty).Split('/');
                string e2 = parts.Length > 1 ? parts[1] : string.Empty;
                P1 = parts[0].Length > 0 ? parts[0] : null;
                P2 = Sign(e2, 0);
                P3 = Sign(e2, 1);
                P4 = Sign(e2, 2);
                P5 = Sign(e2, 3);
                P6 = parts.Length > 2 ? Sign(parts[2], 0) : null;
            }
        }

        /// <summary>Полный код под именем, под которым его переносит SaveObject.Assign.</summary>
        public string Value
        {
            get { return FullCode; }
        }

        internal static string Sign(string s, int index)
        {
            return s.Length > index ? s.Substring(index, 1) : null;
        }
    }
}

namespace BrokerDataClasses.Excel
{
    /// <summary>
    /// Одна строка листа Excel для предпросмотра: текст ячеек столбцов A..Z, как он показан в Excel.
    /// Других свойств у записи нет: окно импорта строит по ним столбцы A..Z.
    /// </summary>
    public class ExcelRec
    {
        public string A { get; set; }
        public string B { get; set; }
        public string C { get; set; }
        public string D { get; set; }
        public string E { get; set; }
        public string F { get; set; }
        public string G { get; set; }
        public string H { get; set; }
        public string I { get; set; }
        public string J { get; set; }
        public string K { get; set; }
        public string L { get; set; }
        public string M { get; set; }
        public string N { get; set; }
        public string O { get; set; }
        public string P { get; set; }
        public string Q { get; set; }
        public string R { get; set; }
        public string S { get; set; }
        public string T { get; set; }
        public string U { get; set; }
        public string V { get; set; }
        public string W { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
        public string Z { get; set; }
    }
}

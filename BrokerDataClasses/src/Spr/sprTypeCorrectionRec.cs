/*
 * Value of one position of a correction-kind code, shared by the concrete record types. It
 * displays as "code - name".
 */
using BaseDict;
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Значение одного знака кода вида корректировки: номер списка (знака, 1-6), код и наименование.
    /// </summary>
    public abstract class sprTypeCorrectionRec : BaseDictionaryRecord
    {
        [NeedSave]
        public int ID { get; set; }

        [NeedSave]
        public int ListNo { get; set; }

        [DictionaryGridColumn(Name = "Код", Width = 50), NeedSave]
        public string Code { get; set; }

        [DictionaryGridColumn(Name = "Наименование", Width = 400), NeedSave]
        public string Name { get; set; }

        public override bool EqualsID(object obj)
        {
            // Null gives false. The exact-type check keeps records of two different correction
            // dictionaries with the same ListNo and Code from matching each other.
            return obj != null && obj.GetType() == GetType() && ((sprTypeCorrectionRec)obj).ListNo == ListNo && ((sprTypeCorrectionRec)obj).Code == Code;
        }

        public override string ToString()
        {
            return Code + " - " + Name;
        }
    }
}

/*
 * Pairs a numeric sign code with its description for display, storing a null description as empty.
 */
namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Признак представления документа графы 44 (G44_Data.PriznacDocNum): код и наименование.
    /// </summary>
    public class sprPriznacModel
    {
        public sprPriznacModel(int code, string description)
        {
            Code = code;
            Description = description ?? "";
        }

        public int Code { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            // Code 0 acts as "no code": 0 with "X" shows "X", while 7 with "X" shows "7 - X".
            return Code == 0 ? Description : Code + " - " + Description;
        }
    }
}

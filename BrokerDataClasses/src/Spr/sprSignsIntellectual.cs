/*
 * Classifier of intellectual property objects holding sprIntellectualProperty rows. Its window
 * name is set after the base constructor runs, so it replaces any window the base chose.
 */
using BaseDict;

namespace BrokerDataClasses.Spr
{
    [Dictionary]
    public class sprSignsIntellectual : sprClassifier<sprIntellectualProperty>
    {
        public sprSignsIntellectual()
            : base((int)DictionarysID.sprSignsIntellectual, "Сведения об объектах интеллектуальной собственности")
        {
            WindowTypeName = "Broker.SprDlg.DlgIntellectualProperty";
        }
    }
}

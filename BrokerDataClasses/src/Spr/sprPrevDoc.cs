using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник видов предшествующих документов (графа 40 ТД).
    /// </summary>
    [Dictionary]
    public class sprPrevDoc : sprClassifier<sprPrevDocRec>
    {
        public sprPrevDoc()
            : base(0, "Виды предшествующих документов")
        {
        }
    }
}

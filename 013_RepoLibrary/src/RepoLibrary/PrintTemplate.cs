using System.Collections.Generic;
using System.Xml;
using Printing.Optimization;

namespace RepoLibrary
{
    /// <summary>
    /// Печатный шаблон: страницы, стили и группы, прочитанные из xml-файла report version="1".
    /// ID is the number Report.GetTemplate looks it up by; a "#" in Name is replaced by the sheet
    /// number in the print dialog.
    /// </summary>
    public class PrintTemplate
    {
        public PrintTemplate(int id, string name)
        {
            ID = id;
            Name = name;
            Pages = new List<PrintPage>();
            Styles = new List<PrintFont>();
            Groups = new List<PrintGroup>();
        }

        public int ID { get; private set; }
        public string Name { get; set; }
        public List<PrintPage> Pages { get; private set; }
        public List<PrintFont> Styles { get; private set; }
        public List<PrintGroup> Groups { get; private set; }

        /// <summary>
        /// Reads the template file the way PrintEditor does; objects keep the stored coordinates.
        /// </summary>
        public void Load(string xmlFileName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlFileName);
            Pages.Clear();
            Styles.Clear();
            PrintCore.LoadXML2(xmlDoc.DocumentElement, Styles, Pages, Groups, this);
        }

        public PrintText GetText(string name)
        {
            foreach (PrintPage page in Pages)
            {
                foreach (PrintObject item in page.Items)
                {
                    if (item is PrintText && item.Name == name)
                        return (PrintText)item;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks whether value fits the field varName. If not, trimIndex gets the number of
        /// characters that fit together with addedText (the reference to the continuation sheet),
        /// and isFirstTrim tells that none fit, so the reference stands alone. A field missing from
        /// the template needs no trimming.
        /// </summary>
        public bool isNeedTrim(string varName, string value, ref int trimIndex, out bool isFirstTrim, string addedText)
        {
            isFirstTrim = false;
            PrintText pt = GetText(varName);
            if (pt == null || string.IsNullOrEmpty(value))
                return false;
            trimIndex = TrimHelper.GetTrimIndexOptimized(pt, value, addedText ?? "", 0);
            if (trimIndex >= value.Length)
                return false;
            isFirstTrim = trimIndex == 0;
            return true;
        }
    }
}

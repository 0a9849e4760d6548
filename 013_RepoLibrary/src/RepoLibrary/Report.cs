using System.Collections.Generic;

namespace RepoLibrary
{
    /// <summary>
    /// Набор печатных шаблонов программы.
    /// </summary>
    public class Report
    {
        public Report()
        {
            Templates = new List<PrintTemplate>();
        }

        public List<PrintTemplate> Templates { get; private set; }

        /// <summary>
        /// Returns the template with that ID, or null when there is none.
        /// </summary>
        public PrintTemplate GetTemplate(int templateID)
        {
            return Templates.Find(t => t.ID == templateID);
        }
    }
}

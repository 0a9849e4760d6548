using System.Collections.Generic;
using System.IO;
using System.Linq;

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

        /// <summary>
        /// Adds every template file of the folder (see TemplateFiles); a missing folder adds none.
        /// </summary>
        public void Load(string folder)
        {
            foreach (var file in TemplateFiles(folder))
            {
                PrintTemplate template = new PrintTemplate(file.ID, file.Name);
                template.Load(file.Path);
                Templates.Add(template);
            }
        }

        /// <summary>
        /// The template files of the folder, by number: a file "&lt;ID&gt; &lt;Name&gt;.xml" (as
        /// "1 Декларация на товары.xml") is the template with that ID and name. The number and name
        /// are kept in the file name, as the editor saves the file under the name it opened.
        /// </summary>
        public static List<(int ID, string Name, string Path)> TemplateFiles(string folder)
        {
            var files = new List<(int ID, string Name, string Path)>();
            if (!Directory.Exists(folder))
                return files;
            foreach (string path in Directory.GetFiles(folder, "*.xml"))
            {
                string title = System.IO.Path.GetFileNameWithoutExtension(path);
                int space = title.IndexOf(' ');
                int id;
                if (space > 0 && int.TryParse(title.Substring(0, space), out id))
                    files.Add((id, title.Substring(space + 1), path));
            }
            return files.OrderBy(f => f.ID).ToList();
        }
    }
}

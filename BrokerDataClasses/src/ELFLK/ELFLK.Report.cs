using System.IO;
using System.Text;

namespace BrokerDataClasses
{
    public partial class ELFLK
    {
        /// <summary>
        /// Список ФЛК (Manager.exe FLKReport файл): каждый шаблон проверки с подключёнными к нему
        /// функциями контроля (номер, класс, файл сборки), текстом в файл fileName.
        /// </summary>
        public void BuildFLKReport(string fileName)
        {
            StringBuilder report = new StringBuilder();
            foreach (ELTemplate template in GetTemplates())
            {
                report.AppendLine("Шаблон " + template);
                foreach (ELFunction function in GetTemplateFunctions(template.ID))
                {
                    report.AppendLine(string.Join("\t", function.ID, function.TypeName, function.FileName));
                }
                report.AppendLine();
            }
            File.WriteAllText(fileName, report.ToString(), Encoding.UTF8);
        }
    }
}

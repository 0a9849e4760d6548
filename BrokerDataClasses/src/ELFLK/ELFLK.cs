/*
 * Runs the electronic-copy format checks. Check functions, templates and the links between them
 * are read from three SQL tables. Exec resolves each function of a template to a class by
 * reflection and calls that class's static Exec on the parsed document. GetFunctionsFromAssemblies
 * lists candidate functions found in assembly files, in the same shape as the database rows.
 * GetFunctionType caches resolved classes per instance, so repeated runs resolve each assembly and
 * type once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.XPath;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// ФЛК электронной копии: функции контроля (таблица ELFunctions) собраны в шаблоны
    /// (ELTemplates, связи в ELTemplateFunctions); Exec запускает функции шаблона на XML документа.
    /// </summary>
    public partial class ELFLK
    {
        /// <summary>
        /// Holds resolved function classes keyed by file name and type name. A failed lookup is not
        /// stored, so it is retried on the next call.
        /// </summary>
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>
        /// Выполняет все функции шаблона и собирает их ошибки.
        /// </summary>
        public BindingList<ELFunctionResult> Exec(int templateID, string xml)
        {
            BindingList<ELFunctionResult> result = new BindingList<ELFunctionResult>();
            // The XML is parsed once, and the same XPathDocument is passed to every function of
            // the template.
            XPathDocument doc = new XPathDocument(new StringReader(xml));
            foreach (ELFunction function in GetTemplateFunctions(templateID))
            {
                // The class must have a public static Exec that takes one XPathDocument argument.
                // Without it, the lookup gives null, and the whole run stops with an exception,
                // discarding the results already collected.
                MethodInfo exec = GetFunctionType(function).GetMethod("Exec", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(XPathDocument) }, null);
                if (exec == null)
                {
                    throw new Exception(string.Format("ELFLK.Exec: у функции \"{0}\" нет метода Exec.", function.TypeName));
                }
                // The returned object is cast to List<ELFunctionResult>. A null return adds
                // nothing, and an exception inside the function reaches the caller wrapped in
                // TargetInvocationException.
                List<ELFunctionResult> list = (List<ELFunctionResult>)exec.Invoke(null, new object[] { doc });
                if (list != null)
                {
                    foreach (ELFunctionResult item in list)
                    {
                        result.Add(item);
                    }
                }
            }
            // A template with no linked functions returns an empty list.
            return result;
        }

        /// <summary>
        /// Функции, подключённые к шаблону.
        /// </summary>
        protected virtual List<ELFunction> GetTemplateFunctions(int templateID)
        {
            List<ELFunction> list = new List<ELFunction>();
            // Functions come in ascending ID order, which fixes the order of their results in Exec
            // and of their lines in the report.
            using (SqlCommand command = new SqlCommand("select f.[ID], f.[TypeName], f.[FileName] from ELFunctions f inner join ELTemplateFunctions tf on tf.[FunctionID] = f.[ID] where tf.[TemplateID] = @TemplateID order by f.[ID]", MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@TemplateID", templateID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(ReadFunction(reader));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Все функции из базы.
        /// </summary>
        public BindingList<ELFunction> GetFunctions()
        {
            BindingList<ELFunction> list = new BindingList<ELFunction>();
            using (SqlCommand command = new SqlCommand("select [ID], [TypeName], [FileName] from ELFunctions order by [ID]", MSSQLUtils.Connection))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(ReadFunction(reader));
                }
            }
            return list;
        }

        /// <summary>
        /// Все шаблоны из базы.
        /// </summary>
        public BindingList<ELTemplate> GetTemplates()
        {
            BindingList<ELTemplate> list = new BindingList<ELTemplate>();
            using (SqlCommand command = new SqlCommand("select * from ELTemplates order by [ID]", MSSQLUtils.Connection))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                // The Name column is looked up once in the result schema, so the query also works
                // on an ELTemplates table without that column; every Name is then null.
                bool hasName = Enumerable.Range(0, reader.FieldCount).Any(i => reader.GetName(i) == "Name");
                while (reader.Read())
                {
                    list.Add(new ELTemplate
                    {
                        ID = Convert.ToInt32(reader["ID"]),
                        Name = hasName && reader["Name"] != DBNull.Value ? reader["Name"].ToString() : null
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Подключает функцию к шаблону (повторное подключение ничего не меняет).
        /// </summary>
        public void SetTemplateFunction(int templateID, int functionID)
        {
            // The insert runs only when no row already holds this template and function pair.
            ExecuteLink("if not exists (select 1 from ELTemplateFunctions where [TemplateID] = @TemplateID and [FunctionID] = @FunctionID) insert into ELTemplateFunctions ([TemplateID], [FunctionID]) values (@TemplateID, @FunctionID)", templateID, functionID);
        }

        /// <summary>
        /// Отключает функцию от шаблона.
        /// </summary>
        public void UnSetTemplateFunction(int templateID, int functionID)
        {
            // Removing a link that does not exist deletes zero rows and raises no error.
            ExecuteLink("delete from ELTemplateFunctions where [TemplateID] = @TemplateID and [FunctionID] = @FunctionID", templateID, functionID);
        }

        /// <summary>
        /// Функции контроля (классы с атрибутом ELFunction), найденные в файлах сборок.
        /// </summary>
        public BindingList<ELFunction> GetFunctionsFromAssemblies(IEnumerable<string> files)
        {
            BindingList<ELFunction> list = new BindingList<ELFunction>();
            foreach (string file in files)
            {
                Assembly assembly = Assembly.LoadFrom(file);
                // The attribute must be declared on the class itself (inherit is false). A class
                // without a public static ID property is skipped.
                foreach (Type type in assembly.GetTypes().Where(t => t.IsDefined(typeof(ELFunctionAttribute), false)))
                {
                    PropertyInfo id = type.GetProperty("ID", BindingFlags.Public | BindingFlags.Static);
                    if (id == null)
                    {
                        continue;
                    }
                    // Only the file name is kept, not its folder, so GetFunctionType later looks
                    // for the assembly among the loaded ones or in the program folder.
                    list.Add(new ELFunction { ID = Convert.ToInt32(id.GetValue(null, null)), TypeName = type.FullName, FileName = Path.GetFileName(file) });
                }
            }
            return list;
        }

        private static ELFunction ReadFunction(SqlDataReader reader)
        {
            // TypeName and FileName become null when the column is NULL, because DBNull is not a
            // string.
            return new ELFunction
            {
                ID = Convert.ToInt32(reader["ID"]),
                TypeName = reader["TypeName"] as string,
                FileName = reader["FileName"] as string
            };
        }

        private static void ExecuteLink(string sql, int templateID, int functionID)
        {
            using (SqlCommand command = new SqlCommand(sql, MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@TemplateID", templateID);
                command.Parameters.AddWithValue("@FunctionID", functionID);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Класс функции: сборка берётся из загруженных по имени файла, иначе из папки программы.
        /// </summary>
        private Type GetFunctionType(ELFunction function)
        {
            string key = function.FileName + "|" + function.TypeName;
            if (!types.TryGetValue(key, out Type type))
            {
                // The assembly's simple name comes from the file name: a FileName of Checks.dll
                // gives Checks. That name is matched against assemblies already in the domain
                // before the file is loaded from the program's base directory.
                string name = Path.GetFileNameWithoutExtension(function.FileName);
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name)
                    ?? Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, function.FileName));
                type = assembly.GetType(function.TypeName);
                if (type == null)
                {
                    throw new Exception(string.Format("ELFLK: функция \"{0}\" не найдена в \"{1}\".", function.TypeName, function.FileName));
                }
                types[key] = type;
            }
            return type;
        }
    }
}

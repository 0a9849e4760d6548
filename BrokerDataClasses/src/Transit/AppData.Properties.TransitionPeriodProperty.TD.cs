/*
 * Builds the path of the transit declaration's XML template by appending a fixed relative file
 * name to the application path.
 */
namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class TransitionPeriodProperty
            {
                /// <summary>
                /// XML-шаблон электронной копии транзитной декларации (ТД).
                /// </summary>
                public static string GetPathTD()
                {
                    // The parts are joined directly, so the result is a valid path only if GetPath
                    // ends with a backslash.
                    return Core.FileUtils.GetPath() + @"Templates\tdtesadout.xml";
                }
            }
        }
    }
}

/*
 * Reads an optional first argument of the form /connection=value into the shared ConnectionString,
 * then opens the main window with a fixed country code.
 */
using System.CodeDom.Compiler;
using System.Windows;

namespace RateViewer
{
    public partial class App
    {
        public static string ConnectionString { get; private set; }

        void App_Startup(object sender, StartupEventArgs e)
        {
            string countryCode = "KZ";
            if(e.Args.Length > 0)
            {
                // Splitting into at most two parts keeps any '=' inside the value; the key match
                // ignores case.
                var arg = e.Args[0].Split(new[] { '=' }, 2);
                if(arg.Length == 2)
                {
                    if(arg[0].ToLower() == "/connection")
                    {
                        ConnectionString = arg[1];
                    }
                }
            }
            var w = new MainWindow();
            w.SetParam(countryCode);
            w.Show();
        }
    }
}

/*
 * Opens user instructions for a document. Declarations get a section of an import or export HTML
 * page shown in one shared InstructionWindow; those pages are extracted on demand from an archive
 * file. Guarantee calculations and DT statements open a Word file with the shell's default program
 * instead. The SaveObject overload picks the route: for declarations it finds the parent GTD and
 * calls the HelpDoc overload by regime direction.
 */
using System.IO;
using System;
using Core;
using BrokerDataClasses;
using System.Diagnostics;
using Sector.Core;
using Microsoft.Win32;
using Ionic.Zip;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.StatementDT;


namespace Broker
{
	public class Helper
	{
		/// <summary>
		/// The single open instruction window; null means none is open, and wnd_Closed resets it so
		/// the next call creates a new one.
		/// </summary>
		static InstructionWindow wnd;

		/// <summary>Откывает файл с инструкцией на указанный раздел</summary>
		/// <param name="doc">Имя файла (документа) с инструкцией</param>
		/// <param name="bookmark">Ссылка на нужный раздел (bookmark)</param>
        public static void OpenInstruction(HelpDoc doc, string bookmark)
        {
            string path = "";

			// The archive file is required even when both HTML pages already exist, because this
			// check comes before the extraction test.
			string instructionFile=FileUtils.GetPath() + "Instructions\\dt_instr2026.doc";
			if (!File.Exists(instructionFile))
				throw new Exception("Help.OpenInstruction вызвал исключение: не найден файл \"" + instructionFile + "\"");

			//Проверяем наличие нужных нам файлов инструкции
			bool needExtract = !File.Exists(FileUtils.GetPath() + "Instructions\\dt_instr2026\\DT_Imp2026.htm") || !File.Exists(FileUtils.GetPath() + "Instructions\\dt_instr2026\\DT_Exp2026.htm");

			// Extraction runs when either page is missing; DoNotOverwrite keeps files already on
			// disk and writes only the absent ones.
			if (needExtract)
			{
				//Распаковываем нужные нам файлы инструкции из вордовского файла
				using (ZipFile zipFile = ZipFile.Read(instructionFile))
				{
					zipFile.ExtractAll(FileUtils.GetPath()+ "Instructions", ExtractExistingFileAction.DoNotOverwrite);
				}
			}


			string helpFileImport = "Instructions\\dt_instr2026\\DT_Imp2026.htm";
			string helpFileExport = "Instructions\\dt_instr2026\\DT_Exp2026.htm";

            // Any HelpDoc value other than these two leaves path empty, so the File.Exists check
            // below throws.
            switch (doc)
            {
                case HelpDoc.HelpImport:
                    path = FileUtils.GetPath() + helpFileImport;
                    break;
                case HelpDoc.HelpExport:
                    path = FileUtils.GetPath() + helpFileExport;
                    break;
                default:
                    break;
            }

            if (!File.Exists(path))
                throw new System.Exception("Help.OpenInstruction вызвал исключение: не найден файл \"" + path + "\"");

			// A second call reuses and activates the open window instead of opening another.
			if (wnd == null)
			{
				wnd = new InstructionWindow();
				wnd.Closed += new System.EventHandler(wnd_Closed);
				wnd.Show();
			}
			else
			{
				wnd.Activate();
			}

			// The bookmark becomes the URI fragment; an empty bookmark leaves a bare trailing "#".
			wnd.Navigate(path + "#" + bookmark);

        }

		private static void wnd_Closed(object sender, System.EventArgs e)
		{
			wnd = null;
		}



		/// <summary>Откывает файл с инструкцией на указанный раздел</summary>
		/// <param name="obj">Объект, по которому выбирается инструкция; для декларации ищется родительский объект типа GTD</param>
		/// <param name="bookmark">Ссылка на нужный раздел (bookmark)</param>
        public static void OpenInstruction(SaveObject obj, string bookmark)
        {
            // A null object throws instead of returning quietly.
            if (obj == null)
                throw new System.Exception("Help.OpenInstruction вызвал исключение: obj не может быть null.");

            // These objects open their Word file through the shell and return at once, so the
            // bookmark is not used.
            if (obj.MainObject is BrokerDataClasses.PaymentGuaranteeCalculation.PGC || obj.MainObject is PGCGoody)
            {
                string pathToDoc = FileUtils.GetPath() + "Instructions\\PGC.doc";
                if (!File.Exists(pathToDoc))
                    throw new System.Exception(string.Format("Не найден файл \"{0}\".",pathToDoc));

                System.Diagnostics.ProcessStartInfo info = new ProcessStartInfo(pathToDoc);
                Process.Start(info);
                return;
            }

            if (obj.MainObject is BrokerDataClasses.StatementDT.StatementDT || obj.MainObject is StatementDTGoody)
            {
                string pathToDoc = FileUtils.GetPath() + "Instructions\\StatementDT.docx";
                if (!File.Exists(pathToDoc))
                    throw new System.Exception(string.Format("Не найден файл \"{0}\".",pathToDoc));

                System.Diagnostics.ProcessStartInfo info = new ProcessStartInfo(pathToDoc);
                Process.Start(info);
                return;
            }

            // An object with no parent GTD shows nothing and raises no error.
            var gtd = obj.GetParentObject(typeof(BrokerDataClasses.GTD)) as BrokerDataClasses.GTD;

            if (gtd == null)
                return;

            // Any direction other than Import gets the export instruction.
            if (gtd.Regime.Direction == Direction.Import)
                OpenInstruction(HelpDoc.HelpImport, bookmark);
            else
                OpenInstruction(HelpDoc.HelpExport, bookmark);
           
        }


        /// <summary>Возвращает путь к браузеру: установленому по умолчанию, как правило, iexplore.exe.</summary>
        /// Это примерно следующее: C:\Program Files\Internet Explorer\iexplore.exe
        static string GetDefaultBrowserPath()
        {
            // Reads the shell open command for HTML files and returns the text between its first
            // pair of quotes; a missing key or an unquoted value makes this throw.
            string key = @"htmlfile\shell\open\command";
            RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(key, false);
            // Получаем строку, к примеру "C:\Program Files\Internet Explorer\IEXPLORE.EXE" -nohome
            string result = ((string)registryKey.GetValue(null, null)).Split('"')[1];
            return result;
        }
    }
}

/*
 * Test helpers that turn broker declaration objects into electronic copy files and check the
 * result. Each CreateElCopy variant picks an XML template path from TransitionPeriodProperty and
 * wraps the single document in a list. It hands that list to ElDocSaveWrapper, which forwards
 * every call to one ElDocSave instance. The template is assigned in the object initializer, so it
 * is set before CreateDocument runs. Failures surface as MSTest assertions, either on the returned
 * flag or on the saver's error count, and UpdateDefaultNamespace rewrites a saved XML file so its
 * root default namespace is declared under a prefix.
 */
using BrokerDataClasses;
using BrokerDataClasses.ElDoc;
using Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Linq;
using BrokerDataClasses.Transit;
using static BrokerDataClasses.AppData;
using static BrokerDataClasses.AppData.Properties;
using BrokerDataClasses.KDTKTS;

namespace DocumentsTest.ElCopy
{
    /// <summary>
    /// IProgress sink whose four methods do nothing, so a saver given it shows no progress
    /// anywhere.
    /// </summary>
    internal class ConsoleProgress : IProgress
    {
		public void BeginProgressBar(string title)
		{
		}

		public void SetTitel(string title)
		{
		}

		public void DoProgressBar(double percentage)
		{
		}

		public void EndProgressBar()
		{
		}
    }
	
    public class ElDocSaveWrapper
    {
        /// <summary>
        /// Every member of the wrapper reads or writes this one instance, so the template, progress
        /// sink and error state all belong to the same save run.
        /// </summary>
        readonly ElDocSave save;
        public ElDocSaveWrapper()
        {
            save = new ElDocSave();
        }

        public string XMLTemplate
        {
            get
            {
                return save.XMLTemplate;
            }

			set
            {
                save.XMLTemplate = value;
            }
        }

        /// <summary>
        /// Exposes only the first four options; the last three ElDocSave.CreateDocument arguments
        /// are always passed as false.
        /// </summary>
        public bool CreateDocument(
            List<SaveObject> lst,
            string SaveFileName = "",
            bool zeroDecimal = false,
            byte secrettags = 0)
        {
            return save.CreateDocument(lst, SaveFileName, zeroDecimal, secrettags, false, false, false);
        }

        internal IProgress Progress
        {
            get
            {
                return save.Progress;
            }

			set
			{
                save.Progress = value;
			}
        }
		
        internal string GetErorrList()
        {
            return save.GetErorrList();
        }
		
        public int ErrorCount
		{
			get
			{
				return save.ErrorCount;
			}
		}
    }

    public static class StringUtils
	{
		/// <summary>
		/// Removes carriage returns, line feeds and spaces but no other whitespace, so "a b"
		/// followed by CR LF and "c" becomes "abc" while tabs stay.
		/// </summary>
		public static string ClearStr(string str)
        {
            StringBuilder sb = new StringBuilder(str);
            sb.Replace("\r", "");
            sb.Replace("\n", "");
            sb.Replace(" ", "");
            return sb.ToString();
        }
	}

    [TestClass]
    [DeploymentItem("ELFunctions.dll")]
    [DeploymentItem(@"TestDocuments\TST-73", @"TestDocuments\TST-73")]
    public class TST73TD : UnitTests.BaseDbTest
    {

    }

	public static class ElCopyHelper
	{

		/// <summary>
		/// Writes the result to fileTo, which may equal file because XDocument.Load reads the whole
		/// document first. When the root has no attribute named ESADout_CU, the prefix ESADout_CU
		/// is bound to the root's default namespace and the default xmlns declaration is dropped.
		/// Elements then keep their namespace but are written with the prefix. If the attribute
		/// already exists, the document is saved unchanged.
		/// </summary>
		public static void UpdateDefaultNamespace(string file, string fileTo)
		{
			if (!File.Exists(file))
			{
				throw new FileNotFoundException("file not found! " + file);
			}

			XDocument xdocument = XDocument.Load(file);
			if (xdocument.Root == null)
			{
				throw new Exception("Root in XML is NULL!");
			}

			XNamespace rootNameSpace = xdocument.Root.GetDefaultNamespace();

			if (xdocument.Root.Attributes().All(e => e.Name.LocalName != "ESADout_CU"))
			{
				xdocument.Root.Add(new XAttribute(XNamespace.Xmlns + "ESADout_CU", rootNameSpace));
				xdocument.Root.Attributes().Where(e => e.IsNamespaceDeclaration && e.Name.LocalName == "xmlns").Remove();
			}

			xdocument.Save(fileTo);
		}

		/// <summary>
		/// Loads filename into target and writes its electronic copy to elCopyFile with secrettags
		/// 1. Only GTD and TD targets get a template and are loaded; any other type reaches the
		/// saver unloaded and with an empty template. Success is judged by a zero ErrorCount and
		/// the presence of the output file, not by CreateDocument's return value.
		/// </summary>
		public static void CreateElCopy(
			string filename,
			string elCopyFile,
			BrokerSaveObject target)
		{
			Assert.IsTrue(File.Exists(filename), "File not found:" + filename);
			string xmlTemplatePath = string.Empty;
			if (target is GTD)
			{
				xmlTemplatePath = TransitionPeriodProperty.GetPathDT();
				((GTD)target).LoadFromFile(filename);
			}

			if (target is TD)
			{
				xmlTemplatePath = TransitionPeriodProperty.GetPathTD();
				((TD)target).LoadFromFile(filename);
			}

			List<SaveObject> arrayDocument = new List<SaveObject>() { target };

			ElDocSaveWrapper elCopygetter = new ElDocSaveWrapper
			{
				XMLTemplate = xmlTemplatePath
			};

			elCopygetter.CreateDocument(arrayDocument, elCopyFile, false, 1);
			var errorList = elCopygetter.GetErorrList();

			Assert.AreEqual(0, elCopygetter.ErrorCount, errorList);

			Assert.IsTrue(File.Exists(elCopyFile), "File not found" + elCopyFile);
		}

        /// <summary>
        /// Saves an already filled GTD with the DT template; unlike the file-based overload, this
        /// one asserts on the CreateDocument result.
        /// </summary>
        public static void CreateElCopy(GTD fdata, string saveto)
        {
            string xmlTemplatePath = TransitionPeriodProperty.GetPathDT();

            List<SaveObject> arrayDocument = new List<SaveObject>() { fdata };

            ElDocSaveWrapper elCopygetter = new ElDocSaveWrapper
            {
                XMLTemplate = xmlTemplatePath
            };

            Assert.IsTrue(
                elCopygetter.CreateDocument(arrayDocument, saveto, false, 1),
                "cant create elcopy!");
        }

      	/// <summary>
      	/// Passes zeroDecimal true and secrettags 0, unlike the GTD helpers, and supplies the no-op
      	/// progress sink.
      	/// </summary>
      	public static void CreateElCopyKDTKTS(KDTKTS fdata, string saveto)
      	{
      		ConsoleProgress progress = new ConsoleProgress();
      		string xmlTemplatePath = TransitionPeriodProperty.GetPathKDTKTS();
      
      		List<SaveObject> arrayDocument = new List<SaveObject>() { fdata };
      
      		ElDocSaveWrapper elCopygetter = new ElDocSaveWrapper
      		{
      			XMLTemplate = xmlTemplatePath,
      			Progress = progress
      		};
      		Assert.IsTrue(elCopygetter.CreateDocument(arrayDocument, saveto, true, 0), "cant create elcopy!");
      	}

        /// <summary>
        /// Loads a GTD and saves its copy while sampling elapsed time and managed heap growth for
        /// each phase; only the success flag and the existence of the output file are asserted.
        /// </summary>
        public static void CreateElCopyCheckMemoryGTD(string xd3Filename, string saveto)
        {
			long memory = GC.GetTotalMemory(false);
			Stopwatch readStopwatch = Stopwatch.StartNew();

            FileInfo xfi = new FileInfo(xd3Filename);
            GTD g = new GTD();
            g.LoadFromFile(xd3Filename);
            readStopwatch.Stop();
			// Collecting after the stopwatch stops keeps GC time out of the read timing. Because g
			// is still referenced, the memory delta reflects what the loaded declaration retains.
			GC.Collect();
            long elapsedmSecReadFromFile = readStopwatch.ElapsedMilliseconds;
		    TestUtils.ConvertSize(GC.GetTotalMemory(false) - memory);
		
            string xmlTemplatePath = TransitionPeriodProperty.GetPathDT();

            List<SaveObject> arrayDocument = new List<SaveObject>() { g };

            // A fresh collection and baseline here keep garbage from the load phase out of the
            // save-phase memory delta.
            GC.Collect();
            memory = GC.GetTotalMemory(false);

            Stopwatch elcopyStopwatch = Stopwatch.StartNew();
            ElDocSaveWrapper elCopygetter = new ElDocSaveWrapper
            {
                XMLTemplate = xmlTemplatePath
            };

			bool succsess = elCopygetter.CreateDocument(arrayDocument, saveto, false, 1);
            elcopyStopwatch.Stop();
            var elapsedmSecCreateElCopy = elcopyStopwatch.ElapsedMilliseconds;
			TestUtils.ConvertSize(GC.GetTotalMemory(false) - memory);
            Assert.IsTrue(succsess, "cant create elcopy!");
			Assert.IsTrue(File.Exists(saveto), "failed create file " + saveto);
			FileInfo tfi = new FileInfo(saveto);
        }
    }

    [TestClass]
    [DeploymentItem(@"TestDocuments\ElCopy", @"TestDocuments\ElCopy")]
	public class ElCopyTDTest : UnitTests.BaseDbTest
    {
		[TestMethod]
		public void CreateElCopyTD()
		{
			// The source comes from the deployed TestDocuments\ElCopy folder; the millisecond
			// timestamp gives each run a distinct output name under fAppPath.
			string xd3Filename = Path.Combine(fDocPath, "ElCopy", "TDElCopyTest.xt3");
            Assert.IsTrue(File.Exists(xd3Filename), "File not found" + xd3Filename);
            TD td = new TD();
            string saveto = Path.Combine(fAppPath, "CreateElCopyTD" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xml");
            ElCopyHelper.CreateElCopy(xd3Filename, saveto, td);
        }
    }

	[TestClass]
	public class ElCopyTest : UnitTests.BaseDbTest
	{
    }
}

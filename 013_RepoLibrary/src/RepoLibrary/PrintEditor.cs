/*
 * Keeps an editable print layout in memory: pages holding named text and line objects, named font
 * styles, groups, string variables and a command-set string. A zero-based current page index, -1
 * when there is none, decides where AddLine and AddText place new objects. AddPage, Init, NextPage
 * and PrevPage move it, and PageIndex exposes it one-based. Load and Save go through PrintCore to
 * and from XML. GetCommand, CommandsCaption, ParseStatement and ParseProperty read quoted
 * captions, commands and key=value statements from the command set and resolve Object.Property
 * references by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace RepoLibrary
{
    #region PrintEditor
	//=========================================================================
	public class PrintEditor
	{
		#region Private
        private int _pageIndex; // Номер текущей страницы
		private string _fileName; // Имя xml-файла
		private List<PrintFont> _styles; // список стилей
		private List<PrintPage> _pages; // список страниц
        private string _commandSet = ""; // Строка с описанием команд
        /// <summary>
        /// Named string values behind the indexer; its setter keeps one entry per key.
        /// </summary>
        private List<KeyValuePair<string, string>> _variables;
        private List<PrintGroup> _groups;
        #endregion

        #region Constructor
        public PrintEditor()
		{
			_fileName = "";
			// -1 means no current page. Init or AddPage must run before AddLine or AddText, which
			// index _pages with this value.
			_pageIndex = -1;
			_styles = new List<PrintFont>();
			_pages = new List<PrintPage>();
            _variables = new List<KeyValuePair<string, string>>();
            _groups = new List<PrintGroup>();
		}
        #endregion

        #region Destructor
        /// <summary>
        /// Runs on the finalizer thread and only resets the page index; the lists a caller may
        /// still hold are left as they are.
        /// </summary>
        ~PrintEditor()
		{
			_pageIndex = -1;
		}
        #endregion

        #region Groups
       
        public PrintGroup AddGroup()
        {
            PrintGroup g = new PrintGroup();
            // Every new group gets the same default name, so until they are renamed FindGroup
            // returns only the earliest of them.
            g.Name = "Новая группа";
            _groups.Add(g);
            return g;
        }

        public List<PrintGroup> PrintGroups
        { 
            get{
                return  _groups; 
            }
        }

        public PrintGroup FindGroup(string GroupName)
        {
            foreach (PrintGroup g in _groups)
            {
                if (g.Name == GroupName)
                {
                    return g;
                }
            } 
            return null;
        }

        #endregion
   
        #region Methods
        //---------------------------------------------------------------------
        public void AddPage()
		{
			PrintCore.AddPage(_pages, this);
            // The new page is appended last and becomes the current page.
            _pageIndex = _pages.Count - 1;
		}
        //---------------------------------------------------------------------
        public void Init()
		{
			// первоначально в документе должна быть хотя бы одна страница
			if (_pages.Count == 0) AddPage();
			// The first page becomes current even when pages already existed.
			_pageIndex = 0;
		}
 
        //---------------------------------------------------------------------
        public void Reset()
		{
			_fileName = "";
			_pageIndex = -1;
			// освобождение страниц
			foreach (PrintPage page in _pages)
			{
				// Each page is reset before the lists are cleared, returning the editor to its
				// constructed state.
				page.Reset();
			}
            // освобождение всех страниц и их объектов
			_pages.Clear();
			_styles.Clear();
			_commandSet = "";
            _variables.Clear();
            _groups.Clear();
		}
        //---------------------------------------------------------------------
        public void Load(string xmlFileName)
		{
			XmlDocument _xmlDoc = new XmlDocument();
			_xmlDoc.Load(xmlFileName);
            XmlElement nodeDocument = _xmlDoc.DocumentElement;
            XmlNode version = nodeDocument.Attributes.GetNamedItem("version");
            // Only a root named report with version "1" goes through LoadXML2, records the file
            // name and runs Init. Any other root goes to ImportXML: the file name is left
            // unchanged, and the first page becomes current only if none was current before.
            if ((nodeDocument.Name == "report")&&(version.Value =="1"))
            {
                _fileName = xmlFileName;
                PrintCore.LoadXML2(nodeDocument, _styles, _pages, _groups, this);
                Init(); // Инициализация редактора
            }
            else
            {
                PrintCore.ImportXML(nodeDocument, _pages);
                if (_pageIndex == -1 && _pages.Count > 0) _pageIndex = 0;
            }
		}
        //---------------------------------------------------------------------
        public void Save(string xmlFileName)
		{
            PrintCore.SaveXML2(xmlFileName, _styles, _pages,_groups, this);
			// The file name is recorded only after SaveXML2 returns, so an exception there keeps
			// the previous name.
			_fileName = xmlFileName;
		}
        //-----------------------------------------------------------------------------------------
        public PrintFont AddStyle()
        {
            PrintFont style = new PrintFont();
            style.Name = "Новый стиль";
            _styles.Add(style);
            return style;
        }
        public PrintFont StyleByName(string styleName)
        {
            if (_styles == null) return null;
			return PrintCore.StyleByName(_styles, styleName);
        }
        //---------------------------------------------------------
        public PrintObject GetItemByName(string FieldName)
        {
            // The flag carries a match out of the inner loop so the outer loop stops too. Pages
            // and items are searched in order, and null means no match.
            bool flag = false;
            PrintObject retVal = null;
            foreach (PrintPage page in _pages)
            {
                foreach (PrintObject item in page.Items)
                {
                    if (item.Name == FieldName)
                    {
                        retVal = item;
                        flag = true;
                        break;
                    }
                }
                if (flag == true)
                {
                    break;
                }
            }
            return retVal;
        }

        public bool SetTextValue(string FieldName, string FieldValue)
        {
            bool flag = false;
            PrintObject item = GetItemByName(FieldName);
            // Only text objects take a value; lines and missing names return false and change
            // nothing.
            if (item is PrintText)
            {
                (item as PrintText).Text = FieldValue;
                flag = true;
            }
            return flag;
        }

		public bool GetCommand(string Caption, ref string Command, ref string Statement)
        {
            bool retVal = false;
            // The command set is read as entries shaped 'Caption'(Command){Statement}, and every
            // opening quote needs a closing one. Each pass compares the text between a pair of
            // quotes with Caption; on a miss it skips past the closing quote, so the next quote
            // opens the next caption. Example: with "'Save'(s){a=1&b=2}" and Caption "Save",
            // Command becomes "s" and Statement "a=1&b=2". With no match the ref arguments stay
            // untouched.
            string s = _commandSet;
            while (s.IndexOf("'") != -1)
            { 
                s = s.Substring(s.IndexOf("'")+1);
                if (s.Substring(0, s.IndexOf("'")) == Caption)
                { 
                    s = s.Substring(s.IndexOf("(")+1);
                    Command = s.Substring(0, s.IndexOf(")"));
                    s = s.Substring(s.IndexOf(")")+1);
                    s = s.Substring(s.IndexOf("{") + 1);
                    Statement = s.Substring(0, s.IndexOf("}"));
                    retVal = true;
                    break;
                }
                s = s.Substring(s.IndexOf("'") + 1);
            }
            return retVal;
        }

        public List<KeyValuePair<string, string>> ParseStatement(string Statement)
        {
            List<KeyValuePair<string, string>> retVal = new List<KeyValuePair<string, string>>();
            // Splits on '&' and then at the first '=' of each segment: "a=1&b=x=y" gives (a, 1)
            // and (b, "x=y"). An empty statement gives an empty list, and every segment must
            // contain '='.
            while (Statement.Length > 0)
            {
                string Var = Statement.Substring(0, Statement.IndexOf('='));
                Statement = Statement.Substring(Statement.IndexOf('=') + 1);
                string Val;
                if (Statement.IndexOf('&') != -1)
                {
                    Val = Statement.Substring(0, Statement.IndexOf('&'));
                    Statement = Statement.Substring(Statement.IndexOf('&') + 1);
                }
                else
                {
                    Val = Statement;
                    Statement = "";
                }
                retVal.Add(new KeyValuePair<string, string>(Var, Val));
            }
            return retVal;
        }
        public string ParseProperty(string Property)
        {
            // The text before the first '.' names the object and everything after it names the
            // property, so the input must contain a '.'. "printeditor" in any case reads from the
            // editor itself; other names go through GetItemByName, as in "Text1.Text". A blank
            // part, an unknown object or a property that cannot be read returns "".
            string objName = Property.Substring(0, Property.IndexOf('.'));
            string Prop = Property.Substring(Property.IndexOf('.') + 1);
            if ((objName == "")|(Prop == ""))
            {
                return "";
            }
            object obj;
            if (objName.ToLower() == "printeditor")
            {
                obj = this;
            }
            else
            {
                obj = GetItemByName(objName);
            }
            if (obj == null)
            {
                return "";
            }
            PropertyInfo pi = obj.GetType().GetProperty(Prop);
            if (pi != null && pi.CanRead)
                return pi.GetValue(obj, null).ToString();
            else
                return "";

        }
		#endregion
        #region Properties
        public int PageIndex
        {
            // One-based for callers, so 0 means no current page.
            get { return _pageIndex+1; }
        }
        public int PageCount
        {
            get { return _pages.Count; }
        }
        public int PageItemsCount
        {
            get 
            { 
                int Result = 0;
                if (_pageIndex != -1)
                {
                    Result = _pages[_pageIndex].Items.Count;
                }
                return Result;
            }
        }
        public PrintPage PageItems
        {
            get
            {
                if (_pageIndex > -1)
                {
                    return _pages[_pageIndex];
                }
                return null;
            }
        }
        public string FileName
        {
            get
            {
                return _fileName;
            }
        }
        //-----------------------------------------------------------------------
        public List<PrintFont> Styles 
        {
            get { return _styles; }
        }
        //-----------------------------------------------------------------------
        public List<PrintPage> Pages
        {
            // Returns the live list, so outside additions or removals do not adjust the current
            // page index.
            get { return _pages; }
        }
        //-----------------------------------------------------------------------
        public string CommandSet
        {
            get { return _commandSet; }
            set { _commandSet = value; }
        }
        //--------------------------------------------------
        public List<string> CommandsCaption
        {
            get
            {
                List<string> Result = new List<string>();
                // Collects the text between each pair of quotes with the same walk as GetCommand:
                // "'A'(x){} 'B'(y){}" gives A and B.
                string s = _commandSet;
                while (s.IndexOf("'") != -1)
                {
                    s = s.Substring(s.IndexOf("'") + 1);
                        Result.Add(s.Substring(0, s.IndexOf("'")));
                    s = s.Substring(s.IndexOf("'") + 1);
                }
                return Result;
            }
        }
        //---------------------------------------------------
        public object this[string key]
        {
            get
            {
                // A missing key gives null, because Find returns a default pair whose Value is
                // null.
                return _variables.Find(item => item.Key == key).Value;
            }
            set
            {
                // value must be a string or null because it is cast. An unchanged value leaves the
                // list alone; a changed value replaces the pair and moves it to the end; a new key
                // is appended.
                KeyValuePair<string, string> kvp = _variables.Find(item => item.Key == key);
                bool Flag = false;
                if (kvp.Key == key)
                {
                    if (kvp.Value != (string)value)
                    {
                        _variables.Remove(kvp);
                        Flag = true;
                    }
                }
                else
                {
                    Flag = true;
                }
                if (Flag)
                {
                    kvp = new KeyValuePair<string, string>(key, (string)value);
                    _variables.Add(kvp);
                }
            }
        }
        //-----------------------------------------------------------------------
        #endregion
        #region Pages Navigation
        //---------------------------------------------------------------------
        public bool NextPage()
        {
            bool Result = false;
            // Stepping off the last page appends a new one, so this always succeeds. From -1 with
            // no pages it creates the first page and makes it current.
            if (_pageIndex == _pages.Count - 1)
            {
                PrintCore.AddPage(_pages, this);
            }            
            _pageIndex = _pageIndex + 1;
            Result = true;
            return Result;
        }
        //--------------------------------------------
        public bool PrevPage()
        {
            bool Result = _pageIndex > 0;
            if (Result)
            {
                _pageIndex = _pageIndex - 1;
            }
            return Result;
        }
        //---------------------------------------------------------------------
        public int GetPageIndex(PrintPage page)
        {
            // One-based like PageIndex; a page not in this editor gives 0.
            return _pages.IndexOf(page)+1;
        }
        #endregion
        #region Add Objects / Сreate defaults
        //---------------------------------------------------------------------
        public PrintLine AddLine(float x1 = 10f, float y1 = 10f, float x2 = 300f,
		  float y2 = 10f,PrintLine cloneMaster = null)
        {
            PrintLine item;
            if(cloneMaster != null)
            {
                item = new PrintLine(x1, y1, x2, y2, cloneMaster);
            }
            else
            {
                item = new PrintLine(x1, y1, x2, y2);    
            }
            
			// Parent is set after construction, so a cloned line lands on the current page even
			// though ClonProperties copied the master's parent. Every new line also gets a freshly
			// generated name.
			item.Parent = _pages[_pageIndex];
            item.Name = UniqueName(PrintObjects.Line);
            _pages[_pageIndex].AddObject(item);
            return item;
        }
        //---------------------------------------------------------------------
        public PrintText AddText(float x1 = 10f, float y1 = 10f, float x2 = 200f,
            float y2 = 40f,PrintText pr = null)
        {
            PrintText item;
            if(pr != null)
            {
                item = new PrintText(x1, y1, x2, y2, pr);
            }
            else
            {
                item = new PrintText(x1, y1, x2, y2);
                // The default font applies only to fresh text; a text built from pr keeps what its
                // constructor sets.
                item.FontName = "Arial";
                item.FontSize = 12;
            }
            item.Parent = _pages[_pageIndex];
            item.Name = UniqueName(PrintObjects.Text);
            _pages[_pageIndex].AddObject(item);
            return item;
        }
        #endregion
        #region Names
        //---------------------------------------------------------
        public bool UniqueName(PrintObjects anObject, string NewName)
        {
            // Returns true when the name is free. Names are compared only among objects of the
            // same kind, so a line and a text may share a name, and an empty name is never free.
            if (NewName == "")
            {
                return false;
            }
            bool Result = false;
            foreach (PrintPage page in _pages)
            {
                foreach (PrintObject item in page.Items)
                {
                    if ((anObject == PrintObjects.Line && item is PrintLine)||
						(anObject == PrintObjects.Text && item is PrintText))
                    {
                        if (item.Name == NewName)
                        {
                            Result = true;
                            break;
                        }
                    }
                }
                if (Result == true)
                {
                    break;
                }
            }
            return !Result;
        }

        public string UniqueName(PrintObjects anObject)
        {
            string s = "Text";
            if (anObject == PrintObjects.Line)
            {
                s = "Line";
            }
            // Picks the smallest free number counting from 1: with Text1 and Text3 present the
            // result is Text2. Every kind other than Line uses the Text prefix.
            int i = 1;
            string st = s;
            while (!UniqueName(anObject, st + i.ToString()))
            {
                i++;
            }
            return st+i.ToString();
        }
        //---------------------------------------------------------
        #endregion
    }
    #endregion
}

/*
 * Describes a named font style with a family name, pixel size, bold and italic, and converts it to
 * and from a compact text form such as "italic bold 12px Arial". Numbers in that form use
 * Core.FormatInfo.NumberFormat.
 */
using System;

namespace RepoLibrary
{
    #region PrintFont
    //=========================================================================
	public class PrintFont
	{
		#region Private
		private bool _bold;
		private bool _italic;
		private float _size;
		private string _fontName;
		private string _name;
		#endregion
		#region Constructor and destructor

        public PrintFont()
		{
			Reset();
		}
		#endregion
		#region Methods
		//--------------------------------------------------------
		public void Reset()
		{
			_bold = false;
			_italic = false;
			_size = 0;
			_fontName = "";
			_name = "";
		}
		//--------------------------------------------------------
		public bool Parse(string ParseString)
		{
			if (ParseString.Length > 0)
			{
				try
				{
					// Expects the order that ToString writes: an optional "italic " and then "bold
					// " at the start, a size ending in "px" plus a space, then the family name.
					// "italic bold 12px Arial" sets both flags, size 12 and name Arial.
					string s = ParseString.Trim();
					// Italic and bold are always set from the text, but size and name change only
					// when present, so earlier values survive a string that omits them. An empty
					// string changes nothing and returns true; a failure returns false with the
					// fields already set left as they are.
					_italic = (s.IndexOf("italic") == -1) ? false : true;
					if (_italic)
					{
						s = s.Substring("italic".Length + 1);
					}
					_bold = (s.IndexOf("bold") == -1) ? false : true;
					if (_bold)
					{
						s = s.Substring("bold".Length + 1);
					}
					if (s.IndexOf("px") != -1)
					{
						_size = float.Parse(s.Substring(0, s.IndexOf("px")), Core.FormatInfo.NumberFormat);
						s = s.Substring(Math.Min(s.IndexOf("px") + 3, s.Length));
					}
                    if (s.Length > 0)
                    {
                        _fontName = s;
                    }
				}
				catch
				{
					return false;
				}
			}
			return true;
		}
		//--------------------------------------------------------
		public override string ToString()
		{
			// Builds from the back to the front, adding a space only before a non-empty remainder.
			// A zero size is omitted, and Name never appears in the text.
			string s = _fontName;
			if (_size != 0)
			{
				if (s.Length > 0) { s = " " + s; }
				s = _size.ToString(Core.FormatInfo.NumberFormat) + "px" + s;
			}
			if (_bold)
			{
				if (s.Length > 0) { s = " " + s; }
				s = "bold" + s;
			}
			if (_italic)
			{
				if (s.Length > 0) { s = " " + s; }
				s = "italic" + s;
			}
			return s;
		}
		#endregion
		#region Properties
		//--------------------------------------------------------
		public string Name
		{
			get { return _name; }
			set
			{
				if (_name != value)
				{
					_name = value;
				}
			}
		}
		//--------------------------------------------------------
		public float Size
		{	
			get { return _size; }
			set
			{
				if (_size != value)
				{
					_size = value;
				}
			}
		}
		//--------------------------------------------------------
		public string FontName
		{
			get { return _fontName; }
			set
			{
				if (_fontName != value)
				{
					_fontName = value;
				}
			}
		}
		//--------------------------------------------------------
		public bool Bold
		{
			get { return _bold; }
			set
			{
				if (_bold != value)
				{
					_bold = value;
				}
			}
		}
		//--------------------------------------------------------
		public bool Italic
		{
			get { return _italic; }
			set
			{
				if (_italic != value)
				{
					_italic = value;
				}
			}
		}
		//--------------------------------------------------------
		#endregion
	}
	#endregion
}

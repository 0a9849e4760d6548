/*
 * Abstract WPF window that shows a dictionary's records. BaseDictionary sets DataSource,
 * SelectedRow and IsModal before showing it, and reads SelectedRow after it closes. Subclasses
 * call OnOkClicked on confirmation, and the non-dialog show path records that as acceptance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace BaseDict
{
	public abstract class BaseDictWindow : Window
	{
		protected BaseDictionary fDict;

		/// <summary>
		/// When true, ExecWindowed uses ShowDialog and judges the result by DialogResult. When
		/// false, it shows the window modelessly and waits for OkClicked and Closed.
		/// </summary>
		public virtual bool IsDialog { get; set; } = true;

		public abstract IBindingList DataSource { get; set; }

		public abstract object SelectedRow { get; set; }

		public bool IsImportMode { get; set; }

		public bool IsOriginalList { get; set; }
		
		public abstract bool IsModal { get; set; }

		public BaseDictWindow()
		{

		}
		public BaseDictWindow(BaseDictionary aDict) : this()
		{
			// A null dictionary is rejected here, so fDict is set for every window built through
			// this constructor.
			if(aDict == null)
			{
				throw new Exception("BaseDictWindow.BaseDictWindow вызвал исключение: \"параметр aDict не может быть null\"");
			}
			fDict = aDict;
			
			IsOriginalList = false;
		}
		public event EventHandler NeedClosing;
		public void DoNeedClosing()
		{
			if (NeedClosing != null)
			{
				// Raised with a null sender and null arguments.
				NeedClosing(null, null);
			}
		}
		public virtual event EventHandler OkClicked;
		protected virtual void OnOkClicked(EventArgs e)
		{
			if(OkClicked != null)
			{
				OkClicked(this, e);
			}
		}
	}
}

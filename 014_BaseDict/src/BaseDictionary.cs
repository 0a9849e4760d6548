/*
 * Loads a lookup dictionary from a table or a registered data provider, keeping all languages'
 * records in an original list and a per-language view in a second list. Load fills both lists,
 * SetLanguage rebuilds the view, and Delete removes a record and its same-ID variants from both,
 * with list changes marshalled through the synchronization context captured at construction. The
 * Exec methods open a selection window over the view and block the caller in a nested dispatcher
 * frame until it closes; meanwhile the Window property stops them from opening a second window.
 * Revert replaces the table's rows from RevertTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BaseDict;
using Sector.Core;

namespace BaseDict
{
	public class BaseDictionary
	{
		/// <summary>
		/// IDs of the dictionaries callers look up by name.
		/// </summary>
		public static class DictionaryNameSpr
		{
			public const int sprTnved = 7;
		}

		/// <summary>
		/// Current language of the view. Records reset this field to force SetLanguage to rebuild
		/// the view.
		/// </summary>
		public int fLanguage;

		/// <summary>
		/// Every loaded record of every language, in load order.
		/// </summary>
		protected IBindingList fOriginalList;

		/// <summary>
		/// The view given to windows. After Load it holds all records; after SetLanguage it holds
		/// only the chosen language plus its fallbacks.
		/// </summary>
		protected IBindingList fList;

		internal bool fIsLoad;

		private object[] fParameters;

		/// <summary>
		/// Distinct Lang values met during Load. Load adds to this list but does not clear it.
		/// </summary>
		protected List<int> fLangList = new List<int>();

		/// <summary>
		/// Table name remembered by Load and reused by Revert.
		/// </summary>
		private string ftable = "";

		/// <summary>
		/// Captured in the constructor. When it is non-null, list changes are run through it, so
		/// they happen on the creating thread.
		/// </summary>
		private readonly SynchronizationContext synchronizationContext;

		private bool fIsVisibleEditPanel;

		private List<string> _hiddenColumns = new List<string>();

		private Dictionary<string, string> _columnRenames = new Dictionary<string, string>();

		/// <summary>
		/// Keys match regardless of case, but a dictionary assigned through ColumnFilters keeps its
		/// own comparer instead.
		/// </summary>
		private Dictionary<string, string> _columnFilters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		private Dictionary<string, int> _columnVisibleIndexOverrides = new Dictionary<string, int>();

		public Assembly AssemblyDialogs { get; set; }

		public IBindingList OriginalList => fOriginalList;

		public string WindowTypeName { get; set; }

		public bool IsVisibleEditPanel
		{
			get
			{
				return fIsVisibleEditPanel;
			}
			set
			{
				fIsVisibleEditPanel = value;
			}
		}

		public string TypeEditDlgName { get; set; }

		public Type WindowType
		{
			get
			{
				if (string.IsNullOrEmpty(WindowTypeName))
				{
					return null;
				}

				if (AssemblyDialogs == null)
				{
					throw new Exception("BaseDictionary.WindowType: не указана сборка с диалогами.");
				}

				// The type is looked up case-insensitively and without throwing, so a missing type
				// gets this class's own message.
				Type type = AssemblyDialogs.GetType(WindowTypeName, throwOnError: false, ignoreCase: true);
				if (type == null)
				{
					throw new Exception("BaseDictionary.WindowType: Не найден тип данных \"" + WindowTypeName + "\"");
				}

				return type;
			}
		}

		public Type TypeEditDlg
		{
			get
			{
				if (string.IsNullOrEmpty(TypeEditDlgName))
				{
					return null;
				}

				if (AssemblyDialogs == null)
				{
					throw new Exception("BaseDictionary.TypeEditDlg: не указана сборка с диалогами.");
				}

				// Unlike WindowType, this lookup is case-sensitive.
				if (AssemblyDialogs.GetType(TypeEditDlgName) == null)
				{
					throw new Exception("BaseDictionary.TypeEditDlg: Не найден тип данных \"" + TypeEditDlgName + "\"");
				}

				return AssemblyDialogs.GetType(TypeEditDlgName);
			}
		}

		public string Name { get; set; }

		public int ID { get; set; }

		public IBindingList List => fList;

		public int Language
		{
			get
			{
				return fLanguage;
			}
			set
			{
				SetLanguage(value);
			}
		}

		/// <summary>
		/// The window currently opened by an Exec method, or null. While it is non-null, further
		/// Exec calls activate it instead of opening another.
		/// </summary>
		private BaseDictWindow Window { get; set; }

		/// <summary>
		/// Rebuilds the view from the records of langID. Unless langID is 570, it then adds each
		/// language-570 record that has no EqualsID match in the view. Example: original {A/1,
		/// A/570, B/570} with langID 1 gives {A/1, B/570}. When langID equals the current language,
		/// nothing changes and no event fires.
		/// </summary>
		public void SetLanguage(int langID)
		{
			if (langID != fLanguage)
			{
				ModifyList(delegate(IBindingList list)
				{
					list.Clear();
					for (int i = 0; i < fOriginalList.Count; i++)
					{
						if (((BaseDictionaryRecord)fOriginalList[i]).Lang == langID)
						{
							list.Add(fOriginalList[i]);
						}
					}

					if (langID != 570)
					{
						for (int j = 0; j < fOriginalList.Count; j++)
						{
							if (((BaseDictionaryRecord)fOriginalList[j]).Lang == 570)
							{
								bool flag = false;
								// This is a linear scan for each candidate, so the fallback pass
								// costs the original count times the view count.
								for (int k = 0; k < list.Count; k++)
								{
									if (((BaseDictionaryRecord)list[k]).EqualsID(fOriginalList[j]))
									{
										flag = true;
										break;
									}
								}

								if (!flag)
								{
									list.Add(fOriginalList[j]);
								}
							}
						}
					}
				});
				// Set after the synchronous rebuild, so LanguageChanged handlers see both the new
				// view and the new language.
				fLanguage = langID;
				if (this.LanguageChanged != null)
				{
					this.LanguageChanged(this, new EventArgs());
				}
			}
		}

		public event EventHandler LanguageChanged;

		public List<string> HiddenColumns
		{
			get
			{
				return _hiddenColumns;
			}
			set
			{
				_hiddenColumns = value;
			}
		}

		public Dictionary<string, string> ColumnRenames
		{
			get
			{
				return _columnRenames;
			}
			set
			{
				_columnRenames = value;
			}
		}

		public Dictionary<string, string> ColumnFilters
		{
			get
			{
				return _columnFilters;
			}
			set
			{
				_columnFilters = value;
			}
		}

		public Dictionary<string, int> ColumnVisibleIndexOverrides
		{
			get
			{
				return _columnVisibleIndexOverrides;
			}
			set
			{
				_columnVisibleIndexOverrides = value;
			}
		}

		/// <summary>
		/// Construct on the UI thread so that list changes are marshalled there. On a thread with
		/// no context, changes run inline.
		/// </summary>
		protected BaseDictionary()
		{
			synchronizationContext = SynchronizationContext.Current;
		}

		/// <summary>
		/// Hook that runs after a saved record refreshes the view; it does nothing here.
		/// </summary>
		public virtual void DoReload()
		{
		}

		/// <summary>
		/// Builds the configured window through a constructor that takes this dictionary. Returns
		/// null when WindowTypeName is empty or the instance is not a BaseDictWindow.
		/// </summary>
		public virtual BaseDictWindow NewWindow()
		{
			if (WindowType != null)
			{
				return Activator.CreateInstance(WindowType, this) as BaseDictWindow;
			}

			return null;
		}

		public virtual object GetDictionaryRecord(object obj)
		{
			if (obj != null)
			{
				// Matches by Equals against the current view only, so records of other languages
				// are not found.
				return fList.Cast<object>().FirstOrDefault((object o) => o.Equals(obj));
			}

			return null;
		}

		[STAThread]
		public virtual bool Exec(object obj, object Selected = null)
		{
			return ExecCore(List, obj, Selected);
		}

		[STAThread]
		protected virtual bool ExecCore(IBindingList dataSource, object obj, object Selected = null)
		{
			// Falls back to the generic DictWindow when no window type is configured.
			BaseDictWindow baseDictWindow = NewWindow();
			if (baseDictWindow == null)
			{
				baseDictWindow = new DictWindow(this);
				((DictWindow)baseDictWindow).IsVisibleEditPanel = IsVisibleEditPanel;
			}

			baseDictWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			baseDictWindow.IsModal = true;
			baseDictWindow.Owner = BaseDictSettings.Owner;
			baseDictWindow.DataSource = dataSource;
			// An explicit Selected wins; otherwise the view's record equal to obj is preselected.
			if (Selected == null)
			{
				baseDictWindow.SelectedRow = ((obj == null) ? null : fList.Cast<object>().FirstOrDefault((object o) => o.Equals(obj)));
			}
			else
			{
				baseDictWindow.SelectedRow = Selected;
			}

			// Checked after the new window is set up. If a window is already open, it is brought
			// forward and this call returns false without showing the new one.
			if (Window != null)
			{
				Window.Activate();
				return false;
			}

			Window = baseDictWindow;
			// The window is shown modelessly. On close, ProcessDialogResult passes the chosen row
			// to obj when OK was clicked.
			Task<bool> dialogTask = ShowWindowAndProcessCoreAsync(baseDictWindow, (BaseDictWindow currentWindow, bool isConfirmed) => ProcessDialogResult(currentWindow, obj, isConfirmed));
			// A nested dispatcher frame keeps the UI pumping while this method waits, so Exec
			// returns synchronously. The continuation ends the frame on the current
			// synchronization context, and FromCurrentSynchronizationContext needs such a context
			// to exist.
			DispatcherFrame frame = new DispatcherFrame();
			bool resultFromTask = false;
			dialogTask.ContinueWith(delegate(Task<bool> task)
			{
				if (task.IsFaulted)
				{
					AggregateException exception = task.Exception;
					resultFromTask = false;
					frame.Continue = false;
					throw exception;
				}

				if (task.IsCanceled)
				{
					frame.Continue = false;
					resultFromTask = false;
				}
				else
				{
					resultFromTask = task.Result;
					frame.Continue = false;
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
			// Returns only after the continuation sets Continue to false.
			Dispatcher.PushFrame(frame);
			return resultFromTask;
		}

		[STAThread]
		public virtual object ExecAndGetRec(object Selected = null)
		{
			BaseDictWindow baseDictWindow = NewWindow();
			if (baseDictWindow == null)
			{
				baseDictWindow = new DictWindow(this);
				((DictWindow)baseDictWindow).IsVisibleEditPanel = IsVisibleEditPanel;
			}

			baseDictWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			baseDictWindow.IsModal = true;
			baseDictWindow.Owner = BaseDictSettings.Owner;
			baseDictWindow.DataSource = List;
			if (Selected != null)
			{
				baseDictWindow.SelectedRow = Selected;
			}

			if (Window != null)
			{
				Window.Activate();
				return null;
			}

			Window = baseDictWindow;
			// SelectedRow is read when the window closes, so the result is the row selected at
			// that moment, or null if OK was not clicked.
			Task<object> dialogTask = ShowWindowAndProcessCoreAsync(baseDictWindow, (BaseDictWindow currentWindow, bool isConfirmed) => ProcessDialogResultAndGetRec(currentWindow, baseDictWindow.SelectedRow, isConfirmed));
			DispatcherFrame frame = new DispatcherFrame();
			// Stays Selected only if the task is cancelled or faults. A normal close without OK
			// yields null.
			object resultFromTask = Selected;
			dialogTask.ContinueWith(delegate(Task<object> task)
			{
				if (task.IsFaulted)
				{
					AggregateException exception = task.Exception;
					resultFromTask = Selected;
					throw exception;
				}

				if (task.IsCanceled)
				{
					frame.Continue = false;
					resultFromTask = Selected;
				}
				else
				{
					resultFromTask = task.Result;
					frame.Continue = false;
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
			Dispatcher.PushFrame(frame);
			return resultFromTask;
		}

		/// <summary>
		/// Used by ExecWindowed for non-dialog windows. Shows the window, records whether OK was
		/// clicked, and completes when Closed fires, clearing Window.
		/// </summary>
		private async Task<bool> ShowWindowAndProcess(object obj, BaseDictWindow wnd)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			bool isOkClicked = false;
			EventHandler okHandler = delegate
			{
				isOkClicked = true;
			};
			EventHandler closedHandler = delegate
			{
				Window = null;
				tcs.TrySetResult(result: true);
			};
			try
			{
				wnd.OkClicked += okHandler;
				wnd.Closed += closedHandler;
				wnd.Show();
				// Resumes after Closed; the finally block then detaches both handlers.
				await tcs.Task;
				return ProcessDialogResult(wnd, obj, isOkClicked);
			}
			finally
			{
				wnd.OkClicked -= okHandler;
				wnd.Closed -= closedHandler;
			}
		}

		/// <summary>
		/// Generic form used by Exec and ExecAndGetRec. Clears Window only if it still refers to
		/// this window, then passes the OK flag to the callback.
		/// </summary>
		private async Task<TResult> ShowWindowAndProcessCoreAsync<TResult>(BaseDictWindow wnd, Func<BaseDictWindow, bool, TResult> processResultCallback)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			bool isOkClickedLocal = false;
			EventHandler okHandler = delegate
			{
				isOkClickedLocal = true;
			};
			EventHandler closedHandler = delegate
			{
				if (wnd == Window)
				{
					Window = null;
				}

				// TrySetResult does nothing if the task is already complete, so a repeated Closed
				// does not throw.
				tcs.TrySetResult(result: true);
			};
			try
			{
				wnd.OkClicked += okHandler;
				wnd.Closed += closedHandler;
				wnd.Show();
				await tcs.Task;
				return processResultCallback(wnd, isOkClickedLocal);
			}
			finally
			{
				wnd.OkClicked -= okHandler;
				wnd.Closed -= closedHandler;
			}
		}

		/// <summary>
		/// Counts as confirmed only when a row is selected. In that case obj, if given, is cast to
		/// SaveObject and the row is passed to its Assign; a non-SaveObject obj makes the cast
		/// throw.
		/// </summary>
		private bool ProcessDialogResult(BaseDictWindow wnd, object obj, bool isConfirmed)
		{
			if (isConfirmed && wnd.SelectedRow != null)
			{
				if (obj != null)
				{
					((SaveObject)obj).Assign(wnd.SelectedRow);
				}

				return true;
			}

			return false;
		}

		private object ProcessDialogResultAndGetRec(BaseDictWindow wnd, object obj, bool isConfirmed)
		{
			// Returns the selected row when confirmed, otherwise null.
			if (isConfirmed && wnd.SelectedRow != null)
			{
				return wnd.SelectedRow;
			}

			return null;
		}

		[STAThread]
		public virtual async Task<bool> ExecWindowed(object obj, BaseDictWindow wnd, bool IsSelected = true)
		{
			if (Window != null)
			{
				Window.Activate();
				return false;
			}

			wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			wnd.IsModal = true;
			wnd.DataSource = List;
			wnd.Owner = BaseDictSettings.Owner;
			if (IsSelected)
			{
				// Preselects the view's record equal to obj, or null if there is none.
				wnd.SelectedRow = GetDictionaryRecord(obj);
			}

			if (!wnd.IsDialog)
			{
				Window = wnd;
				return await ShowWindowAndProcess(obj, wnd);
			}

			bool? dialogResult = wnd.ShowDialog();
			return ProcessDialogResult(wnd, obj, dialogResult == true);
		}

		[STAThread]
		public virtual BaseDictWindow Edit(bool isOriginalList = true)
		{
			BaseDictWindow baseDictWindow = NewWindow();
			if (baseDictWindow == null)
			{
				baseDictWindow = new DictWindow(this);
			}

			baseDictWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			baseDictWindow.IsModal = false;
			if (isOriginalList)
			{
				baseDictWindow.DataSource = fOriginalList;
				baseDictWindow.IsOriginalList = true;
			}
			else
			{
				baseDictWindow.DataSource = fList;
				baseDictWindow.IsOriginalList = false;
			}

			return baseDictWindow;
		}

		/// <summary>
		/// Returns a modeless window over the view with obj's equal record selected; the caller is
		/// expected to show it.
		/// </summary>
		public virtual BaseDictWindow View(object obj)
		{
			BaseDictWindow baseDictWindow = NewWindow();
			if (baseDictWindow == null)
			{
				baseDictWindow = new DictWindow(this);
			}

			baseDictWindow.IsModal = false;
			baseDictWindow.DataSource = List;
			baseDictWindow.SelectedRow = GetDictionaryRecord(obj);
			return baseDictWindow;
		}

		/// <summary>
		/// Deletes from the database first, so if DeleteObj throws, both lists stay untouched. It
		/// then removes the object, and every record that EqualsID-matches it, from the original
		/// list and from the view.
		/// </summary>
		public void Delete(SaveObject data)
		{
			MSSQLUtils.DeleteObj(data);
			ModifyOriginalList(delegate(IBindingList list)
			{
				list.Remove(data);
				BaseDictionaryRecord baseDictionaryRecord = data as BaseDictionaryRecord;
				if (baseDictionaryRecord != null)
				{
					// Walks backwards so that RemoveAt does not shift entries still waiting to be
					// checked.
					for (int num = list.Count - 1; num >= 0; num--)
					{
						BaseDictionaryRecord baseDictionaryRecord2 = list[num] as BaseDictionaryRecord;
						if (baseDictionaryRecord2 != null && baseDictionaryRecord2.EqualsID(baseDictionaryRecord))
						{
							list.RemoveAt(num);
						}
					}
				}
			});
			ModifyList(delegate(IBindingList list)
			{
				list.Remove(data);
				BaseDictionaryRecord baseDictionaryRecord = data as BaseDictionaryRecord;
				if (baseDictionaryRecord != null)
				{
					for (int num = list.Count - 1; num >= 0; num--)
					{
						BaseDictionaryRecord baseDictionaryRecord2 = list[num] as BaseDictionaryRecord;
						if (baseDictionaryRecord2 != null && baseDictionaryRecord2.EqualsID(baseDictionaryRecord))
						{
							list.RemoveAt(num);
						}
					}
				}
			});
		}

		public virtual object[] Parameters
		{
			get
			{
				return fParameters;
			}
			set
			{
				fParameters = value;
			}
		}

		/// <summary>
		/// Reloads everything from Table. Clears both lists, then adds each record to the original
		/// list and the view, tagging it with this dictionary and collecting its Lang. The view is
		/// not filtered by language, and fLanguage is unchanged, so a later SetLanguage with the
		/// current value does nothing.
		/// </summary>
		public virtual void Load(string Table)
		{
			ftable = Table;
			ModifyOriginalList(delegate(IBindingList list)
			{
				list.Clear();
			});
			ModifyList(delegate(IBindingList list)
			{
				list.Clear();
				// The element type comes from the runtime list's Item indexer, so the NeedSave
				// properties are taken from that type rather than from each record.
				Type propertyType = fOriginalList.GetType().GetProperty("Item").PropertyType;
				List<PropertyInfo> list2 = new List<PropertyInfo>();
				PropertyInfo[] properties = propertyType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				foreach (PropertyInfo propertyInfo in properties)
				{
					// Only properties marked NeedSave, public or not, are passed to each record's
					// Load for reading columns.
					if (propertyInfo.GetCustomAttributes(typeof(NeedSaveAttribute), inherit: true).Length != 0)
					{
						list2.Add(propertyInfo);
					}
				}

				// A provider that claims the table replaces the SQL query. Its items are added as
				// given, nulls are skipped, and any item that is not a record aborts the load with
				// an exception.
				if (BaseDictSettings.DataProvider != null && BaseDictSettings.DataProvider.CanHandle(ftable))
				{
					IEnumerable data = BaseDictSettings.DataProvider.GetData(ftable);
					foreach (object item in data)
					{
						if (item != null)
						{
							BaseDictionaryRecord baseDictionaryRecord = item as BaseDictionaryRecord;
							if (baseDictionaryRecord != null)
							{
								baseDictionaryRecord.Dictionary = this;
								fOriginalList.Add(baseDictionaryRecord);
								if (!fLangList.Contains(baseDictionaryRecord.Lang))
								{
									fLangList.Add(baseDictionaryRecord.Lang);
								}
								
								list.Add(baseDictionaryRecord);
							}
							else
							{
								throw new Exception("Неизвестный тип в Load() BaseDict");
							}
						}
					}
				}
				else
				{
					// Without a provider, every column of the table is read, and the query may run
					// for 300 seconds.
					SqlCommand sqlCommand = new SqlCommand("select * from " + ftable, MSSQLUtils.Connection);
					sqlCommand.CommandTimeout = 300;
					using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
					{
						while (sqlDataReader.Read())
						{
							// AddNew creates the record and appends it to the original list; the
							// same instance is then added to the view.
							BaseDictionaryRecord baseDictionaryRecord2 = (BaseDictionaryRecord)fOriginalList.AddNew();
							if (baseDictionaryRecord2 != null)
							{
								baseDictionaryRecord2.Dictionary = this;
								baseDictionaryRecord2.Load(sqlDataReader, list2);
								if (!fLangList.Contains(baseDictionaryRecord2.Lang))
								{
									fLangList.Add(baseDictionaryRecord2.Lang);
								}

								list.Add(baseDictionaryRecord2);
							}
						}
					}
				}
			});
		}

		/// <summary>
		/// Returns the first record in the view whose property equals value, comparing by reference
		/// first and then by Equals. Throws if any record it visits lacks the property.
		/// </summary>
		public SaveObject Find(string property, object value)
		{
			foreach (SaveObject f in fList)
			{
				PropertyInfo pr = f.GetType().GetProperty(property);
				if (pr == null)
				{
					throw new Exception($"У класса {f.GetType().FullName} не найденно свойство {property}");
				}

				if (pr.GetValue(f, null) == value)
				{
					return f;
				}

				if (pr.GetValue(f, null) != null && pr.GetValue(f, null).Equals(value))
				{
					return f;
				}
			}

			return null;
		}

		/// <summary>
		/// Like Find, but only for strings: returns the first record whose property starts with
		/// value, using the default culture-sensitive StartsWith. A non-string value never matches.
		/// </summary>
		public SaveObject FindStartWith(string property, object value)
		{
			foreach (SaveObject survey in fList)
			{
				PropertyInfo propertyInfo = survey.GetType().GetProperty(property);
				if (propertyInfo == null)
				{
					throw new Exception($"У класса {survey.GetType().FullName} не найденно свойство {property}");
				}

				if (propertyInfo.GetValue(survey, null) != null)
				{
					object value2 = propertyInfo.GetValue(survey, null);
					if (value2 is string && value is string && ((string)value2).StartsWith((string)value))
					{
						return survey;
					}
				}
			}

			return null;
		}

		public string RevertTable { get; set; }

		/// <summary>
		/// Revert is possible only when a source table is named.
		/// </summary>
		public bool CanRevert()
		{
			return !string.IsNullOrEmpty(RevertTable);
		}

		/// <summary>
		/// In one transaction, deletes all rows of the loaded table and copies in RevertTable's
		/// rows, which needs a matching column layout; on failure it rolls back and rethrows. With
		/// reload, fLanguage is set to -1 so that the following SetLanguage(570) is not skipped and
		/// filters the fresh lists.
		/// </summary>
		public bool Revert(bool reload = true)
		{
			SqlTransaction sqlTransaction = MSSQLUtils.Connection.BeginTransaction();
			try
			{
				SqlCommand sqlCommand = new SqlCommand();
				sqlCommand.Connection = MSSQLUtils.Connection;
				sqlCommand.Transaction = sqlTransaction;
				sqlCommand.CommandText = "delete from " + ftable + " insert " + ftable + " select * from " + RevertTable;
				sqlCommand.ExecuteNonQuery();
				sqlTransaction.Commit();
			}
			catch (Exception ex)
			{
				sqlTransaction.Rollback();
				throw ex;
			}

			if (reload)
			{
				if (!string.IsNullOrEmpty(ftable))
				{
					fLanguage = -1;
					Load(ftable);
					SetLanguage(570);
				}
				else
				{
					throw new Exception("BaseDictionary.Revert. load ftable is Empty!");
				}
			}

			return true;
		}

		/// <summary>
		/// Send blocks until the action has run on the captured context, so callers see the change
		/// as soon as this returns.
		/// </summary>
		protected void ModifyList(Action<IBindingList> action)
		{
			if (synchronizationContext == null)
			{
				action(fList);
				return;
			}

			synchronizationContext.Send(delegate
			{
				action(fList);
			}, null);
		}

		private void ModifyOriginalList(Action<IBindingList> action)
		{
			if (synchronizationContext == null)
			{
				action(fOriginalList);
				return;
			}

			synchronizationContext.Send(delegate
			{
				action(fOriginalList);
			}, null);
		}
	}
}

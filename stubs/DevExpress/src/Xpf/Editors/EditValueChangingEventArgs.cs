// Stand-in for DevExpress.Xpf.Editors.EditValueChangingEventArgs: a change the handler may cancel.
namespace DevExpress.Xpf.Editors
{
	public class EditValueChangingEventArgs : EditValueChangedEventArgs
	{
		public EditValueChangingEventArgs(object oldValue, object newValue) : base(oldValue, newValue)
		{
		}

		public bool IsCancel { get; set; }
	}
}

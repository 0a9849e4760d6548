// Stand-in for DevExpress.Xpf.Editors.ListBoxEdit: the members the look-up pop-ups set (shown and value members, border).
using System.Windows;

namespace DevExpress.Xpf.Editors
{
	public partial class ListBoxEdit
	{
		public string DisplayMember
		{
			get { return DisplayMemberPath; }
			set { DisplayMemberPath = value; }
		}

		public string ValueMember
		{
			get { return SelectedValuePath; }
			set { SelectedValuePath = value; }
		}

		/// <summary>Kept only: the stand-in's list takes no typed text.</summary>
		public bool IsTextEditable { get; set; }

		public bool ShowBorder
		{
			get { return BorderThickness != new Thickness(0); }
			set { BorderThickness = value ? new Thickness(1) : new Thickness(0); }
		}

		/// <summary>Kept only: the stand-in draws a plain list.</summary>
		public BaseEditStyleSettings StyleSettings { get; set; }
	}
}

// Stand-in for DevExpress.Xpf.Editors.ProgressBarEdit: a plain WPF progress bar (Minimum, Maximum, Value).
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
	public class ProgressBarEdit : ProgressBar
	{
	}
}

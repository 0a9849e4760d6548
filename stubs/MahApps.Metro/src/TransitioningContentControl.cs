// Stand-in for MahApps.Metro.Controls.TransitioningContentControl (MahApps.Metro): a content control that
// remembers its transition; the stand-in shows content at once, with no animation.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
	public class TransitioningContentControl : ContentControl
	{
		public static readonly DependencyProperty TransitionProperty =
			DependencyProperty.Register(nameof(Transition), typeof(TransitionType), typeof(TransitioningContentControl),
				new FrameworkPropertyMetadata(TransitionType.Default));

		public TransitionType Transition
		{
			get { return (TransitionType)GetValue(TransitionProperty); }
			set { SetValue(TransitionProperty, value); }
		}
	}
}

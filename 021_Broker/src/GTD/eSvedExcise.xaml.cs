/*
 * Hosts the excise-information editor, where Enter commits the focused field's binding and moves
 * focus to the next element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using BrokerDataClasses;
using Sector.Core;

namespace Broker.GTD
{
	public partial class eSvedExcise : UserControl
	{
		public eSvedExcise()
		{
			this.InitializeComponent();
		}

		void ClassKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				// Pushes the sender's text to its source before focus moves.
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
			}
		}
		private void button1_Click(object sender, RoutedEventArgs e)
		{
		}
	}
}

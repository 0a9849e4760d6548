/*
 * Shows the instruction text passed to the constructor in richBox, with an HtmlFormatter set to
 * handle the text as HTML.
 */
using Microsoft.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Broker.CommonControls
{
    /// <summary>
    /// Interaction logic for eTnvedInstructions.xaml
    /// </summary>
    public partial class eTnvedInstructions : UserControl
    {
        public eTnvedInstructions(string s)
        {
            InitializeComponent();
            richBox.TextFormatter = new HtmlFormatter();
            richBox.Text = s;
        }
    }
}

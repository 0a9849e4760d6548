/*
 * Holds the two file paths in text boxes that the open-file buttons fill. The merge button asks
 * for a target file first. Then it loads both paths as XML, passes them to MergeElCopy.Merge and
 * saves the returned document. Every failure in loading, merging or saving is shown in a message
 * box instead of closing the window.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Xml;

namespace SolroVan
{
    /// <summary>
    /// Picks the template and the ElCopy, merges them with MergeElCopy and saves the result.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void TemplateButton_Click(object sender, RoutedEventArgs e)
        {
            PickFile(TemplatePath);
        }

        private void ElCopyButton_Click(object sender, RoutedEventArgs e)
        {
            PickFile(ElCopyPath);
        }

        /// <summary>
        /// The path is written to the box only when the user confirms the dialog; a cancel keeps
        /// the earlier text.
        /// </summary>
        private static void PickFile(System.Windows.Controls.TextBox target)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "XML (*.xml)|*.xml|Все файлы (*.*)|*.*" };
            if (dialog.ShowDialog() == true)
            {
                target.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// The save target is chosen before anything is loaded, so cancelling it skips the merge
        /// entirely.
        /// </summary>
        private void MergeButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog { Filter = "XML (*.xml)|*.xml", FileName = "merged.xml" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            try
            {
                XmlDocument template = new XmlDocument();
                // Paths are taken from the text boxes as they stand, so an empty or hand-edited
                // path throws and is reported by the catch below.
                template.Load(TemplatePath.Text);
                XmlDocument elCopy = new XmlDocument();
                elCopy.Load(ElCopyPath.Text);
                // The save overwrites the chosen file, and the success message appears only after
                // it completes.
                MergeElCopy.Merge(template, elCopy).Save(dialog.FileName);
                MessageBox.Show("Файл сохранён: " + dialog.FileName, Title);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

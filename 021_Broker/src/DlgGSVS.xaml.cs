/*
 * Modal picker for GSVS catalog entries. On load, DXWindow_Loaded awaits GetGSVSItems, which
 * fetches the entries from CatalogsService, binds them to gridResult and focuses the entry
 * matching the code given to the constructor. Whatever the outcome, the searching panel is
 * replaced by the grid and the buttons. In the grid, Enter and Escape act as OK and Cancel, and
 * typed characters are forwarded into eSearchEdit. After the dialog closes, the caller reads the
 * choice through GetFocusedRow.
 */
using BrokerDataClasses;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Core;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для DlgGSVS.xaml
    /// </summary>
    public partial class DlgGSVS : DXWindow
    {
        /// <summary>
        /// Code to preselect. It is kept until Loaded because the entries are fetched only then.
        /// </summary>
        private readonly string _code;

        public DlgGSVS(string code)
        {
            InitializeComponent();

            _code = code;
        }

        private async Task GetGSVSItems(string code)
        {
            try
            {
                ICatalogsService service = new CatalogsService();
                var result = await service.GetGSVSItems();
                if (result.Entries.Count > 0)
                {
                    gridResult.ItemsSource = result.Entries;

                    // A blank code leaves the grid's own focus in place. Otherwise focus moves to
                    // the first entry whose Code equals the given code.
                    if (!string.IsNullOrWhiteSpace(code))
                    {
                        gridResult.View.FocusedRow = result.Entries.Find(x => x.Code == code);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the error panel is shown. The finally block still reveals the grid,
                // which then has no entries bound.
                gridError.Visibility = Visibility.Visible;
                GTDService.Logger.GetLogger().LogException(ex);
            }
            finally
            {
                // Runs on success, on an empty result and on failure, so the searching panel is
                // always replaced.
                gridResult.Visibility = Visibility.Visible;
                gridSearching.Visibility = Visibility.Collapsed;
                gridInteractions.Visibility = Visibility.Visible;

                gridResult.Focus();
            }
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public GSVSItem GetFocusedRow()
        {
            // The as cast yields null when the focused row is not a GSVSItem.
            return gridResult.GetFocusedRow() as GSVSItem;
        }

        private async void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await GetGSVSItems(_code);
        }

        private void view_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Each shortcut acts only while its button is visible, so a hidden button
                    // cannot be triggered from the keyboard.
                    if (bOk.Visibility == Visibility.Visible)
                    {
                        bOk_Click(null, null);
                    }
                    break;
                case Key.Escape:
                    if (bCancel.Visibility == Visibility.Visible)
                    {
                        bCancel_Click(null, null);
                    }
                    break;
            }
        }

        private void view_TextInput(object sender, TextCompositionEventArgs e)
        {
            string t = e.Text;

            switch (t)
            { 
                // Backspace arrives as the backspace character. It drops the last search
                // character, so "abc" becomes "ab", and it does nothing on an empty box.
                case "\b":
                    //Backspace
                    if (eSearchEdit?.Text?.Length > 0)
                        eSearchEdit.Text = eSearchEdit.Text.Substring(0, eSearchEdit.Text.Length - 1);
                    break;
                default:                    
                    if (eSearchEdit?.Text != null)
                    {                       
                        // Characters below space, such as carriage return or escape, are skipped,
                        // so only printable input is appended.
                        if (!String.IsNullOrEmpty(t) && t[0] >= ' ')
                            eSearchEdit.Text += t;
                    }
                    break;
            }
        }
    }
}

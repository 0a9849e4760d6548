/*
 * Dialog that shows a list of DopCodeRec rows as a tree for a given TNVED code string. It expands
 * every node once the window is loaded and exposes the chosen row through SelectedRow after OK or
 * a double click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;

namespace Broker.SprDlg
{
    public partial class DlgTnvedDopCodes : Window
    {
        public DlgTnvedDopCodes(string tnved, List<DopCodeRec> datasource)
        {
            InitializeComponent();
            tbTnved.Text = tnved;
            treeView1.ItemsSource = datasource;
            // Expansion waits for Loaded, when the tree has been laid out.
            Loaded += new RoutedEventHandler(DlgTnvedDopCodes_Loaded);
        }

        void DlgTnvedDopCodes_Loaded(object sender, RoutedEventArgs e)
        {
            TreeViewHelper.ExpandAll(treeView1);
        }

        public DopCodeRec SelectedRow
        {
            get
            {
                DopCodeRec row = treeView1.SelectedItem as DopCodeRec;
                // The object cast forces a plain reference check, bypassing any == overload on
                // DopCodeRec.
                if ((object)row != null)
                {
                    // Rows whose Code is null or contains '-' cannot be chosen. With one selected,
                    // OK still returns true, but SelectedRow is null.
                    if ((row.Code != null) && (!row.Code.Contains('-')))
                        return row;
                }
                return null;
            }
        }
        
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void treeView1_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any double click in the tree confirms, even on a row that SelectedRow rejects.
            DialogResult = true;
        }
    }
}

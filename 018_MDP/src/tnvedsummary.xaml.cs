/*
 * Shows which TNVED codes occur more than once among all goods of all shipments in the assigned
 * data. Setting fdata runs Recalc at once, and button1 runs it again. Recalc collects every goods
 * code, counts each distinct code, and binds only the codes with a count above one to the grid. If
 * no data is set, the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;

namespace MDP
{
    /// <summary>
    /// Логика взаимодействия для TNVEDSummary.xaml
    /// </summary>
    public partial class TNVEDSummary : Window
    {

        BrokerDataClasses.MDP.MDP _fdata;

        BindingList<KeyValuePair<string, int>> fList;

        public TNVEDSummary()
        {
            InitializeComponent();
            fList = new BindingList<KeyValuePair<string, int>>();
        }

        public BrokerDataClasses.MDP.MDP fdata { 
            get
            {
                return _fdata;
            }
            set
            {
                _fdata = value;
                // Assigning null here closes the window through Recalc.
                Recalc();
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Recalc();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Recalc()
        {
            if (fdata == null)
            {
                this.Close();
                return;
            }
            fList.Clear();
            List<string> pList = new List<string>();
            fdata.ShipmentInfo.ToList().ForEach(s =>
            {
                s.Goods.ToList().ForEach(d =>
                {
                    pList.Add(d.TNVEDCode);
                });
            });
            // For codes A, B, A this builds (A,2) and (B,1), in first-seen order.
            fList = new BindingList<KeyValuePair<string, int>>(pList.GroupBy(s => s).Select(s => new KeyValuePair<string, int>(s.Key, s.Count())).ToList());
            // The grid gets a filtered sequence, not fList itself, so with the example above it
            // shows only (A,2).
            grid.ItemsSource = fList.Where(s => s.Value > 1);
        }
    }
}

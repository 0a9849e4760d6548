/*
 * Lets the user pick one option in each of eight list boxes, starting from a slash-separated code,
 * and returns the selections in the same form. Parsing waits for the Loaded event so the list
 * boxes already hold their items. GetResult reads the current selections back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Broker.KDTKTS
{
    /// <summary>
    /// Логика взаимодействия для KDTKTS_TypeOfCorections.xaml
    /// </summary>
    public partial class KDTKTS_TypeOfCorections : Window
    {
        /// <summary>
        /// A null code is replaced by the all-zero default. Only the first eight characters are
        /// used after the slashes are removed, one per list box, so each position holds a single
        /// digit.
        /// </summary>
        public KDTKTS_TypeOfCorections(string data = "0/0/0/0/0/0/0/0")
        {
            InitializeComponent();
            Loaded += (sender, args) =>
                      {
                          if (data == null)
                              data = "0/0/0/0/0/0/0/0";
                          var c = data.Replace("/", "").ToCharArray();

                          // Fewer than eight characters throws from the Loaded handler. For
                          // example, "0/0/0" leaves three characters.
                          if (c.Count() == 0 || c.Count() < 8)
                          {
                              throw new Exception("Ошибка разбора парамметра - " + data + " . KDTKTS_TypeOfCorections");
                          }

                          ListBox_1.SelectedIndex = GetIndx(c[0], ListBox_1.Items.Count);
                          ListBox_2.SelectedIndex = GetIndx(c[1], ListBox_2.Items.Count);
                          ListBox_3.SelectedIndex = GetIndx(c[2], ListBox_3.Items.Count);
                          ListBox_4.SelectedIndex = GetIndx(c[3], ListBox_4.Items.Count);
                          ListBox_5.SelectedIndex = GetIndx(c[4], ListBox_5.Items.Count);
                          ListBox_6.SelectedIndex = GetIndx(c[5], ListBox_6.Items.Count);
                          ListBox_7.SelectedIndex = GetIndx(c[6], ListBox_7.Items.Count);
                          ListBox_8.SelectedIndex = GetIndx(c[7], ListBox_8.Items.Count);
                      };
        }

        /// <summary>
        /// A character that is not a digit parses as 0. A digit outside the list's item range also
        /// falls back to 0. For example, '5' with three items selects index 0.
        /// </summary>
        private static int GetIndx(char c,int l)
        {
            var res = 0;
            int.TryParse(c.ToString(System.Globalization.CultureInfo.InvariantCulture), out res);
            if (res >= l || res <= -1)
                return 0;
            return res;
        }

        /// <summary>
        /// Joins the eight selected indexes with slashes. A list box with no selection reports -1,
        /// which the Replace turns into 0, so the result can be fed back to the constructor.
        /// </summary>
        public string GetResult()
        {
            return
                String.Format("{0}/{1}/{2}/{3}/{4}/{5}/{6}/{7}", new object[]
                                                                         {
                                                                             ListBox_1.SelectedIndex, ListBox_2.SelectedIndex, ListBox_3.SelectedIndex, ListBox_4.SelectedIndex, ListBox_5.SelectedIndex, ListBox_6.SelectedIndex, ListBox_7.SelectedIndex, ListBox_8.SelectedIndex
                                                                         }).Replace("-1","0");
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

/*
 * A dialog that edits a slash-separated string of six digits, where each digit is the selected
 * index of one of six list boxes. The string is applied when the window loads and read back with
 * GetResult after the window closes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Broker.PGC
{
  public partial class PGC_TypeOfCorections : Window
  {
    public PGC_TypeOfCorections(string data = "0/0/0/0/0/0")
    {
      InitializeComponent();
      this.Loaded += (sender, args) =>
      {
        if (data == null)
        {
          data = "0/0/0/0/0/0";
        }
        // Slashes are dropped and single characters are taken, so each part must be one digit:
        // "1/0/2/0/0/3" gives 1, 0, 2, 0, 0, 3, and fewer than six characters throws.
        var value = data.Replace("/", "").ToCharArray();
        if (value.Count() == 0 || value.Count() < 6)
        {
          throw new Exception("Ошибка разбора парамметра - " + data + " . PGC_TypeOfCorections");
        }
        this.ListBox_1.SelectedIndex = GetIndx(value[0], this.ListBox_1.Items.Count);
        this.ListBox_2.SelectedIndex = GetIndx(value[1], this.ListBox_2.Items.Count);
        this.ListBox_3.SelectedIndex = GetIndx(value[2], this.ListBox_3.Items.Count);
        this.ListBox_4.SelectedIndex = GetIndx(value[3], this.ListBox_4.Items.Count);
        this.ListBox_5.SelectedIndex = GetIndx(value[4], this.ListBox_5.Items.Count);
        this.ListBox_6.SelectedIndex = GetIndx(value[5], this.ListBox_6.Items.Count);
      };
    }

    private static int GetIndx(char c, int l)
    {
      int r = 0;
      int.TryParse(c.ToString(CultureInfo.InvariantCulture), out r);
      // A non-digit parses to 0, and digits outside the list's item range also fall back to 0: '7'
      // with five items selects index 0.
      return (r < l && r > -1) ? r : 0;
    }

    public string GetResult()
    {
      // A list box with no selection reports -1, which is written as 0.
      return string.Format("{0}/{1}/{2}/{3}/{4}/{5}",
        this.ListBox_1.SelectedIndex,
        this.ListBox_2.SelectedIndex,
        this.ListBox_3.SelectedIndex,
        this.ListBox_4.SelectedIndex,
        this.ListBox_5.SelectedIndex,
        this.ListBox_6.SelectedIndex).Replace("-1", "0");
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      // Only closes the window; the caller then reads GetResult.
      this.Close();
    }
  }
}

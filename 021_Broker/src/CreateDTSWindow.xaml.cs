/*
 * Dialog that records a customs valuation choice: OK turns the checked radio button into a form
 * number, a method code and, for method 6, a base method code, and copies the cbSd box into
 * DTSTss. The caller reads these properties after the dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using static BrokerDataClasses.AppData.Properties;

namespace Broker
{
	/// <summary>
	/// Логика взаимодействия для CreateDTSWindow.xaml
	/// </summary>
	public partial class CreateDTSWindow : Window
	{
		public CreateDTSWindow()
		{
			InitializeComponent();

		}

		/// <summary>
		/// Set only by OK; true when cbSd is checked.
		/// </summary>
		public bool DTSTss { get; private set; }
		/// <summary>
		/// 1 for method 1; 2 for methods 2 through 6 and for the other option.
		/// </summary>
		public int FormDTS { get; set; }

		public string CustomsCostMethodCode { get; set; }
		public string BaseMethodCode { get; set; }

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void bOK_Click(object sender, RoutedEventArgs e)
		{
			DTSTss = false;
			if (cbSd.IsChecked == true) DTSTss = true;

			// The first checked button in this chain wins; method 6 also takes its base code from
			// the rbMethod6_x group, so method 6 with rbMethod6_3 gives codes "6" and "3".
			if (rbMethod1.IsChecked == true)
			{
				FormDTS = 1;
				CustomsCostMethodCode = "1";
				BaseMethodCode = "";
			}
	

		   else if (rbMethod2.IsChecked == true)
			{
				FormDTS = 2;
				CustomsCostMethodCode = "2";
				BaseMethodCode = "";
			}
	
			else if (rbMethod3.IsChecked == true)
			{
				FormDTS = 2;
				CustomsCostMethodCode = "3";
				BaseMethodCode = "";
			}

			else if (rbMethod4.IsChecked == true)
			{
				FormDTS = 2;
				CustomsCostMethodCode = "4";
				BaseMethodCode = "";
			}
			else if (rbMethod5.IsChecked == true)
			{
				FormDTS = 2;
				CustomsCostMethodCode = "5";
				BaseMethodCode = "";
			}
			else if (rbMethod6.IsChecked == true)
			{
				FormDTS = 2;
				CustomsCostMethodCode = "6";
				if (rbMethod6_1.IsChecked == true)
				{
					BaseMethodCode = "1";
				}
				else if (rbMethod6_2.IsChecked == true)
				{
					BaseMethodCode = "2";
				}
				else if (rbMethod6_3.IsChecked == true)
				{
					BaseMethodCode = "3";
				}
				else if (rbMethod6_4.IsChecked == true)
				{
					BaseMethodCode = "4";
				}
				else if (rbMethod6_5.IsChecked == true)
				{
					BaseMethodCode = "5";
				}
			}
			else if (rbOther.IsChecked == true)
			{
				FormDTS = 2;
				CustomsCostMethodCode = "*";
				BaseMethodCode = "";
			}

			// Form 2 is refused while TransitionPeriodDateDTS2 lies in the future: the warning
			// shows and the dialog stays open because DialogResult is left unset.
			if (FormDTS == 2)
			{
                if (TransitionPeriodProperty.TransitionPeriodDateDTS2.Date > DateTime.Today)
                {
                    MessageBox.Show(this, "Форма ДТС-2 (методы 2-6) не реализована в программе,\nт.к. нет соотвествующего нормативного документа.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
			DialogResult = true;
		}
	}
}

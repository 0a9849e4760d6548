/*
 * Code-entry page of the activation window. It normalizes the typed code and asks LicContext to
 * activate it. On success it stores the key in AppData.ActiveKey and switches the host window to
 * the success page; on failure it shows why. Known failure messages become an inline note under
 * the field, and any other exception is logged and shown in a message box owned by the host
 * window. Pressing Enter in the field runs the same path as the button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Logger = BrokerDataClasses.Service.GTDService.Logger;
using Core;
using STS.Info;

namespace CommonLib.ActivationProgram.Pages
{
	public partial class ActivateByCode : UserControl
	{
		public ActivateByCode()
		{
			InitializeComponent();
		}

		public ActivationProgramWindow ActivationProgramWindow 
		{ 
			get; 
			set; }

		private void BActivate_Click(object sender, EventArgs e)
		{
			txtInvalidMsg.Visibility = Visibility.Collapsed;

			// The code is trimmed and upper-cased, so " ab12 " becomes "AB12".
			var activationCode = eActivationCode.Text.Trim().ToUpper();

			try
			{
				KeyInfo keyInfo = new KeyInfo(false);
				LicContext.ActivatePaymentLicense(activationCode, out keyInfo);

				// A null key or a blocked profile is turned into an exception, so it reaches the
				// generic branch of the catch below, where it is logged and shown in a message
				// box.
				if ((keyInfo == null) || 
					((keyInfo.Profile != null) && (keyInfo.Profile.ProfileState == Sector.Account.TicketState.Blocked)))
				{
					throw new Exception("Полученная лицензия недействительна. Проверьте правильно ли установлены системные часы и/или дата.");
				}
				
				BrokerDataClasses.AppData.ActiveKey = keyInfo;
			}
			catch (Exception ex)
			{
				// Messages are compared exactly, including case; any other text falls through to
				// the message box.
				if (ex.Message == "already activated on another PC!")
				{
					txtInvalidMsg.Text = "Данная лицензия уже используется на другом компьютере.\r\nВведите другой код активации.";
					txtInvalidMsg.Visibility = Visibility.Visible;
				}
				else if ((ex.Message == "cant found demo!")||(ex.Message == "KIS-API: cant found licences"))
				{
					txtInvalidMsg.Text = "Лицензия не найдена.";
					txtInvalidMsg.Visibility = Visibility.Visible;
				}
				else
				{
					var exceptionMsg = ExceptionUtils.JoinExceptionMessage(ex);

					Logger.GetLogger().LogException(ex);

					MessageBox.Show(ActivationProgramWindow, exceptionMsg, "Ошибка активации лицензии", MessageBoxButton.OK, MessageBoxImage.Error);
				}

				
				// Returning here keeps the code page open so the user can try again.
				return;
			}

			ActivationProgramWindow.ShowActivationSuccessfulPage();
		}

		private void TextBox_Loaded(object sender, RoutedEventArgs e)
		{
			eActivateCodeTemplate = (TextBox)sender;

			FocusActivateCode();
		}

		private TextBox eActivateCodeTemplate;

		private void FocusActivateCode()
		{
			// Выставляем курсор в поле с кодом активации для удобства ввода
			if (eActivateCodeTemplate != null)
			{
				eActivateCodeTemplate.Focus();
			}
		}

		private void EActivationCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
		}

		private void EActivationCode_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Spaces are swallowed, so none can be typed into the code. Return runs the activation
			// with null arguments, which BActivate_Click ignores.
			if (e.Key == Key.Space)
			{
				e.Handled = true;
			}

			if (e.Key == Key.Return)
			{
				BActivate_Click(null, null);
			}
		}

		private void LinkMy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Process.Start(Urls.MyUrl);
		}

		private void BActivateCodeInfo_Click(object sender, EventArgs e)
		{
			FocusActivateCode();
		}

		private void EActivationCode_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private bool IsLatinOrDigit(char c)
		{
			return c >= 'A' && c <= 'Z' || char.IsDigit(c);
		}
	}
}

/*
 * WPF value converter that turns a boolean into one of two 16×16 images, both loaded once in the
 * constructor from pack resources. True gives the ok image, false gives the error image, and any
 * non-boolean value gives null, so no image is shown.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Broker.Converters;

public class BooleanToImageConverter : IValueConverter
{
	private readonly BitmapImage errorImage;

	private readonly BitmapImage okImage;

	public BooleanToImageConverter()
	{
		errorImage = new BitmapImage(new Uri("/Broker;component/Images/error-16x16.png", UriKind.Relative));
		okImage = new BitmapImage(new Uri("/Broker;component/Images/ok-16x16.png", UriKind.Relative));
	}

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is bool)
		{
			bool isOk = (bool)value;
			if (isOk)
			{
				return okImage;
			}
			return errorImage;
		}
		return null;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}

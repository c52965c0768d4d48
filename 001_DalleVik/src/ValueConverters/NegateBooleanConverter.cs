/*
 * Inverts a bound boolean in both directions, so a view can show something while a flag is false;
 * for example, true becomes false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalleVik.ValueConverters
{
	public class NegateBooleanConverter : IValueConverter
	{
		public NegateBooleanConverter ()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try {
				// A null or non-bool value fails the cast; the exception goes to ExceptionHandler
				// and the binding receives null.
				return !(bool)value;
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try {
				return !(bool)value;
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
			return null;
		}
	}
}

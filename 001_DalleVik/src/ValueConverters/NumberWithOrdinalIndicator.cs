/*
 * Formats a bound int as text with its English ordinal suffix. Convert unboxes the value and
 * AddOrdinal chooses the suffix.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalleVik.ValueConverters
{
	public class NumberWithOrdinalIndicator : IValueConverter
	{
		public NumberWithOrdinalIndicator ()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try {
				// Only a boxed int unboxes here; a long, a string or null throws, and Convert then
				// returns null.
				var number = (int)value;
				return AddOrdinal (number);
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try {
				return value;
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
			return null;
		}

		public static string AddOrdinal(int num)
		{
			try {
				// Zero and negative numbers come back without a suffix: 0 gives "0" and -3 gives
				// "-3".
				if (num <= 0) return num.ToString();

				// The teens are checked first because their last digit alone would pick the wrong
				// suffix: 11 and 112 give th, not st or nd.
				switch (num % 100){
				case 11:
				case 12:
				case 13:
					return num + "th";
				}

				// Otherwise the last digit decides: 21 gives 21st, 102 gives 102nd, 23 gives 23rd
				// and 40 gives 40th.
				switch (num % 10){
				case 1:
					return num + "st";
				case 2:
					return num + "nd";
				case 3:
					return num + "rd";
				default:
					return num + "th";
				}
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
			return null;
		}
	}
}

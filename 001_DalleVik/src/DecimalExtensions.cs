/*
 * Turns a decimal into short display text with a K, M or B suffix: one optional decimal place
 * below ten units and whole grouped numbers from ten up. Negative values fall to the last branch
 * unabbreviated.
 */
using System;

namespace DalleVik
{
	public static class DecimalExtensions
	{
		public static string Abbreviated(this decimal number)
		{
			try
			{
				if (number >= 10000000000) {
					return (number / 1000000000).ToString ("#,0B");
				} else if (number >= 1000000000) {
					// For example, 1,500,000 gives 1.5 and then "1.5M", while 25,000,000 takes the
					// branch above it and gives "25M"; the suffix letters are literals in the
					// format string.
					return (number / 1000000000).ToString ("0.#") + "B";
				} else if (number >= 10000000) {
					return (number / 1000000).ToString ("#,0M");
				} else if (number >= 1000000) {
					return (number / 1000000).ToString ("0.#") + "M";
				} else if (number >= 100000) {
					return (number / 1000).ToString ("#,0K");
				} else if (number >= 10000) {
					return (number / 1000).ToString ("0.#") + "K";
				} else {
					return number.ToString ("#,0");
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
			return null;
		}
	}
}

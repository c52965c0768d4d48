/*
 * Casts a double to decimal to reuse its abbreviation; a failed cast such as NaN yields null.
 */
using System;

namespace DalleVik
{
	public static class DoubleExtensions
	{
		public static string Abbreviated(this double number)
		{
			try
			{
				return ((decimal)number).Abbreviated ();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException (ex);
			}
			return null;
		}
	}
}

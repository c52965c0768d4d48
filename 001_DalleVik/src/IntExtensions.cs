/*
 * Adds an Abbreviated extension to int that converts the value to decimal and hands it to the
 * decimal overload.
 */
using System;

namespace DalleVik
{
    public static class IntExtensions
    {
        public static string Abbreviated(this int number)
        {
            try
            {
                return ((decimal)number).Abbreviated();
            }
            catch (Exception ex)
            {
                // Any exception is reported to the handler and the method then returns null, so
                // callers must accept a null string.
                ExceptionHandler.HandleException(ex);
            }

            return null;
        }
    }
}

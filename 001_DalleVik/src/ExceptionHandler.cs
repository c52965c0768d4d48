/*
 * Reports an exception to Xamarin Insights, then asks for the error page with a fixed apology
 * message.
 */
using System;
using Xamarin;
using Xamarin.Forms;

namespace DalleVik
{
    public static class ExceptionHandler
    {
        public static void HandleException (this Exception ex)
        {
            Insights.Report (ex);

            Messages.RequestPageSend (Application.Current, typeof(ErrorPage), "Oops!  Something went wrong and the developers have been notified.");
        }
    }
}

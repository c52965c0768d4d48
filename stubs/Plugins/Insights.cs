// Stand-in for the Xamarin.Insights analytics service: it writes what it gets to standard error.
using System;

namespace Xamarin
{
    public static class Insights
    {
        public static void Report(Exception exception)
        {
            Console.Error.WriteLine("Insights report: " + exception);
        }

        public static void Identify(string uid, string key, string value = null)
        {
            Console.Error.WriteLine("Insights identify: " + uid + " " + key + " " + value);
        }
    }
}

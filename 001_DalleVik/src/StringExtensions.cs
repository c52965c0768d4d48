using System;

namespace DalleVik
{
    /// <summary>
    /// String checks written as extensions, so they can be called on a null string.
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}

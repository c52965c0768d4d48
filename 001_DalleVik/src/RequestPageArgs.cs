using System;

namespace DalleVik
{
    /// <summary>
    /// What a RequestPage message carries: the page type to open and the parameter it loads with.
    /// </summary>
    public class RequestPageArgs
    {
        public Type Type { get; set; }

        public object Parameter { get; set; }
    }
}

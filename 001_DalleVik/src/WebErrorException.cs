/*
 * Defines an exception base that carries an error string and a JSON token beside the message, plus
 * six subclasses that add only constructors forwarding to it. Because the subclasses add no
 * members, they differ only by type: a catch can select one kind by type and still read Error and
 * Json through the base.
 */
using System;
using Newtonsoft.Json.Linq;

namespace DalleVik
{
    public class WebErrorException : Exception
    {
        /// <summary>
        /// Leaves Error and Json null, so code reading them must allow for that.
        /// </summary>
        public WebErrorException()
        {
        }

        public WebErrorException(string message, string error, JToken json)
            : base(message)
        {
            Error = error;
            Json = json;
        }

        /// <summary>
        /// Keeps the original failure as InnerException alongside the error string and the JSON.
        /// </summary>
        public WebErrorException(string message, string error, JToken json, Exception innerException)
            : base(message, innerException)
        {
            Error = error;
            Json = json;
        }

        /// <summary>
        /// Both properties are settable after construction, so they can be filled in on an object
        /// made with the empty constructor.
        /// </summary>
        public string Error { get; set; }

        public JToken Json { get; set; }
    }

    /// <summary>
    /// A catch for WebErrorException also catches this class and its sibling subclasses, so a
    /// handler for a specific kind must come first in a catch chain; C# rejects the reverse order.
    /// </summary>
    public class WebInternalException : WebErrorException
    {
        public WebInternalException()
        {
        }

        public WebInternalException(string message, string error, JToken json)
            : base(message, error, json)
        {
        }

        public WebInternalException(string message, string error, JToken json, Exception innerException)
            : base(message, error, json, innerException)
        {
        }
    }

    public class WebAuthenticationException : WebErrorException
    {
        public WebAuthenticationException()
        {
        }

        public WebAuthenticationException(string message, string error, JToken json)
            : base(message, error, json)
        {
        }

        public WebAuthenticationException(string message, string error, JToken json, Exception innerException)
            : base(message, error, json, innerException)
        {
        }
    }

    public class WebResourceException : WebErrorException
    {
        public WebResourceException()
        {
        }

        public WebResourceException(string message, string error, JToken json)
            : base(message, error, json)
        {
        }

        public WebResourceException(string message, string error, JToken json, Exception innerException)
            : base(message, error, json, innerException)
        {
        }
    }

    public class WebValidationException : WebErrorException
    {
        public WebValidationException()
        {
        }

        public WebValidationException(string message, string error, JToken json)
            : base(message, error, json)
        {
        }

        public WebValidationException(string message, string error, JToken json, Exception innerException)
            : base(message, error, json, innerException)
        {
        }
    }

    public class WebKeyException : WebErrorException
    {
        public WebKeyException()
        {
        }

        public WebKeyException(string message, string error, JToken json)
            : base(message, error, json)
        {
        }

        public WebKeyException(string message, string error, JToken json, Exception innerException)
            : base(message, error, json, innerException)
        {
        }
    }

    /// <summary>
    /// Uses the same forwarding pattern as the other subclasses; only the type differs.
    /// </summary>
    public class WebVersionException : WebErrorException
    {
        public WebVersionException()
        {
        }

        public WebVersionException(string message, string error, JToken json)
            : base(message, error, json)
        {
        }

        public WebVersionException(string message, string error, JToken json, Exception innerException)
            : base(message, error, json, innerException)
        {
        }
    }
}

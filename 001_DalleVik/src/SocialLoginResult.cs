/*
 * Holds the result of a social login: cookies, extra string properties, user name, an
 * authentication flag and raw JSON, with no logic.
 */
using System.Net;
using System.Collections.Generic;

namespace DalleVik
{
    public class SocialLoginResult
    {
        public SocialLoginResult()
        {
        }

        public CookieContainer Cookies { get; set; }
        public Dictionary<string, string> Properties { get; set; }
        public string Username { get; set; }
        public bool IsAuthenticated { get; set; }
        public string Json { get; set; }
    }
}

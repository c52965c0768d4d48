/*
 * Holds social login settings: client ID and secret, scope, and authorize and redirect URLs, with
 * no logic.
 */
namespace DalleVik
{
    public class SocialLoginSettings
    {
        public SocialLoginSettings()
        {
        }
        
        public string ClientID { get; set;  }
        public string ClientSecret { get; set; }
        public string Scope { get; set;}
        public string AuthorizeUrl { get; set; }
        public string RedirectUrl { get; set; }
    }
}

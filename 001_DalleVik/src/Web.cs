/*
 * Keeps one shared HTTP session with the app's server API, along with the login state that session
 * needs. Credentials, the Facebook id and cookies live in the Xamarin.Forms application
 * properties. The cookie container, handler and client are rebuilt together whenever the session
 * is reset or cookies are reloaded. RequestDataAsync posts JSON to a path under BaseUri and turns
 * an "error" field in the reply into a typed exception through LoadWebException; on an
 * authentication error it calls AuthenticateAsync and may retry once. AuthenticateAsync counts
 * failed tries, IsLockedOut refuses tries for a while after too many, and RequestResult carries
 * the parsed reply and any exception back to callers.
 */
using System;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

using Xamarin;
using Xamarin.Forms;

namespace DalleVik
{
    /// <summary>
    /// Most members pass any exception to ExceptionHandler and then return null, false or nothing,
    /// so callers must expect null results rather than exceptions, except where RequestDataAsync or
    /// AuthenticateAsync rethrow.
    /// </summary>
    public class Web
    {
        /// <summary>
        /// Number of counted failed authentications at which IsLockedOut starts returning true.
        /// </summary>
        private const int MAX_LOGIN_ATTEMPTS = 10;
        /// <summary>
        /// Minutes after the last failed try before a lockout ends; a tenth failure at 12:00 keeps
        /// tries blocked until 12:05.
        /// </summary>
        private const double MAX_LOGIN_RESET_MINUTES = 5.0;

        private static Web instance = null;

        /// <summary>
        /// client is always built on clientHandler, whose CookieContainer is cookieJar; the three
        /// are replaced as a set so requests send the same cookies that SaveCookies and
        /// GetCookieValue read.
        /// </summary>
        private HttpClient client;
        private CookieContainer cookieJar;
        private HttpClientHandler clientHandler;

        /// <summary>
        /// Failed tries since the last success or lockout reset; lastLoginAttempt holds the time of
        /// the latest failure and is null after a success.
        /// </summary>
        private int loginAttempts;
        private DateTime? lastLoginAttempt;

        public Web()
        {
            try
            {
                cookieJar = new CookieContainer();

                clientHandler = new HttpClientHandler();
                clientHandler.CookieContainer = cookieJar;

                SetupHttpClient();
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }

        /// <summary>
        /// Creates the shared Web on first read and returns the same one afterwards; if creation
        /// throws, the error is handled and null is returned.
        /// </summary>
        public static Web Instance
        {
            get
            {
                try
                {
                    if (instance == null)
                    {
                        instance = new Web();
                    }

                    return instance;
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }

                return null;
            }
        }

        /// <summary>
        /// Built anew on each read from the app's BaseUrl plus "scrapi/", so relative paths such as
        /// "authenticate" resolve beneath it; if Application.Current is not an App, the resulting
        /// exception is handled and null is returned.
        /// </summary>
        public Uri BaseUri
        {
            get
            {
                try
                {
                    App app = (Application.Current as App);
                    Uri uri = new Uri(app.BaseUrl + "scrapi/");
                    return uri;
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }

                return null;
            }
        }

        public string Username
        {
            get
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("username"))
                    {
                        return (string)Application.Current.Properties["username"];
                    }

                    return null;
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }

                return null;
            }
            set
            {
                try
                {
                    Application.Current.Properties["username"] = value;
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }
            }
        }

        /// <summary>
        /// In-memory password for this run; once it is set, it is preferred over the stored copy.
        /// </summary>
        string password;
        public string Password
        {
            get
            {
                try
                {
                    // The stored copy is used only while the field is still null, which is how a
                    // remembered password comes back after the app restarts.
                    if (password == null && Application.Current.Properties.ContainsKey("password"))
                    {
                        return (string)Application.Current.Properties["password"];
                    }

                    return password;
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }

                return null;
            }
            set
            {
                try
                {
                    // Only a remembered password is saved with the app's properties; otherwise it
                    // is kept for this run alone.
                    password = value;
                    if (RememberPassword)
                        Application.Current.Properties["password"] = value;
                    else
                        Application.Current.Properties.Remove("password");
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }
            }
        }

        /// <summary>
        /// Defaults to true when never set, so passwords are remembered unless the user turns this
        /// off; false is returned only if reading the property throws.
        /// </summary>
        public bool RememberPassword
        {
            get
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("rememberPassword"))
                    {
                        return (bool)Application.Current.Properties["rememberPassword"];
                    }

                    return true;
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }

                return false;
            }
            set
            {
                Application.Current.Properties["rememberPassword"] = value;
                // Reassigns the current password so that its setter applies the new choice:
                // turning this off removes the stored copy, and turning it on writes the in-memory
                // one back.
                Password = Password;
            }
        }

        public string FacebookID
        {
            get
            {
                try
                {
                    if (Application.Current.Properties.ContainsKey("facebookID"))
                    {
                        return (string)Application.Current.Properties["facebookID"];
                    }

                    return null;
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }

                return null;
            }
            set
            {
                try
                {
                    Application.Current.Properties["facebookID"] = value;
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }
            }
        }

        /// <summary>
        /// Not persisted; Email and Verified are only sent along in the authentication request
        /// body.
        /// </summary>
        public string Email
        {
            get;
            set;
        }

        public bool Verified
        {
            get;
            set;
        }

        /// <summary>
        /// A local check only: true when both username and password are non-blank, or when a
        /// Facebook id is set; the server is not asked.
        /// </summary>
        public bool Authenticated
        {
            get
            {
                try
                {
                    return (!Username.IsNullOrWhiteSpace() && !Password.IsNullOrWhiteSpace()) || !FacebookID.IsNullOrWhiteSpace();
                }
                catch (Exception e) { ExceptionHandler.HandleException(e); }

                return false;
            }
        }

        /// <summary>
        /// Clears the stored credentials and drops every cookie by replacing the jar, handler and
        /// client, then switches analytics to a guest identity and announces that login is finished
        /// with false.
        /// </summary>
        public void Logout()
        {
            try
            {
                LoginPage.Reset();

                Username = null;
                Password = null;
                FacebookID = null;

                cookieJar = new CookieContainer();

                clientHandler = new HttpClientHandler();
                clientHandler.CookieContainer = cookieJar;

                SetupHttpClient();

                Insights.Identify("X-Xamarin-Identify-Guest", null);

                Messages.LoginFinishedSend(this, false);
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }

        /// <summary>
        /// Gives every request made through client the application id, version and key headers, and
        /// asks for JSON replies; it must run after clientHandler has been assigned.
        /// </summary>
        private void SetupHttpClient()
        {
            try
            {
                client = new HttpClient(clientHandler);
                client.BaseAddress = BaseUri;
                client.DefaultRequestHeaders.Add("BBF-Application-Id", "Xamarin Forms");
                client.DefaultRequestHeaders.Add("BBF-Application-Version", "1.0");
                client.DefaultRequestHeaders.Add("BBF-API-Key", "YOUR_API_KEY");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }

        public async Task<HttpResponseMessage> UploadImage(string path, string imagePath, string name, byte[] image)
        {
            try
            {
                var httpClient = new HttpClient(clientHandler);
                httpClient.BaseAddress = BaseUri;
                httpClient.DefaultRequestHeaders.Add("BBF-Application-Id", "Xamarin Forms");
                httpClient.DefaultRequestHeaders.Add("BBF-Application-Version", "1.0");
                httpClient.DefaultRequestHeaders.Add("BBF-API-Key", "YOUR_API_KEY");

                // The image bytes go in as a single attachment part, whose file name and form
                // field name come from imagePath and name.
                var content = new ByteArrayContent(image);
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = imagePath,
                    Name = name
                };

                var requestContent = new MultipartFormDataContent();

                requestContent.Add(content);

                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("image/jpeg"));

                // The post goes through the shared client, so it carries that client's default
                // headers and the session cookies; on failure the method returns null.
                var httpMessage = await client.PostAsync(path, requestContent);

                return httpMessage;
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }

            return null;
        }

        /// <summary>
        /// Copies the cookies the jar would send to BaseUri into a list so they serialize as a JSON
        /// array, and stores that under "cookies" in the app properties.
        /// </summary>
        public void SaveCookies()
        {
            try
            {
                CookieCollection cookies = cookieJar.GetCookies(BaseUri);

                List<Cookie> cookieList = new List<Cookie>();

                foreach (Cookie c in cookies)
                {
                    cookieList.Add(c);
                }

                string json = JsonConvert.SerializeObject(cookieList);

                Application.Current.Properties["cookies"] = json;
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }

        /// <summary>
        /// With no stored "cookies" key, the current session is left untouched; otherwise the jar
        /// is replaced by the stored cookies, each added for BaseUri, and the handler and client
        /// are rebuilt so requests use the new jar.
        /// </summary>
        public void LoadCookies()
        {
            try
            {
                if (Application.Current.Properties.ContainsKey("cookies"))
                {
                    string json = (string)Application.Current.Properties["cookies"];

                    List<Cookie> cookieList = JsonConvert.DeserializeObject<List<Cookie>>(json);

                    cookieJar = new CookieContainer();

                    foreach (Cookie c in cookieList)
                    {
                        cookieJar.Add(BaseUri, c);
                    }

                    clientHandler = new HttpClientHandler();
                    clientHandler.CookieContainer = cookieJar;

                    SetupHttpClient();
                }
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }

        /// <summary>
        /// Returns the value of the first cookie for BaseUri whose name matches exactly, compared
        /// case-sensitively; returns an empty string when there is none, and null only when an
        /// error was handled.
        /// </summary>
        public string GetCookieValue(string name)
        {
            try
            {
                CookieCollection cookies = cookieJar.GetCookies(BaseUri);

                foreach (Cookie c in cookies)
                {
                    if (c.Name == name)
                    {
                        return c.Value;
                    }
                }

                return string.Empty;
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }

            return null;
        }

        /// <summary>
        /// Changes the value of the first cookie with a matching name; if there is none, a new
        /// cookie carrying only a name and a value is created and added to the jar for BaseUri.
        /// </summary>
        public void SetCookieValue(string name, string value)
        {
            try
            {
                CookieCollection cookies = cookieJar.GetCookies(BaseUri);

                bool found = false;

                foreach (Cookie c in cookies)
                {
                    if (c.Name == name)
                    {
                        c.Value = value;

                        found = true;

                        break;
                    }
                }

                if (!found)
                {
                    Cookie cookie = new Cookie();

                    cookie.Name = name;
                    cookie.Value = value;

                    cookies.Add(cookie);

                    cookieJar.Add(BaseUri, cookie);
                }
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }

        /// <summary>
        /// strict makes errors throw instead of coming back inside the result; login shows the
        /// login page when reauthentication is refused; reauthenticate allows one authentication
        /// attempt followed by a single retry.
        /// </summary>
        public async Task<RequestResult> RequestDataAsync(string path, object content = null, bool strict = true, bool login = true, bool reauthenticate = true)
        {
            try
            {
                if (content == null)
                {
                    // An empty anonymous object serializes to "{}", so the server always receives
                    // a JSON body.
                    content = new { };
                }

                string json = JsonConvert.SerializeObject(content);
                StringContent postContent = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.PostAsync(path, postContent);
                string data = await response.Content.ReadAsStringAsync();

                // An empty body deserializes to null and is replaced by an empty object, so the
                // "error" lookup below yields null instead of throwing.
                JToken jsonResult = (JToken)JsonConvert.DeserializeObject(data) ?? JToken.Parse("{}");

                if (jsonResult["error"] != null)
                {
                    WebErrorException error = LoadWebException(jsonResult);

                    // A version error always requests the upgrade page and returns, whatever
                    // strict says.
                    if (error is WebVersionException)
                    {
                        Messages.RequestPageSend(this, typeof(UpgradePage), null);

                        return new RequestResult(jsonResult, error);
                    }
                    else if (error is WebAuthenticationException && reauthenticate)
                    {
                        bool? result = await AuthenticateAsync();

                        // False means the server rejected the credentials or the lockout is in
                        // force, and a request is made only in the first case; null means a
                        // version error, for which the upgrade page has already been requested.
                        if (result.HasValue && !result.Value)
                        {
                            if (login)
                            {
                                Messages.RequestPageSend(this, typeof(LoginPage), null);

                                return new RequestResult(jsonResult, error);
                            }
                            else if (strict)
                            {
                                throw error;
                            }
                            else
                            {
                                return new RequestResult(jsonResult, error);
                            }
                        }
                        else if (result.HasValue && result.Value)
                        {
                            // Asked once more, as the caller asked; a second authentication
                            // error is then answered like any other error.
                            return await RequestDataAsync(path, content, strict, login, false);
                        }
                        else if (strict)
                        {
                            throw error;
                        }
                        else
                        {
                            return new RequestResult(jsonResult, error);
                        }
                    }
                    else if (strict)
                    {
                        throw error;
                    }
                    else
                    {
                        return new RequestResult(jsonResult, error);
                    }
                }
                else
                {
                    return new RequestResult(jsonResult);
                }
            }
            catch (WebException e)
            {
                // Network failures of this type are handled and returned in the result even when
                // strict is set.
                ExceptionHandler.HandleException(e);

                return new RequestResult(null, e);
            }
            catch (Exception e)
            {
                // Any other exception, including a server error thrown above, reaches the caller
                // when strict is set; otherwise it comes back wrapped with null data.
                if (strict)
                {
                    throw;
                }
                else
                {
                    return new RequestResult(null, e);
                }
            }
        }

        /// <summary>
        /// Maps the reply's "error" code to an exception subclass and uses its "message" field as
        /// the text; for example, {"error":"key_error"} gives a WebKeyException, and an unknown
        /// code gives the base WebErrorException.
        /// </summary>
        public WebErrorException LoadWebException(JToken json)
        {
            try
            {
                WebErrorException error = null;

                string message = (string)json["message"];
                string code = (string)json["error"];

                switch (code)
                {
                    case "authentication_error":
                        error = new WebAuthenticationException(message, code, json);
                        break;
                    case "resource_error":
                        error = new WebResourceException(message, code, json);
                        break;
                    case "internal_error":
                        error = new WebInternalException(message, code, json);
                        break;
                    case "key_error":
                        error = new WebKeyException(message, code, json);
                        break;
                    case "version_error":
                        error = new WebVersionException(message, code, json);
                        break;
                    case "validation_error":
                        error = new WebValidationException(message, code, json);
                        break;
                    default:
                        error = new WebErrorException(message, code, json);
                        break;
                }

                return error;
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }

            return null;
        }

        /// <summary>
        /// Returns true when the reply carries an account_id, false on rejection, validation error
        /// or lockout, and null on a version error; other server errors and network failures are
        /// not caught here and go to the caller.
        /// </summary>
        public async Task<bool?> AuthenticateAsync()
        {
            bool? authenticated = false;

            if (!IsLockedOut())
            {
                // The property names of the anonymous object become the JSON keys, so the body
                // holds Username, Password, FacebookID, Email and Verified, with nulls included.
                string json = JsonConvert.SerializeObject(new { Username, Password, FacebookID, Email, Verified });
                StringContent postContent = new StringContent(json, Encoding.UTF8, "application/json");

                string path = "authenticate";

                // A set Facebook id switches the request to the Facebook endpoint; the same body
                // is sent either way.
                if (!string.IsNullOrWhiteSpace(FacebookID))
                {
                    path = "authenticate-facebook";
                }

                var response = await client.PostAsync(path, postContent);
                string data = await response.Content.ReadAsStringAsync();
                JToken jsonResult = (JToken)JsonConvert.DeserializeObject(data) ?? JToken.Parse("{}");

                if (jsonResult["error"] != null)
                {
                    WebErrorException error = LoadWebException(jsonResult);

                    if (error is WebAuthenticationException || error is WebValidationException)
                    {
                        authenticated = false;
                    }
                    else if (error is WebVersionException)
                    {
                        Messages.RequestPageSend(this, typeof(UpgradePage), null);

                        return null;
                    }
                    else
                    {
                        throw error;
                    }
                }
                else if (jsonResult["account_id"] != null)
                {
                    authenticated = true;

                    string id = jsonResult["account_id"].ToString();

                    // The account is fetched only to fill in the analytics profile for this id; a
                    // null account still leaves the login successful.
                    Account account = await Account.GetAccount((int)jsonResult["account_id"], true, true);

                    if (account != null)
                    {
                        Insights.Identify(id, "createdAt", account.CreateDate.GetValueOrDefault().ToString("o")); // ISO-8601
                        Insights.Identify(id, "email", account.Email);
                        Insights.Identify(id, "name", account.Username);
                        Insights.Identify(id, "avatar", account.ProfileUrl);
                        Insights.Identify(id, "firstName", account.FirstName);
                        Insights.Identify(id, "lastName", account.LastName);
                        // Drops the trailing comma when State is empty: City "Springfield" with an
                        // empty State gives "Springfield, ", then "Springfield," after Trim and
                        // "Springfield" after TrimEnd; two empty values end as "".
                        Insights.Identify(id, "address", string.Format("{0}, {1}", account.City, account.State).Trim().TrimEnd(new char[] { ',' }));
                        Insights.Identify(id, "phone", account.Phone);
                    }
                }

                // Only replies that reach this point change the counter; a version error returns
                // early and thrown errors skip it, so neither counts as a failed try.
                if (authenticated.Value)
                {
                    loginAttempts = 0;

                    lastLoginAttempt = null;
                }
                else
                {
                    loginAttempts++;

                    lastLoginAttempt = DateTime.Now;
                }
            }

            return authenticated;
        }

        /// <summary>
        /// Reading this has a side effect, because it ends an expired lockout: with 10 failures and
        /// the last at 12:00, it returns true at 12:04, and at 12:05 it zeroes the counter and
        /// returns false. Below 10 failures it returns false.
        /// </summary>
        public bool IsLockedOut()
        {
            try
            {
                if (loginAttempts >= MAX_LOGIN_ATTEMPTS)
                {
                    if (lastLoginAttempt.Value.AddMinutes(MAX_LOGIN_RESET_MINUTES) <= DateTime.Now)
                    {
                        loginAttempts = 0;

                        lastLoginAttempt = null;

                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }

            return false;
        }
    }

    /// <summary>
    /// Data is null when the request failed before a reply was parsed, and Exception is null on
    /// success; with strict off, callers must check Exception before trusting Data.
    /// </summary>
    public class RequestResult
    {
        public RequestResult() : base()
        {

        }

        public RequestResult(JToken data, Exception exception) : this()
        {
            try
            {
                Data = data;
                Exception = exception;
            }
            catch (Exception e) { ExceptionHandler.HandleException(e); }
        }

        public RequestResult(JToken data) : this(data, null)
        {

        }

        public RequestResult(Exception exception) : this(null, exception)
        {

        }

        public JToken Data
        {
            get;
            set;
        }

        public Exception Exception
        {
            get;
            set;
        }
    }
}

/*
 * Models a user account that is loaded from and saved to the server through
 * Web.Instance.RequestDataAsync, and exposes it to the UI through data binding. Most static
 * methods send one named request with an anonymous parameter object, check the result's Exception,
 * and turn result.Data into an Account, a list, a trophy record, a flag or a message.
 * GetAccountByUsernameOrEmail chains two requests by first resolving an ID and then calling
 * GetAccount with it. Every stored property maps to a snake_case JSON key and raises
 * PropertyChanged only when its value actually changes. The computed properties are ignored by
 * JSON and refresh through extra notifications raised by the setters they depend on.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DalleVik
{
    /// <summary>
    /// Serves both as the JSON data contract for account payloads and as a bindable model. Json.NET
    /// fills it through the public setters, so deserializing calls OnPropertyChanged for each value
    /// that differs from its default, but no handler is attached at that point. Members that read
    /// or write the server go through Web.Instance, and the computed members read
    /// Application.Current.
    /// </summary>
    public class Account : INotifyPropertyChanged
    {
        /// <summary>
        /// Sends get-account with the optional ID and passes strict and authenticate straight
        /// through to the request. It returns null whenever the result carries an Exception, so
        /// from the return value alone a caller cannot tell a failed request from a missing
        /// account. A null accountID is sent as a null value inside the parameter object, and the
        /// server decides which account comes back in that case.
        /// </summary>
        public static async Task<Account> GetAccount(int? accountID = null, bool strict = true, bool authenticate = true)
        {
            var result = await Web.Instance.RequestDataAsync("get-account", new { accountID }, strict, authenticate);

            if (result.Exception != null)
                return null;

            // The payload is turned back into JSON text and deserialized again, so the
            // JsonProperty names declared on this class drive the mapping onto the properties.
            var data = result.Data.ToString();
            var account = JsonConvert.DeserializeObject<Account>(data);

            // A missing notification_preferences list becomes an empty list here, because
            // SaveAccount queries this collection with LINQ and needs it to be non-null. Accounts
            // loaded by other methods do not get this step.
            if (account.NotificationPreferences == null)
                account.NotificationPreferences = new List<NotificationPreference>();

            return account;
        }

        /// <summary>
        /// Note: This will be slower than GetAccount because of 2 web calls. Best practice for
        /// development is to use GetAccount with a known ID when possible.
        /// </summary>
        public static async Task<Account> GetAccountByUsernameOrEmail(string usernameOrEmail, bool strict = true, bool authenticate = true)
        {
            // Resolves the username or email to an ID with a first request and then loads the full
            // account with a second one through GetAccount. Null comes back when either request
            // reports an Exception or when no usable ID is returned, so a null result does not say
            // which step failed.
            var result = await Web.Instance.RequestDataAsync("get-account-id", new { usernameOrEmail }, strict, authenticate);

            if (result.Exception != null)
                return null;

            // The account_id value is read as text. Blank or whitespace-only text is treated as no
            // match and ends in null before any parse is tried.
            var data = result.Data["account_id"].ToString();

            if (!string.IsNullOrWhiteSpace(data))
            {
                // Parsing the text as a nullable int means the text null yields no value, which
                // leads to a null result instead of an exception. For example, the text 42 yields
                // 42, and the method then returns whatever GetAccount(42) returns.
                var accountID = JsonConvert.DeserializeObject<int?>(data);

                if (accountID.HasValue)
                {
                    // The second request uses the caller's strict and authenticate values too.
                    var account = await GetAccount(accountID, strict, authenticate);
                    return account;
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Null to get current account's achievements.
        /// </summary>
        public static async Task<AccountTrophies> GetTrophies(int? accountID = null)
        {
            // Calls the request without strict or login arguments, so whatever defaults
            // RequestDataAsync declares apply here, unlike GetAccount, which forwards both flags.
            // Any request failure returns null.
            var result = await Web.Instance.RequestDataAsync("get-account-trophies", new { accountID });

            if (result.Exception != null)
                return null;

            // This uses the same round trip through text as GetAccount, so the AccountTrophies
            // type's own JSON mapping decides which fields are filled.
            var data = result.Data.ToString();
            var achievements = JsonConvert.DeserializeObject<AccountTrophies>(data);
            return achievements;
        }

        /// <summary>
        /// Returns: Whether account is followed by the current authenticated account.
        /// </summary>
        public static async Task<bool> ToggleAccountFollow(int accountID)
        {
            // The parameter is sent under the name followAccountID. A failed request returns
            // false, which is the same value a successful unfollow returns, so false alone does
            // not prove that the toggle happened.
            var result = await Web.Instance.RequestDataAsync("toggle-follow", new { followAccountID = accountID });

            if (result.Exception != null)
                return false;

            // Convert.ChangeType on a string uses bool parsing. It accepts true or false in any
            // letter case and throws FormatException for other text, such as 1 or an empty string,
            // so the following value must come back as a boolean literal.
            return (bool)Convert.ChangeType(result.Data["following"].ToString(), typeof(bool));
        }

        public static async Task<List<Account>> SearchAccounts(string searchTerms)
        {
            // Returns null when the request fails and otherwise the deserialized accounts array,
            // so null and an empty list are different outcomes. Unlike GetAccount, these accounts
            // keep a null NotificationPreferences when the payload omits it, so one of them needs
            // a list assigned before it is passed to SaveAccount.
            var result = await Web.Instance.RequestDataAsync("search-accounts", new { searchTerms });

            if (result.Exception != null)
                return null;

            var data = result.Data["accounts"].ToString();
            var accounts = JsonConvert.DeserializeObject<List<Account>>(data);
            return accounts;
        }

        /// <summary>
        /// Result value will be a message you need to show to or whatever the user.
        /// </summary>
        public async static Task<string> SaveAccount(Account account)
        {
            // Copies the editable fields into the save-account parameters and flattens
            // NotificationPreferences into five email flags keyed by NotificationTypeID 1 through
            // 5, so the collection must be non-null. For each ID, SingleOrDefault gives the Email
            // of the one matching preference, the default value of Email's type when none matches,
            // and throws InvalidOperationException when two preferences share that ID. For
            // example, preferences with IDs 1 and 3 fill emailOnProposedBets and
            // emailOnAcceptedBets from their entries and leave the other three flags at the
            // default.
            var parameters = new
            {
                accountID = account.AccountID,
                username = account.Username,
                email = account.Email,
                firstName = account.FirstName,
                lastName = account.LastName,
                addressLine1 = account.AddressLine1,
                addressLine2 = account.AddressLine2,
                city = account.City,
                state = account.State,
                zip = account.Zip,
                phone = account.Phone,
                oddsFormatID = account.OddsFormatID,
                showPregameBets = account.ShowPregameBets,
                allowPublicMessages = account.AllowPublicMessages,
                password = account.Password,
                referrerAccountUsername = account.ReferrerAccountUsername,
                emailOnProposedBets = account.NotificationPreferences.Where(x => x.NotificationTypeID == 1).Select(x => x.Email).SingleOrDefault(),
                emailOnNewProposedBetPositions = account.NotificationPreferences.Where(x => x.NotificationTypeID == 2).Select(x => x.Email).SingleOrDefault(),
                emailOnAcceptedBets = account.NotificationPreferences.Where(x => x.NotificationTypeID == 3).Select(x => x.Email).SingleOrDefault(),
                emailOnNewAcceptedBetPositions = account.NotificationPreferences.Where(x => x.NotificationTypeID == 4).Select(x => x.Email).SingleOrDefault(),
                emailOnChatMessage = account.NotificationPreferences.Where(x => x.NotificationTypeID == 5).Select(x => x.Email).SingleOrDefault()
            };

            // Both flags are set to true here rather than taken from the caller, unlike
            // GetAccount.
            var result = await Web.Instance.RequestDataAsync("save-account", parameters, strict: true, login: true);
            // The caller receives the server's message text to show, or the request's error. The
            // account object is not updated from the response.
            if (result.Exception != null)
                throw result.Exception;

            // Failures are rethrown above instead of being turned into null, so callers need to
            // catch around SaveAccount. On success, only the message entry is read from the
            // payload.
            var message = result.Data["message"].ToString();

            return message;
        }

        /// <summary>
        /// Returns the match id when this account has an alert on the match, else null.
        /// </summary>
        public async Task<int?> GetMyMatchAlert(int? matchId)
        {
            // Looks up the match and returns the same ID when its MatchAlertActive flag is set, or
            // null when the match is not found or has no active alert. Nothing on this instance is
            // read. matchId must have a value, because casting a null int? to int throws
            // InvalidOperationException.
            var match = await Match.GetMatch((int)matchId);

            if (match == null || !match.MatchAlertActive)
                return null;

            return matchId;
        }

        /// <summary>
        /// Registers the device token under the platform name, which is the TargetPlatform enum
        /// member name for Device.OS, such as iOS or Android. The returned result is discarded, so
        /// any Exception it carries does not reach the caller.
        /// </summary>
        public async static Task UpdateDeviceToken(string deviceToken)
        {
            var platform = Enum.GetName(typeof(TargetPlatform), Device.OS);
            await Web.Instance.RequestDataAsync("set-device-token", new { platform, deviceToken }, strict: true, login: true);
        }

        /// <summary>
        /// Builds the same platform and token parameters as UpdateDeviceToken, sends them to
        /// delete-device-token, and likewise ignores the returned result.
        /// </summary>
        public async static Task DeleteDeviceToken(string deviceToken)
        {
            var platform = Enum.GetName(typeof(TargetPlatform), Device.OS);
            await Web.Instance.RequestDataAsync("delete-device-token", new { platform, deviceToken }, strict: true, login: true);
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// The attribute targets the field behind the event, so serializers that honour
        /// NonSerialized skip the list of subscribers instead of trying to write out the handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local first means a handler removed on another thread between
        /// the null check and the call cannot make the call hit null.
        /// </summary>
        public virtual void OnPropertyChanged(String propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Every property in this region follows one pattern: the setter compares the new value
        /// with the backing field and raises PropertyChanged with its own name only on a real
        /// change, so assigning an equal value causes no UI update. Json.NET reads and writes each
        /// property by the snake_case key in its attribute.
        /// </summary>
        [JsonProperty("accepted_terms")]
        public bool AcceptedTerms
        {
            get
            {
                return _acceptedTerms;
            }
            set
            {
                if (_acceptedTerms != value)
                {
                    _acceptedTerms = value;
                    OnPropertyChanged("AcceptedTerms");
                }
            }
        }
        private bool _acceptedTerms;

        /// <summary>
        /// The nullable date comparison is lifted: null replaced by null counts as unchanged, while
        /// null replaced by any date, or the reverse, counts as a change and raises the event.
        /// </summary>
        [JsonProperty("accepted_terms_date")]
        public DateTime? AcceptedTermsDate
        {
            get
            {
                return _acceptedTermsDate;
            }
            set
            {
                if (_acceptedTermsDate != value)
                {
                    _acceptedTermsDate = value;
                    OnPropertyChanged("AcceptedTermsDate");
                }
            }
        }
        private DateTime? _acceptedTermsDate;

        /// <summary>
        /// Holds 0 until a payload sets it. SaveAccount sends this value as accountID, so an
        /// account that was never loaded is saved with 0.
        /// </summary>
        [JsonProperty("account_id")]
        public int AccountID
        {
            get
            {
                return _accountID;
            }
            set
            {
                if (_accountID != value)
                {
                    _accountID = value;
                    OnPropertyChanged("AccountID");
                }
            }
        }
        private int _accountID;

        [JsonProperty("account_level")]
        public string AccountLevel
        {
            get
            {
                return _accountLevel;
            }
            set
            {
                if (_accountLevel != value)
                {
                    _accountLevel = value;
                    OnPropertyChanged("AccountLevel");
                }
            }
        }
        private string _accountLevel;

        [JsonProperty("account_level_id")]
        public int AccountLevelID
        {
            get
            {
                return _accountLevelID;
            }
            set
            {
                if (_accountLevelID != value)
                {
                    _accountLevelID = value;
                    OnPropertyChanged("AccountLevelID");
                }
            }
        }
        private int _accountLevelID;

        /// <summary>
        /// AccountLevelPoints and NextAccountLevelPoints are separate server values, and nothing in
        /// this class derives one from the other.
        /// </summary>
        [JsonProperty("account_level_points")]
        public int AccountLevelPoints
        {
            get
            {
                return _accountLevelPoints;
            }
            set
            {
                if (_accountLevelPoints != value)
                {
                    _accountLevelPoints = value;
                    OnPropertyChanged("AccountLevelPoints");
                }
            }
        }
        private int _accountLevelPoints;

        /// <summary>
        /// Held as text exactly as it arrives, so this class applies no numeric parsing or
        /// formatting to it.
        /// </summary>
        [JsonProperty("accuracy")]
        public string Accuracy
        {
            get
            {
                return _accuracy;
            }
            set
            {
                if (_accuracy != value)
                {
                    _accuracy = value;
                    OnPropertyChanged("Accuracy");
                }
            }
        }
        private string _accuracy;

        [JsonProperty("active")]
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                if (_active != value)
                {
                    _active = value;
                    OnPropertyChanged("Active");
                }
            }
        }
        private bool _active;

        [JsonProperty("adblocker")]
        public bool Adblocker
        {
            get
            {
                return _adblocker;
            }
            set
            {
                if (_adblocker != value)
                {
                    _adblocker = value;
                    OnPropertyChanged("Adblocker");
                }
            }
        }
        private bool _adblocker;

        /// <summary>
        /// The two address lines, City, State, Zip and Phone are all copied into the SaveAccount
        /// parameters, so edits bound to them are sent on the next save.
        /// </summary>
        [JsonProperty("address_line_1")]
        public string AddressLine1
        {
            get
            {
                return _addressLine1;
            }
            set
            {
                if (_addressLine1 != value)
                {
                    _addressLine1 = value;
                    OnPropertyChanged("AddressLine1");
                }
            }
        }
        private string _addressLine1;

        [JsonProperty("address_line_2")]
        public string AddressLine2
        {
            get
            {
                return _addressLine2;
            }
            set
            {
                if (_addressLine2 != value)
                {
                    _addressLine2 = value;
                    OnPropertyChanged("AddressLine2");
                }
            }
        }
        private string _addressLine2;

        [JsonProperty("admin")]
        public bool Admin
        {
            get
            {
                return _admin;
            }
            set
            {
                if (_admin != value)
                {
                    _admin = value;
                    OnPropertyChanged("Admin");
                }
            }
        }
        private bool _admin;

        /// <summary>
        /// Also sent by SaveAccount, as allowPublicMessages, together with ShowPregameBets and
        /// OddsFormatID.
        /// </summary>
        [JsonProperty("allow_public_messages")]
        public bool AllowPublicMessages
        {
            get
            {
                return _allowPublicMessages;
            }
            set
            {
                if (_allowPublicMessages != value)
                {
                    _allowPublicMessages = value;
                    OnPropertyChanged("AllowPublicMessages");
                }
            }
        }
        private bool _allowPublicMessages;

        /// <summary>
        /// Raises BalanceAbbreviated before Balance, because BalanceAbbreviated has no setter of
        /// its own and bindings to it refresh only through this notification. Decimal inequality
        /// compares by value, so changing 10.0 to 10.00 counts as equal and raises nothing.
        /// </summary>
        [JsonProperty("balance")]
        public decimal Balance
        {
            get
            {
                return _balance;
            }
            set
            {
                if (_balance != value)
                {
                    _balance = value;
                    OnPropertyChanged("BalanceAbbreviated");
                    OnPropertyChanged("Balance");
                }
            }
        }
        private decimal _balance;

        /// <summary>
        /// Unlike Balance, this setter raises only its own name, because no computed property reads
        /// BiggestBalance.
        /// </summary>
        [JsonProperty("biggest_balance")]
        public decimal BiggestBalance
        {
            get
            {
                return _biggestBalance;
            }
            set
            {
                if (_biggestBalance != value)
                {
                    _biggestBalance = value;
                    OnPropertyChanged("BiggestBalance");
                }
            }
        }
        private decimal _biggestBalance;

        [JsonProperty("biggest_balance_date")]
        public DateTime? BiggestBalanceDate
        {
            get
            {
                return _biggestBalanceDate;
            }
            set
            {
                if (_biggestBalanceDate != value)
                {
                    _biggestBalanceDate = value;
                    OnPropertyChanged("BiggestBalanceDate");
                }
            }
        }
        private DateTime? _biggestBalanceDate;

        [JsonProperty("biggest_win")]
        public decimal BiggestWin
        {
            get
            {
                return _biggestWin;
            }
            set
            {
                if (_biggestWin != value)
                {
                    _biggestWin = value;
                    OnPropertyChanged("BiggestWin");
                }
            }
        }
        private decimal _biggestWin;

        [JsonProperty("biggest_win_date")]
        public DateTime? BiggestWinDate
        {
            get
            {
                return _biggestWinDate;
            }
            set
            {
                if (_biggestWinDate != value)
                {
                    _biggestWinDate = value;
                    OnPropertyChanged("BiggestWinDate");
                }
            }
        }
        private DateTime? _biggestWinDate;

        [JsonProperty("city")]
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                if (_city != value)
                {
                    _city = value;
                    OnPropertyChanged("City");
                }
            }
        }
        private string _city;

        [JsonProperty("country")]
        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                }
            }
        }
        private string _country;

        [JsonProperty("create_date")]
        public DateTime? CreateDate
        {
            get
            {
                return _createDate;
            }
            set
            {
                if (_createDate != value)
                {
                    _createDate = value;
                    OnPropertyChanged("CreateDate");
                }
            }
        }
        private DateTime? _createDate;

        /// <summary>
        /// Filled only from the payload. UpdateDeviceToken and DeleteDeviceToken take the token as
        /// an argument and never read or write this property.
        /// </summary>
        [JsonProperty("device_token")]
        public string DeviceToken
        {
            get
            {
                return _deviceToken;
            }
            set
            {
                if (_deviceToken != value)
                {
                    _deviceToken = value;
                    OnPropertyChanged("DeviceToken");
                }
            }
        }
        private string _deviceToken;

        /// <summary>
        /// Sent by SaveAccount as email, so changing it here and saving sends the new address.
        /// </summary>
        [JsonProperty("email")]
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    OnPropertyChanged("Email");
                }
            }
        }
        private string _email;

        [JsonProperty("facebook_id")]
        public string FacebookID
        {
            get
            {
                return _facebookID;
            }
            set
            {
                if (_facebookID != value)
                {
                    _facebookID = value;
                    OnPropertyChanged("FacebookID");
                }
            }
        }
        private string _facebookID;

        [JsonProperty("first_name")]
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }
        private string _firstName;

        [JsonProperty("followers_count")]
        public int FollowersCount
        {
            get
            {
                return _followersCount;
            }
            set
            {
                if (_followersCount != value)
                {
                    _followersCount = value;
                    OnPropertyChanged("FollowersCount");
                }
            }
        }
        private int _followersCount;
        
        /// <summary>
        /// ToggleAccountFollow does not touch this flag and only returns the new state, so a caller
        /// has to assign that result here to keep bindings current.
        /// </summary>
        [JsonProperty("following")]
        public bool Following
        {
            get
            {
                return _following;
            }
            set
            {
                if (_following != value)
                {
                    _following = value;
                    OnPropertyChanged("Following");
                }
            }
        }
        private bool _following;

        [JsonProperty("following_count")]
        public int FollowingCount
        {
            get
            {
                return _followingCount;
            }
            set
            {
                if (_followingCount != value)
                {
                    _followingCount = value;
                    OnPropertyChanged("FollowingCount");
                }
            }
        }
        private int _followingCount;

        [JsonProperty("google_id")]
        public string GoogleID
        {
            get
            {
                return _googleID;
            }
            set
            {
                if (_googleID != value)
                {
                    _googleID = value;
                    OnPropertyChanged("GoogleID");
                }
            }
        }
        private string _googleID;

        /// <summary>
        /// Kept as a string, unlike the DateTime? date fields, so whatever text arrives is stored
        /// unparsed.
        /// </summary>
        [JsonProperty("last_login")]
        public string LastLogin
        {
            get
            {
                return _lastLogin;
            }
            set
            {
                if (_lastLogin != value)
                {
                    _lastLogin = value;
                    OnPropertyChanged("LastLogin");
                }
            }
        }
        private string _lastLogin;

        [JsonProperty("last_name")]
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }
        private string _lastName;

        [JsonProperty("longest_streak")]
        public int LongestStreak
        {
            get
            {
                return _longestStreak;
            }
            set
            {
                if (_longestStreak != value)
                {
                    _longestStreak = value;
                    OnPropertyChanged("LongestStreak");
                }
            }
        }
        private int _longestStreak;

        [JsonProperty("longest_streak_date")]
        public DateTime? LongestStreakDate
        {
            get
            {
                return _longestStreakDate;
            }
            set
            {
                if (_longestStreakDate != value)
                {
                    _longestStreakDate = value;
                    OnPropertyChanged("LongestStreakDate");
                }
            }
        }
        private DateTime? _longestStreakDate;

        [JsonProperty("loss_amount")]
        public decimal LossAmount
        {
            get
            {
                return _lossAmount;
            }
            set
            {
                if (_lossAmount != value)
                {
                    _lossAmount = value;
                    OnPropertyChanged("LossAmount");
                }
            }
        }
        private decimal _lossAmount;

        [JsonProperty("losses")]
        public int Losses
        {
            get
            {
                return _losses;
            }
            set
            {
                if (_losses != value)
                {
                    _losses = value;
                    OnPropertyChanged("Losses");
                }
            }
        }
        private int _losses;

        [JsonProperty("mood")]
        public string Mood
        {
            get
            {
                return _mood;
            }
            set
            {
                if (_mood != value)
                {
                    _mood = value;
                    OnPropertyChanged("Mood");
                }
            }
        }
        private string _mood;

        [JsonProperty("mood_date")]
        public DateTime? MoodDate
        {
            get
            {
                return _moodDate;
            }
            set
            {
                if (_moodDate != value)
                {
                    _moodDate = value;
                    OnPropertyChanged("MoodDate");
                }
            }
        }
        private DateTime? _moodDate;

        [JsonProperty("next_account_level")]
        public string NextAccountLevel
        {
            get
            {
                return _nextAccountLevel;
            }
            set
            {
                if (_nextAccountLevel != value)
                {
                    _nextAccountLevel = value;
                    OnPropertyChanged("NextAccountLevel");
                }
            }
        }
        private string _nextAccountLevel;

        [JsonProperty("next_account_level_id")]
        public int NextAccountLevelID
        {
            get
            {
                return _nextAccountLevelID;
            }
            set
            {
                if (_nextAccountLevelID != value)
                {
                    _nextAccountLevelID = value;
                    OnPropertyChanged("NextAccountLevelID");
                }
            }
        }
        private int _nextAccountLevelID;

        [JsonProperty("next_account_level_points")]
        public int NextAccountLevelPoints
        {
            get
            {
                return _nextAccountLevelPoints;
            }
            set
            {
                if (_nextAccountLevelPoints != value)
                {
                    _nextAccountLevelPoints = value;
                    OnPropertyChanged("NextAccountLevelPoints");
                }
            }
        }
        private int _nextAccountLevelPoints;

        /// <summary>
        /// Equality here is by reference. Assigning another list raises PropertyChanged even when
        /// it holds the same entries, while adding or removing entries in the current list raises
        /// nothing from this class. GetAccount replaces a null list with an empty one, and
        /// SaveAccount reads one Email per NotificationTypeID from it.
        /// </summary>
        [JsonProperty("notification_preferences")]
        public IList<NotificationPreference> NotificationPreferences
        {
            get
            {
                return _notificationPreferences;
            }
            set
            {
                if (_notificationPreferences != value)
                {
                    _notificationPreferences = value;
                    OnPropertyChanged("NotificationPreferences");
                }
            }
        }
        private IList<NotificationPreference> _notificationPreferences;

        /// <summary>
        /// Sent by SaveAccount as oddsFormatID. Holds 0 until a payload sets it.
        /// </summary>
        [JsonProperty("odds_format_id")]
        public int OddsFormatID
        {
            get
            {
                return _oddsFormatID;
            }
            set
            {
                if (_oddsFormatID != value)
                {
                    _oddsFormatID = value;
                    OnPropertyChanged("OddsFormatID");
                }
            }
        }
        private int _oddsFormatID;

        /// <summary>
        /// SaveAccount sends whatever this holds as password, including null when it was never set.
        /// </summary>
        [JsonProperty("password")]
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                }
            }
        }
        private string _password;

        [JsonProperty("password_reset_key")]
        public string PasswordResetKey
        {
            get
            {
                return _passwordResetKey;
            }
            set
            {
                if (_passwordResetKey != value)
                {
                    _passwordResetKey = value;
                    OnPropertyChanged("PasswordResetKey");
                }
            }
        }
        private string _passwordResetKey;

        [JsonProperty("pending")]
        public int Pending
        {
            get
            {
                return _pending;
            }
            set
            {
                if (_pending != value)
                {
                    _pending = value;
                    OnPropertyChanged("Pending");
                }
            }
        }
        private int _pending;

        [JsonProperty("pending_amount")]
        public decimal PendingAmount
        {
            get
            {
                return _pendingAmount;
            }
            set
            {
                if (_pendingAmount != value)
                {
                    _pendingAmount = value;
                    OnPropertyChanged("PendingAmount");
                }
            }
        }
        private decimal _pendingAmount;

        [JsonProperty("phone")]
        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    OnPropertyChanged("Phone");
                }
            }
        }
        private string _phone;

        /// <summary>
        /// Raises ProfileUrl before PhotoFilename, because ProfileUrl is computed from this value
        /// and bindings to it refresh only through this notification.
        /// </summary>
        [JsonProperty("photo_filename")]
        public string PhotoFilename
        {
            get
            {
                return _photoFilename;
            }
            set
            {
                if (_photoFilename != value)
                {
                    _photoFilename = value;
                    OnPropertyChanged("ProfileUrl");
                    OnPropertyChanged("PhotoFilename");
                }
            }
        }
        private string _photoFilename;

        /// <summary>
        /// Raises PointBalanceAbbreviated first, for the same reason Balance raises
        /// BalanceAbbreviated.
        /// </summary>
        [JsonProperty("point_balance")]
        public int PointBalance
        {
            get
            {
                return _pointBalance;
            }
            set
            {
                if (_pointBalance != value)
                {
                    _pointBalance = value;
                    OnPropertyChanged("PointBalanceAbbreviated");
                    OnPropertyChanged("PointBalance");
                }
            }
        }
        private int _pointBalance;

        [JsonProperty("points")]
        public int Points
        {
            get
            {
                return _points;
            }
            set
            {
                if (_points != value)
                {
                    _points = value;
                    OnPropertyChanged("Points");
                }
            }
        }
        private int _points;

        [JsonProperty("push_amount")]
        public decimal PushAmount
        {
            get
            {
                return _pushAmount;
            }
            set
            {
                if (_pushAmount != value)
                {
                    _pushAmount = value;
                    OnPropertyChanged("PushAmount");
                }
            }
        }
        private decimal _pushAmount;

        [JsonProperty("pushes")]
        public int Pushes
        {
            get
            {
                return _pushes;
            }
            set
            {
                if (_pushes != value)
                {
                    _pushes = value;
                    OnPropertyChanged("Pushes");
                }
            }
        }
        private int _pushes;

        /// <summary>
        /// Nullable, so a missing or null referrer comes back as null rather than 0. SaveAccount
        /// sends ReferrerAccountUsername, not this ID.
        /// </summary>
        [JsonProperty("referrer_account_id")]
        public int? ReferrerAccountID
        {
            get
            {
                return _referrerAccountID;
            }
            set
            {
                if (_referrerAccountID != value)
                {
                    _referrerAccountID = value;
                    OnPropertyChanged("ReferrerAccountID");
                }
            }
        }
        private int? _referrerAccountID;

        /// <summary>
        /// Sent by SaveAccount as referrerAccountUsername.
        /// </summary>
        [JsonProperty("referrer_account_username")]
        public string ReferrerAccountUsername
        {
            get
            {
                return _referrerAccountUsername;
            }
            set
            {
                if (_referrerAccountUsername != value)
                {
                    _referrerAccountUsername = value;
                    OnPropertyChanged("ReferrerAccountUsername");
                }
            }
        }
        private string _referrerAccountUsername;

        [JsonProperty("salt")]
        public string Salt
        {
            get
            {
                return _salt;
            }
            set
            {
                if (_salt != value)
                {
                    _salt = value;
                    OnPropertyChanged("Salt");
                }
            }
        }
        private string _salt;

        /// <summary>
        /// Sent by SaveAccount as showPregameBets.
        /// </summary>
        [JsonProperty("show_pregame_bets")]
        public bool ShowPregameBets
        {
            get
            {
                return _showPregameBets;
            }
            set
            {
                if (_showPregameBets != value)
                {
                    _showPregameBets = value;
                    OnPropertyChanged("ShowPregameBets");
                }
            }
        }
        private bool _showPregameBets;

        [JsonProperty("starting_balance")]
        public int StartingBalance
        {
            get
            {
                return _startingBalance;
            }
            set
            {
                if (_startingBalance != value)
                {
                    _startingBalance = value;
                    OnPropertyChanged("StartingBalance");
                }
            }
        }
        private int _startingBalance;

        [JsonProperty("state")]
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }
        private string _state;

        [JsonProperty("streak")]
        public int Streak
        {
            get
            {
                return _streak;
            }
            set
            {
                if (_streak != value)
                {
                    _streak = value;
                    OnPropertyChanged("Streak");
                }
            }
        }
        private int _streak;

        /// <summary>
        /// Stored as a plain integer, and this class applies no time-zone conversion to any of its
        /// date properties.
        /// </summary>
        [JsonProperty("timezone")]
        public int Timezone
        {
            get
            {
                return _timezone;
            }
            set
            {
                if (_timezone != value)
                {
                    _timezone = value;
                    OnPropertyChanged("Timezone");
                }
            }
        }
        private int _timezone;

        [JsonProperty("total_bet_amount")]
        public decimal TotalBetAmount
        {
            get
            {
                return _totalBetAmount;
            }
            set
            {
                if (_totalBetAmount != value)
                {
                    _totalBetAmount = value;
                    OnPropertyChanged("TotalBetAmount");
                }
            }
        }
        private decimal _totalBetAmount;

        [JsonProperty("total_bets")]
        public int TotalBets
        {
            get
            {
                return _totalBets;
            }
            set
            {
                if (_totalBets != value)
                {
                    _totalBets = value;
                    OnPropertyChanged("TotalBets");
                }
            }
        }
        private int _totalBets;

        [JsonProperty("twitter_id")]
        public string TwitterID
        {
            get
            {
                return _twitterID;
            }
            set
            {
                if (_twitterID != value)
                {
                    _twitterID = value;
                    OnPropertyChanged("TwitterID");
                }
            }
        }
        private string _twitterID;

        [JsonProperty("unread_message_count")]
        public int UnreadMessageCount
        {
            get
            {
                return _unreadMessageCount;
            }
            set
            {
                if (_unreadMessageCount != value)
                {
                    _unreadMessageCount = value;
                    OnPropertyChanged("UnreadMessageCount");
                }
            }
        }
        private int _unreadMessageCount;

        /// <summary>
        /// Sent by SaveAccount as username.
        /// </summary>
        [JsonProperty("username")]
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                if (_username != value)
                {
                    _username = value;
                    OnPropertyChanged("Username");
                }
            }
        }
        private string _username;

        [JsonProperty("verification_key")]
        public string VerificationKey
        {
            get
            {
                return _verificationKey;
            }
            set
            {
                if (_verificationKey != value)
                {
                    _verificationKey = value;
                    OnPropertyChanged("VerificationKey");
                }
            }
        }
        private string _verificationKey;

        [JsonProperty("verified")]
        public bool Verified
        {
            get
            {
                return _verified;
            }
            set
            {
                if (_verified != value)
                {
                    _verified = value;
                    OnPropertyChanged("Verified");
                }
            }
        }
        private bool _verified;

        /// <summary>
        /// The three viewed-intro dates are separate values, one per platform key, and nothing in
        /// this class chooses one of them based on Device.OS.
        /// </summary>
        [JsonProperty("viewed_intro_android")]
        public DateTime? ViewedIntroAndroid
        {
            get
            {
                return _viewedIntroAndroid;
            }
            set
            {
                if (_viewedIntroAndroid != value)
                {
                    _viewedIntroAndroid = value;
                    OnPropertyChanged("ViewedIntroAndroid");
                }
            }
        }
        private DateTime? _viewedIntroAndroid;

        [JsonProperty("viewed_intro_ios")]
        public DateTime? ViewedIntroIos
        {
            get
            {
                return _viewedIntroIos;
            }
            set
            {
                if (_viewedIntroIos != value)
                {
                    _viewedIntroIos = value;
                    OnPropertyChanged("ViewedIntroIos");
                }
            }
        }
        private DateTime? _viewedIntroIos;

        [JsonProperty("viewed_intro_web")]
        public DateTime? ViewedIntroWeb
        {
            get
            {
                return _viewedIntroWeb;
            }
            set
            {
                if (_viewedIntroWeb != value)
                {
                    _viewedIntroWeb = value;
                    OnPropertyChanged("ViewedIntroWeb");
                }
            }
        }
        private DateTime? _viewedIntroWeb;

        [JsonProperty("win_amount")]
        public decimal WinAmount
        {
            get
            {
                return _winAmount;
            }
            set
            {
                if (_winAmount != value)
                {
                    _winAmount = value;
                    OnPropertyChanged("WinAmount");
                }
            }
        }
        private decimal _winAmount;

        [JsonProperty("wins")]
        public int Wins
        {
            get
            {
                return _wins;
            }
            set
            {
                if (_wins != value)
                {
                    _wins = value;
                    OnPropertyChanged("Wins");
                }
            }
        }
        private int _wins;

        /// <summary>
        /// Kept as text, which preserves leading zeros that a numeric type would drop.
        /// </summary>
        [JsonProperty("zip")]
        public string Zip
        {
            get
            {
                return _zip;
            }
            set
            {
                if (_zip != value)
                {
                    _zip = value;
                    OnPropertyChanged("Zip");
                }
            }
        }
        private string _zip;
        #endregion

        #region Computed Properties
        /// <summary>
        /// Recomputed on every read. A null PhotoFilename falls back to generic_profile_photo.png,
        /// but an empty string is not replaced. For example, the PhotoFilename a.jpg passes
        /// /profile_pics/a.jpg to GetImageUrl. Application.Current must be an App, because the cast
        /// throws InvalidCastException otherwise.
        /// </summary>
        [JsonIgnore]
        public string ProfileUrl { get { return ((App)Application.Current).GetImageUrl("/profile_pics/" + (PhotoFilename ?? "generic_profile_photo.png")); } }

        /// <summary>
        /// Formatting is left to the Abbreviated extension. Bindings refresh because the Balance
        /// setter raises this name.
        /// </summary>
        [JsonIgnore]
        public string BalanceAbbreviated { get { return (Balance).Abbreviated(); } }

        /// <summary>
        /// Formatting is left to the Abbreviated extension on the int value. Bindings refresh
        /// because the PointBalance setter raises this name.
        /// </summary>
        [JsonIgnore]
        public string PointBalanceAbbreviated { get { return (PointBalance).Abbreviated(); } }
        #endregion
    }
}

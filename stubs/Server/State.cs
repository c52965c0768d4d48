// Stand-in for the game server: its data, loaded from seed.json beside it and kept in memory, and
// the handlers of the /scrapi/ endpoints. A later endpoint is one more line in Routes and one more
// handler below.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace DalleVik.Server
{
    /// <summary>
    /// The server's data as JSON objects under the names the client reads (Data["accounts"],
    /// Data["matches"], ...), plus the sessions. Requests run one at a time under SyncRoot; a test
    /// that changes the data directly does so between requests (or under SyncRoot).
    /// </summary>
    public partial class State
    {
        public const string SessionCookie = "session";

        private static readonly Regex DateOffset = new Regex(@"^([+-]\d+(?:\.\d+)?)([mhd])$");

        // Every field of the client's Account, with the value a missing one is sent as: value types
        // are never null.
        private const string AccountTemplate = """
            {
                "accepted_terms": false, "accepted_terms_date": null, "account_id": 0, "account_level": null,
                "account_level_id": 0, "account_level_points": 0, "accuracy": null, "active": false, "adblocker": false,
                "address_line_1": null, "address_line_2": null, "admin": false, "allow_public_messages": false,
                "balance": 0, "biggest_balance": 0, "biggest_balance_date": null, "biggest_win": 0, "biggest_win_date": null,
                "city": null, "country": null, "create_date": null, "device_token": null, "email": null, "facebook_id": null,
                "first_name": null, "followers_count": 0, "following": false, "following_count": 0, "google_id": null,
                "last_login": null, "last_name": null, "longest_streak": 0, "longest_streak_date": null, "loss_amount": 0,
                "losses": 0, "mood": null, "mood_date": null, "next_account_level": null, "next_account_level_id": 0,
                "next_account_level_points": 0, "notification_preferences": [], "odds_format_id": 0, "password": null,
                "password_reset_key": null, "pending": 0, "pending_amount": 0, "phone": null, "photo_filename": null,
                "point_balance": 0, "points": 0, "push_amount": 0, "pushes": 0, "referrer_account_id": null,
                "referrer_account_username": null, "salt": null, "show_pregame_bets": false, "starting_balance": 0,
                "state": null, "streak": 0, "timezone": 0, "total_bet_amount": 0, "total_bets": 0, "twitter_id": null,
                "unread_message_count": 0, "username": null, "verification_key": null, "verified": false,
                "viewed_intro_android": null, "viewed_intro_ios": null, "viewed_intro_web": null, "win_amount": 0,
                "wins": 0, "zip": null
            }
            """;

        // Kept in the data but never sent.
        private static readonly string[] SecretFields = { "password", "salt", "password_reset_key", "verification_key" };

        private readonly string seedPath;

        public State(string seedPath = null)
        {
            this.seedPath = seedPath ?? DefaultSeedPath;

            Routes = new Dictionary<string, Func<Request, JsonNode>>(StringComparer.OrdinalIgnoreCase)
            {
                ["authenticate"] = Authenticate,
                ["authenticate-facebook"] = AuthenticateFacebook,
                ["get-account"] = GetAccount,
                ["upcoming-match"] = UpcomingMatch,
                ["save-account"] = SaveAccount,
                ["reset-password-request"] = ResetPasswordRequest,
                ["set-device-token"] = SetDeviceToken,
                ["delete-device-token"] = DeleteDeviceToken,
                ["get-following"] = GetFollowing,
                ["get-followers"] = GetFollowers,
                ["search-following"] = SearchFollowing,
                ["search-followers"] = SearchFollowers,
                ["search-accounts"] = SearchAccounts,
                ["invite-template-email"] = InviteTemplateEmail,
                ["invite-template-text"] = InviteTemplateText,
                ["get-account-messages"] = GetAccountMessages,
                ["submit-feedback"] = SubmitFeedback,
                ["get-favorites"] = GetFavorites,
                ["toggle-favorite"] = ToggleFavorite,
                ["upload-image"] = UploadImage,
                ["get-account-trophies"] = GetAccountTrophies,
                ["toggle-follow"] = ToggleFollow,
                ["get-store-items"] = GetStoreItems,
                ["store-checkout"] = StoreCheckout,
                ["get-matches"] = GetMatches,
                ["get-match"] = GetMatch,
                ["get-match-bets"] = GetMatchBets,
                ["toggle-match-alert"] = ToggleMatchAlert,
                ["get-team-matches"] = GetTeamMatches,
                ["active-bets"] = ActiveBets,
                ["bet"] = PlaceBet,
                ["get-contest"] = GetContest,
                ["upcoming-contests"] = UpcomingContests,
                ["registered-contests"] = RegisteredContests,
                ["contest-register"] = ContestRegister,
                ["contest-unregister"] = ContestUnregister,
                ["contest-prizes"] = GetContestPrizes,
                ["all-bets-by-match"] = AllBetsByMatch,
                ["get-bet"] = GetBet,
                ["get-leaders"] = GetLeaders,
                ["get-leaders-global"] = GetLeadersGlobal,
                ["get-leaderboard-ranking"] = GetLeaderboardRanking,
                ["get-activity"] = GetActivity,
            };

            Reset();
        }

        public static string DefaultSeedPath => Path.Combine(Path.GetDirectoryName(typeof(State).Assembly.Location) ?? AppContext.BaseDirectory, "seed.json");

        public object SyncRoot { get; } = new object();

        public Dictionary<string, Func<Request, JsonNode>> Routes { get; }

        /// <summary>
        /// The time of the last Reset; the seed's date offsets count from it.
        /// </summary>
        public DateTime ResetTime { get; private set; }

        /// <summary>
        /// The whole seed, dates resolved: every collection the server has, by its seed name.
        /// </summary>
        public JsonObject Data { get; private set; }

        /// <summary>
        /// Session cookie value → account id.
        /// </summary>
        public Dictionary<string, int> Sessions { get; } = new Dictionary<string, int>();

        /// <summary>
        /// Every request handled since the last Reset, in order (tests check what was sent).
        /// </summary>
        public List<Request> Requests { get; } = new List<Request>();

        public JsonArray Accounts => List("accounts");

        public JsonArray Sports => List("sports");

        public JsonArray Teams => List("teams");

        public JsonArray Matches => List("matches");

        public JsonArray Follows => List("follows");

        public JsonArray MatchAlerts => List("match_alerts");

        /// <summary>
        /// Reloads the seed (date offsets from now), forgets every session and the request log.
        /// </summary>
        public void Reset()
        {
            lock (SyncRoot)
            {
                var now = DateTime.Now;
                ResetTime = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
                Data = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
                ResolveDates(Data);
                Sessions.Clear();
                Requests.Clear();
            }
        }

        public JsonNode Handle(Request request)
        {
            lock (SyncRoot)
            {
                Requests.Add(request);

                string token = request.SessionToken;
                if (token != null && Sessions.TryGetValue(token, out int accountId))
                {
                    request.AccountId = accountId;
                }

                if (!Routes.TryGetValue(request.Path, out var handler))
                {
                    throw new ApiError("resource_error", "Unknown endpoint: " + request.Path);
                }

                return handler(request);
            }
        }

        #region Endpoints

        // Body (PascalCase): Username, Password, FacebookID, Email, Verified. Username may also be
        // the e-mail address.
        private JsonNode Authenticate(Request request)
        {
            var account = FindAccount(request.Str("Username"));
            string password = request.Str("Password");

            if (account == null || string.IsNullOrEmpty(password) || Str(account, "password") != password || Bool(account, "active") != true)
            {
                throw new ApiError("authentication_error", "The username or password is incorrect.");
            }

            return SignIn(request, account);
        }

        // The account with that Facebook id; else the account with that e-mail, which gets the id;
        // else a new account for the e-mail.
        private JsonNode AuthenticateFacebook(Request request)
        {
            string facebookId = request.Str("FacebookID");
            string email = request.Str("Email");

            if (IsBlank(facebookId))
            {
                throw new ApiError("authentication_error", "No Facebook account was given.");
            }

            var account = Accounts.OfType<JsonObject>().FirstOrDefault(a => Str(a, "facebook_id") == facebookId)
                ?? (IsBlank(email) ? null : Accounts.OfType<JsonObject>().FirstOrDefault(a => Same(Str(a, "email"), email)));

            if (account == null)
            {
                if (IsBlank(email))
                {
                    throw new ApiError("validation_error", "The Facebook account has no e-mail address.");
                }

                account = NewAccount(UniqueUsername(email.Split('@')[0]), email.Trim());
                account["verified"] = request.Bool("Verified") ?? false;
            }

            account["facebook_id"] = facebookId;

            if (Bool(account, "active") != true)
            {
                throw new ApiError("authentication_error", "This account is not active.");
            }

            return SignIn(request, account);
        }

        // Body: { accountID } (null or 0: the session's account). Answers the account object itself.
        private JsonNode GetAccount(Request request)
        {
            int id = request.Int("accountID") ?? 0;

            if (id == 0)
            {
                id = RequireSession(request);
            }

            var account = FindAccount(id) ?? throw new ApiError("resource_error", $"There is no account {id}.");

            return AccountJson(account, request.AccountId);
        }

        // Answers { start_date }: the start of the next unstarted match the session's user has an
        // alert on, or null.
        private JsonNode UpcomingMatch(Request request)
        {
            int accountId = RequireSession(request);
            var now = DateTime.Now;

            var next = MatchAlerts.OfType<JsonObject>()
                .Where(a => Int(a, "account_id") == accountId)
                .Select(a => FindMatch(Int(a, "match_id") ?? 0))
                .Where(m => m != null && Bool(m, "started") != true && Bool(m, "completed") != true && Bool(m, "canceled") != true)
                .Select(m => Date(m, "start_date"))
                .Where(start => start > now)
                .OrderBy(start => start)
                .FirstOrDefault();

            return new JsonObject { ["start_date"] = next.HasValue ? DateText(next.Value) : null };
        }

        // Body: Account.SaveAccount's parameters. accountID 0 creates an account (no session
        // needed; its settings come from the seed's new_account); otherwise the session's account
        // is updated, and a null or blank password keeps the old one.
        private JsonNode SaveAccount(Request request)
        {
            bool create = (request.Int("accountID") ?? 0) == 0;
            var account = create ? null : FindAccount(RequireSession(request));
            string username = request.Str("username")?.Trim();
            string email = request.Str("email")?.Trim();
            string password = request.Str("password");
            string referrer = request.Str("referrerAccountUsername")?.Trim();

            if (IsBlank(username))
            {
                throw new ApiError("validation_error", "A username is required.");
            }

            if (IsBlank(email))
            {
                throw new ApiError("validation_error", "An e-mail address is required.");
            }

            if (create && IsBlank(password))
            {
                throw new ApiError("validation_error", "A password is required.");
            }

            if (Accounts.OfType<JsonObject>().Any(a => a != account && Same(Str(a, "username"), username)))
            {
                throw new ApiError("validation_error", $"The username {username} is already taken.");
            }

            if (Accounts.OfType<JsonObject>().Any(a => a != account && Same(Str(a, "email"), email)))
            {
                throw new ApiError("validation_error", $"The e-mail address {email} is already in use.");
            }

            JsonObject referrerAccount = null;
            if (!IsBlank(referrer))
            {
                referrerAccount = Accounts.OfType<JsonObject>().FirstOrDefault(a => Same(Str(a, "username"), referrer))
                    ?? throw new ApiError("validation_error", $"There is no user {referrer} to name as referrer.");
            }

            if (create)
            {
                account = NewAccount(username, email);
            }

            account["username"] = username;
            account["email"] = email;

            if (!IsBlank(password))
            {
                account["password"] = password;
            }

            if (referrerAccount != null && referrerAccount != account)
            {
                account["referrer_account_id"] = Int(referrerAccount, "account_id");
                account["referrer_account_username"] = Str(referrerAccount, "username");

                if (create)
                {
                    RecordActivity(ReferralActivityType, Int(referrerAccount, "account_id") ?? 0, null, "referral_account_id", Int(account, "account_id") ?? 0);
                }
            }

            var fields = new Dictionary<string, string>
            {
                ["firstName"] = "first_name", ["lastName"] = "last_name", ["addressLine1"] = "address_line_1",
                ["addressLine2"] = "address_line_2", ["city"] = "city", ["state"] = "state", ["zip"] = "zip", ["phone"] = "phone",
            };

            foreach (var field in fields.Where(f => request.Has(f.Key)))
            {
                account[field.Value] = request.Str(field.Key);
            }

            if (!create)
            {
                if ((request.Int("oddsFormatID") ?? 0) > 0)
                {
                    account["odds_format_id"] = request.Int("oddsFormatID");
                }

                foreach (var flag in new[] { ("showPregameBets", "show_pregame_bets"), ("allowPublicMessages", "allow_public_messages") })
                {
                    if (request.Bool(flag.Item1).HasValue)
                    {
                        account[flag.Item2] = request.Bool(flag.Item1);
                    }
                }

                string[] emailOn = { "emailOnProposedBets", "emailOnNewProposedBetPositions", "emailOnAcceptedBets", "emailOnNewAcceptedBetPositions", "emailOnChatMessage" };
                var preferences = new JsonArray();

                for (int i = 0; i < emailOn.Length; i++)
                {
                    bool? old = (account["notification_preferences"] as JsonArray)?.OfType<JsonObject>()
                        .Where(p => Int(p, "notification_type_id") == i + 1).Select(p => Bool(p, "email")).FirstOrDefault();
                    preferences.Add(new JsonObject { ["notification_type_id"] = i + 1, ["email"] = request.Bool(emailOn[i]) ?? old ?? false });
                }

                account["notification_preferences"] = preferences;
            }

            return new JsonObject
            {
                ["message"] = create ? "Your account has been created. You can now log in with your username and password." : "Your account has been saved."
            };
        }

        // Body: { username } holding a username or an e-mail address.
        private JsonNode ResetPasswordRequest(Request request)
        {
            string name = request.Str("username");

            if (IsBlank(name))
            {
                throw new ApiError("validation_error", "Please give your username or e-mail address.");
            }

            var account = FindAccount(name) ?? throw new ApiError("validation_error", $"No account has the username or e-mail address {name.Trim()}.");

            account["password_reset_key"] = Guid.NewGuid().ToString("N");

            return new JsonObject { ["message"] = "Instructions to reset your password have been sent to your e-mail address." };
        }

        #endregion

        #region Helpers for the handlers

        public JsonObject FindAccount(int id)
        {
            return Accounts.OfType<JsonObject>().FirstOrDefault(a => Int(a, "account_id") == id);
        }

        /// <summary>
        /// By username or e-mail address, either case.
        /// </summary>
        public JsonObject FindAccount(string usernameOrEmail)
        {
            if (IsBlank(usernameOrEmail))
            {
                return null;
            }

            string name = usernameOrEmail.Trim();
            return Accounts.OfType<JsonObject>().FirstOrDefault(a => Same(Str(a, "username"), name))
                ?? Accounts.OfType<JsonObject>().FirstOrDefault(a => Same(Str(a, "email"), name));
        }

        public JsonObject FindMatch(int id)
        {
            return Matches.OfType<JsonObject>().FirstOrDefault(m => Int(m, "match_id") == id);
        }

        /// <summary>
        /// The session's account id; authentication_error without a session.
        /// </summary>
        public int RequireSession(Request request)
        {
            if (request.AccountId == null || FindAccount(request.AccountId.Value) == null)
            {
                throw new ApiError("authentication_error", "Please log in.");
            }

            return request.AccountId.Value;
        }

        /// <summary>
        /// The account as the client reads it: every field, value types never null, secrets left
        /// out, follow counts and whether the viewer follows it.
        /// </summary>
        public JsonObject AccountJson(JsonObject account, int? viewerId)
        {
            var json = JsonNode.Parse(AccountTemplate).AsObject();
            int id = Int(account, "account_id") ?? 0;

            foreach (var field in account)
            {
                if (json.ContainsKey(field.Key) && field.Value != null && !SecretFields.Contains(field.Key))
                {
                    json[field.Key] = field.Value.DeepClone();
                }
            }

            json["following"] = viewerId.HasValue && Follows.OfType<JsonObject>().Any(f => Int(f, "account_id") == viewerId && Int(f, "follow_account_id") == id);
            json["following_count"] = Follows.OfType<JsonObject>().Count(f => Int(f, "account_id") == id);
            json["followers_count"] = Follows.OfType<JsonObject>().Count(f => Int(f, "follow_account_id") == id);

            return json;
        }

        private JsonObject NewAccount(string username, string email)
        {
            var account = (Data["new_account"]?.DeepClone() as JsonObject) ?? new JsonObject();
            account["account_id"] = Accounts.OfType<JsonObject>().Select(a => Int(a, "account_id") ?? 0).DefaultIfEmpty(0).Max() + 1;
            account["username"] = username;
            account["email"] = email;
            account["create_date"] = DateText(DateTime.Now);
            account["accepted_terms_date"] = Bool(account, "accepted_terms") == true ? DateText(DateTime.Now) : null;
            Accounts.Add(account);
            return account;
        }

        private string UniqueUsername(string wanted)
        {
            string name = IsBlank(wanted) ? "player" : wanted.Trim();
            string candidate = name;

            for (int i = 2; FindAccount(candidate) != null; i++)
            {
                candidate = name + i;
            }

            return candidate;
        }

        private JsonNode SignIn(Request request, JsonObject account)
        {
            int id = Int(account, "account_id") ?? 0;
            string token = Guid.NewGuid().ToString("N");

            Sessions[token] = id;
            request.AccountId = id;
            request.SetCookies.Add($"{SessionCookie}={token}; Path=/; HttpOnly");
            account["last_login"] = DateText(DateTime.Now);

            return new JsonObject { ["account_id"] = id };
        }

        private JsonArray List(string name)
        {
            if (Data[name] is not JsonArray list)
            {
                list = new JsonArray();
                Data[name] = list;
            }

            return list;
        }

        // A date or *_date string such as "-2d", "+2h" or "+90m" becomes a date that far from ResetTime.
        private void ResolveDates(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                foreach (string key in obj.Select(p => p.Key).ToList())
                {
                    var value = obj[key];
                    Match offset = (key == "date" || key.EndsWith("_date", StringComparison.Ordinal)) && value is JsonValue v && v.TryGetValue(out string text) ? DateOffset.Match(text) : null;

                    if (offset != null && offset.Success)
                    {
                        double amount = double.Parse(offset.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                        var span = offset.Groups[2].Value == "d" ? TimeSpan.FromDays(amount) : offset.Groups[2].Value == "h" ? TimeSpan.FromHours(amount) : TimeSpan.FromMinutes(amount);
                        obj[key] = DateText(ResetTime + span);
                    }
                    else
                    {
                        ResolveDates(value);
                    }
                }
            }
            else if (node is JsonArray array)
            {
                foreach (var item in array)
                {
                    ResolveDates(item);
                }
            }
        }

        #endregion

        #region JSON values

        /// <summary>
        /// ISO-8601 in local time with its offset, e.g. 2025-01-31T19:30:00+00:00: the client
        /// compares dates with DateTime.Now.
        /// </summary>
        public static string DateText(DateTime time)
        {
            return time.ToLocalTime().ToString("yyyy-MM-dd'T'HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A date field as local time, or null when missing or not a date.
        /// </summary>
        public static DateTime? Date(JsonNode node, string key)
        {
            return DateTimeOffset.TryParse(Str(node, key), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date) ? date.LocalDateTime : null;
        }

        public static string Str(JsonNode node, string key)
        {
            var value = node?[key] as JsonValue;

            if (value == null)
            {
                return null;
            }

            return value.TryGetValue(out string text) ? text : value.ToJsonString();
        }

        public static int? Int(JsonNode node, string key)
        {
            var value = node?[key] as JsonValue;

            if (value == null)
            {
                return null;
            }

            if (value.TryGetValue(out int number))
            {
                return number;
            }

            if (value.TryGetValue(out decimal fraction))
            {
                return (int)fraction;
            }

            return value.TryGetValue(out string text) && int.TryParse(text, out number) ? number : null;
        }

        public static bool? Bool(JsonNode node, string key)
        {
            var value = node?[key] as JsonValue;

            if (value == null)
            {
                return null;
            }

            if (value.TryGetValue(out bool flag))
            {
                return flag;
            }

            return value.TryGetValue(out string text) && bool.TryParse(text, out flag) ? flag : null;
        }

        private static bool IsBlank(string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        private static bool Same(string a, string b)
        {
            return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}

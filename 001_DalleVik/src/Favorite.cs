/*
 * Team record that can be marked as a favorite, read from JSON whose snake_case keys map onto
 * properties through JsonProperty attributes. Every setter ignores an unchanged value and
 * otherwise raises PropertyChanged, so bound views refresh only on real changes. TeamName and
 * TeamNameCapitalized have no storage of their own: they are built from Location and Name, so
 * those two setters also announce them. The static GetFavorites asks the "get-favorites" request
 * for the list and drops virtual teams, and ToggleFavorite sends a team id to "toggle-favorite".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace DalleVik
{
    public class Favorite : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields are hidden from debugger variable windows, so only the properties (and
        /// their notifying getters) show when inspecting an instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _conference;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _displayName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _division;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isFavorite;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isVirtual;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _location;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _losses;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _seasonId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _sportId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sportName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _subdivision;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _teamId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _ties;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _wins;

        [JsonProperty(PropertyName = "conference")]
        public string Conference
        {
            get
            {
                return _conference;
            }
            set
            {
                // Ordinal comparison is case-sensitive, so "east" to "East" counts as a change;
                // null against null is equal, so clearing an already null value raises nothing.
                if (string.Equals(_conference, value, StringComparison.Ordinal))
                    return;

                _conference = value;
                this.OnPropertyChanged("Conference");
            }
        }

        [JsonProperty(PropertyName = "display_name")]
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                if (string.Equals(_displayName, value, StringComparison.Ordinal))
                    return;

                _displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        [JsonProperty(PropertyName = "division")]
        public string Division
        {
            get
            {
                return _division;
            }
            set
            {
                if (string.Equals(_division, value, StringComparison.Ordinal))
                    return;

                _division = value;
                this.OnPropertyChanged("Division");
            }
        }

        [JsonProperty(PropertyName = "favorite")]
        public bool IsFavorite
        {
            get
            {
                return _isFavorite;
            }
            set
            {
                // Value-type properties use plain equality for the same guard, keeping repeated
                // assignments from deserialization or refreshes from firing redundant
                // notifications.
                if (_isFavorite == value)
                    return;

                _isFavorite = value;
                OnPropertyChanged("IsFavorite");
            }
        }

        [JsonProperty(PropertyName = "virtual")]
        public bool IsVirtual
        {
            get
            {
                return _isVirtual;
            }
            set
            {
                if (_isVirtual == value)
                    return;

                _isVirtual = value;
                OnPropertyChanged("IsVirtual");
            }
        }

        [JsonProperty(PropertyName = "location")]
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                if (string.Equals(_location, value, StringComparison.Ordinal))
                    return;

                _location = value;
                // TeamName and TeamNameCapitalized are computed from Location, so listeners must
                // be told they changed here; without this a bound label would keep the old name.
                OnPropertyChanged("TeamName"); // Refreh when location changes
                OnPropertyChanged("TeamNameCapitalized");
                OnPropertyChanged("Location");
            }
        }

        [JsonProperty(PropertyName = "losses")]
        public int Losses
        {
            get
            {
                return _losses;
            }
            set
            {
                if (_losses == value)
                    return;

                _losses = value;
                OnPropertyChanged("Losses");
            }
        }

        [JsonProperty(PropertyName = "name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                // Name is the other input to the derived team names, so the same two extra
                // notifications are needed as in Location.
                OnPropertyChanged("TeamName");
                OnPropertyChanged("TeamNameCapitalized");
                OnPropertyChanged("Name");
            }
        }

        [JsonProperty(PropertyName = "season_id")]
        public int SeasonId
        {
            get
            {
                return _seasonId;
            }
            set
            {
                if (_seasonId == value)
                    return;

                _seasonId = value;
                OnPropertyChanged("SeasonId");
            }
        }

        [JsonProperty(PropertyName = "sport_id")]
        public int SportId
        {
            get
            {
                return _sportId;
            }
            set
            {
                if (_sportId == value)
                    return;

                _sportId = value;
                OnPropertyChanged("SportId");
            }
        }

        [JsonProperty(PropertyName = "sport_name")]
        public string SportName
        {
            get
            {
                return _sportName;
            }
            set
            {
                if (string.Equals(_sportName, value, StringComparison.Ordinal))
                    return;

                _sportName = value;
                OnPropertyChanged("SportName");
            }
        }

        [JsonProperty(PropertyName = "subdivision")]
        public string Subdivision
        {
            get
            {
                return _subdivision;
            }
            set
            {
                if (string.Equals(_subdivision, value, StringComparison.Ordinal))
                    return;

                _subdivision = value;
                OnPropertyChanged("Subdivision");
            }
        }

        [JsonProperty(PropertyName = "team_id")]
        public int TeamId
        {
            get
            {
                return _teamId;
            }
            set
            {
                if (_teamId == value)
                    return;

                _teamId = value;
                OnPropertyChanged("TeamId");
            }
        }

        [JsonProperty(PropertyName = "ties")]
        public int Ties
        {
            get
            {
                return _ties;
            }
            set
            {
                if (_ties == value)
                    return;

                _ties = value;
                OnPropertyChanged("Ties");
            }
        }

        [JsonProperty(PropertyName = "wins")]
        public int Wins
        {
            get
            {
                return _wins;
            }
            set
            {
                if (_wins == value)
                    return;

                _wins = value;
                OnPropertyChanged("Wins");
            }
        }

        /// <summary>
        /// Joins location and name with a space and trims the result. Example: Location null, Name
        /// "Hawks" gives " Hawks", trimmed to "Hawks"; both null gives an empty string.
        /// </summary>
        public string TeamName
        {
            get
            {
                return string.Format("{0} {1}", Location, Name).Trim();
            }
        }

        public string TeamNameCapitalized
        {
            get
            {
                // Uppercases with the current culture's rules, so the result can differ between
                // device locales for some letters.
                return TeamName.ToUpper();
            }
        }

        /// <summary>
        /// Fetches the favorites list, optionally filtered by sport name; when sportName is omitted
        /// the request carries sport_name as null.
        /// </summary>
        public static async Task<List<Favorite>> GetFavorites(string sportName = null)
        {
            RequestResult results = await Web.Instance.RequestDataAsync("get-favorites", new { sport_name = sportName }, true, true);

            // A failed request yields null rather than an empty list, so callers must distinguish
            // "no favorites" from "could not load".
            if (results.Exception != null)
            {
                return null;
            }
            else
            {
                // The "favorites" entry is turned back into JSON text and then deserialized into
                // Favorite objects, which applies the JsonProperty name mappings.
                string favoritesJson = results.Data["favorites"].ToString();
                List<Favorite> favorites = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Favorite>>(favoritesJson);

                // Virtual entries are removed before returning, so callers see only teams with
                // IsVirtual false; the setters already ran during deserialization, but no one is
                // subscribed yet.
                return favorites.Where(f => !f.IsVirtual).ToList();
            }
        }

        public static async Task ToggleFavorite(int teamId)
        {
            // The RequestResult is discarded, so the caller is not told whether the toggle
            // succeeded and must refresh with GetFavorites to see the new state.
            await Web.Instance.RequestDataAsync("toggle-favorite", new { team_id = teamId }, true, true);
        }

        /// <summary>
        /// The attribute targets the event's backing delegate field, so serializers that honor
        /// NonSerialized skip the subscriber list.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; virtual so a derived type can add behavior
        /// around notifications.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first so that a subscriber removed on another
            // thread after the null check cannot cause a null invocation.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Holds one gamble record: bet id, amount, odds value and date, together with the account's id,
 * level, balance, mood, mood date, photo filename and username. Newtonsoft attributes map each
 * property to a snake_case JSON key. Unlike the similar records, mood, mood date and photo
 * filename are typed object, so they hold whatever the JSON deserializer produces and are compared
 * with object.Equals. Every setter raises PropertyChanged through OnPropertyChanged only on an
 * actual change. ProfileUrl is computed from PhotoFilename on each read and is excluded from JSON.
 */
using System;
using Newtonsoft.Json;

namespace DalleVik
{
	public class BiggestGamble : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Hidden from debugger views, as every backing field in this class is, so inspection shows
		/// only the public properties.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private int account_id;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string account_level;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private double amount;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private double balance;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private int bet_id;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string date;

		/// <summary>
		/// Typed object rather than string, so it holds whatever value Newtonsoft assigns for the
		/// JSON token, including null.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private object mood;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private object mood_date;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private double odds_value;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private object photo_filename;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string username;

		/// <summary>
		/// The backing delegate is excluded from binary serialization, so listeners are never
		/// persisted with the data.
		/// </summary>
		[field: System.NonSerialized]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		[Newtonsoft.Json.JsonPropertyAttribute ("account_id")]
		public int AccountId {
			get {
				return this.account_id;
			}
			set {
				if ((this.account_id == value)) {
					return;
				}
				this.account_id = value;
				this.OnPropertyChanged ("AccountId");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("account_level")]
		public string AccountLevel {
			get {
				return this.account_level;
			}
			set {
				if ((string.Equals (this.account_level, value, System.StringComparison.Ordinal))) {
					return;
				}
				this.account_level = value;
				this.OnPropertyChanged ("AccountLevel");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("amount")]
		public double Amount {
			get {
				return this.amount;
			}
			set {
				// Exact double equality applies: NaN never matches itself and always raises, while
				// 0.0 and -0.0 match and stay silent.
				if ((this.amount == value)) {
					return;
				}
				this.amount = value;
				this.OnPropertyChanged ("Amount");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("balance")]
		public double Balance {
			get {
				return this.balance;
			}
			set {
				if ((this.balance == value)) {
					return;
				}
				this.balance = value;
				this.OnPropertyChanged ("Balance");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("bet_id")]
		public int BetId {
			get {
				return this.bet_id;
			}
			set {
				if ((this.bet_id == value)) {
					return;
				}
				this.bet_id = value;
				this.OnPropertyChanged ("BetId");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("date")]
		public string Date {
			get {
				return this.date;
			}
			set {
				if ((string.Equals (this.date, value, System.StringComparison.Ordinal))) {
					return;
				}
				this.date = value;
				this.OnPropertyChanged ("Date");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("mood")]
		public object Mood {
			get {
				return this.mood;
			}
			set {
				// object.Equals is true for two nulls or the same reference, and otherwise calls
				// the stored value's own Equals. Two strings with the same text therefore raise
				// nothing.
				if ((object.Equals (this.mood, value))) {
					return;
				}
				this.mood = value;
				this.OnPropertyChanged ("Mood");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("mood_date")]
		public object MoodDate {
			get {
				return this.mood_date;
			}
			set {
				// Like Mood, this is compared by the runtime type's Equals, so the outcome depends
				// on what kind of value was stored.
				if ((object.Equals (this.mood_date, value))) {
					return;
				}
				this.mood_date = value;
				this.OnPropertyChanged ("MoodDate");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("odds_value")]
		public double OddsValue {
			get {
				return this.odds_value;
			}
			set {
				if ((this.odds_value == value)) {
					return;
				}
				this.odds_value = value;
				this.OnPropertyChanged ("OddsValue");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("photo_filename")]
		public object PhotoFilename {
			get {
				return this.photo_filename;
			}
			set {
				if ((object.Equals (this.photo_filename, value))) {
					return;
				}
				this.photo_filename = value;
				// ProfileUrl is raised before PhotoFilename, after the field is already written. A
				// listener on ProfileUrl then recomputes from the new value, since ProfileUrl has
				// no setter.
				this.OnPropertyChanged ("ProfileUrl");
				this.OnPropertyChanged ("PhotoFilename");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("username")]
		public string Username {
			get {
				return this.username;
			}
			set {
				if ((string.Equals (this.username, value, System.StringComparison.Ordinal))) {
					return;
				}
				this.username = value;
				this.OnPropertyChanged ("Username");
			}
		}

		[Newtonsoft.Json.JsonIgnoreAttribute ()]
		public string ProfileUrl {
			get {
				// Concatenation calls ToString on a non-null PhotoFilename, so a value that is not
				// a string appears as its ToString text. Null falls back to
				// generic_profile_photo.png. The cast throws InvalidCastException if the
				// application is not App.
				return ((App)Xamarin.Forms.Application.Current).GetImageUrl ("/profile_pics/" + (this.PhotoFilename ?? "generic_profile_photo.png"));
			}
		}

		/// <summary>
		/// Virtual, so subclasses can extend notification. Each setter passes the public property
		/// name that bindings observe.
		/// </summary>
		public virtual void OnPropertyChanged (string propertyName)
		{
			// The event is copied to a local through a volatile read, so a concurrent unsubscribe
			// cannot null it between the check and the invocation.
			System.ComponentModel.PropertyChangedEventHandler temp = System.Threading.Volatile.Read (ref this.PropertyChanged);
			if ((temp != null)) {
				temp (this, new System.ComponentModel.PropertyChangedEventArgs (propertyName));
			}
		}
	}
}

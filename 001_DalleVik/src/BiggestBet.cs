/*
 * Holds one bet joined with its account: bet id, amount, odds value and date, beside the account's
 * id, level, balance, mood, mood date, photo filename and username. Newtonsoft attributes map each
 * property to a snake_case JSON key. Setters store a new value and then raise PropertyChanged
 * through OnPropertyChanged, skipping any value equal to the current one, so bindings refresh only
 * on a real change. ProfileUrl is derived from PhotoFilename at read time and kept out of JSON,
 * which is why the PhotoFilename setter raises both names.
 */
using System;
using Newtonsoft.Json;

namespace DalleVik
{
	public class BiggestBet : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Marked never-browsable, like every backing field here, so debugger views show the public
		/// properties rather than duplicating each value.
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

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string mood;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string mood_date;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private double odds_value;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string photo_filename;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string username;

		/// <summary>
		/// NonSerialized targets the compiler-generated delegate field, so binary serialization
		/// skips attached handlers and stores only the record's values.
		/// </summary>
		[field: System.NonSerialized]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		[Newtonsoft.Json.JsonPropertyAttribute ("account_id")]
		public int AccountId {
			get {
				return this.account_id;
			}
			set {
				// Assigning the id it already holds returns before the event, so no listener is
				// notified.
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
				// Uses exact floating-point equality: 0.0 and -0.0 compare equal and raise
				// nothing, while NaN never equals itself and raises the event on every assignment.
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
				// Date is kept as the raw JSON string and compared ordinally, so the same moment
				// written in two different formats still counts as a change.
				if ((string.Equals (this.date, value, System.StringComparison.Ordinal))) {
					return;
				}
				this.date = value;
				this.OnPropertyChanged ("Date");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("mood")]
		public string Mood {
			get {
				return this.mood;
			}
			set {
				if ((string.Equals (this.mood, value, System.StringComparison.Ordinal))) {
					return;
				}
				this.mood = value;
				this.OnPropertyChanged ("Mood");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("mood_date")]
		public string MoodDate {
			get {
				return this.mood_date;
			}
			set {
				if ((string.Equals (this.mood_date, value, System.StringComparison.Ordinal))) {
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
				// The same exact double comparison as Amount applies, so any bit-level difference
				// other than the sign of zero raises OddsValue.
				if ((this.odds_value == value)) {
					return;
				}
				this.odds_value = value;
				this.OnPropertyChanged ("OddsValue");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("photo_filename")]
		public string PhotoFilename {
			get {
				return this.photo_filename;
			}
			set {
				if ((string.Equals (this.photo_filename, value, System.StringComparison.Ordinal))) {
					return;
				}
				this.photo_filename = value;
				// The field changes first. Raising ProfileUrl here is the only notice bindings get
				// for it, since ProfileUrl has no backing field or setter.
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
				// Throws InvalidCastException if the current application is not App. For example,
				// PhotoFilename 'x.jpg' gives GetImageUrl("/profile_pics/x.jpg"), and a null
				// filename uses generic_profile_photo.png in its place.
				return ((App)Xamarin.Forms.Application.Current).GetImageUrl ("/profile_pics/" + (this.PhotoFilename ?? "generic_profile_photo.png"));
			}
		}

		/// <summary>
		/// Virtual hook that every setter calls after storing its field, passing the public
		/// property name.
		/// </summary>
		public virtual void OnPropertyChanged (string propertyName)
		{
			// A single volatile read takes a snapshot of the handler list, so an unsubscribe
			// racing between the null check and the call cannot leave a null delegate to invoke.
			System.ComponentModel.PropertyChangedEventHandler temp = System.Threading.Volatile.Read (ref this.PropertyChanged);
			if ((temp != null)) {
				temp (this, new System.ComponentModel.PropertyChangedEventArgs (propertyName));
			}
		}
	}
}

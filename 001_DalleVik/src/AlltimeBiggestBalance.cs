/*
 * Holds one account record (id, level, current balance, biggest balance and its date, mood, mood
 * date, photo filename and username), and Newtonsoft attributes map each property to a snake_case
 * JSON key. Each setter writes its backing field and then raises PropertyChanged through
 * OnPropertyChanged, but only when the new value differs from the stored one. ProfileUrl is not
 * stored or serialized. It is rebuilt from PhotoFilename on every read, so the PhotoFilename
 * setter announces it as well.
 */
using System;
using Newtonsoft.Json;

namespace DalleVik
{
	public class AlltimeBiggestBalance : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Backing fields are hidden from debugger variable views, so a watch window lists only the
		/// public properties instead of showing each value twice.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private int account_id;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string account_level;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private double balance;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private double biggest_balance;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string biggest_balance_date;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string mood;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string mood_date;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string photo_filename;

		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private string username;

		/// <summary>
		/// The delegate field behind the event is excluded from binary serialization, so subscribed
		/// listeners are not written out with the record's data.
		/// </summary>
		[field: System.NonSerialized]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		[Newtonsoft.Json.JsonPropertyAttribute ("account_id")]
		public int AccountId {
			get {
				return this.account_id;
			}
			set {
				// An equal int returns early with no event, so assigning the same id again, for
				// example from a repeated deserialization, stays silent.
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
				// Ordinal comparison treats two nulls as equal and is case-sensitive, so changing
				// only letter case counts as a change and raises the event.
				if ((string.Equals (this.account_level, value, System.StringComparison.Ordinal))) {
					return;
				}
				this.account_level = value;
				this.OnPropertyChanged ("AccountLevel");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("balance")]
		public double Balance {
			get {
				return this.balance;
			}
			set {
				// Doubles compare with ==, so NaN never equals itself and assigning NaN raises the
				// event every time, while 0.0 and -0.0 count as equal.
				if ((this.balance == value)) {
					return;
				}
				this.balance = value;
				this.OnPropertyChanged ("Balance");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("biggest_balance")]
		public double BiggestBalance {
			get {
				return this.biggest_balance;
			}
			set {
				if ((this.biggest_balance == value)) {
					return;
				}
				this.biggest_balance = value;
				this.OnPropertyChanged ("BiggestBalance");
			}
		}

		[Newtonsoft.Json.JsonPropertyAttribute ("biggest_balance_date")]
		public string BiggestBalanceDate {
			get {
				return this.biggest_balance_date;
			}
			set {
				if ((string.Equals (this.biggest_balance_date, value, System.StringComparison.Ordinal))) {
					return;
				}
				this.biggest_balance_date = value;
				this.OnPropertyChanged ("BiggestBalanceDate");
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
				// ProfileUrl has no setter of its own, so it is announced here. The field is
				// already updated, so a listener reading ProfileUrl on either event sees the new
				// path.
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

		/// <summary>
		/// Casts Application.Current to App, which throws InvalidCastException under any other
		/// application class. For example, 'me.png' becomes GetImageUrl("/profile_pics/me.png"),
		/// and null becomes GetImageUrl("/profile_pics/generic_profile_photo.png").
		/// </summary>
		[Newtonsoft.Json.JsonIgnoreAttribute ()]
		public string ProfileUrl {
			get {
				return ((App)Xamarin.Forms.Application.Current).GetImageUrl ("/profile_pics/" + (this.PhotoFilename ?? "generic_profile_photo.png"));
			}
		}

		/// <summary>
		/// Virtual, so a subclass can add behaviour around notification. Callers pass the public
		/// property name that bindings listen for.
		/// </summary>
		public virtual void OnPropertyChanged (string propertyName)
		{
			// The delegate is read into a local once, so the null check and the call use the same
			// delegate. A handler removed on another thread in between therefore cannot cause a
			// NullReferenceException.
			System.ComponentModel.PropertyChangedEventHandler temp = System.Threading.Volatile.Read (ref this.PropertyChanged);
			if ((temp != null)) {
				temp (this, new System.ComponentModel.PropertyChangedEventArgs (propertyName));
			}
		}
	}
}

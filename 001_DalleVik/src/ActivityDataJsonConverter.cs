/*
 * Reads and writes feed activities for Json.NET. Each activity arrives wrapped in an object whose
 * activity_data member holds the fields. ReadJson reads activity_type_id inside that member and
 * builds the matching ActivityData subclass, so an ActivityData-typed value can hold bet, comment,
 * follow, message and other entries. WriteJson puts the entry back under the same key, which is
 * the shape ReadJson accepts, and errors go to ExceptionHandler instead of propagating.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalleVik
{
	/// <summary>
	/// Fields common to every feed entry. The converter picks the concrete subclass from
	/// activity_type_id; a type without one is read as this class.
	/// </summary>
	public class ActivityData
	{
		public ActivityData ()
		{
		}

		[JsonProperty ("activity_date")]
		public DateTime ActivityDate { get; set; }

		[JsonProperty ("activity_type_id")]
		public int ActivityTypeId { get; set; }

		[JsonProperty ("account_id")]
		public int AccountId { get; set; }

		[JsonProperty ("private_activity")]
		public bool PrivateActivity { get; set; }

		[JsonProperty ("own_activity")]
		public bool OwnActivity { get; set; }
	}

	public class ActivityDataJsonConverter : JsonConverter
	{
		public ActivityDataJsonConverter ()
		{
		}

		/// <summary>
		/// True for ActivityData and for every type derived from it, so the converter also handles
		/// subclasses such as BetActivityData.
		/// </summary>
		public override bool CanConvert (Type objectType)
		{
			try {
				return (typeof(ActivityData)).GetTypeInfo ().IsAssignableFrom (objectType.GetTypeInfo ());
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
			return false;
		}

		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			try {
				// Loads the whole wrapper, but only its activity_data member is read after this,
				// so any fields beside that member are dropped.
				var j = JObject.Load (reader);
				var ad = j ["activity_data"].Value<JObject> ();

				// Several type ids share one class. For example, Bet and BetResult both yield
				// BetActivityData, and the three comment kinds yield CommentActivityData.
				switch (ad ["activity_type_id"].Value<int> ()) {
				case (int)ActivityType.Bet:
				case (int)ActivityType.BetResult:
					return ad.ToObject<BetActivityData> ();
				case (int)ActivityType.ProfileComment:
				case (int)ActivityType.BetComment:
				case (int)ActivityType.CommentComment:
					return ad.ToObject<CommentActivityData> ();
				case (int)ActivityType.Follower:
				case (int)ActivityType.FollowingBet:
					return ad.ToObject<FollowActivityData> ();
				case (int)ActivityType.MatchStart:
					return ad.ToObject<MatchStartActivityData> ();
				case (int)ActivityType.Message:
					return ad.ToObject<MessageActivityData> ();
				case (int)ActivityType.Purchase:
					return ad.ToObject<PurchaseActivityData> ();
				case (int)ActivityType.Referral:
					return ad.ToObject<ReferralActivityData> ();
				case (int)ActivityType.Reload:
					return ad.ToObject<ReloadActivityData> ();
				case (int)ActivityType.Trophy:
					return ad.ToObject<TrophyActivityData> ();
				default:
					return ad.ToObject<ActivityData> ();
				}

			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
			// Reached only after an exception was handled, so a malformed entry reads as null
			// instead of ending the surrounding deserialization.
			return null;
		}

		public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
		{
			try {
				// Wraps the serialized value under activity_data, mirroring what ReadJson unwraps.
				// Members marked JsonIgnore, such as the photo URLs, are left out.
				var j = new JObject ();
				j ["activity_data"] = JObject.FromObject (value);
				j.WriteTo (writer);
			} catch (Exception ex) { ExceptionHandler.HandleException (ex); }
		}
	}
}

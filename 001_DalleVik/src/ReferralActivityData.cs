/*
 * Carries a referral entry of the activity feed as read from JSON, pairing the referred account
 * with the referring one by id, username and photo file name. The running App instance builds a
 * profile photo URL for each side, and JsonIgnore keeps both URLs out of serialization.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DalleVik
{
    public class ReferralActivityData : ActivityData
    {
        public ReferralActivityData() { }

        [JsonProperty("referral_account_id")]
        public int? ReferralAccountId { get; set; }

        [JsonProperty("referral_username")]
        public string ReferralUsername { get; set; }

        [JsonProperty("referral_photo_filename")]
        public string ReferralPhotoFilename { get; set; }

        [JsonProperty("referrer_account_id")]
        public int? ReferrerAccountId { get; set; }

        [JsonProperty("referrer_username")]
        public string ReferrerUsername { get; set; }

        [JsonProperty("referrer_photo_filename")]
        public string ReferrerPhotoFilename { get; set; }

        /// <summary>
        /// The cast requires Application.Current to be the App type, so these properties work only
        /// inside the running app and not in a plain deserialization context.
        /// </summary>
        [JsonIgnore]
        public string ReferralPhotoUrl
        {
            get
            {
                return ((App)Application.Current).GetProfilePhotoUrl(ReferralPhotoFilename);
            }
        }

        [JsonIgnore]
        public string ReferrerPhotoUrl
        {
            get
            {
                return ((App)Application.Current).GetProfilePhotoUrl(ReferrerPhotoFilename);
            }
        }
    }
}

/*
 * Carries a follow entry of the activity feed as read from JSON: the account that followed and the
 * account that was followed, each with an id, a username and a photo file name. The two computed
 * URLs turn those file names into profile photo addresses through the running App instance, and
 * JsonIgnore keeps them out of serialization.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DalleVik
{
    public class FollowActivityData : ActivityData
    {
        public FollowActivityData() { }

        [JsonProperty("follower_account_id")]
        public int? FollowerAccountId { get; set; }

        [JsonProperty("follower_username")]
        public string FollowerUsername { get; set; }

        [JsonProperty("follower_photo_filename")]
        public string FollowerPhotoFilename { get; set; }

        [JsonProperty("follow_account_id")]
        public int? FollowAccountId { get; set; }

        [JsonProperty("follow_username")]
        public string FollowUsername { get; set; }

        [JsonProperty("follow_photo_filename")]
        public string FollowPhotoFilename { get; set; }

        [JsonIgnore]
        public string FollowerPhotoUrl
        {
            get
            {
                return ((App)Application.Current).GetProfilePhotoUrl(FollowerPhotoFilename);
            }
        }

        [JsonIgnore]
        public string FollowPhotoUrl
        {
            get
            {
                return ((App)Application.Current).GetProfilePhotoUrl(FollowPhotoFilename);
            }
        }
    }
}

/*
 * Carries the fields of a comment entry in the activity feed as read from JSON. It adds a PhotoUrl
 * that the running App instance builds from the commenter's photo file name.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DalleVik
{
    public class CommentActivityData : ActivityData
    {
        public CommentActivityData() { }

        [JsonProperty("bet_id")]
        public int? BetId { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("comment_id")]
        public int? CommentId { get; set; }

        [JsonProperty("parent_comment_id")]
        public int? ParentCommentId { get; set; }

        [JsonProperty("commenter_photo_filename")]
        public string CommenterPhotoFilename { get; set; }

        [JsonProperty("commenter_username")]
        public string CommenterUsername { get; set; }

        /// <summary>
        /// Application.Current must be the App type here, or the cast throws InvalidCastException.
        /// </summary>
        [JsonIgnore]
        public string PhotoUrl
        {
            get
            {
                return ((App)Application.Current).GetProfilePhotoUrl(CommenterPhotoFilename);
            }
        }
    }
}

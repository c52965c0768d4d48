/*
 * Carries a purchase entry of the activity feed as read from JSON: the recipient account and the
 * store item, with its name, description, price and photo. Two computed properties, kept out of
 * serialization, turn the recipient's photo file name and the item's photo file name into URLs
 * through the running App instance.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DalleVik
{
    public class PurchaseActivityData : ActivityData
    {
        public PurchaseActivityData() { }

        [JsonProperty("recipient_account_id")]
        public int? RecipientAccountId { get; set; }

        [JsonProperty("recipient_username")]
        public string RecipientUsername { get; set; }

        [JsonProperty("recipient_photo_filename")]
        public string RecipientPhotoFilename { get; set; }

        [JsonProperty("store_item_id")]
        public int? StoreItemId { get; set; }

        [JsonProperty("item_name")]
        public string ItemName { get; set; }

        [JsonProperty("item_description")]
        public string ItemDescription { get; set; }

        [JsonProperty("item_price")]
        public double ItemPrice { get; set; }

        [JsonProperty("item_photo_filename")]
        public string ItemPhotoFilename { get; set; }

        [JsonIgnore]
        public string RecipientPhotoUrl
        {
            get
            {
                return ((App)Application.Current).GetProfilePhotoUrl(RecipientPhotoFilename);
            }
        }

        [JsonIgnore]
        public string ItemPhotoUrl
        {
            get
            {
                // Item photos go through GetImageUrl with a "store/" prefix instead of
                // GetProfilePhotoUrl. A file name x becomes the path "store/x", and a null name
                // leaves just "store/".
                return ((App)Application.Current).GetImageUrl("store/" + ItemPhotoFilename);
            }
        }
    }
}

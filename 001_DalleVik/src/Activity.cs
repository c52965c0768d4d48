/*
 * Holds one account activity record as mapped from JSON, and fetches a page of activity entries
 * through the "get-activity" request. The entries come from the "activities" element of the reply
 * and are turned into ActivityData objects by ActivityDataJsonConverter.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalleVik
{
    public class Activity
    {
        public Activity()
        {

        }

        [JsonProperty("account_id")]
        public int AccountId { get; set; }

        [JsonProperty("activity_data")]
        public ActivityData ActivityData { get; set; }

        [JsonProperty("activity_date")]
        public DateTime ActivityDate { get; set; }

        [JsonProperty("activity_type_id")]
        public int ActivityTypeId { get; set; }

        [JsonProperty("unread")]
        public bool Unread { get; set; }

        /// <summary>
        /// Both values go to the request unchanged; the defaults ask for five entries from offset
        /// 0.
        /// </summary>
        public async static Task<List<ActivityData>> GetActivities(int limitParameter = 5, int offsetParameter = 0)
        {
            var param = new
            {
                limit = limitParameter,
                offset = offsetParameter
            };

            var requestResult = await Web.Instance.RequestDataAsync("get-activity", param, true, true);

            // A failed request gives a null result rather than an exception, so callers must check
            // for null before using the list.
            if (requestResult.Exception != null)
            {
                return null;
            }

            var activities = requestResult.Data["activities"].ToString();

            var returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ActivityData>>(activities, new ActivityDataJsonConverter());

            return returnValue;
        }
    }
}

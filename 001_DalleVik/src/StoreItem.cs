/*
 * Describes one item of the points store as read from the server's JSON, together with the calls
 * that list and buy items. The JsonProperty names tie each property to a snake_case field, and
 * ImageUrl is computed from ImageFilename rather than stored. GetStoreItems returns null when the
 * request fails, while PurchaseItem always returns text: either the server's message or the
 * exception's message.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace DalleVik
{
	public class StoreItem
	{
		public StoreItem()
		{
		}

		[JsonProperty("account_level")]
		public string AccountLevel { get; set; }

		[JsonProperty("account_level_id")]
		public int AccountLevelId { get; set; }

		[JsonProperty("active")]
		public bool Active { get; set; }

		[JsonProperty("create_date")]
		public string CreateDate { get; set; }

		[JsonProperty("credit")]
		public double Credit { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("electronic")]
		public bool Electronic { get; set; }

		[JsonProperty("image_filename")]
		public string ImageFilename { get; set; }

		[JsonProperty("minimum_points")]
		public int MinimumPoints { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("price")]
		public int Price { get; set; }

		[JsonProperty("quantity")]
		public int Quantity { get; set; }

		[JsonProperty("sort")]
		public int Sort { get; set; }

		[JsonProperty("store_item_id")]
		public int StoreItemId { get; set; }

		[JsonIgnore]
		public string ImageUrl
		{
			get
			{
				// Prefixes the file name with "store/" and leaves building the full address to the
				// app; a null ImageFilename still yields "store/".
				return ((App)Application.Current).GetImageUrl("store/" + ImageFilename);
			}
		}

		public static async Task<List<StoreItem>> GetStoreItems(int? storeItemId = null)
		{
			// When no id is given, store_item_id is sent as null.
			RequestResult response = await Web.Instance.RequestDataAsync("get-store-items", new
			{
				store_item_id = storeItemId
			}, strict: true, login: true);

			if (response.Exception != null) {
				return null;
			}

			string storeJson = response.Data ["store_items"].ToString();
			List<StoreItem> storeItems = JsonConvert.DeserializeObject<List<StoreItem>> (storeJson);

			return storeItems;
		}

		public static async Task<string> PurchaseItem(int storeItemId)
		{
			// Failure and success both come back as a string, so callers must read the text to
			// tell them apart.
			RequestResult response = await Web.Instance.RequestDataAsync("store-checkout", new
			{
				store_item_id = storeItemId
			}, strict: false, login: false);

			if (response.Exception != null) {
				return response.Exception.Message;
			}

			return response.Data ["message"].ToString();
		}
	}
}

// Stand-in for the game server: the account endpoints besides sign-in (profile photo upload,
// trophies, following) and the points store, computed from the seed's accounts, follows,
// trophies, account_trophies and store_items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;

namespace DalleVik.Server
{
    public partial class State
    {
        #region Account endpoints

        // Multipart (Web.UploadImage): the part named imagefile. Its file name becomes the session's
        // account's photo_filename; the image itself is kept in profile_photos.
        private JsonNode UploadImage(Request request)
        {
            var account = FindAccount(RequireSession(request));
            var image = MultipartParts(request).FirstOrDefault(p => p.Name == "imagefile");

            if (image.Content == null || IsBlank(image.FileName))
            {
                throw new ApiError("validation_error", "No image file was sent.");
            }

            string name = System.IO.Path.GetFileName(image.FileName.Replace('\\', '/'));
            account["photo_filename"] = name;
            List("profile_photos").Add(new JsonObject
            {
                ["account_id"] = Int(account, "account_id"), ["photo_filename"] = name, ["image"] = Convert.ToBase64String(image.Content)
            });

            return new JsonObject { ["photo_filename"] = name, ["message"] = "Your photo has been uploaded." };
        }

        // Body: { accountID } (null or 0: the session's account). Answers { trophies }.
        private JsonNode GetAccountTrophies(Request request)
        {
            int id = request.Int("accountID") ?? 0;

            if (id == 0)
            {
                id = RequireSession(request);
            }

            if (FindAccount(id) == null)
            {
                throw new ApiError("resource_error", $"There is no account {id}.");
            }

            var trophies = new JsonArray();

            foreach (var won in List("account_trophies").OfType<JsonObject>().Where(t => Int(t, "account_id") == id))
            {
                var trophy = Find("trophies", "trophy_id", Int(won, "trophy_id"));

                if (trophy != null)
                {
                    trophies.Add(trophy.DeepClone());
                }
            }

            return new JsonObject { ["trophies"] = trophies };
        }

        // Body: { followAccountID }. Flips whether the session's account follows it (the follow
        // counts are counted from follows); answers { following }.
        private JsonNode ToggleFollow(Request request)
        {
            int accountId = RequireSession(request);
            int followId = request.Int("followAccountID") ?? 0;

            if (FindAccount(followId) == null)
            {
                throw new ApiError("resource_error", $"There is no account {followId}.");
            }

            if (followId == accountId)
            {
                throw new ApiError("validation_error", "You cannot follow yourself.");
            }

            var follow = Follows.OfType<JsonObject>().FirstOrDefault(f => Int(f, "account_id") == accountId && Int(f, "follow_account_id") == followId);

            if (follow != null)
            {
                Follows.Remove(follow);
            }
            else
            {
                Follows.Add(new JsonObject { ["account_id"] = accountId, ["follow_account_id"] = followId });
                RecordActivity(FollowActivityType, accountId, null, "follow_account_id", followId);
            }

            return new JsonObject { ["following"] = follow == null };
        }

        #endregion

        #region Store endpoints

        // Body: { store_item_id } (null: all). Answers { store_items }, the active items in their
        // sort order; which of them the account's level allows is StoreViewModel's rule.
        private JsonNode GetStoreItems(Request request)
        {
            RequireSession(request);
            int? id = request.Int("store_item_id");

            var items = List("store_items").OfType<JsonObject>()
                .Where(i => Bool(i, "active") == true && (id == null || Int(i, "store_item_id") == id))
                .OrderBy(i => Int(i, "sort") ?? 0)
                .Select(i => i.DeepClone());

            return new JsonObject { ["store_items"] = new JsonArray(items.ToArray()) };
        }

        // Body: { store_item_id }. Takes the price from the session's account's point_balance, which
        // the client shows as the new balance, and records the purchase and its activity. A
        // refusal's message says "error": that is how the client tells it from success.
        private JsonNode StoreCheckout(Request request)
        {
            var account = FindAccount(RequireSession(request));
            int id = request.Int("store_item_id") ?? 0;
            var item = List("store_items").OfType<JsonObject>().FirstOrDefault(i => Int(i, "store_item_id") == id && Bool(i, "active") == true)
                ?? throw new ApiError("validation_error", $"Purchase error: there is no store item {id}.");
            string name = Str(item, "name");
            int price = Int(item, "price") ?? 0;
            int balance = Int(account, "point_balance") ?? 0;
            int level = Int(item, "account_level_id") ?? 0;

            if (level > (Int(account, "account_level_id") ?? 0))
            {
                throw new ApiError("validation_error", $"Purchase error: {name} is for the {Str(item, "account_level")} level and up.");
            }

            if (balance < price)
            {
                throw new ApiError("validation_error", $"Purchase error: {name} costs {price} points and you have {balance}.");
            }

            account["point_balance"] = balance - price;
            List("store_purchases").Add(new JsonObject
            {
                ["account_id"] = Int(account, "account_id"), ["store_item_id"] = id, ["price"] = price, ["purchase_date"] = DateText(DateTime.Now)
            });
            RecordActivity(PurchaseActivityType, Int(account, "account_id") ?? 0, null, "store_item_id", id);

            return new JsonObject { ["message"] = $"You bought {name} for {price} points." };
        }

        #endregion

        // The parts of a multipart/form-data body: each part's name, file name and bytes.
        private static List<(string Name, string FileName, byte[] Content)> MultipartParts(Request request)
        {
            var parts = new List<(string, string, byte[])>();
            var type = MediaTypeHeaderValue.TryParse(request.ContentType, out var parsed) ? parsed : null;
            string boundary = type?.Parameters.FirstOrDefault(p => p.Name == "boundary")?.Value?.Trim('"');

            if (IsBlank(boundary) || request.Raw == null)
            {
                return parts;
            }

            // Latin-1 keeps each byte as one character, so the bytes come back unchanged.
            foreach (string part in Encoding.Latin1.GetString(request.Raw).Split("--" + boundary).Skip(1))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);

                if (split < 0)
                {
                    continue;
                }

                string header = part.Substring(0, split).Split("\r\n")
                    .FirstOrDefault(h => h.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase));
                string content = part.Substring(split + 4);

                if (header != null && ContentDispositionHeaderValue.TryParse(header.Substring(header.IndexOf(':') + 1).Trim(), out var disposition))
                {
                    parts.Add((disposition.Name?.Trim('"'), disposition.FileName?.Trim('"'), Encoding.Latin1.GetBytes(content.EndsWith("\r\n") ? content[..^2] : content)));
                }
            }

            return parts;
        }
    }
}

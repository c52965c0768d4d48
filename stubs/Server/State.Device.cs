// Stand-in for the game server: the push device token endpoints, which keep the token the app's
// push service got on the signed-in account (its device_token). No push message is ever sent.
using System.Text.Json.Nodes;

namespace DalleVik.Server
{
    public partial class State
    {
        // Body: { platform, deviceToken }. The token (and its platform) replace the account's.
        private JsonNode SetDeviceToken(Request request)
        {
            var account = FindAccount(RequireSession(request));
            string token = request.Str("deviceToken");

            if (IsBlank(token))
            {
                throw new ApiError("validation_error", "A device token is required.");
            }

            account["device_token"] = token;
            account["device_platform"] = request.Str("platform");

            return new JsonObject { ["message"] = "The device will get notifications." };
        }

        // Body: { platform, deviceToken }. Clears the account's token when it is that one.
        private JsonNode DeleteDeviceToken(Request request)
        {
            var account = FindAccount(RequireSession(request));

            if (Str(account, "device_token") == request.Str("deviceToken"))
            {
                account["device_token"] = null;
                account["device_platform"] = null;
            }

            return new JsonObject { ["message"] = "The device will get no more notifications." };
        }
    }
}

// Stand-in for the game server's social endpoints: the follow lists and account search, the invite
// templates, the inbox messages, feedback, and the favourite teams, all computed from the seed's
// follows, accounts, account_messages, invite_templates, feedback, favorites, teams and sports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace DalleVik.Server
{
    public partial class State
    {
        #region Social endpoints

        // Body: { limit, offset }. Answers { follow: [account...] }: the accounts the session's user
        // follows, by username.
        private JsonNode GetFollowing(Request request)
        {
            int id = RequireSession(request);
            return new JsonObject { ["follow"] = SocialPage(FollowedBy(id), request, id) };
        }

        // Body: { limit, offset }. Answers { follow: [account...] }: the session user's followers.
        private JsonNode GetFollowers(Request request)
        {
            int id = RequireSession(request);
            return new JsonObject { ["follow"] = SocialPage(FollowersOf(id), request, id) };
        }

        // Body: { search }. Answers { follow }: the followed accounts whose names hold the text.
        private JsonNode SearchFollowing(Request request)
        {
            int id = RequireSession(request);
            return new JsonObject { ["follow"] = SocialSearch(FollowedBy(id), request, id) };
        }

        // Body: { search }. Answers { follow }: the followers whose names hold the text.
        private JsonNode SearchFollowers(Request request)
        {
            int id = RequireSession(request);
            return new JsonObject { ["follow"] = SocialSearch(FollowersOf(id), request, id) };
        }

        // Body: { search } (null: everyone). Answers { accounts }: the other active accounts whose
        // names hold the text.
        private JsonNode SearchAccounts(Request request)
        {
            int id = RequireSession(request);
            var others = Accounts.OfType<JsonObject>().Where(a => Int(a, "account_id") != id && Bool(a, "active") == true);
            return new JsonObject { ["accounts"] = SocialSearch(others, request, id) };
        }

        // Body: { os }. Answers { subject, message, is_html } from the seed's template, in the
        // inviting user's name.
        private JsonNode InviteTemplateEmail(Request request)
        {
            var template = InviteTemplate(request, "email");
            template["subject"] = InviteText(request, Str(template, "subject"));
            template["message"] = InviteText(request, Str(template, "message"));
            template["is_html"] = Bool(template, "is_html") ?? false;
            return template;
        }

        // Body: { os }. Answers { message }.
        private JsonNode InviteTemplateText(Request request)
        {
            var template = InviteTemplate(request, "text");
            template["message"] = InviteText(request, Str(template, "message"));
            return template;
        }

        // Body: { accountMessageId } answers that message of the session's inbox (marked read from
        // now on; an empty list when it is not there); else { limit, offset, searchTerms } answers a
        // page of the inbox, newest first, of the messages whose subject, text or sender holds the
        // terms. Both under account_messages; deleted messages are never sent.
        private JsonNode GetAccountMessages(Request request)
        {
            int id = RequireSession(request);
            var inbox = List("account_messages").OfType<JsonObject>().Where(m => Int(m, "account_id") == id && Bool(m, "deleted") != true);
            var list = new JsonArray();

            if (request.Has("accountMessageId"))
            {
                var message = inbox.FirstOrDefault(m => Int(m, "account_message_id") == request.Int("accountMessageId"));

                if (message != null)
                {
                    list.Add(AccountMessageJson(message));
                    message["unread"] = false;
                }

                return new JsonObject { ["account_messages"] = list };
            }

            string terms = request.Str("searchTerms")?.Trim();
            var found = inbox.Select(AccountMessageJson)
                .Where(m => IsBlank(terms) || new[] { "subject", "message", "sender_username" }.Any(k => Str(m, k)?.Contains(terms, StringComparison.OrdinalIgnoreCase) == true))
                .OrderByDescending(m => Date(m, "create_date"))
                .Skip(Math.Max(request.Int("offset") ?? 0, 0))
                .Take(Math.Max(request.Int("limit") ?? 100, 0));

            foreach (var message in found)
            {
                list.Add(message);
            }

            return new JsonObject { ["account_messages"] = list };
        }

        // Body: { message }. Kept in feedback with the session's account, if any.
        private JsonNode SubmitFeedback(Request request)
        {
            string message = request.Str("message");

            if (IsBlank(message))
            {
                throw new ApiError("validation_error", "Please write your feedback first.");
            }

            List("feedback").Add(new JsonObject { ["account_id"] = request.AccountId, ["message"] = message.Trim(), ["create_date"] = DateText(DateTime.Now) });

            return new JsonObject { ["message"] = "Thank you for your feedback." };
        }

        // Body: { sport_name } (null: every league). Answers { favorites }: the league's teams, each
        // with its sport's name and whether the session's user has it among the favourites.
        private JsonNode GetFavorites(Request request)
        {
            int id = RequireSession(request);
            string sport = request.Str("sport_name");
            var list = new JsonArray();

            foreach (var team in Teams.OfType<JsonObject>())
            {
                string sportName = Str(FindSport(Int(team, "sport_id") ?? 0), "sport_name");

                if (sport != null && !Same(sportName, sport))
                {
                    continue;
                }

                var favorite = (JsonObject)team.DeepClone();
                favorite["sport_name"] = sportName;
                favorite["display_name"] = $"{Str(team, "location")} {Str(team, "name")}".Trim();
                favorite["favorite"] = FavoriteEntry(id, Int(team, "team_id") ?? 0) != null;
                favorite["virtual"] = Bool(team, "virtual") ?? false;

                foreach (string number in new[] { "season_id", "sport_id", "team_id", "wins", "losses", "ties" })
                {
                    favorite[number] = Int(team, number) ?? 0;
                }

                list.Add(favorite);
            }

            return new JsonObject { ["favorites"] = list };
        }

        // Body: { team_id }. Adds the team to the session user's favourites or takes it out;
        // answers { team_id, favorite } with the new state.
        private JsonNode ToggleFavorite(Request request)
        {
            int id = RequireSession(request);
            int teamId = request.Int("team_id") ?? 0;

            if (!Teams.OfType<JsonObject>().Any(t => Int(t, "team_id") == teamId))
            {
                throw new ApiError("resource_error", $"There is no team {teamId}.");
            }

            var favorites = List("favorites");
            var old = FavoriteEntry(id, teamId);

            if (old != null)
            {
                favorites.Remove(old);
            }
            else
            {
                favorites.Add(new JsonObject { ["account_id"] = id, ["team_id"] = teamId });
            }

            return new JsonObject { ["team_id"] = teamId, ["favorite"] = old == null };
        }

        #endregion

        #region Helpers for the social endpoints

        private IEnumerable<JsonObject> FollowedBy(int id)
        {
            return Follows.OfType<JsonObject>().Where(f => Int(f, "account_id") == id).Select(f => FindAccount(Int(f, "follow_account_id") ?? 0)).Where(a => a != null);
        }

        private IEnumerable<JsonObject> FollowersOf(int id)
        {
            return Follows.OfType<JsonObject>().Where(f => Int(f, "follow_account_id") == id).Select(f => FindAccount(Int(f, "account_id") ?? 0)).Where(a => a != null);
        }

        private JsonArray SocialPage(IEnumerable<JsonObject> accounts, Request request, int viewerId)
        {
            var page = accounts.OrderBy(a => Str(a, "username"), StringComparer.OrdinalIgnoreCase)
                .Skip(Math.Max(request.Int("offset") ?? 0, 0))
                .Take(Math.Max(request.Int("limit") ?? 20, 0));
            return new JsonArray(page.Select(a => (JsonNode)AccountJson(a, viewerId)).ToArray());
        }

        // The accounts whose username, first or last name holds the search text (blank: all).
        private JsonArray SocialSearch(IEnumerable<JsonObject> accounts, Request request, int viewerId)
        {
            string search = request.Str("search")?.Trim();
            var found = accounts
                .Where(a => IsBlank(search) || new[] { "username", "first_name", "last_name" }.Any(k => Str(a, k)?.Contains(search, StringComparison.OrdinalIgnoreCase) == true))
                .OrderBy(a => Str(a, "username"), StringComparer.OrdinalIgnoreCase);
            return new JsonArray(found.Select(a => (JsonNode)AccountJson(a, viewerId)).ToArray());
        }

        private JsonObject InviteTemplate(Request request, string kind)
        {
            RequireSession(request);
            return Data["invite_templates"]?[kind]?.DeepClone() as JsonObject ?? throw new ApiError("resource_error", $"There is no {kind} invitation.");
        }

        private string InviteText(Request request, string text)
        {
            return text?.Replace("{username}", Str(FindAccount(request.AccountId ?? 0), "username"));
        }

        private JsonObject AccountMessageJson(JsonObject message)
        {
            var sender = FindAccount(Int(message, "sender_account_id") ?? 0);
            var json = new JsonObject();

            foreach (string number in new[] { "account_id", "account_message_id", "sender_account_id" })
            {
                json[number] = Int(message, number) ?? 0;
            }

            json["create_date"] = Str(message, "create_date");
            json["deleted"] = Bool(message, "deleted") ?? false;
            json["unread"] = Bool(message, "unread") ?? false;
            json["subject"] = Str(message, "subject");
            json["message"] = Str(message, "message");
            json["url"] = Str(message, "url");
            json["sender_username"] = Str(sender, "username");
            json["sender_mood"] = Str(sender, "mood");
            json["sender_photo_filename"] = Str(sender, "photo_filename");
            json["sender_active"] = Bool(sender, "active") ?? false;
            return json;
        }

        private JsonObject FavoriteEntry(int accountId, int teamId)
        {
            return List("favorites").OfType<JsonObject>().FirstOrDefault(f => Int(f, "account_id") == accountId && Int(f, "team_id") == teamId);
        }

        #endregion
    }
}

// Stand-in for the PBX's directory services (contacts area): my contact, search, favourites (a
// "favorites" list of user names and group numbers per user), presence, photos by image signature
// (a user's "photo" is base64 with an "imageSignature") and the upload of a user's address book.
// Groups are directory numbers marked "group": true. Typed command: presence <user> <presence>.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Pbx
{
    public partial class PbxServer
    {
        readonly Dictionary<string, Dictionary<string, JToken>> addressBooks = new Dictionary<string, Dictionary<string, JToken>>();

        partial void RegisterContacts()
        {
            OnInfo("getMyContact", (s, r) => new JObject { ["contact"] = contactOf(s.User, s.User) });
            OnInfo("search", (s, r) => new JObject { ["contacts"] = new JArray(search((string)r["text"] ?? "", s.User)) });
            OnInfo("getFavorites", (s, r) => new JObject
            {
                ["contacts"] = new JArray(favorites(s.User).Select(key => Dir.FindUser(key) is JObject u ? contactOf(u, s.User) : groupOf(key, s.User)).Where(c => c != null)),
            });
            OnInfo("getPresenceList", (s, r) => new JObject
            {
                ["presence"] = new JArray(favorites(s.User).Select(Dir.FindUser).Where(u => u != null)
                    .Select(u => new JObject { ["userName"] = u["userName"], ["presence"] = presenceOf(u) })),
            });
            OnInfo("setFavorite", (s, r) =>
            {
                string key = (string)(r["userName"] ?? r["alias"]);
                if (Dir.FindUser(key) == null && groupOf(key, s.User) == null)
                    return new JObject { ["err"] = "NO_DATA" };
                var favs = favorites(s.User);
                favs.Remove(key);
                if ((bool)r["fav"]) favs.Add(key);
                s.User["favorites"] = new JArray(favs);
                Log($"FAVORITE {s.UserName} {key} {((bool)r["fav"] ? "on" : "off")}");
                return new JObject();
            });
            OnInfo("setPresence", (s, r) => { setPresence(s.UserName, (string)r["presence"]); return new JObject(); });
            OnInfo("getImages", (s, r) => new JObject
            {
                ["images"] = new JArray(r["userNames"].Select(n => Dir.FindUser((string)n)).Where(u => u?["photo"] != null)
                    .Select(u => new JObject { ["userName"] = u["userName"], ["photo"] = u["photo"] })),
            });
            OnInfo("uploadExternalContacts", (s, r) =>
            {
                if (!addressBooks.TryGetValue(s.UserName, out var book) || (bool)r["all"])
                    addressBooks[s.UserName] = book = new Dictionary<string, JToken>();
                foreach (var c in r["contacts"]) book[(string)c["id"]] = c;
                foreach (var id in r["deleted"]) book.Remove((string)id);
                Log($"EXTERNAL CONTACTS {s.UserName}: {r["contacts"].Count()} uploaded, {r["deleted"].Count()} deleted, {book.Count} kept: "
                    + string.Join(", ", book.Values.Select(c => c["displayName"])));
                return new JObject();
            });
            OnCommand("presence", "presence <user> <ONLINE|OFFLINE|BUSY|DND|MEETING>", a =>
            {
                if (Dir.FindUser(a[0]) == null) throw new Exception("no such user " + a[0]);
                setPresence(a[0], a[1].ToUpperInvariant());
            });
        }

        /// <summary>Sets the presence and tells the user's own sessions and every user who has them as a favourite.</summary>
        void setPresence(string userName, string presence)
        {
            if (!new[] { "ONLINE", "OFFLINE", "BUSY", "DND", "MEETING" }.Contains(presence)) throw new Exception("unknown presence " + presence);
            Dir.FindUser(userName)["presence"] = presence;
            Log($"PRESENCE {userName} {presence}");
            Notify(userName, new JObject { ["type"] = "MY_CONTACT_PRESENCE", ["presence"] = presence });
            foreach (var u in Dir.Users.Where(u => favorites(u).Contains(userName)))
                Notify((string)u["userName"], new JObject { ["type"] = "FAV_PRESENCE", ["userName"] = userName, ["presence"] = presence });
        }

        static List<string> favorites(JObject user) => user["favorites"]?.Select(f => (string)f).ToList() ?? new List<string>();
        static string presenceOf(JObject user) => (string)user["presence"] ?? "OFFLINE";
        static string digits(string s) => new string((s ?? "").Where(char.IsLetterOrDigit).ToArray());

        /// <summary>Users (but the caller) and groups whose name, number, aliases or mobile hold the text.</summary>
        IEnumerable<JObject> search(string text, JObject me)
        {
            text = text.Trim();
            if (text.Length == 0) return Enumerable.Empty<JObject>();
            bool hit(string name, IEnumerable<string> numbers) => (name ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)
                || digits(text).Length > 0 && numbers.Any(n => digits(n).Contains(digits(text)));
            var users = Dir.Users.Where(u => u != me && hit((string)u["displayName"],
                new[] { (string)u["number"], (string)u["mobile"] }.Concat(u["aliases"]?.Select(a => (string)a) ?? new string[0])))
                .Select(u => contactOf(u, me));
            var groups = (Dir.Root["numbers"] as JArray ?? new JArray()).Where(n => (bool?)n["group"] == true && hit((string)n["name"], new[] { (string)n["number"] }))
                .Select(n => groupOf((string)n["number"], me));
            return users.Concat(groups);
        }

        /// <summary>A user as the app's contact (its BaseContact fields); my own also carries my voice-mail number.</summary>
        JObject contactOf(JObject u, JObject me)
        {
            var external = new JArray();
            if (u["mobile"] != null) external.Add(new JObject { ["number"] = u["mobile"], ["type"] = "mobile" });
            if (u == me && u["voiceMail"] != null) external.Add(new JObject { ["number"] = u["voiceMail"], ["type"] = "VoiceMail" });
            return new JObject
            {
                ["userName"] = u["userName"], ["primaryAlias"] = u["number"], ["displayName"] = u["displayName"],
                ["allAliases"] = u["aliases"] ?? new JArray(), ["allExternalAliases"] = external,
                ["imageSignature"] = u["imageSignature"] ?? 0, ["type"] = "Fenleren", ["presenceStatus"] = presenceOf(u),
                ["isFav"] = favorites(me).Contains((string)u["userName"]), ["department"] = u["department"], ["email"] = u["email"],
            };
        }

        JObject groupOf(string number, JObject me)
        {
            var n = Dir.FindNumber(number);
            if ((bool?)n?["group"] != true) return null;
            return new JObject
            {
                ["primaryAlias"] = number, ["displayName"] = n["name"], ["type"] = "Group", ["presenceStatus"] = "NONE",
                ["isFav"] = favorites(me).Contains(number),
            };
        }
    }
}

// Stand-in for the game server that CALVINEX.NetworkManager posts to (http://game-server.example/<route>).
// Start: dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:PORT [--notice "text"]
// The game runs with http_proxy=http://127.0.0.1:PORT: Kestrel answers the absolute-form requests a
// proxy receives, routed by their path. Users, friends, requests, gifts, scores and notices
// live in memory; every reply is computed from them and the request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
WebApplication app = builder.Build();
GameState state = new GameState(builder.Configuration["notice"]);
// Only POST paths of exactly two segments reach this handler, and they are joined back into the
// route key, so /user/get becomes "user/get". The framework answers any other path or method
// itself.
app.MapPost("/{group}/{name}", async (HttpContext ctx, string group, string name) =>
{
    // The whole body is buffered first because Decode works on a byte array. A body that does not
    // decode to a JSON object throws before any state is touched.
    MemoryStream body = new MemoryStream();
    await ctx.Request.Body.CopyToAsync(body);
    JsonObject request = JsonNode.Parse(Codec.Decode(body.ToArray())).AsObject();
    JsonNode reply;
    // One lock around every Handle call keeps the plain dictionaries and lists consistent while
    // Kestrel serves requests in parallel.
    lock (state)
    {
        reply = state.Handle(group + "/" + name, request);
    }
    Console.WriteLine(group + "/" + name + (reply == null ? " -> 404" : " -> 200"));
    // The cast gives both branches of the conditional the same IResult type. A found route always
    // answers 200 with the encoded JSON text.
    return reply == null ? Results.NotFound() : (IResult)Results.Text(Codec.Encode(reply.ToJsonString()));
});
app.Run();

static class Codec
{
    // Request body: Encrypt(Base64(gzip(json))).
    public static string Decode(byte[] body)
    {
        // The request layers are undone from the outside in: decrypt, then Base64, then gunzip.
        byte[] zip = Convert.FromBase64String(Encrypt.DecryptStringFromBytes(body));
        using (StreamReader sr = new StreamReader(new GZipStream(new MemoryStream(zip), CompressionMode.Decompress), Encoding.UTF8))
        {
            return sr.ReadToEnd();
        }
    }

    // Reply body: Base64(Encrypt(Base64(gzip(json)))).
    public static string Encode(string json)
    {
        MemoryStream ms = new MemoryStream();
        // The GZipStream must be disposed before ms.ToArray so that its final block and footer are
        // written. ToArray still works on the closed MemoryStream.
        using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
        {
            gz.Write(Encoding.UTF8.GetBytes(json));
        }
        return Convert.ToBase64String(Encrypt.EncryptStringToBytes(Convert.ToBase64String(ms.ToArray())));
    }
}

class GameState
{
    // Profile keys that only the server's own routes change; user/update leaves them alone.
    static readonly string[] ServerKeys = { "uuid", "mrid", "userid", "date", "logindate", "friends", "friendsRequest", "receievefriendGifts" };
    /// <summary>
    /// Users are keyed by mrid and kept only in memory, so a restart loses them all.
    /// </summary>
    readonly Dictionary<long, JsonObject> users = new Dictionary<long, JsonObject>();
    /// <summary>
    /// Every score submission is kept, and Leadboard reduces them to one best score per player when
    /// asked.
    /// </summary>
    readonly List<JsonObject> scores = new List<JsonObject>();
    readonly List<JsonObject> notices = new List<JsonObject>();
    /// <summary>
    /// The first account gets mrid 10001. Since no account has mrid 0, a missing mrid or friendid
    /// never finds a user.
    /// </summary>
    long nextId = 10001;

    public GameState(string notice)
    {
        long now = Now();
        if (!string.IsNullOrEmpty(notice))
            notices.Add(new JsonObject { ["title"] = notice, ["pic"] = "", ["starttime"] = now, ["endtime"] = now + 30 * 86400, ["content"] = notice });
    }

    // Seconds since 1970 UTC, as MRGameUtility.GetUTCTime.
    static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    /// <summary>
    /// Parsing the text through decimal accepts both 5 and "5", because a JSON string's ToString
    /// has no quotes. A fraction such as 7.9 is cut to 7, and non-numeric text throws.
    /// </summary>
    static long Num(JsonNode n) { return n == null ? 0 : (long)decimal.Parse(n.ToString(), CultureInfo.InvariantCulture); }
    static string Str(JsonNode n) { return n == null ? "" : n.ToString(); }
    static IEnumerable<long> Ids(JsonNode n) { return n is JsonArray a ? a.Select(Num).ToList() : new List<long>(); }
    static bool Has(JsonArray a, long id) { return a.Any(n => Num(n) == id); }
    /// <summary>
    /// Matches are copied to a list first so the array is not changed while it is being enumerated.
    /// </summary>
    static void RemoveId(JsonArray a, long id) { foreach (JsonNode n in a.Where(n => Num(n) == id).ToList()) a.Remove(n); }
    static JsonArray List(IEnumerable<JsonNode> nodes) { return new JsonArray(nodes.ToArray()); }

    /// <summary>
    /// A missing or non-array value is replaced by an empty array stored in o itself, so items that
    /// callers add persist in the profile.
    /// </summary>
    static JsonArray Arr(JsonObject o, string key)
    {
        if (!(o[key] is JsonArray))
            o[key] = new JsonArray();
        return (JsonArray)o[key];
    }

    JsonObject User(long mrid) { JsonObject u; users.TryGetValue(mrid, out u); return u; }
    /// <summary>
    /// An empty userid matches nobody. With duplicate userids, the first user in dictionary order
    /// wins.
    /// </summary>
    JsonObject UserById(string userid) { return userid == "" ? null : users.Values.FirstOrDefault(u => Str(u["userid"]) == userid); }

    // The MRBasicUserDatas / FriendsData shape; the login time is the last user/get.
    static JsonObject Basic(JsonObject u)
    {
        // Both the clone and the fresh objects matter: a JsonNode can have only one parent, and
        // writing logindate must not change the stored profile.
        JsonObject game = u["gamedata"] is JsonObject g ? (JsonObject)g.DeepClone() : new JsonObject();
        game["logindate"] = Num(u["logindate"]);
        return new JsonObject { ["mrid"] = Num(u["mrid"]), ["userid"] = Str(u["userid"]), ["nickname"] = Str(u["nickname"]), ["profile"] = Str(u["profile"]), ["gamedata"] = game };
    }

    // Makes b a friend of a and drops b's pending request to a.
    static void Link(JsonObject a, JsonObject b)
    {
        long id = Num(b["mrid"]);
        RemoveId(Arr(a, "friendsRequest"), id);
        // The check makes Link idempotent, so a repeated addfriend adds no second entry.
        if (!Has(Arr(a, "friends"), id))
            Arr(a, "friends").Add(id);
    }

    // Reply JSON for a route, or null for 404 (unknown route or user).
    public JsonNode Handle(string route, JsonObject q)
    {
        long now = Now();
        // When mrid is non-zero, only mrid is used, so an unknown mrid gives null without trying
        // userid.
        JsonObject me = Num(q["mrid"]) != 0 ? User(Num(q["mrid"])) : UserById(Str(q["userid"]));
        JsonObject friend = User(Num(q["friendid"]));
        switch (route)
        {
            case "user/create":
                // Creating is idempotent: an existing userid returns that same account with isbind
                // false.
                bool isNew = me == null;
                if (isNew)
                {
                    me = new JsonObject { ["mrid"] = nextId, ["userid"] = Str(q["userid"]), ["nickname"] = Str(q["nickname"]), ["profile"] = Str(q["profile"]),
                        ["date"] = now, ["logindate"] = now, ["friends"] = new JsonArray(), ["friendsRequest"] = new JsonArray(), ["receievefriendGifts"] = new JsonArray() };
                    users[nextId++] = me;
                }
                return new JsonObject { ["mrid"] = Num(me["mrid"]), ["userid"] = Str(me["userid"]), ["nickname"] = Str(me["nickname"]), ["isbind"] = isNew };
            case "user/get":
                if (me == null) return null;
                me["logindate"] = now;
                // A copy is returned so the reply cannot alter the stored profile.
                return me.DeepClone();
            case "user/update":
                if (me == null) return null;
                // Every key outside ServerKeys is copied. For example,
                // {"mrid":10001,"nickname":"A","friends":[]} changes the nickname but leaves
                // friends as they are, and a null value stores null.
                foreach (KeyValuePair<string, JsonNode> kv in q)
                    if (Array.IndexOf(ServerKeys, kv.Key) < 0)
                        me[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
                me["date"] = now;
                return new JsonObject { ["isSync"] = true, ["time"] = now };
            case "user/updatescore":
                // The request is stored as sent, without a user check. Leadboard later reads its
                // key, type, time, userid and score, so the client's time decides the today and
                // weekly windows.
                scores.Add((JsonObject)q.DeepClone());
                return new JsonObject();
            case "user/fetchleadboard":
                return Leadboard(q, me, now);
            case "user/fetchfriends":
                // Ids that match no user are dropped without error.
                return new JsonObject { ["friends"] = List(Ids(q["ids"]).Select(User).Where(u => u != null).Select(Basic)) };
            case "user/getbasic":
                // userids takes precedence; ids is read only when userids is not an array.
                IEnumerable<JsonObject> found = q["userids"] is JsonArray names ? names.Select(n => UserById(Str(n))) : Ids(q["ids"]).Select(User);
                return new JsonObject { ["userBasicDatas"] = List(found.Where(u => u != null).Select(Basic)) };
            case "user/sendgift":
                if (me == null || friend == null) return null;
                // Sender mrid plus server second is the key that getgift and resetgift match on.
                // Two gifts in one second from one sender have equal keys, and each requested
                // entry removes one of them.
                Arr(friend, "receievefriendGifts").Add(new JsonObject { ["mrid"] = Num(me["mrid"]), ["date"] = now });
                return new JsonObject();
            case "user/getgift":
            case "user/resetgift":
                // Claims (getgift) or drops expired (resetgift) gifts matched by sender and date;
                // getgift answers the gifts it actually took, so none is paid twice.
                if (me == null) return null;
                JsonArray held = Arr(me, "receievefriendGifts");
                JsonArray taken = new JsonArray();
                foreach (JsonNode g in Arr(q, "gifts"))
                {
                    // For example, {"mrid":10002,"date":500} removes the first held gift with that
                    // sender and date. A second identical entry in the request finds nothing more.
                    JsonNode match = held.FirstOrDefault(h => Num(h["mrid"]) == Num(g["mrid"]) && Num(h["date"]) == Num(g["date"]));
                    if (match != null)
                    {
                        held.Remove(match);
                        taken.Add(match);
                    }
                }
                return route == "user/getgift" ? new JsonObject { ["gifts"] = taken } : new JsonObject();
            case "user/sendfriendrequest":
                if (me == null || friend == null) return null;
                // A request is ignored when the sender is already a friend or already pending.
                if (!Has(Arr(friend, "friends"), Num(me["mrid"])) && !Has(Arr(friend, "friendsRequest"), Num(me["mrid"])))
                    Arr(friend, "friendsRequest").Add(Num(me["mrid"]));
                return new JsonObject();
            case "user/addfriend":
                if (me == null || friend == null) return null;
                // Linking both ways makes the friendship mutual and clears a pending request in
                // either direction.
                Link(me, friend);
                Link(friend, me);
                return new JsonObject { ["mrid"] = Num(friend["mrid"]) };
            case "user/removefriend":
                if (me == null || friend == null) return null;
                // Only the friend lists change; pending requests stay as they are.
                RemoveId(Arr(me, "friends"), Num(friend["mrid"]));
                RemoveId(Arr(friend, "friends"), Num(me["mrid"]));
                return new JsonObject();
            case "user/removerequest":
                if (me == null) return null;
                // The raw friendid is removed, so this works whether or not that user exists.
                RemoveId(Arr(me, "friendsRequest"), Num(q["friendid"]));
                return new JsonObject();
            case "user/searchfriend":
                // Search needs only the friendid; the requester may be unknown.
                if (friend == null) return null;
                JsonObject basic = Basic(friend);
                // Basic always returns a gamedata object, so a missing userlevel reads as 0.
                return new JsonObject { ["nickname"] = Str(basic["nickname"]), ["profile"] = Str(basic["profile"]), ["level"] = Num(basic["gamedata"]["userlevel"]) };
            case "notice/get":
                // Both ends of the window are inclusive; each notice is cloned into the reply.
                return new JsonObject { ["notices"] = List(notices.Where(n => Num(n["starttime"]) <= now && now <= Num(n["endtime"])).Select(n => n.DeepClone())) };
            case "order/post":
                // Orders are acknowledged and nothing is stored.
                return new JsonObject();
        }
        return null;
    }

    // Best score per player for the level and mode; "today" since 00:00 UTC, "weekly" the last 7
    // days, "friends" only the listed players, the requester and the requester's friends. self is
    // the requester's place (1-based) or -1.
    JsonObject Leadboard(JsonObject q, JsonObject me, long now)
    {
        string board = Str(q["type"]);
        // For example, with now=1000000, now % 86400 is 49600, so today counts scores from 950400.
        // Any other board type counts all time.
        long since = board == "today" ? now - now % 86400 : board == "weekly" ? now - 7 * 86400 : 0;
        HashSet<string> only = null;
        if (board == "friends")
        {
            only = new HashSet<string>(Arr(q, "userids").Select(Str));
            List<long> ids = Ids(q["ids"]).ToList();
            if (me != null)
            {
                only.Add(Str(me["userid"]));
                ids.AddRange(Ids(me["friends"]));
            }
            foreach (JsonObject u in ids.Select(User).Where(u => u != null))
                only.Add(Str(u["userid"]));
        }
        // Scores are compared as whole numbers through Num. Ties keep the order in which each
        // player first appears in scores.
        var best = scores.Where(s => Str(s["key"]) == Str(q["levelid"]) && Num(s["type"]) == Num(q["leveltype"]) && Num(s["time"]) >= since
                && (only == null || only.Contains(Str(s["userid"]))))
            .GroupBy(s => Str(s["userid"])).Select(g => new { userid = g.Key, score = g.Max(s => Num(s["score"])) })
            .OrderByDescending(b => b.score).ToList();
        JsonArray rank = new JsonArray();
        foreach (var b in best.Take(50))
        {
            JsonObject user = UserById(b.userid);
            // A player with scores but no account is listed with only userid and score.
            JsonObject info = user != null ? Basic(user) : new JsonObject { ["userid"] = b.userid };
            info["score"] = b.score;
            rank.Add(info);
        }
        // The place is counted over the whole sorted list, so the 60th player gets 60 while rank
        // holds only the top 50.
        int self = me == null ? -1 : best.FindIndex(b => b.userid == Str(me["userid"]));
        return new JsonObject { ["rank"] = rank, ["self"] = self < 0 ? -1 : self + 1 };
    }
}

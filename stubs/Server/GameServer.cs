// Stands in for the game's server: a small HTTP server on 127.0.0.1 answering the game's API calls
// from the data files in data/ and the players' state it keeps in a JSON file. It checks no signature.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServerStandIn
{
    /// <summary>
    /// All state is static: one listener, one players' document and one data folder per process.
    /// Each request runs on a thread-pool thread but is served inside the sync lock, so calls take
    /// effect one at a time, and the users and user routes write the state back to stateFile after
    /// each call.
    /// </summary>
    public static class GameServer
    {
        /// <summary>
        /// When set (e.g. "maintenance", "forceUpdate", "blocked"), every API call answers 203 with
        /// this client callback, as the real server does when it turns players away.
        /// </summary>
        public static string ErrorCallback;

        /// <summary>
        /// Each Start replaces it; Stop closes it and sets it to null.
        /// </summary>
        static HttpListener listener;
        static string dataDir;
        static string stateFile;
        /// <summary>
        /// The players' document: nextId, one counter shared by the ids of players, decks, game
        /// settings and user data, and players, an object keyed by the player id as text.
        /// </summary>
        static JsonObject state;
        static readonly object sync = new object();
        const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Leaves non-ASCII and HTML-sensitive characters unescaped in the answers.
        /// </summary>
        static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// Server [port] [dataDir] [stateFile]: serves until killed.
        /// </summary>
        public static void Main(string[] args)
        {
            // A port that is not a number throws before anything starts; the data folder and the
            // state file default to paths beside the executable.
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            Start(port, args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"),
                args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "server_state.json"));
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/");
            // The listening thread is a background thread that would end with the process, so the
            // main thread sleeps forever to keep serving.
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(int port, string _dataDir, string _stateFile)
        {
            dataDir = _dataDir;
            stateFile = _stateFile;
            // With no state file the players' document starts empty and ids start at 1; an
            // existing file is read whole, and a malformed one throws here.
            state = File.Exists(stateFile) ? JsonNode.Parse(File.ReadAllText(stateFile)).AsObject()
                : new JsonObject { ["nextId"] = 1, ["players"] = new JsonObject() };
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The loop keeps its own listener reference, so after Stop and a new Start the old
            // thread ends on its closed listener instead of sharing the new one.
            HttpListener current = listener;
            new Thread(() => Listen(current)) { IsBackground = true }.Start();
        }

        public static void Stop()
        {
            // Closing makes the blocked GetContext in Listen throw, which ends that thread; Stop
            // needs a prior Start, since the field is null otherwise.
            listener.Close();
            listener = null;
        }

        static void Listen(HttpListener current)
        {
            while (current.IsListening)
            {
                HttpListenerContext context;
                // GetContext blocks until a request arrives; the exception it throws once the
                // listener is closed is the loop's only way out besides IsListening turning false.
                try { context = current.GetContext(); }
                catch (Exception) { return; }
                // Handing each request to the thread pool lets the loop accept the next one at
                // once.
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        static void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            // The body is read before taking the lock, so a slow upload does not hold up other
            // requests.
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            int code = 200;
            byte[] answer;
            lock (sync)
            {
                try
                {
                    // Paths under /bundles/ are answered with a data file's raw bytes; these are
                    // the addresses Resources gives out.
                    if (request.Url.AbsolutePath.StartsWith("/bundles/"))
                    {
                        answer = File.ReadAllBytes(Path.Combine(dataDir, request.Url.AbsolutePath.Substring(1)));
                    }
                    else
                    {
                        // code starts at 200 and is changed by reference only for refusals.
                        JsonNode result = Api(request, body, ref code);
                        // Quotes inside strings stay \" (not \u0022), as the game's parsers expect.
                        answer = Encoding.UTF8.GetBytes(result.ToJsonString(Relaxed));
                    }
                }
                catch (Exception e)
                {
                    // Unknown routes and missing data files or folders, thrown as one of these
                    // three types, answer 404; anything else, such as reading a field that is
                    // missing, answers 500. Both carry the Error body with the exception's
                    // message.
                    code = e is FileNotFoundException || e is DirectoryNotFoundException || e is KeyNotFoundException ? 404 : 500;
                    answer = Encoding.UTF8.GetBytes(Error(code, e.Message, "").ToJsonString(Relaxed));
                }
            }
            // Every request is logged with its final status, including failed ones.
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + code);
            try
            {
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                // Close sends the response and frees the connection.
                context.Response.Close();
            }
            catch (Exception e)
            {
                // The listener has already answered (e.g. 411 to a body without a length) or the
                // client is gone.
                Console.WriteLine("  not answered: " + e.Message);
            }
        }

        // ---- Routing ----

        /// <summary>
        /// /api/{table} serves a static table file; /api/users the players' list; /api/eula the
        /// legal documents; /api/resources the asset-bundle list; /api/user/... the signed-in
        /// player's state, which is saved after each call.
        /// </summary>
        static JsonNode Api(HttpListenerRequest request, string body, ref int code)
        {
            // Example: /api/user/decks/12 splits into api, user, decks, 12; once api is dropped,
            // p[0] is the route, p[1] the resource and p[2] an id.
            string[] p = request.Url.AbsolutePath.Trim('/').Split('/');
            if (p[0] != "api" || p.Length < 2)
            {
                throw new KeyNotFoundException(request.Url.AbsolutePath);
            }
            p = p.Skip(1).ToArray();
            string method = request.HttpMethod;
            // The body is parsed before any route is chosen, so a malformed body answers 500 even
            // on routes that ignore it.
            JsonNode input = body.Length > 0 ? JsonNode.Parse(body) : null;
            // This check comes before every route, so tables, users and the player's calls are all
            // turned away, while bundle downloads, which never reach Api, are still served.
            if (ErrorCallback != null)
            {
                code = 203;
                return Error(500, "The server is not available: " + ErrorCallback, ErrorCallback);
            }
            if (p[0] == "eula")
            {
                return Table("eula");
            }
            if (p[0] == "users")
            {
                // Saving follows because POST and PUT change the players; a GET writes the
                // unchanged state.
                JsonNode users = Users(method, p, request.QueryString["facebookToken"], input);
                Save();
                return users;
            }
            if (p[0] == "resources")
            {
                // The bundle list reads only files, so nothing is saved.
                return Resources(request, p);
            }
            if (p[0] != "user")
            {
                // Any other first segment names a table file, so /api/cards answers
                // data/cards.json as it is, whatever the method; an unknown name answers 404.
                return Table(p[0]);
            }
            // Only the digits of the header's User="..." part are read: User="42" selects
            // players["42"].
            Match match = Regex.Match(request.Headers["X-authorization"] ?? "", "User=\"(\\d+)\"");
            // An id not among players indexes to null, which the cast passes through, so it
            // reaches the userNotFound answer below.
            JsonObject player = match.Success ? (JsonObject)state["players"][match.Groups[1].Value] : null;
            if (player == null)
            {
                code = 203;
                // The error code here is 300, not below it as in Refuse.
                return Error(300, "Unknown player", "userNotFound");
            }
            // The call is the method and the resource, such as "PUT decks"; /api/user needs that
            // resource segment, and without it p[1] is out of range and the request answers 500.
            JsonNode result = UserApi(player, method + " " + p[1], p, input, ref code);
            Save();
            return result;
        }

        /// <summary>
        /// POST registers a player (with a facebookToken, linked to it), GET finds the players
        /// linked to a facebookToken, PUT users/{id} links one.
        /// </summary>
        static JsonNode Users(string method, string[] p, string facebookToken, JsonNode input)
        {
            JsonObject players = (JsonObject)state["players"];
            if (method == "GET")
            {
                // A null facebookToken matches no player, so a GET without the query answers an
                // empty list.
                return new JsonArray(players.Select(x => x.Value)
                    .Where(x => facebookToken != null && (string)x["facebookToken"] == facebookToken)
                    .Select(x => (JsonNode)Credentials(x)).ToArray());
            }
            if (method == "PUT")
            {
                // The stored token is overwritten, so a player is linked to one token at most; the
                // answer is an empty object.
                players[p[1]]["facebookToken"] = (string)input["facebookToken"];
                return new JsonObject();
            }
            // Any method other than GET and PUT registers a player. The id counter is shared with
            // decks and settings, so player ids are not consecutive.
            int id = NextId();
            JsonObject player = new JsonObject
            {
                ["id"] = id,
                ["username"] = "",
                ["password"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)),
                ["facebookToken"] = input != null ? (string)input["facebookToken"] : null,
                ["initialized"] = false
            };
            // Players are keyed by the id as text, the form Api reads from the header.
            players[id.ToString()] = player;
            JsonObject answer = Credentials(player);
            // The credentials appear twice, at the top and under userPI; each is a new object
            // because a JsonNode can belong to only one parent.
            answer["userPI"] = Credentials(player);
            return answer;
        }

        static JsonObject Credentials(JsonNode player)
        {
            // facebookId is answered from the stored facebookToken, null for a player without one.
            return new JsonObject { ["id"] = (int)player["id"], ["username"] = (string)player["username"],
                ["password"] = (string)player["password"], ["facebookId"] = (string)player["facebookToken"] };
        }

        /// <summary>
        /// The list of the asked bundle groups (the query's "{group}={hash}" pairs), each with the
        /// files of data/bundles/{GROUP}/, their MD5 and the address they are served from.
        /// </summary>
        static JsonNode Resources(HttpListenerRequest request, string[] p)
        {
            JsonArray resources = new JsonArray();
            foreach (string key in request.QueryString.AllKeys)
            {
                // Each query key is a group type number, and a key that is not a number answers
                // 500; the value sent with it is not read.
                int type = int.Parse(key);
                string group = GroupName(type);
                string dir = Path.Combine(dataDir, "bundles", group);
                JsonArray assets = new JsonArray();
                string hashes = "";
                // Ordinal sorting makes the joined hashes, and so assets_hash, come out the same
                // on every machine; a missing folder gives a group with no assets.
                foreach (string file in (Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0]).OrderBy(x => x, StringComparer.Ordinal))
                {
                    // The same MD5 of the file content is given as both hash and data_hash.
                    string hash = Md5(File.ReadAllBytes(file));
                    hashes += hash;
                    assets.Add(new JsonObject { ["name"] = Path.GetFileName(file), ["hash"] = hash, ["data_hash"] = hash,
                        ["size"] = new FileInfo(file).Length, ["loc"] = 0 });
                }
                // The address uses the host and port the client called, so downloads come back to
                // this server's /bundles/ route. assets_hash is "0" for an empty group, else the
                // MD5 of the file hashes joined in name order.
                resources.Add(new JsonObject { ["type"] = type, ["address"] = "http://" + request.Url.Authority + "/bundles/" + group,
                    ["assets_hash"] = assets.Count == 0 ? "0" : Md5(Encoding.UTF8.GetBytes(hashes)), ["assets"] = assets });
            }
            return new JsonObject { ["resources"] = resources };
        }

        static string GroupName(int type)
        {
            // Types are single bits, and the index is the bit's position: 1 gives MANDATORY, 2
            // ON_DEMAND_MENUS, 64 ON_DEMAND_UNIT. Other values go by their highest bit (3 reads as
            // 2), and a bit past the table throws.
            string[] names = { "MANDATORY", "ON_DEMAND_MENUS", "ON_DEMAND_NEUTRALS", "ON_DEMAND_AGENCY", "ON_DEMAND_CHURCH",
                "ON_DEMAND_THE_CULT", "ON_DEMAND_UNIT", "", "", "IGNORED_GENERIC" };
            return names[(int)Math.Log2(type)];
        }

        static string Md5(byte[] data)
        {
            // 32 lowercase hex characters.
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }

        // ---- The signed-in player ----

        static JsonNode UserApi(JsonObject player, string call, string[] p, JsonNode input, ref int code)
        {
            // The id segment, 12 in decks/12; null when the path ends at the resource.
            string id = p.Length > 2 ? p[2] : null;
            // The inventory is null until POST initialize has run, and most calls below read from
            // it.
            JsonObject inventory = (JsonObject)player["inventory"];
            switch (call)
            {
                case "POST initialize":
                    // Initialization runs once per player; repeating the call changes nothing and
                    // answers the same empty object.
                    if (!(bool)player["initialized"])
                    {
                        Initialize(player);
                    }
                    return new JsonObject();
                // A document is returned while the version the player accepted for its provider
                // differs from the table's; with nothing accepted yet, ?. gives null and every
                // document is returned.
                case "GET eula":
                    // The documents not yet accepted at their version.
                    return new JsonArray(Table("eula").Where(x => (string)player["eula"]?[(string)x["provider"]] != (string)x["version"])
                        .Select(Clone).ToArray());
                case "POST eula":
                    // The body is stored as sent; GET eula reads it as an object mapping each
                    // provider to a version.
                    player["eula"] = Clone(input);
                    return new JsonObject();
                case "POST info":
                    player["info"] = Clone(input);
                    return new JsonObject();
                case "GET profile":
                    return new JsonObject { ["link"] = "https://account.example/profile/" + player["id"] };
                case "GET inventory":
                    // The answer is a copy of the inventory with the decks added, so the stored
                    // inventory keeps no decks field.
                    JsonObject answer = (JsonObject)Clone(inventory);
                    answer["decks"] = Clone(player["decks"]);
                    return answer;
                case "GET data":
                    // Answered as a list of zero or one item.
                    return player["userData"] == null ? new JsonArray() : new JsonArray(Clone(player["userData"]));
                case "POST data":
                case "PUT data":
                    // The first write creates userData with a fresh id and no incentives; every
                    // write then sets only defaultDeck, ignoring the rest of the body.
                    if (player["userData"] == null)
                    {
                        player["userData"] = new JsonObject { ["id"] = NextId(), ["battleIncentiveCount"] = 0,
                            ["availableBattleIncentives"] = new JsonArray() };
                    }
                    player["userData"]["defaultDeck"] = (int)input["defaultDeck"];
                    return Clone(player["userData"]);
                case "GET decks":
                    return Clone(player["decks"]);
                case "POST decks":
                case "PUT decks":
                    JsonArray decks = (JsonArray)player["decks"];
                    JsonObject deck = (JsonObject)Clone(input);
                    // The deck id comes from the path when given, else from the counter; an
                    // existing deck with that id is replaced, so each id appears once. When none
                    // matches, Remove removes nothing.
                    deck["id"] = id != null ? int.Parse(id) : NextId();
                    decks.Remove(decks.FirstOrDefault(x => (int)x["id"] == (int)deck["id"]));
                    decks.Add(deck);
                    return new JsonObject { ["id"] = (int)deck["id"] };
                case "GET game_settings":
                    return Clone(player["gameSettings"]);
                case "POST game_settings":
                case "PUT game_settings":
                    JsonArray settings = (JsonArray)player["gameSettings"];
                    JsonObject setting = (JsonObject)Clone(input);
                    // With a path id, the id inside the body is kept as sent rather than the
                    // path's.
                    if (id == null)
                    {
                        setting["id"] = NextId();
                    }
                    settings.Remove(settings.FirstOrDefault(x => (int)x["id"] == (int)setting["id"]));
                    settings.Add(setting);
                    return Clone(setting);
                case "GET energy":
                    // Energy is not stored as a count, only as the time the bar will be full,
                    // answered here as timeToFill.
                    return new JsonArray(new JsonObject { ["id"] = (int)player["id"], ["timeToFill"] = (string)player["energyFullAt"],
                        ["unlimitedUntil"] = "" });
                case "PUT energy":
                    // energy/refill: the refill cost buys a full bar.
                    JsonObject cost = new JsonObject { ["type"] = GameSetting("energy_refill_type", 1),
                        ["referenceId"] = GameSetting("energy_refill_id", 8), ["count"] = GameSetting("energy_refill_count", 1) };
                    // Pay takes nothing when the player lacks the cost; on payment the bar is full
                    // from now on.
                    if (!Pay(inventory, cost))
                    {
                        return Refuse(ref code, "notEnoughCurrency");
                    }
                    player["energyFullAt"] = Date(DateTime.UtcNow);
                    return new JsonObject();
                case "PUT battles":
                    // p[3] is the action, as in battles/5/start: start spends energy, and any
                    // other action ends the battle. A path without it answers 500.
                    return Battle(player, int.Parse(id), p[3] == "start", input, ref code);
                case "PUT battle_statistics":
                    // Each statistic's value arrives as text; AdvanceQuests matches it or adds it
                    // as a number.
                    foreach (JsonNode stat in (JsonArray)input["stats"])
                    {
                        AdvanceQuests(player, (string)stat["name"], (string)stat["value"]);
                    }
                    return new JsonObject();
                case "GET scenarios":
                    return Progress(player);
                case "GET quests":
                    return Quests(player);
                case "PUT quests":
                    // A mission id found in no quest makes First throw, answering 500.
                    JsonNode mission = Table("quests").SelectMany(x => (JsonArray)x["missions"]).First(x => (int)x["id"] == int.Parse(id));
                    JsonObject quest = Quest(player, int.Parse(id));
                    // A mission pays once: when it is not yet claimed and its progress has reached
                    // the target; otherwise claim is false and nothing is given.
                    bool claim = !(bool)quest["claimed"] && (int)quest["progress"] >= (int)mission["target"];
                    if (claim)
                    {
                        quest["claimed"] = true;
                        Give(player, (JsonArray)mission["rewards"]);
                    }
                    return new JsonObject { ["claim"] = claim };
                case "GET daily_login":
                    return DailyLogin(player);
                case "PUT daily_login":
                    JsonObject daily = DailyLogin(player);
                    // Today's day already claimed: the answer is claim false, with no rewards.
                    if ((bool)daily["claim"])
                    {
                        return new JsonObject { ["claim"] = false };
                    }
                    // The reward is the set's item whose day equals currentDay, the third day's
                    // after two days were claimed.
                    JsonNode day = ((JsonArray)Find("daily_login", "id", (int)daily["dailySetId"])["items"])
                        .First(x => (int)x["day"] == (int)daily["currentDay"]);
                    Give(player, (JsonArray)day["rewards"]);
                    // The day reached and today's date at midnight are kept; DailyLogin compares
                    // that date with today's.
                    player["dailyLoginDays"] = (int)daily["currentDay"];
                    player["dailyLoginLast"] = Date(DateTime.UtcNow.Date);
                    return new JsonObject { ["claim"] = true };
                case "GET gifts":
                    // The gifts whose id the player has not opened yet.
                    return new JsonArray(Table("gifts").Where(x => !((JsonArray)player["giftsOpened"]).Any(g => (int)g == (int)x["id"]))
                        .Select(Clone).ToArray());
                case "PUT gifts":
                    // The id is recorded without checking whether it was already opened; only the
                    // gift's referenceId is answered, and nothing is given here.
                    JsonNode gift = Find("gifts", "id", int.Parse(id));
                    ((JsonArray)player["giftsOpened"]).Add(int.Parse(id));
                    return new JsonObject { ["referenceId"] = (int)gift["referenceId"] };
                case "PUT gacha_boxes":
                    // Opening through this call costs nothing; the rewards land in the player's
                    // state and are answered.
                    return Open(player, int.Parse(id));
                case "GET incentives":
                    // The incentive whose id equals the path id; with no userData, or no such
                    // incentive, the chain gives null and the call is refused.
                    JsonNode incentive = ((JsonArray)player["userData"]?["availableBattleIncentives"])?.FirstOrDefault(x => (int)x["id"] == int.Parse(id));
                    if (incentive == null || (int)incentive["count"] <= 0)
                    {
                        return Refuse(ref code, "noIncentive");
                    }
                    // One is taken from the incentive and from the total count, then the box with
                    // the same id is opened.
                    incentive["count"] = (int)incentive["count"] - 1;
                    player["userData"]["battleIncentiveCount"] = (int)player["userData"]["battleIncentiveCount"] - 1;
                    return Open(player, int.Parse(id));
                case "GET shop":
                    // An offer on sale for a time (remaining, in seconds from the player's start) is
                    // answered with the time left, and no more once it has run out.
                    JsonArray shop = new JsonArray();
                    foreach (JsonNode o in Table("shop"))
                    {
                        // A remaining of 0 or less means no time limit, and the offer is answered
                        // as it is.
                        if ((int)o["remaining"] > 0)
                        {
                            // Example: remaining 3600 for a player who started 1000 seconds ago
                            // leaves 2600. A player without startedAt counts from now. The table
                            // is read fresh on every call, so setting remaining changes only this
                            // answer.
                            int left = (int)o["remaining"] - (int)(DateTime.UtcNow - ParseDate(player["startedAt"] ?? Date(DateTime.UtcNow))).TotalSeconds;
                            if (left <= 0)
                            {
                                continue;
                            }
                            o["remaining"] = left;
                        }
                        shop.Add(Clone(o));
                    }
                    return shop;
                case "PUT shop":
                    // Sells an offer priced in game currency (priceType 2) for its price, answering the
                    // inventory after the sale; store offers are bought through the store.
                    JsonNode offer = Find("shop", "id", int.Parse(id));
                    // An offer with a priceType other than 2 gets the same notEnoughCurrency
                    // refusal as a player who cannot pay.
                    if ((int)offer["priceType"] != 2 || !Pay(inventory, offer["price"]))
                    {
                        return Refuse(ref code, "notEnoughCurrency");
                    }
                    Give(player, (JsonArray)offer["rewards"]);
                    // Jumping to GET inventory answers the inventory, with the decks, after the
                    // sale.
                    goto case "GET inventory";
                case "GET daily_deals":
                    JsonArray deals = Table("daily_deals");
                    foreach (JsonNode d in deals)
                    {
                        // The claimed flags are set on a fresh read of the table, so they belong
                        // to this player's answer only.
                        d["claimed"] = ((JsonArray)player["dealsClaimed"]).Any(x => (int)x == (int)d["dealId"]);
                    }
                    return deals;
                case "PUT daily_deals":
                    JsonNode deal = Find("daily_deals", "dealId", int.Parse(id));
                    // A deal sells once per player: if it is already claimed, or the player cannot
                    // pay, the answer is dealNotAvailable. Pay runs only when the deal is
                    // unclaimed, so nothing is taken on refusal.
                    if (((JsonArray)player["dealsClaimed"]).Any(x => (int)x == (int)deal["dealId"]) || !Pay(inventory, deal["costs"]))
                    {
                        return Refuse(ref code, "dealNotAvailable");
                    }
                    ((JsonArray)player["dealsClaimed"]).Add((int)deal["dealId"]);
                    // reward is a single object; Give needs a list, and the clone is needed
                    // because the node already belongs to the deal.
                    Give(player, new JsonArray(Clone(deal["reward"])));
                    deal["claimed"] = true;
                    return deal;
                case "PUT cards":
                    return UpgradeCard(player, int.Parse(id), ref code);
            }
            // Any other pair of method and resource answers 404 through Serve.
            throw new KeyNotFoundException(call);
        }

        /// <summary>
        /// A refusal the game handles itself: a 203 whose code is below 300 opens no popup.
        /// </summary>
        static JsonNode Refuse(ref int code, string message)
        {
            code = 203;
            return Error(100, message, "");
        }

        /// <summary>
        /// The starting inventory and decks of data/new_player.json, a full energy bar.
        /// </summary>
        static void Initialize(JsonObject player)
        {
            // new_player.json must hold the inventory fields read later (the currencies, cards and
            // abilities lists, xp and level) plus decks, a list of static deck ids.
            JsonObject start = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "new_player.json")));
            JsonArray decks = new JsonArray();
            foreach (JsonNode deckId in (JsonArray)start["decks"])
            {
                // Each starting deck is a copy of the static deck with a fresh id, so a player's
                // decks never share an id with the table or with each other.
                JsonObject deck = (JsonObject)Clone(Find("decks", "id", (int)deckId));
                deck["id"] = NextId();
                decks.Add(deck);
            }
            // Once decks is removed, the rest of the file becomes the inventory as it is.
            start.Remove("decks");
            player["inventory"] = start;
            player["decks"] = decks;
            player["gameSettings"] = new JsonArray();
            // userData stays null until the first POST or PUT data.
            player["userData"] = null;
            player["wonBattles"] = new JsonArray();
            player["quests"] = new JsonObject();
            player["giftsOpened"] = new JsonArray();
            player["dealsClaimed"] = new JsonArray();
            player["boxesOpened"] = 0;
            player["battles"] = 0;
            player["dailyLoginDays"] = 0;
            player["dailyLoginLast"] = "";
            // Both dates are now: a new player starts with a full energy bar, and the shop's timed
            // offers count from this moment.
            player["energyFullAt"] = Date(DateTime.UtcNow);
            player["startedAt"] = Date(DateTime.UtcNow);
            player["initialized"] = true;
        }

        // ---- Inventory ----

        static void Add(JsonObject inventory, string list, int id, int count)
        {
            JsonArray amounts = (JsonArray)inventory[list];
            JsonNode amount = amounts.FirstOrDefault(x => (int)x["id"] == id);
            if (amount == null)
            {
                // Adds count, negative to take, to the entry for id, creating the entry at 0; an
                // entry that drops to 0 or below is removed, so the lists hold only positive
                // counts. Example: 3 copies and count -3 remove the entry.
                amounts.Add(amount = new JsonObject { ["id"] = id, ["count"] = 0 });
            }
            amount["count"] = (int)amount["count"] + count;
            if ((int)amount["count"] <= 0)
            {
                amounts.Remove(amount);
            }
        }

        static int Amount(JsonObject inventory, string list, int id)
        {
            JsonNode amount = ((JsonArray)inventory[list]).FirstOrDefault(x => (int)x["id"] == id);
            // An id with no entry counts as 0.
            return amount != null ? (int)amount["count"] : 0;
        }

        /// <summary>
        /// Where a reward of each ServerRewardType goes: (list, id) in the inventory.
        /// </summary>
        static string ListFor(JsonNode reward, out int id)
        {
            // Types 15 and 16 ignore referenceId and use the item id from game_settings (defaults
            // 5 and 8); an unlisted type gives null.
            id = (int)reward["referenceId"];
            switch ((int)reward["type"])
            {
                case 1: return "currencies";
                case 15: id = GameSetting("hard_currency_item_server_id", 5); return "currencies";
                case 16: id = GameSetting("diamond_currency_item_server_id", 8); return "currencies";
                case 2: return "cards";
                case 3:
                case 8: return "abilities";
            }
            return null;
        }

        /// <summary>
        /// Takes a cost from the inventory; false, taking nothing, when the player lacks it. A cost
        /// of type Unknown (-1) is free.
        /// </summary>
        static bool Pay(JsonObject inventory, JsonNode cost)
        {
            // A null cost is free as well.
            if (cost == null || (int)cost["type"] == -1)
            {
                return true;
            }
            int id;
            string list = ListFor(cost, out id);
            // A cost whose type has no inventory list can never be paid.
            if (list == null || Amount(inventory, list, id) < (int)cost["count"])
            {
                return false;
            }
            // The amount is taken only after the check, so a refusal changes nothing.
            Add(inventory, list, id, -(int)cost["count"]);
            return true;
        }

        /// <summary>
        /// Currencies, cards, abilities, XP, decks (a copy of the static deck) and energy points
        /// land in the player's state; boxes are opened by their own call.
        /// </summary>
        static void Give(JsonObject player, JsonArray rewards)
        {
            JsonObject inventory = (JsonObject)player["inventory"];
            foreach (JsonNode reward in rewards)
            {
                int id;
                string list = ListFor(reward, out id);
                if (list != null)
                {
                    // Types with an inventory list are counted here; 7, 6 and 17 have none and are
                    // handled by the switch below, so each reward is applied once. Any other type
                    // is skipped.
                    Add(inventory, list, id, (int)reward["count"]);
                }
                switch ((int)reward["type"])
                {
                    case 7:
                        // XP only adds up here; level-ups are worked out in Battle.
                        inventory["xp"] = (int)inventory["xp"] + (int)reward["count"];
                        break;
                    case 6:
                        // The referenceId names a static deck; the player gets a copy with a fresh
                        // id.
                        JsonObject deck = (JsonObject)Clone(Find("decks", "id", id));
                        deck["id"] = NextId();
                        ((JsonArray)player["decks"]).Add(deck);
                        break;
                    case 17:
                        // Each energy point moves the full time earlier by energy_point_time
                        // seconds, and a time in the past is clamped to now, a full bar. Example:
                        // full in 600 s, 5 points at 60 s make it full in 300 s.
                        DateTime fullAt = ParseDate(player["energyFullAt"]).AddSeconds(-(int)reward["count"] * GameSetting("energy_point_time", 60));
                        player["energyFullAt"] = Date(fullAt < DateTime.UtcNow ? DateTime.UtcNow : fullAt);
                        break;
                }
            }
        }

        /// <summary>
        /// A box's rewards: totalCards picks among its card definitions, by a generator seeded with
        /// the player and the boxes opened, so a run repeats, and beside them its currencies.
        /// </summary>
        static JsonArray Open(JsonObject player, int boxId)
        {
            JsonNode box = Find("gacha_boxes", "id", boxId);
            // Definitions with refType 1 are currencies, all of them given; the others are the
            // cards to pick from.
            JsonNode[] definitions = Table("gacha_box_definitions").Where(x => (int)x["gachaBoxId"] == boxId).ToArray();
            JsonNode[] cards = definitions.Where(x => (int)x["refType"] != 1).ToArray();
            // The seed depends on the player and on how many boxes they have opened, so a player's
            // nth box always gives the same cards: player 2's first box uses seed 15838.
            Random random = new Random((int)player["id"] * 7919 + (int)player["boxesOpened"]);
            // The counter grows before the rewards are given, so the next box gets another seed.
            player["boxesOpened"] = (int)player["boxesOpened"] + 1;
            JsonArray rewards = new JsonArray();
            // The picks are made with replacement, so a card can come more than once; a box
            // without card definitions gives no picks whatever its totalCards.
            JsonNode[] picks = Enumerable.Range(0, cards.Length > 0 ? (int)box["totalCards"] : 0).Select(i => cards[random.Next(cards.Length)]).ToArray();
            // Each currency definition follows the picks once, at its refCount.
            foreach (JsonNode definition in picks.Concat(definitions.Except(cards)))
            {
                // Reward type 1 for currencies and 2 for cards, the types Give files under
                // currencies and cards.
                rewards.Add(new JsonObject { ["type"] = (int)definition["refType"] == 1 ? 1 : 2,
                    ["referenceId"] = (int)definition["refId"], ["count"] = (int)definition["refCount"] });
            }
            Give(player, rewards);
            return rewards;
        }

        /// <summary>
        /// Turns every copy of the card into the next level's card, for the default cost of its
        /// level and rarity (cardAmount copies needed, referenceAmount paid).
        /// </summary>
        static JsonNode UpgradeCard(JsonObject player, int cardId, ref int code)
        {
            JsonObject inventory = (JsonObject)player["inventory"];
            JsonArray cards = Table("cards");
            // An unknown card id makes First throw, answering 500.
            JsonNode card = cards.First(x => (int)x["id"] == cardId);
            // The base id is baseCardId when it is positive, else the card's own id, so every
            // level of one card shares it; the next level is the card with the same base at level
            // + 1.
            Func<JsonNode, int> baseId = x => (int?)x["baseCardId"] > 0 ? (int)x["baseCardId"] : (int)x["id"];
            JsonNode next = cards.FirstOrDefault(x => baseId(x) == baseId(card) && (int)x["level"] == (int)card["level"] + 1);
            JsonNode cost = Table("cards_upgrade_default_cost").FirstOrDefault(x => (int)x["level"] == (int)card["level"] && (int)x["rarity"] == (int)card["rarity"]);
            int count = Amount(inventory, "cards", cardId);
            // The upgrade is refused, taking nothing, when there is no next level, no cost row,
            // fewer copies than cardAmount, or a currency the player cannot pay; Pay comes last,
            // so it takes only once the other checks have passed.
            if (next == null || cost == null || count < (int)cost["cardAmount"] || !Pay(inventory, new JsonObject {
                ["type"] = (int)cost["referenceType"], ["referenceId"] = (int)cost["referenceId"], ["count"] = (int)cost["referenceAmount"] }))
            {
                return Refuse(ref code, "cannotUpgrade");
            }
            // Every copy moves, not just cardAmount: 5 copies with cardAmount 3 become 5 copies of
            // the next level.
            Add(inventory, "cards", cardId, -count);
            Add(inventory, "cards", (int)next["id"], count);
            return new JsonObject();
        }

        // ---- Battles, progress, quests, daily login ----

        /// <summary>
        /// Start spends the battle's energy (a phone call's battle is picked here); end marks a win
        /// and grants the battle's rewards, with the level-ups the XP brings.
        /// </summary>
        static JsonNode Battle(JsonObject player, int battleId, bool start, JsonNode input, ref int code)
        {
            JsonNode battle = Find("scenario_battles", "id", battleId);
            int pointTime = GameSetting("energy_point_time", 60);
            DateTime fullAt = ParseDate(player["energyFullAt"]);
            // A full time in the past means a full bar, so counting starts from now.
            if (fullAt < DateTime.UtcNow)
            {
                fullAt = DateTime.UtcNow;
            }
            JsonObject answer = new JsonObject();
            if (start)
            {
                // Points missing from a full bar, rounded up: 150 s to full at 60 s a point gives
                // 3.
                int missing = (int)Math.Ceiling((fullAt - DateTime.UtcNow).TotalSeconds / pointTime);
                // Refused when the points in the bar, energy_max_points minus the missing ones,
                // are fewer than the battle's cost.
                if (GameSetting("energy_max_points", 200) - missing < (int)battle["energyCost"])
                {
                    return Refuse(ref code, "notEnoughEnergy");
                }
                // Spending moves the full time later by the cost times the point time.
                player["energyFullAt"] = Date(fullAt.AddSeconds((int)battle["energyCost"] * pointTime));
                player["battles"] = (int)player["battles"] + 1;
                // The player id times 100000 plus the player's battle count: player 7's third
                // battle gives 700003.
                answer["missionUniqueId"] = (int)player["id"] * 100000 + (int)player["battles"];
                if ((string)Find("scenarios", "id", (int)battle["scenarioId"])["type"] == "phonecall")
                {
                    JsonNode[] calls = Table("scenario_battles").Where(x => (int)x["scenarioId"] == (int)battle["scenarioId"]).ToArray();
                    // The generator is seeded with the battle count, so a given count always picks
                    // the same battle of the phone-call scenario.
                    answer["scenarioBattle"] = (int)calls[new Random((int)player["battles"]).Next(calls.Length)]["id"];
                    answer["startDate"] = Date(DateTime.UtcNow);
                }
            }
            else
            {
                JsonObject inventory = (JsonObject)player["inventory"];
                JsonArray levelUps = new JsonArray();
                JsonArray rewards = new JsonArray();
                // Only a Win records the battle and gives its rewards, on every win, not only the
                // first; any other exitState answers empty rewards, and the energy stays spent.
                if ((string)input["exitState"] == "Win")
                {
                    if (!((JsonArray)player["wonBattles"]).Any(x => (int)x == battleId))
                    {
                        ((JsonArray)player["wonBattles"]).Add(battleId);
                    }
                    rewards = (JsonArray)Clone(battle["rewards"]);
                    Give(player, rewards);
                    JsonNode level;
                    // Levels rise one at a time while a next xp_levels row exists and the total XP
                    // reaches it, so one battle can give several levels, and a level's rewards may
                    // add XP toward the next. Example: level 1 with 250 XP, level 2 at 100 and
                    // level 3 at 200, gives levels 2 and 3.
                    while ((level = Find("xp_levels", "level", (int)inventory["level"] + 1)) != null && (int)inventory["xp"] >= (int)level["xp"])
                    {
                        // A level without rewards gives an empty list.
                        JsonArray levelRewards = (JsonArray)Clone(level["rewards"] ?? new JsonArray());
                        Give(player, levelRewards);
                        inventory["level"] = (int)level["level"];
                        levelUps.Add(new JsonObject { ["level"] = (int)level["level"], ["rewards"] = levelRewards });
                    }
                }
                answer["battleReward"] = rewards;
                answer["isLevelUp"] = levelUps.Count > 0;
                answer["levelUpReward"] = levelUps;
            }
            // Both start and end answer the time the bar will be full.
            answer["remainingEnergy"] = (string)player["energyFullAt"];
            return answer;
        }

        /// <summary>
        /// Each scenario with its battles: won ones finished, the first not won available (all of
        /// a phone-call scenario), the rest unavailable.
        /// </summary>
        static JsonNode Progress(JsonObject player)
        {
            JsonArray answer = new JsonArray();
            foreach (JsonNode scenario in Table("scenarios"))
            {
                JsonArray battles = new JsonArray();
                // open makes a battle available: true for the first; afterwards only when the
                // battle before it was won, and always in a phone-call scenario.
                bool open = true;
                foreach (JsonNode battle in Table("scenario_battles").Where(x => (int)x["scenarioId"] == (int)scenario["id"]))
                {
                    bool won = ((JsonArray)player["wonBattles"]).Any(x => (int)x == (int)battle["id"]);
                    battles.Add(new JsonObject { ["id"] = (int)battle["id"], ["status"] = won ? 3 : open ? 1 : 0, ["isWin"] = won ? 1 : 0,
                        ["scenarioBattle"] = new JsonObject { ["id"] = (int)battle["id"] } });
                    open = won || (string)scenario["type"] == "phonecall";
                }
                // A scenario has status 3 when all its battles do, else 1; a scenario without
                // battles gets 3, since All on an empty list is true.
                answer.Add(new JsonObject { ["id"] = (int)scenario["id"], ["status"] = battles.All(x => (int)x["status"] == 3) ? 3 : 1,
                    ["scenario"] = new JsonObject { ["id"] = (int)scenario["id"] }, ["userBattles"] = battles });
            }
            return answer;
        }

        static JsonObject Quest(JsonObject player, int missionId)
        {
            JsonObject quests = (JsonObject)player["quests"];
            // A mission's progress is created the first time it is read, so even a GET quests adds
            // entries, saved after the call.
            if (!quests.ContainsKey(missionId.ToString()))
            {
                quests[missionId.ToString()] = new JsonObject { ["progress"] = 0, ["claimed"] = false };
            }
            return (JsonObject)quests[missionId.ToString()];
        }

        static JsonNode Quests(JsonObject player)
        {
            JsonArray answer = new JsonArray();
            foreach (JsonNode configuration in Table("quests"))
            {
                JsonArray missions = new JsonArray();
                foreach (JsonNode mission in (JsonArray)configuration["missions"])
                {
                    JsonObject quest = Quest(player, (int)mission["id"]);
                    missions.Add(new JsonObject { ["id"] = (int)mission["id"], ["name"] = (string)mission["name"],
                        ["description"] = (string)mission["description"], ["claimed"] = (bool)quest["claimed"],
                        ["target"] = new JsonObject { ["target"] = (int)mission["target"], ["progress"] = (int)quest["progress"] },
                        ["rewards"] = Clone(mission["rewards"]) });
                }
                answer.Add(new JsonObject { ["type"] = (int)configuration["type"], ["name"] = (string)configuration["name"], ["remaining"] = 0,
                    ["displayOrder"] = (int)configuration["displayOrder"], ["missions"] = missions,
                    ["waitingForClaim"] = missions.Any(x => !(bool)x["claimed"] && (int)x["target"]["progress"] >= (int)x["target"]["target"]) });
            }
            return answer;
        }

        /// <summary>
        /// A battle statistic advances the missions counting it: by one when it equals the
        /// mission's value, else by its number.
        /// </summary>
        static void AdvanceQuests(JsonObject player, string name, string value)
        {
            foreach (JsonNode mission in Table("quests").SelectMany(x => (JsonArray)x["missions"]).Where(x => (string)x["stat"] == name))
            {
                int step;
                // A mission with a value counts matches, adding 1 when the statistic's text equals
                // it; a mission without one adds the statistic's number when it is a positive
                // integer. Example: the value "3" adds 3 to a mission with no value, and 1 to one
                // whose value is "3".
                if (mission["value"] != null ? value == (string)mission["value"] : int.TryParse(value, out step) && step > 0)
                {
                    JsonObject quest = Quest(player, (int)mission["id"]);
                    quest["progress"] = (int)quest["progress"] + (mission["value"] != null ? 1 : int.Parse(value));
                }
            }
        }

        /// <summary>
        /// The first daily set, a day a claim: claim is true once today's day is claimed; after
        /// the set's last day it starts again.
        /// </summary>
        static JsonObject DailyLogin(JsonObject player)
        {
            // Only the table's first set is ever used.
            JsonNode set = Table("daily_login")[0];
            int days = (int)player["dailyLoginDays"];
            // Today counts as claimed when the stored date equals today's date at midnight, the
            // form PUT daily_login writes.
            bool claimed = (string)player["dailyLoginLast"] == Date(DateTime.UtcNow.Date);
            // After the set's last day, an unclaimed day starts over at 1: a 7-day set with 7 days
            // claimed gives currentDay 1 the next day, while on the day of the claim it stays 7.
            if (!claimed && days >= ((JsonArray)set["items"]).Count)
            {
                days = 0;
            }
            return new JsonObject { ["dailySetId"] = (int)set["id"], ["currentDay"] = claimed ? days : days + 1, ["missedDays"] = 0,
                ["claim"] = claimed, ["claimAvailable"] = !claimed, ["debug"] = false };
        }

        // ---- Data and state ----

        static JsonArray Table(string name)
        {
            // Tables are read from disk on every call, so edits to the data files apply at once,
            // and changing a returned table never reaches the file.
            return JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, name + ".json"))).AsArray();
        }

        static JsonNode Find(string table, string field, int value)
        {
            // The first row whose field equals value, or null when none does.
            return Table(table).FirstOrDefault(x => (int)x[field] == value);
        }

        static int NextId()
        {
            // One counter for every id this code makes.
            int id = (int)state["nextId"];
            state["nextId"] = id + 1;
            return id;
        }

        static void Save()
        {
            // The whole document is rewritten each time.
            File.WriteAllText(stateFile, state.ToJsonString());
        }

        static string Date(DateTime time)
        {
            return time.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        static DateTime ParseDate(JsonNode date)
        {
            // Read with the invariant culture and marked as UTC, matching what Date writes; a
            // missing date throws.
            return DateTime.SpecifyKind(DateTime.Parse((string)date, CultureInfo.InvariantCulture), DateTimeKind.Utc);
        }

        static int GameSetting(string key, int defaultValue)
        {
            JsonNode setting = Table("game_settings").FirstOrDefault(x => (string)x["key"] == key);
            // Setting values are stored as text and parsed as int; a missing key gives the
            // default.
            return setting != null ? int.Parse((string)setting["value"]) : defaultValue;
        }

        static JsonNode Clone(JsonNode node)
        {
            // The copy is made through text because a node that already belongs to one tree cannot
            // be added to another.
            return JsonNode.Parse(node.ToJsonString());
        }

        static JsonObject Error(int code, string message, string clientCallback)
        {
            // The body of every failure and refusal; clientCallback is empty except where the
            // client is turned away or the player is unknown.
            return new JsonObject { ["code"] = code, ["message"] = message, ["clientCallback"] = clientCallback };
        }
    }
}

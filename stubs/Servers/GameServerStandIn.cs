// Stands in for the game server: a local HTTP server on 127.0.0.1 answering the client's named functions from one player's JSON file.
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Servers
{
    public sealed class GameServerStandIn : IDisposable
    {
        public const int FailedToGetSessionBySid = 101;
        private const string Prefix = "crimis-arpeggio-game_server_";
        // The refusals the client tells by their code name (arpeggio.net.protocol.Code).
        private static readonly Dictionary<string, int> Codes = new Dictionary<string, int> { { "NOT_ENOUGH_GOLD", 301 }, { "NOT_ENOUGH_DIAMOND", 302 }, { "NOT_ENOUGH_NANOMATERIAL", 303 }, { "NOT_ENOUGH_TICKET", 305 }, { "INVALID_CONDITION_MENTAL_MODEL", 203 } };
        private const int AccountTransfer = 9;
        private const int CmdAdd = 1, CmdGet = 2, CmdUpdate = 4, CmdDelete = 8, CmdModify = 16, CmdSell = 32, CmdItemStorage = 64, CmdComplete = 256, CmdChallenge = 512, CmdReward = 1024;

        private readonly object sync = new object();
        private readonly HashSet<string> sids = new HashSet<string>();
        private readonly string dataPath;
        private readonly int requestedPort;
        private HttpListener listener;
        private bool ownsWorkDir;
        private JObject data;

        /// <param name="dataPath">The player's JSON file; created with defaults if missing.</param>
        /// <param name="port">0 picks a free port.</param>
        /// <param name="sqlScriptPath">SQL script (schema + rows) for the master DB; null gives an empty DB.</param>
        public GameServerStandIn(string dataPath, int port = 0, string sqlScriptPath = null)
        {
            this.dataPath = Path.GetFullPath(dataPath);
            requestedPort = port;
            SqlScriptPath = sqlScriptPath;
            Logs = new List<JObject>();
        }

        public string SqlScriptPath { get; set; }
        /// <summary>Folder whose files are served at GET {Address}/files/{name}.</summary>
        public string FilesDir { get; set; }
        /// <summary>Folder of JSON files a new player's data starts from; set before Start.</summary>
        public string SeedDir { get; set; }
        /// <summary>Folder where arpeggio.db and arpeggio.zip are built; a temp folder (removed at Stop) if unset.</summary>
        public string WorkDir { get; set; }

        // The master DB the server built (what the client downloads), for the server's own lookups.
        private string MasterDb { get { return "Data Source=" + Path.Combine(WorkDir, "arpeggio.db") + ";Pooling=False"; } }
        public string Address { get; private set; }
        public int Port { get; private set; }
        public string DbHash { get; private set; }
        public string DbZipUrl { get { return Address + "/files/arpeggio.zip"; } }
        /// <summary>Entries received by the log function, each {sid, log_type, entry}.</summary>
        public List<JObject> Logs { get; private set; }
        /// <summary>A copy of the stored player data.</summary>
        public JObject Data { get { lock (sync) return (JObject)data.DeepClone(); } }

        public void Start()
        {
            if (listener != null) return;
            data = LoadData();
            if (string.IsNullOrEmpty(WorkDir))
            {
                WorkDir = Path.Combine(Path.GetTempPath(), "standin-gameserver-" + Guid.NewGuid().ToString("N"));
                ownsWorkDir = true;
            }
            Directory.CreateDirectory(WorkDir);
            BuildMasterDb();

            Port = requestedPort != 0 ? requestedPort : FreePort();
            Address = "http://127.0.0.1:" + Port;
            listener = new HttpListener();
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l != null) { try { l.Close(); } catch { } }
            if (ownsWorkDir && WorkDir != null)
            {
                try { Directory.Delete(WorkDir, true); } catch { }
                WorkDir = null;
                ownsWorkDir = false;
            }
        }

        public void Dispose() { Stop(); }

        /// <summary>The stored account section when sid is a live session, else null (the chat stand-in uses it).</summary>
        public JObject AccountBySid(string sid)
        {
            lock (sync)
            {
                if (sid == null || !sids.Contains(sid)) return null;
                return (data["account"] as JObject)?.DeepClone() as JObject;
            }
        }

        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private JObject LoadData()
        {
            if (File.Exists(dataPath)) return JObject.Parse(File.ReadAllText(dataPath));
            var d = JObject.Parse("{\"account\":{\"username\":null,\"nickname\":\"\",\"uid\":1001,\"social_id\":\" \"}}");
            // A new player starts from the seed sections in SeedDir (one JSON object a file, merged in name order).
            if (SeedDir != null && Directory.Exists(SeedDir))
                foreach (var file in Directory.GetFiles(SeedDir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                    d.Merge(JObject.Parse(File.ReadAllText(file)), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            var dir = Path.GetDirectoryName(dataPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(dataPath, d.ToString(Formatting.Indented));
            return d;
        }

        private void Save() { File.WriteAllText(dataPath, data.ToString(Formatting.Indented)); }

        private void BuildMasterDb()
        {
            string db = Path.Combine(WorkDir, "arpeggio.db"), zip = Path.Combine(WorkDir, "arpeggio.zip");
            if (File.Exists(db)) File.Delete(db);
            using (var c = new SqliteConnection("Data Source=" + db + ";Pooling=False"))
            {
                c.Open();
                var script = string.IsNullOrEmpty(SqlScriptPath) ? null : File.ReadAllText(SqlScriptPath);
                if (!string.IsNullOrWhiteSpace(script))
                {
                    using (var cmd = c.CreateCommand())
                    {
                        cmd.CommandText = script;
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (var cmd = c.CreateCommand()) { cmd.CommandText = "PRAGMA user_version = 1;"; cmd.ExecuteNonQuery(); }
                }
            }
            var bytes = File.ReadAllBytes(db);
            using (var md5 = MD5.Create())
                DbHash = BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
            if (File.Exists(zip)) File.Delete(zip);
            using (var z = ZipFile.Open(zip, ZipArchiveMode.Create)) z.CreateEntryFromFile(db, "arpeggio.db");
        }

        private async Task AcceptLoop()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync().ConfigureAwait(false); }
                catch { return; }
                var _ = Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                var path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
                if (ctx.Request.HttpMethod == "GET" && path.StartsWith("files/", StringComparison.Ordinal))
                {
                    ServeFile(res, path.Substring(6));
                    return;
                }
                string body;
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                JObject req = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                JObject answer;
                lock (sync) answer = Answer(path, req);
                Write(res, 200, "application/json", Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
            }
            catch (Exception ex)
            {
                try { Write(res, 200, "application/json", Encoding.UTF8.GetBytes(new JObject { { "ret_code", 1 }, { "message", ex.Message } }.ToString(Formatting.None))); }
                catch { }
            }
        }

        private void ServeFile(HttpListenerResponse res, string name)
        {
            string file = null;
            if (name == "arpeggio.zip") file = Path.Combine(WorkDir, name);
            else if (!string.IsNullOrEmpty(FilesDir) && name.Length > 0 && !name.Contains(".."))
                file = Path.Combine(FilesDir, name);
            if (file == null || !File.Exists(file)) { Write(res, 404, "text/plain", Encoding.UTF8.GetBytes("not found")); return; }
            Write(res, 200, "application/octet-stream", File.ReadAllBytes(file));
        }

        private static void Write(HttpListenerResponse res, int status, string type, byte[] bytes)
        {
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }

        // Runs under the lock.
        private JObject Answer(string function, JObject req)
        {
            switch (function.StartsWith(Prefix, StringComparison.Ordinal) ? function.Substring(Prefix.Length) : function)
            {
                case "preload": return Preload();
                case "is_registered": return IsRegistered(req);
                case "login": return Login(req);
                case "query_data": return QueryData(req);
                case "log": return Log(req);
                default: return new JObject { { "ret_code", 1 }, { "message", "unknown function: " + function } };
            }
        }

        private JObject Preload()
        {
            return new JObject
            {
                { "ret_code", 0 }, { "protocol_version", "1" },
                { "sqlite3_version", DbHash.Substring(0, 8) }, { "sqlite3_url", DbZipUrl }, { "sqlite3_hash", DbHash },
                { "asset_bundle_version", "0" }, { "asset_bundle_size", "0" }, { "asset_bundle_url", "" },
            };
        }

        private JObject Account()
        {
            var a = data["account"] as JObject;
            if (a == null) data["account"] = a = new JObject();
            return a;
        }

        private bool Registered(string username, string socialId)
        {
            var a = Account();
            var stored = (string)a["username"];
            if (username != null) return stored != null && stored == username;
            return !string.IsNullOrWhiteSpace(socialId) && (string)a["social_id"] == socialId;
        }

        private JObject IsRegistered(JObject req)
        {
            string username = (string)req["username"];
            bool reg = Registered(username, (string)req["social_id"]);
            var res = new JObject { { "ret_code", 0 }, { "registered", reg } };
            if (reg) res["username"] = Account()["username"];
            return res;
        }

        // A device transfer (account_type 9) names the account's uid and its transfer_password (kept by the device popup's
        // account.transfer): the account moves to the device (its username); a wrong uid or code is refused.
        private JObject Login(JObject req)
        {
            var a = Account();
            string username = (string)req["username"];
            if ((int?)req["account_type"] == AccountTransfer)
            {
                if ((long?)req["uid"] != (long?)a["uid"] || (string)req["password"] == null || (string)req["password"] != (string)a["transfer_password"]) return Refusal("wrong transfer code");
                a["username"] = username;
            }
            else if (!Registered(username, (string)req["social_id"]))
            {
                a["username"] = username;
                var nick = (string)req["nickname"];
                if (!string.IsNullOrEmpty(nick)) a["nickname"] = nick;
                var social = (string)req["social_id"];
                if (!string.IsNullOrEmpty(social) && !string.IsNullOrWhiteSpace(social)) a["social_id"] = social;
                if (a["uid"] == null || a["uid"].Type != JTokenType.Integer || (long)a["uid"] <= 0) a["uid"] = 1001;
                a["registered_time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            a["last_login_time"] = now;
            Save();
            var sid = Guid.NewGuid().ToString();
            sids.Add(sid);
            return new JObject
            {
                { "ret_code", 0 }, { "protocol_version", "1" }, { "last_login_time", now }, { "uid", (long)a["uid"] },
                { "sid", sid }, { "social_id", (string)a["social_id"] ?? " " }, { "nickname", (string)a["nickname"] ?? "" },
            };
        }

        private JObject QueryData(JObject req)
        {
            if (!sids.Contains((string)req["sid"] ?? "")) return NoSession();
            int cmd = req["cmd"] != null ? (int)req["cmd"] : CmdGet;
            var asked = req["query"] as JObject ?? new JObject();
            // A section given as {"cmd":N} is that section's own command (2 = read it): it is answered, not merged.
            var query = new JObject(asked.Properties().Where(p => !(p.Value is JObject && p.Value["cmd"] != null)));
            var res = new JObject { { "ret_code", 0 } };
            bool changed = false;
            if (PlayChapter(query, (cmd & CmdUpdate) != 0)) changed = true;
            // A mini game's round is named by its path (base.lounge.mini_gameN.result); it is worked out, not merged.
            var round = query.Properties().FirstOrDefault(p => p.Name.StartsWith("base.lounge.mini_game") && p.Name.EndsWith(".result"));
            JArray roundReward = null;
            if (round != null) round.Remove();
            if (round != null && (cmd & CmdUpdate) != 0) { roundReward = MiniGameResult(round.Name.Split('.')[2], (long)round.Value["score"]); changed = true; }
            // The shop's functions (a store section's buy_item, an opened package, the device transfer) are worked out, not merged.
            JObject shopAnswer = null;
            if ((cmd & CmdUpdate) != 0)
            {
                int shopRefusal = Shop(query, out shopAnswer);
                if (shopRefusal != 0) return new JObject { { "ret_code", shopRefusal }, { "message", "refused by the shop" } };
                if (shopAnswer != null) changed = true;
            }
            // The docks' orders (a build started, sped up or taken, a dock added) are worked out, not merged; the docks are
            // read against the server's clock.
            JObject dockAnswer = null;
            if (asked["ship_building"] != null)
            {
                string dockRefusal = Docks(query, cmd, out dockAnswer);
                if (dockRefusal != null) return Refusal(dockRefusal);
                changed = true;
            }
            if ((cmd & CmdDelete) != 0) { DeleteFrom(data, query); changed = true; }
            // The attendance claim (event.attendance 1) is carried out, not merged.
            var attendance = (cmd & CmdUpdate) != 0 ? query.SelectToken("event.attendance") as JValue : null;
            JArray attendanceReward = null;
            if (attendance != null) { attendance.Parent.Remove(); attendanceReward = ClaimAttendance(); changed = true; }
            // The keep claim (event.connection 1, its slot under "connection.idx") likewise, on the keep's clock.
            if (asked["event"] != null || asked["note"] != null) KeepTime();
            var keep = (cmd & CmdUpdate) != 0 ? query.SelectToken("event.connection") as JValue : null;
            JArray keepReward = null;
            if (keep != null) { var slot = query["event"]["connection.idx"]; keep.Parent.Remove(); ((JObject)query["event"]).Remove("connection.idx"); keepReward = ClaimKeep((long?)slot ?? -1); changed = true; }
            // The recommendation event's choice (event.recommendation.idx) likewise.
            var choice = (cmd & CmdUpdate) != 0 && query["event"] is JObject ? ((JObject)query["event"]).Property("recommendation.idx") : null;
            if (choice != null) { choice.Remove(); Recommend((long)choice.Value); changed = true; }
            // The mailbox runs on its clock; a mail read (mailbox.read or read_all, sent as a Get) is carried out, not merged.
            if (asked["mailbox"] is JObject && data["mailbox"] is JObject) Tick(data["mailbox"]);
            var mailRead = query["mailbox"] as JObject;
            if (mailRead != null && (mailRead["read"] != null || mailRead["read_all"] != null)) { query.Remove("mailbox"); ReadMail(mailRead); changed = true; }
            string refused = (cmd & (CmdAdd | CmdUpdate)) != 0 ? ChallengeOrders(query) : null;
            JObject openedSlot = null;
            if (refused == null && query["base"] is JObject) { refused = Base((JObject)query["base"], (cmd & (CmdAdd | CmdUpdate)) != 0, out openedSlot); changed = true; }
            if (refused == null && (cmd & CmdModify) != 0 && query["account"] is JObject) { refused = ModifyAccount((JObject)query["account"]); changed = true; }
            if (refused == null && (cmd & CmdUpdate) != 0) refused = Develop(query) ?? ReinforceCrew(query) ?? Research(query);
            if (refused == null && (cmd & (CmdAdd | CmdUpdate)) != 0) refused = LobbyOrders(query, cmd);
            if (refused != null) return Refusal(refused);
            if ((cmd & CmdUpdate) != 0 && ChooseFleet(query)) changed = true;
            if ((cmd & CmdUpdate) != 0) SpendAttack(query);
            if ((cmd & (CmdAdd | CmdUpdate)) != 0) { Merge(data, query); PlaceEnemyFleets(query); PlaceBattleEnemies(query); changed = true; }
            if ((cmd & (CmdSell | CmdItemStorage)) != 0) { Sell(query); changed = true; }
            if ((cmd & CmdComplete) != 0 && query.SelectToken("battle.tactics.result") is JObject)
            {
                CompleteBattle((JObject)query.SelectToken("battle.tactics.result"));
                if ((long?)query.SelectToken("battle.type") == 3) ClearSimulation(query["battle"]);
                EndChallengeBattle((JObject)query["battle"]);
                changed = true;
            }
            JArray stageReward = null;
            if ((cmd & CmdReward) != 0 && query.SelectToken("battle.strategy.result") != null) { stageReward = EndStrategy((int)query.SelectToken("battle.strategy.result")); changed = true; }
            if (query.SelectToken("chapter.trophy_reward_idx") != null) { ClaimTrophyBox((int)query.SelectToken("chapter.trophy_reward_idx")); changed = true; }
            if (query.SelectToken("mission.reward.mission_idx") != null && ClaimEventMission((long)query.SelectToken("mission.reward.mission_idx"))) changed = true;
            var missionClaim = query.SelectToken("mission.reward") as JObject;
            JArray missionReward = missionClaim == null ? null : ClaimMissions(missionClaim);
            if (missionReward != null && missionReward.Count > 0) changed = true;
            if ((cmd & CmdChallenge) != 0 && query.SelectToken("challenge.infinite") != null)
            {
                string refusal = StartInfinite(query.SelectToken("challenge.infinite"));
                if (refusal != null) return Refusal(refusal);
                changed = true;
            }
            if ((cmd & CmdChallenge) != 0 && query.SelectToken("challenge.daily.latest_stage_idx") != null)
            {
                string lack = SpendGo("daily", () => StartDaily((long)query.SelectToken("challenge.daily.latest_stage_idx")));
                if (lack != null) return Refusal(lack);
                changed = true;
            }
            if (query.SelectToken("challenge.infinite_ranking_list") != null) { RankInfinite(); changed = true; }
            if (query.SelectToken("challenge.pvp_ranking_list") != null) { RankPvp((int)query.SelectToken("challenge.pvp_ranking_list")); changed = true; }
            if (asked["challenge"] != null && data["challenge"] is JObject) Tick(data["challenge"]);
            if (changed) Save();
            foreach (var p in asked.Properties())
                res[p.Name] = data[p.Name] != null ? data[p.Name].DeepClone() : new JObject();
            // A clear check (challenge.simulation or chapter verify_cleared_stage_idx) is answered with the stage when it is cleared, else empty.
            var verify = asked.SelectToken("challenge.simulation.verify_cleared_stage_idx");
            if (verify != null) res["challenge"] = new JObject { { "simulation", Cleared("challenge.simulation.cleared_stages", (long)verify) ? new JObject { { "verify_cleared_stage_idx", verify } } : new JObject() } };
            verify = asked.SelectToken("chapter.verify_cleared_stage_idx");
            if (verify != null) res["chapter"] = Cleared("chapter.cleared_stages[*].stage_idx", (long)verify) || Cleared("chapter_progress.*.cleared_stages[*].stage_idx", (long)verify)
                ? new JObject { { "verify_cleared_stage_idx", verify } } : new JObject();
            if (roundReward != null)
            {
                res["base"] = data["base"].DeepClone(); // the round's answer: the base section, with the round's reward
                res["base"]["lounge"][round.Name.Split('.')[2]]["result"] = roundReward;
            }
            if (stageReward != null && res.SelectToken("battle.strategy") is JObject) res["battle"]["strategy"]["result"] = stageReward;
            if (dockAnswer != null) res["ship_building"] = dockAnswer;
            if (openedSlot != null) res["base"]["dormitory"]["slots"] = openedSlot; // a dormitory slot added: that slot alone, under its index
            if (missionReward != null && res["mission"] is JObject) res["mission"]["reward"] = missionReward;
            if (attendanceReward != null && res["event"] is JObject) res["event"]["attendance"] = attendanceReward;
            if (keepReward != null && res["event"] is JObject) res["event"]["connection"] = keepReward;
            foreach (var part in shopAnswer != null ? shopAnswer.Properties() : Enumerable.Empty<JProperty>())
                if (res[part.Name] is JObject) ((JObject)res[part.Name]).Merge(part.Value);
            var rankingPage = asked.SelectToken("challenge.raid_ranking_list");
            if (rankingPage != null && rankingPage.Type == JTokenType.Integer && res["challenge"] is JObject) res["challenge"]["raid_ranking_list"] = RaidRankingPage((int)rankingPage);
            return res;
        }

        // The shop. store.<section>.buy_item buys the section's list entry of that uid: shop_info (idx = uid) gives its price
        // (the sale price when set) and currency and the item it gives. A cash price is paid only through the platform
        // store's receipt, which no stand-in checks: such a buy is refused; asked about only (verification_only), the
        // player's age bracket's monthly limit (common_info purchase_limit_15/19) must hold the price on top of
        // purchased_real_money, else INVALID_CONDITION_AGE. Any other price comes out of finance (the currency_info title
        // names the key; too little refuses), a limited entry needs a buy left, and the items go into the item storage list
        // their item_info category_name names; the answer's store.<section>.bought_item names them. An opened package
        // (item_storage.<list> [{itemIdx or slotIdx (its index in the list), subtractionCount}]) is taken from that list and
        // pays its package_info products; the answer's item_storage.opened_packages lists them. The device transfer (account.transfer) keeps its password.
        private int Shop(JObject query, out JObject answer)
        {
            answer = null;
            var transfer = query.Property("account.transfer");
            if (transfer != null)
            {
                transfer.Remove();
                Account()["transfer_password"] = transfer.Value["newPassword"];
                answer = new JObject();
            }
            var store = query["store"] as JObject;
            var buy = store == null ? null : store.Properties().FirstOrDefault(p => p.Name.EndsWith(".buy_item"));
            var storage = query["item_storage"] as JObject;
            var open = storage == null ? null : storage.Properties().FirstOrDefault(p => p.Value is JArray && p.Value.Any(o => o["itemIdx"] != null || o["slotIdx"] != null));
            if (buy == null && open == null) return 0;
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var finance = (JObject)data["finance"];
                if (buy != null)
                {
                    buy.Remove();
                    string section = buy.Name.Substring(0, buy.Name.Length - ".buy_item".Length);
                    var order = (JObject)buy.Value;
                    var entry = (data.SelectToken("store." + section + ".list") as JArray ?? new JArray()).FirstOrDefault(e => (long)e["uid"] == (long)order["uid"]);
                    var row = Row(c, "SELECT s.item_index, s.item_count, CASE WHEN s.sale_price != 0 THEN s.sale_price ELSE s.currency_price END, cu.title, "
                        + "i.category_name, s.is_limited FROM shop_info AS s JOIN currency_info AS cu ON cu.idx = s.currency_type "
                        + "LEFT JOIN item_info AS i ON i.idx = s.item_index WHERE s.idx = $a", order["uid"]);
                    if (entry == null || row == null) return 1;
                    string currency = (string)row[3];
                    long price = Convert.ToInt64(row[2]), count = (long?)order["count"] ?? 1;
                    if (currency == "cash")
                    {
                        if ((long?)order["verification_only"] != 1) return 1;
                        long age = (long?)Account()["age_around"] ?? 0;
                        var limit = age == 15 || age == 19 ? Row(c, "SELECT value FROM common_info WHERE title = $a", "purchase_limit_" + age) : null;
                        if (limit != null && ((long?)Account()["purchased_real_money"] ?? 0) + price > Convert.ToInt64(limit[0])) return 201;
                        return 0;
                    }
                    if (((long?)finance[currency] ?? 0) < price * count) return currency == "gold" ? 301 : currency == "diamond" ? 302 : currency == "nanomaterial" ? 303 : 1;
                    if (Convert.ToInt64(row[5]) == 1 && (long)entry["limited_quantity"] < count) return 1;
                    if ((long?)order["verification_only"] == 1) return 0;
                    finance[currency] = (long)finance[currency] - price * count;
                    if (Convert.ToInt64(row[5]) == 1) entry["limited_quantity"] = (long)entry["limited_quantity"] - count;
                    AddItem((string)row[4], Convert.ToInt64(row[0]), Convert.ToInt64(row[1]) * count);
                    answer = answer ?? new JObject();
                    answer["store"] = new JObject { { section + ".bought_item", new JObject {
                        { "uid", entry["uid"] }, { "idx", Convert.ToInt64(row[0]) }, { "count", Convert.ToInt64(row[1]) * count }, { "state", entry["state"] } } } };
                }
                if (open != null)
                {
                    open.Remove();
                    var opened = new JArray();
                    foreach (var order in open.Value)
                    {
                        var list = data.SelectToken("item_storage." + open.Name + ".list") as JArray ?? new JArray();
                        int slot = order["slotIdx"] != null ? (int)order["slotIdx"] : -1;
                        long idx = slot >= 0 && slot < list.Count ? (long)list[slot]["idx"] : (long?)order["itemIdx"] ?? 0, count = (long)order["subtractionCount"];
                        var kept = list.Where((x, i) => (slot < 0 || i == slot) && (long)x["idx"] == idx && (long)x["count"] >= count).FirstOrDefault();
                        var package = Row(c, "SELECT package_idx FROM item_info WHERE idx = $a", idx);
                        if (kept == null || package == null || Convert.ToInt64(package[0]) == 0) return 1;
                        kept["count"] = (long)kept["count"] - count;
                        if ((long)kept["count"] == 0) kept.Remove();
                        var items = new JArray();
                        for (int i = 1; i <= 10; i++)
                        {
                            var product = Row(c, "SELECT product_" + i + "_type, product_" + i + "_idx, product_" + i + "_value FROM package_info WHERE idx = $a", package[0]);
                            if (product != null && Convert.ToInt64(product[0]) != 0) Grant(c, Convert.ToInt64(product[0]), Convert.ToInt64(product[1]), Convert.ToInt64(product[2]) * count, items);
                        }
                        opened.Add(new JObject { { "package_idx", Convert.ToInt64(package[0]) }, { "items", items } });
                    }
                    answer = answer ?? new JObject();
                    answer["item_storage"] = new JObject { { "opened_packages", opened } };
                }
            }
            if (store != null && !store.HasValues) query.Remove("store");
            if (storage != null && !storage.HasValues) query.Remove("item_storage");
            return 0;
        }

        // One reward into the player's data by its reward_info table: a currency into finance, an item into its storage
        // list, a crew as a new crew (count times), a random box as one of its randombox_group_info rows drawn by rate.
        private void Grant(SqliteConnection c, long type, long idx, long count, JArray given)
        {
            string table = (string)(Row(c, "SELECT table_name FROM reward_info WHERE idx = $a", type) ?? new object[] { "" })[0];
            if (table == "randombox_info")
            {
                var rows = new List<long[]>();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = "SELECT reward_type_idx, reward_idx, reward_rate FROM randombox_group_info WHERE randombox_group_idx = $a";
                    cmd.Parameters.AddWithValue("$a", idx);
                    using (var r = cmd.ExecuteReader()) while (r.Read()) rows.Add(new[] { r.GetInt64(0), r.GetInt64(1), r.GetInt64(2) });
                }
                for (long n = 0; n < count && rows.Count > 0; n++)
                {
                    long pick = (long)(random.NextDouble() * rows.Sum(x => x[2]));
                    var drawn = rows.FirstOrDefault(x => (pick -= x[2]) < 0) ?? rows.Last();
                    Grant(c, drawn[0], drawn[1], 1, given);
                }
                return;
            }
            if (table == "currency_info")
            {
                string key = (string)Row(c, "SELECT title FROM currency_info WHERE idx = $a", idx)[0];
                data["finance"][key] = ((long?)data["finance"][key] ?? 0) + count;
            }
            else if (table == "item_info") AddItem((string)(Row(c, "SELECT category_name FROM item_info WHERE idx = $a", idx) ?? new object[] { "expendable" })[0], idx, count);
            else if (table == "crew_info")
            {
                var crews = data["crews"] as JArray;
                if (crews == null) data["crews"] = crews = new JArray();
                long first = Convert.ToInt64(Row(c, "SELECT min(experience_max) FROM crewlevel_info", 0)[0]); // the exp of its first reinforcement
                for (long n = 0; n < count; n++)
                    crews.Add(new JObject { { "uid", crews.Select(x => (long)x["uid"]).DefaultIfEmpty(0).Max() + 1 }, { "user_uid", Account()["uid"] }, { "crew_idx", idx },
                        { "date", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "level", 1 }, { "reinforcement_count", 0 }, { "reinforcement_exp", 0 },
                        { "reinforcement_max_exp", first }, { "accrued_reinforcement_max_exp", first }, { "is_locked", 0 } });
            }
            given.Add(new JObject { { "type", type }, { "idx", idx }, { "count", count } });
        }

        private readonly Random random = new Random();

        // Items into the item storage list named (added to an entry of that idx, else a new entry).
        private void AddItem(string list, long idx, long count)
        {
            var items = data.SelectToken("item_storage." + list + ".list") as JArray;
            if (items == null) return;
            var kept = items.FirstOrDefault(x => (long)x["idx"] == idx && x["uid"] == null);
            if (kept != null) kept["count"] = (long)kept["count"] + count;
            else items.Add(new JObject { { "type", 2 }, { "idx", idx }, { "count", count } });
        }

        // A refused request: the code the client tells by the refusal's code name, else 1.
        private static JObject Refusal(string message)
        {
            return new JObject { { "ret_code", Codes.ContainsKey(message) ? Codes[message] : 1 }, { "message", message } };
        }

        // The first row of a query with one or two parameters ($a, $b), or null.
        private static object[] Row(SqliteConnection c, string sql, object a, object b = null)
        {
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("$a", a is JValue ? ((JValue)a).Value : a);
                if (b != null) cmd.Parameters.AddWithValue("$b", b is JValue ? ((JValue)b).Value : b);
                using (var r = cmd.ExecuteReader())
                {
                    if (!r.Read()) return null;
                    var row = new object[r.FieldCount];
                    r.GetValues(row);
                    return row;
                }
            }
        }

        // The ship building docks. Read, the docks go by the server's clock: current_server_time is now, and a build whose
        // complete_time has passed is complete (state 3). An order names its dock (ship_building.dock_idx): with
        // ship_building_info_idx a build starts on a free dock (state 1), taking the recipe's items and currency (core and
        // blueprint as many as sent), making its ship or one of its group's ships drawn by grade rate, done build_time
        // seconds from now (a build counted: achievement ship_building); build_fast takes a building ticket to complete a
        // building dock now; move_ship puts a complete dock's ship among the player's ships and frees the dock. Added (cmd Add, ship_building 1), the first locked dock
        // opens for dock_expand_cost diamonds. The answer of an order is that dock under its index.
        private string Docks(JObject query, int cmd, out JObject answer)
        {
            answer = null;
            var building = data["ship_building"] as JObject;
            var docks = building == null ? null : building["docks"] as JArray;
            if (docks == null) return null;
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            building["current_server_time"] = now;
            foreach (var d in docks.Where(d => (long)d["state"] == 2 && (long)d["complete_time"] <= now)) d["state"] = 3;
            var order = query["ship_building"] as JObject;
            bool add = (cmd & CmdAdd) != 0 && query["ship_building"] != null && query["ship_building"].Type == JTokenType.Integer;
            if ((order == null || order["dock_idx"] == null) && !add) return null;
            query.Remove("ship_building");
            var finance = (JObject)data["finance"];
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                int at = add ? docks.ToList().FindIndex(d => (long)d["state"] == 0) : (int)order["dock_idx"];
                if (at < 0 || at >= docks.Count) return "no such dock";
                var dock = docks[at];
                long state = (long)dock["state"];
                if (add)
                {
                    long cost = Convert.ToInt64(Row(c, "SELECT value FROM common_info WHERE title = $a", "dock_expand_cost")[0]);
                    if ((long)finance["diamond"] < cost) return "not enough diamonds";
                    finance["diamond"] = (long)finance["diamond"] - cost;
                    dock["state"] = 1;
                }
                else if (order["ship_building_info_idx"] != null)
                {
                    if (state != 1) return "the dock is not free";
                    var recipe = Row(c, "SELECT ship_idx, group_num, build_time, core_count, core_max, blueprint_count, blueprint_max, rate_r_01, rate_r_50, rate_r_99, "
                        + "rate_sr_01, rate_sr_50, rate_sr_99, rate_ssr_01, rate_ssr_50, rate_ssr_99, core_type, core_idx, blueprint_type, blueprint_idx, "
                        + "material1_type, material1_idx, material1_count, material2_type, material2_idx, material2_count, material3_type, material3_idx, "
                        + "material3_count, cost_type, cost_idx, cost_count FROM ship_building_info WHERE idx = $a", order["ship_building_info_idx"]);
                    if (recipe == null) return "no such recipe";
                    Func<int, long> n = i => Convert.ToInt64(recipe[i]);
                    long core = (long)order["core_item_count"], blueprint = (long)order["blueprint_item_count"];
                    var spent = new[] { new[] { n(16), n(17), core }, new[] { n(18), n(19), blueprint }, new[] { n(20), n(21), n(22) }, new[] { n(23), n(24), n(25) },
                        new[] { n(26), n(27), n(28) }, new[] { n(29), n(30), n(31) } }.Where(x => x[0] != 0 && x[2] > 0).ToList();
                    if (core < n(3) || core > n(4) || blueprint < n(5) || blueprint > n(6) || spent.Any(x => Held(c, x[0], x[1]) < x[2])) return "not enough materials";
                    foreach (var x in spent) Take(c, x[0], x[1], x[2]);
                    long ship = n(0);
                    if (ship == 0)
                    {
                        // The extra core and blueprint (0 to 1 each) set where the rates stand between _01, _50 and _99.
                        double f = ((n(4) > n(3) ? (double)(core - n(3)) / (n(4) - n(3)) : 0) + (n(6) > n(5) ? (double)(blueprint - n(5)) / (n(6) - n(5)) : 0)) / 2;
                        var rates = Enumerable.Range(0, 3).Select(g => f < 0.5 ? n(7 + g * 3) + (n(8 + g * 3) - n(7 + g * 3)) * f * 2 : n(8 + g * 3) + (n(9 + g * 3) - n(8 + g * 3)) * (f - 0.5) * 2).ToList();
                        double pick = random.NextDouble() * rates.Sum();
                        int grade = 0;
                        while (grade < 2 && (pick -= rates[grade]) >= 0) grade++;
                        var group = new List<object[]>();
                        using (var cmd2 = c.CreateCommand())
                        {
                            cmd2.CommandText = "SELECT g.ship_idx, s.grade FROM ship_building_group AS g JOIN ship_info AS s ON s.idx = g.ship_idx WHERE g.group_num = $a";
                            cmd2.Parameters.AddWithValue("$a", n(1));
                            using (var r = cmd2.ExecuteReader()) while (r.Read()) group.Add(new object[] { r.GetInt64(0), r.GetString(1) });
                        }
                        var ofGrade = group.Where(x => (string)x[1] == new[] { "R", "SR", "SSR" }[grade]).ToList();
                        if (ofGrade.Count == 0) ofGrade = group;
                        if (ofGrade.Count == 0) return "the recipe's group has no ship";
                        ship = (long)ofGrade[random.Next(ofGrade.Count)][0];
                    }
                    dock["state"] = 2;
                    dock["ship_idx"] = ship;
                    dock["complete_time"] = now + n(2) * 1000;
                    Achieve("ship_building");
                }
                else if (order["build_fast"] != null)
                {
                    if (state != 2) return "the dock is not building";
                    if ((long)finance["building_ticket"] < 1) return "no building ticket";
                    finance["building_ticket"] = (long)finance["building_ticket"] - 1;
                    dock["state"] = 3;
                    dock["complete_time"] = now;
                }
                else if (order["move_ship"] != null)
                {
                    if (state != 3) return "the dock's ship is not built";
                    var ships = data["ships"] as JArray;
                    if (ships == null) data["ships"] = ships = new JArray();
                    ships.Add(new JObject { { "uid", ships.Select(x => (long)x["uid"]).DefaultIfEmpty(0).Max() + 1 }, { "user_uid", Account()["uid"] },
                        { "ship_idx", dock["ship_idx"] }, { "date", now }, { "level", 1 },
                        { "max_level", Convert.ToInt64(Row(c, "SELECT value FROM common_info WHERE title = $a", "character_level_limit")[0]) },
                        { "exp", 0 }, { "max_exp", Convert.ToInt64(Row(c, "SELECT experience_max FROM shiplevel_info WHERE level = $a", 1)[0]) },
                        { "condition", 100 }, { "favorability", 0 }, { "breakthrough", 0 }, { "is_locked", 0 }, { "crew_list", new JArray(0, 0, 0, 0, 0) },
                        { "skill01", new JObject { { "research_tree_indices", new JArray() } } }, { "skill02", new JObject { { "research_tree_indices", new JArray() } } },
                        { "passive_skill", new JObject { { "research_tree_indices", new JArray() } } }, { "special_skill", new JObject { { "research_tree_indices", new JArray() } } } });
                    Accrue(ships.Last());
                    dock["state"] = 1;
                    dock["ship_idx"] = 0;
                    dock["complete_time"] = 0;
                }
                answer = new JObject { { at.ToString(), dock.DeepClone() } };
            }
            return null;
        }

        // How much of a reward the player holds: a currency's finance key, else an item's stacks in the item storage.
        private long Held(SqliteConnection c, long type, long idx)
        {
            string currency = Currency(c, type, idx);
            if (currency != null) return (long?)data["finance"][currency] ?? 0;
            return data["item_storage"].SelectTokens("*.list[?(@.idx == " + idx + ")]").Sum(x => (long)x["count"]);
        }

        // Takes a currency from finance, else an item from its stacks (an emptied stack goes).
        private void Take(SqliteConnection c, long type, long idx, long count)
        {
            string currency = Currency(c, type, idx);
            if (currency != null) { data["finance"][currency] = (long)data["finance"][currency] - count; return; }
            foreach (var stack in data["item_storage"].SelectTokens("*.list[?(@.idx == " + idx + ")]").ToList())
            {
                long used = Math.Min(count, (long)stack["count"]);
                stack["count"] = (long)stack["count"] - used;
                count -= used;
                if ((long)stack["count"] == 0) stack.Remove();
            }
        }

        // The finance key of a currency reward, or null for any other reward type.
        private static string Currency(SqliteConnection c, long type, long idx)
        {
            var table = Row(c, "SELECT table_name FROM reward_info WHERE idx = $a", type);
            if (table == null || (string)table[0] != "currency_info") return null;
            var title = Row(c, "SELECT title FROM currency_info WHERE idx = $a", idx);
            return title == null ? null : (string)title[0];
        }

        // Selling items (cmd Sell / item_storage): each item_storage section sent lists {slotIdx, subtractionCount}, a slot
        // being the index in that section's list; the count is taken off (an emptied slot goes) and the item_info price paid in gold.
        private void Sell(JObject query)
        {
            foreach (var section in (query["item_storage"] as JObject ?? new JObject()).Properties().Where(p => p.Value is JArray))
            {
                var list = (JArray)data["item_storage"][section.Name]["list"];
                foreach (var order in section.Value)
                {
                    var slot = list[(int)order["slotIdx"]];
                    long count = (long)order["subtractionCount"];
                    slot["count"] = (long)slot["count"] - count;
                    using (var c = new SqliteConnection(MasterDb))
                    using (var cmd = c.CreateCommand())
                    {
                        c.Open();
                        cmd.CommandText = "SELECT price FROM item_info WHERE idx = $idx";
                        cmd.Parameters.AddWithValue("$idx", (long)slot["idx"]);
                        data["finance"]["gold"] = (long)data["finance"]["gold"] + count * Convert.ToInt64(cmd.ExecuteScalar() ?? 0L);
                    }
                }
                foreach (var empty in list.Where(x => (long)x["count"] <= 0).ToList()) empty.Remove();
            }
        }

        // Ship growth (character_development enhance/breakthrough), reckoned as the client previews it
        // (WarehouseGrowthInfoShipInfo): a source ship gives its grade's enhance_exp_default_grade exp, with the common_info
        // rates (in 1/10000 of it) for the same character (ship idx), the same ship (same_character / 100), the same class and
        // for each of its levels and breakthroughs; a fragment item its grade's enhance_exp_item exp (grade 1 unique .. 4
        // common), and the same class rate of it when its etc_status is the target's class. The exp raises the level by
        // shiplevel_info's steps up to the next breakthrough's needed_level (the table's top once all are taken). A
        // breakthrough's material is one point of breakthrough_exp; the next breakthrough's breakthrough_exp reached, it is
        // +1. Each material costs the target grade's enhance_cost (breakthrough_cost) in gold. The source ships and items go.
        private string Develop(JObject query)
        {
            var dev = query["character_development"] as JObject;
            var order = dev == null ? null : (dev["enhance"] ?? dev["breakthrough"]) as JObject;
            var ships = data["ships"] as JArray;
            if (order == null || ships == null) return null;
            query.Remove("character_development");
            bool enhance = dev["enhance"] != null;
            var target = ships.FirstOrDefault(x => (long)x["uid"] == (long)order["target_ship_uid"]);
            var used = order["source_ship_uids"].Select(u => (long)u).ToList();
            var sources = ships.Where(x => used.Contains((long)x["uid"]) && x != target).ToList();
            var items = (order["ship_fragment_items"] ?? order["hyuga_items"]).Select(i => new { idx = (long)i["idx"], count = (long)i["count"] }).ToList();
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                if (target == null || sources.Count < used.Count || items.Any(i => i.count <= 0 || Held(c, 2, i.idx) < i.count)) return "no such ship or item";
                Func<long, object[]> ship = idx => Row(c, "SELECT grade, class, same_character FROM ship_info WHERE idx = $a", idx);
                Func<string, double> common = title => Convert.ToDouble(Row(c, "SELECT value FROM common_info WHERE title = $a", title)[0]);
                var own = ship((long)target["ship_idx"]);
                long materials = sources.Count + items.Sum(i => i.count), cost = materials * (long)common((enhance ? "enhance_cost_grade_" : "breakthrough_cost_grade_") + own[0]);
                if ((long)data["finance"]["gold"] < cost) return "NOT_ENOUGH_GOLD";
                data["finance"]["gold"] = (long)data["finance"]["gold"] - cost;
                long breakthrough = (long?)target["breakthrough"] ?? 0, shipIdx = (long)target["ship_idx"];
                var next = Row(c, "SELECT needed_level, breakthrough_exp FROM ship_breakthrough_augment WHERE ship_idx = $a AND breakthrough_count = $b", shipIdx, breakthrough + 1);
                if (enhance)
                {
                    double exp = 0;
                    foreach (var s in sources)
                    {
                        var other = ship((long)s["ship_idx"]);
                        double harvest = common("enhance_exp_default_grade_" + other[0]);
                        exp += harvest * (1 + ((long)s["ship_idx"] == shipIdx ? common("enhance_exp_same_character") / 10000 : 0)
                            + (Convert.ToInt64(other[2]) / 100 == Convert.ToInt64(own[2]) / 100 ? common("enhance_exp_same_ship") / 10000 : 0)
                            + ((string)other[1] == (string)own[1] ? common("enhance_exp_same_class") / 10000 : 0)
                            + common("enhance_exp_level") / 10000 * (long)s["level"] + common("enhance_exp_breakthrough") / 10000 * ((long?)s["breakthrough"] ?? 0));
                    }
                    foreach (var i in items)
                    {
                        var item = Row(c, "SELECT grade, etc_status FROM item_info WHERE idx = $a", i.idx);
                        double harvest = common("enhance_exp_item_" + new[] { "unique", "epic", "rare", "common" }[Convert.ToInt32(item[0]) - 1]);
                        exp += i.count * harvest * (1 + ((string)item[1] == (string)own[1] ? common("enhance_exp_same_class") / 10000 : 0));
                    }
                    GainExp(target, (long)exp, next != null ? Convert.ToInt64(next[0]) : long.MaxValue);
                    Accrue(target);
                }
                else
                {
                    target["breakthrough_exp"] = ((long?)target["breakthrough_exp"] ?? 0) + materials;
                    if (next != null && (long)target["breakthrough_exp"] >= Convert.ToInt64(next[1])) target["breakthrough"] = breakthrough + 1;
                }
                foreach (var s in sources) s.Remove();
                foreach (var i in items) Take(c, 2, i.idx, i.count);
            }
            data["character_development"] = new JObject { { "ship_uid", target["uid"] }, { "exp", target["exp"] }, { "level", target["level"] },
                { "breakthrough", target["breakthrough"] }, { "great_success", 0 } };
            return null;
        }

        // Crew reinforcement (crew_reinforcement), reckoned as the client previews it (WarehouseGrowthInfoCrewInfo): a source
        // crew gives its grade's reinforcement_exp_default_grade exp, the same specialty rate of it (in 1/10000) more, and the
        // reinforcement_exp_reinforcement_count rate / 10000 for each of its reinforcements; an item its star count's
        // reinforcement_exp_item exp (6 - grade stars: 2 common .. 5 unique). The crew's running total sets its
        // reinforcement_count, the first crewlevel_info level whose experience_max it has not reached (the table's top at
        // most). Each material costs the crew grade's reinforcement_cost in gold. The source crews and items go.
        private string ReinforceCrew(JObject query)
        {
            var order = query["crew_reinforcement"] as JObject;
            var crews = data["crews"] as JArray;
            if (order == null || crews == null) return null;
            query.Remove("crew_reinforcement");
            var target = crews.FirstOrDefault(x => (long)x["uid"] == (long)order["target_crew_uid"]);
            var used = order["source_crew_uids"].Select(u => (long)u).ToList();
            var sources = crews.Where(x => used.Contains((long)x["uid"]) && x != target).ToList();
            var items = order["source_items"].Select(i => new { idx = (long)i["idx"], count = (long)i["count"] }).ToList();
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                if (target == null || sources.Count < used.Count || items.Any(i => i.count <= 0 || Held(c, 2, i.idx) < i.count)) return "no such crew or item";
                Func<long, object[]> crew = idx => Row(c, "SELECT grade, specialty FROM crew_info WHERE idx = $a", idx);
                Func<string, double> common = title => Convert.ToDouble(Row(c, "SELECT value FROM common_info WHERE title = $a", title)[0]);
                Func<long, long> top = upTo => Convert.ToInt64(Row(c, "SELECT ifnull(max(experience_max), 0) FROM crewlevel_info WHERE level <= $a", upTo)[0]);
                var own = crew((long)target["crew_idx"]);
                long cost = (sources.Count + items.Sum(i => i.count)) * (long)common("reinforcement_cost_grade_" + own[0]);
                if ((long)data["finance"]["gold"] < cost) return "NOT_ENOUGH_GOLD";
                data["finance"]["gold"] = (long)data["finance"]["gold"] - cost;
                double exp = 0;
                foreach (var s in sources)
                {
                    var other = crew((long)s["crew_idx"]);
                    double harvest = common("reinforcement_exp_default_grade_" + other[0]);
                    exp += harvest * (1 + ((string)other[1] == (string)own[1] ? common("reinforcement_exp_same_specialty") / 10000 : 0))
                        + common("reinforcement_exp_reinforcement_count") / 10000 * (long)s["reinforcement_count"];
                }
                foreach (var i in items)
                {
                    long stars = 6 - Convert.ToInt64(Row(c, "SELECT grade FROM item_info WHERE idx = $a", i.idx)[0]);
                    if (stars >= 2 && stars <= 5) exp += i.count * common("reinforcement_exp_item_" + new[] { "common", "rare", "epic", "unique" }[stars - 2]);
                }
                long count = (long)target["reinforcement_count"], total = top(count - 1) + ((long?)target["reinforcement_exp"] ?? 0) + (long)exp;
                var level = Row(c, "SELECT min(level) FROM crewlevel_info WHERE experience_max > $a", total)[0];
                count = level is DBNull ? Convert.ToInt64(Row(c, "SELECT max(level) FROM crewlevel_info", 0)[0]) : Convert.ToInt64(level);
                target["reinforcement_count"] = count;
                target["reinforcement_exp"] = Math.Min(total, top(count)) - top(count - 1);
                target["reinforcement_max_exp"] = top(count) - top(count - 1);
                target["accrued_reinforcement_max_exp"] = top(count);
                foreach (var s in sources) s.Remove();
                foreach (var i in items) Take(c, 2, i.idx, i.count);
            }
            data["crew_reinforcement"] = new JObject { { "crew_uid", target["uid"] }, { "reinforcement_count", target["reinforcement_count"] },
                { "reinforcement_exp", target["reinforcement_exp"] }, { "great_success", 0 } };
            return null;
        }

        // Skill research (ship_skill_research): the ship's skill named by research_target keeps the research tree nodes
        // sent, and the answer lists them under that skill. Each node newly researched takes its skill_research_item's
        // research_material_count of material 110017 (node n is the skill's skill_research row's research_item n); too
        // little refuses.
        private string Research(JObject query)
        {
            var order = query["ship_skill_research"] as JObject;
            var ships = data["ships"] as JArray;
            if (order == null || order["research_target"] == null || ships == null) return null;
            query.Remove("ship_skill_research");
            string skill = (string)order["research_target"];
            var nodes = order["research_tree_indices"];
            var ship = ships.First(x => (long)x["uid"] == (long)order["ship_uid"]);
            var added = nodes.Select(n => (long)n).Except(ship[skill]["research_tree_indices"].Select(n => (long)n)).ToList();
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var research = Row(c, "SELECT * FROM skill_research WHERE idx = (SELECT m.research_idx FROM ship_info AS s JOIN mentalmodel_skill AS m ON m.idx = CASE $b "
                    + "WHEN 'skill01' THEN s.skill01_idx WHEN 'skill02' THEN s.skill02_idx WHEN 'special_skill' THEN s.special_skill_idx ELSE s.passive_skill_idx END WHERE s.idx = $a)",
                    ship["ship_idx"], skill);
                long cost = added.Sum(n => Convert.ToInt64(Row(c, "SELECT research_material_count FROM skill_research_item WHERE idx = $a", research[n])[0]));
                if (Held(c, 2, 110017) < cost) return "not enough research material";
                Take(c, 2, 110017, cost);
            }
            ship[skill]["research_tree_indices"] = nodes.DeepClone();
            data["ship_skill_research"] = new JObject { { skill, new JObject { { "research_tree_indices", nodes.DeepClone() } } } };
            return null;
        }

        // An infinite run's start (cmd Challenge, challenge.infinite: 1 from the first stage, {max_stage_idx} to take
        // up a broken-off run there) takes a ticket (SpendTicket; an extra one's price is reset_price<11 - extra tickets left>,
        // as the page reckons it). Returns why it is refused, else null.
        private string StartInfinite(JToken start)
        {
            var infinite = (JObject)data["challenge"]["infinite"];
            string refused = SpendTicket((JValue)infinite["available_ticket"], (JValue)infinite["available_extra_ticket"], "challenge_infinite", 11 - (long)infinite["available_extra_ticket"]);
            if (refused != null) return refused;
            using (var c = new SqliteConnection(MasterDb))
            using (var cmd = c.CreateCommand())
            {
                c.Open();
                cmd.CommandText = "SELECT min(idx) FROM infinitestage_info";
                infinite["latest_stage_idx"] = start is JObject ? (long)start["max_stage_idx"] : (long)cmd.ExecuteScalar();
                if (!(start is JObject)) infinite["total_nanomaterial"] = 0;
            }
            return null;
        }

        // A go-battle's ticket: a free one, else an extra one, paid for in diamonds at the mode's challenge_info
        // reset_price<column> the client's popup shows (too few: NOT_ENOUGH_DIAMOND); with neither, NOT_ENOUGH_TICKET.
        // Returns why it is refused, else null.
        private string SpendTicket(JValue free, JValue extra, string mode, long column)
        {
            var ticket = (long)free > 0 ? free : (long)extra > 0 ? extra : null;
            if (ticket == null) return "NOT_ENOUGH_TICKET";
            if (ticket == extra)
            {
                long price = Row("SELECT reset_price" + column + " FROM challenge_info WHERE name = $a", mode)[0];
                var finance = (JObject)data["finance"];
                if ((long)finance["diamond"] < price) return "NOT_ENOUGH_DIAMOND";
                finance["diamond"] = (long)finance["diamond"] - price;
            }
            ticket.Value = (long)ticket - 1;
            return null;
        }

        // A daily go-battle (cmd Challenge, challenge.daily.latest_stage_idx) takes a ticket of the stage's slot (its place
        // among dailystage_info's stages, three slots; SpendTicket, an extra one's price reset_price<max_extra_ticket - extra
        // tickets left + 1>). Returns why it is refused, else null.
        private string StartDaily(long stage)
        {
            var daily = (JObject)data["challenge"]["daily"];
            int slot;
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                slot = (int)(Convert.ToInt64(Row(c, "SELECT count(*) FROM dailystage_info WHERE idx < $a", stage)[0]) % 3);
            }
            var extra = (JValue)daily["available_extra_tickets"][slot];
            string refused = SpendTicket((JValue)daily["available_tickets"][slot], extra, "challenge_daily", (long)daily["max_extra_ticket"] - (long)extra + 1);
            if (refused != null) return refused;
            daily["latest_stage_idx"] = stage;
            return null;
        }

        // The infinite mode's ranking (challenge.infinite_ranking_list asked): the other captains on the stored board and
        // the player's best (account nickname, level, main ship; infinite max_wave, max_destroyed_ship), most waves first,
        // then most ships destroyed. The player's place becomes infinite.ranking.
        private void RankInfinite()
        {
            var challenge = (JObject)data["challenge"];
            var infinite = (JObject)challenge["infinite"];
            var account = Account();
            var me = new JObject { { "name", account["nickname"] }, { "level", account["level"] }, { "mental_model_idx", account["main_mentalmodel_idx"] },
                { "max_wave", infinite["max_wave"] }, { "max_destroyed_ship", infinite["max_destroyed_ship"] } };
            var board = (challenge["infinite_ranking_list"] as JArray ?? new JArray()).Where(e => (string)e["name"] != (string)me["name"]).Concat(new[] { me })
                .OrderByDescending(e => (long)e["max_wave"]).ThenByDescending(e => (long)e["max_destroyed_ship"]).ToList();
            infinite["ranking"] = board.IndexOf(me) + 1;
            challenge["infinite_ranking_list"] = new JArray(board);
        }

        // A page of the PvP league's ranking (challenge.pvp_ranking_list = the page, ten a page): the captains the league
        // matched the player with (pvp_opponent_list) and the player, most points first, each with its place and its
        // defence fleet's power (an opponent's ships as listed; the player's pvp.defense_fleet ships by ship_info). The
        // player's place becomes pvp.ranking.
        private void RankPvp(int page)
        {
            var challenge = (JObject)data["challenge"];
            var pvp = (JObject)challenge["pvp"];
            var account = Account();
            long power = 0;
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                foreach (var uid in pvp["defense_fleet"] ?? new JArray())
                {
                    var ship = (data["ships"] as JArray ?? new JArray()).FirstOrDefault(x => (long)x["uid"] == (long)uid);
                    var row = Row(c, "SELECT power FROM ship_info WHERE idx = $a", ship == null ? 0 : (long)ship["ship_idx"]);
                    if (row != null) power += Convert.ToInt64(row[0]);
                }
            }
            var me = new JObject { { "username", account["username"] }, { "nickname", account["nickname"] }, { "level", account["level"] },
                { "mental_model_idx", account["main_mentalmodel_idx"] }, { "point", pvp["point"] }, { "power", power }, { "grade", pvp["grade"] } };
            var league = ((JArray)challenge.SelectToken("pvp_opponent_list.list") ?? new JArray()).Select(o => new JObject { { "username", o["username"] },
                { "nickname", o["nickname"] }, { "level", o["level"] }, { "mental_model_idx", o["mental_model_idx"] }, { "point", o["point"] },
                { "power", (o["defense_fleet"] ?? new JArray()).Sum(s => (long?)s["power"] ?? 0) }, { "grade", o["grade"] } })
                .Concat(new[] { me }).OrderByDescending(e => (long)e["point"]).ToList();
            for (int i = 0; i < league.Count; i++) league[i]["ranking"] = i + 1;
            pvp["ranking"] = league.IndexOf(me) + 1;
            challenge["pvp_ranking_list"] = new JArray(league.Skip((page - 1) * 10).Take(10));
        }

        // An event mission's reward claim (mission.reward.mission_idx, an event mission being idx 37000 and up): a mission
        // the player's list holds as claimable (state 1) becomes received (state 2), is counted (achievement
        // mission_accomplished) and pays its eventmission_info rewards (Grant). Anything else changes nothing.
        private bool ClaimEventMission(long idx)
        {
            var mission = (data.SelectToken("mission.list") as JArray ?? new JArray()).FirstOrDefault(m => (long)m["mission_idx"] == idx);
            var finance = data["finance"] as JObject;
            if (idx < 37000 || mission == null || (long)mission["state"] != 1 || finance == null) return false;
            mission["state"] = 2;
            Achieve("mission_accomplished");
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var row = Row(c, "SELECT reward1_type, reward1_idx, reward1_count, reward2_type, reward2_idx, reward2_count, reward3_type, reward3_idx, reward3_count "
                    + "FROM eventmission_info WHERE idx = $a", idx);
                for (int i = 0; row != null && i < 9; i += 3)
                    if (Convert.ToInt64(row[i]) != 0) Grant(c, Convert.ToInt64(row[i]), Convert.ToInt64(row[i + 1]), Convert.ToInt64(row[i + 2]), new JArray());
            }
            return true;
        }

        // A mission's reward claim (mission.reward: its mission_idx, or types: every claimable mission of those mission_info
        // types): a mission the player's list holds as claimable (state 1) becomes received (state 2) and pays its
        // mission_info rewards, each counted (achievement mission_accomplished, as ClaimEventMission's event missions, 37000
        // and up, are). The answer's mission.reward lists what was paid: nothing for an unfinished or already received mission.
        private JArray ClaimMissions(JObject claim)
        {
            var named = claim["mission_idx"];
            if (named != null && (long)named >= 37000) return null;
            var types = (claim["types"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
            var given = new JArray();
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                foreach (var mission in (data.SelectToken("mission.list") as JArray ?? new JArray()).Where(m => (long)m["state"] == 1 && (long)m["mission_idx"] < 37000))
                {
                    var row = Row(c, "SELECT type, reward1_type, reward1_idx, reward1_count, reward2_type, reward2_idx, reward2_count, reward3_type, reward3_idx, reward3_count "
                        + "FROM mission_info WHERE idx = $a", mission["mission_idx"]);
                    if (row == null || (named != null ? (long)named != (long)mission["mission_idx"] : !types.Contains((string)row[0]))) continue;
                    mission["state"] = 2;
                    Achieve("mission_accomplished");
                    for (int i = 1; i <= 7; i += 3)
                        if (Convert.ToInt64(row[i]) != 0) Grant(c, Convert.ToInt64(row[i]), Convert.ToInt64(row[i + 1]), Convert.ToInt64(row[i + 2]), given);
                }
            }
            return given;
        }

        // The attendance reward (event.attendance 1, sent when the note shows it due). As a day begins the server counts it
        // in event.attendance.total and marks its reward due (note.news.events.attendance 1): the client reads the event
        // before it claims, so the days shown already count today (this stand-in begins no day of its own: a new day is
        // that stored change). The claim pays that day's attendance_reward_info row
        // and marks the day's reward received (the note's mark back to 0). The answer's event.attendance lists what was
        // paid: nothing when no reward is due.
        private JArray ClaimAttendance()
        {
            var given = new JArray();
            var events = data.SelectToken("note.news.events") as JObject;
            if (events == null || (long?)events["attendance"] != 1) return given;
            events["attendance"] = 0;
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var row = Row(c, "SELECT reward_type, reward_idx, reward_count FROM attendance_reward_info WHERE day = $a", (long)data["event"]["attendance"]["total"]);
                if (row != null) Grant(c, Convert.ToInt64(row[0]), Convert.ToInt64(row[1]), Convert.ToInt64(row[2]), given);
            }
            return given;
        }

        // The recommendation event's choice: a recommend_reward_info row, 0-based (10 + n: row n picked at random), kept as
        // event.recommendation.selected_idx. The first choice sends that row's reward by mail (contents type 3 with the
        // row's selected_idx, which names the mail's title and text), the note's mail mark raised; a later change of mind
        // only moves the choice.
        private void Recommend(long choice)
        {
            var recommendation = data.SelectToken("event.recommendation") as JObject;
            var box = data["mailbox"] as JObject;
            if (recommendation == null || box == null) return;
            bool first = (long)recommendation["selected_idx"] < 0;
            recommendation["selected_idx"] = choice;
            if (!first) return;
            long row = choice >= 10 ? choice - 10 : choice;
            var reward = Row("SELECT recommend_reward_type, recommend_reward_idx, recommend_reward_count FROM recommend_reward_info WHERE idx = $a", row + 1);
            if (reward == null) return;
            var list = (JArray)box["list"];
            list.Add(new JObject { { "uid", list.Select(m => (long)m["uid"]).DefaultIfEmpty(0).Max() + 1 }, { "state", 0 }, { "title", "" },
                { "sent_time", box["current_server_time"] }, { "read_time", 0 }, { "read_due_time", 0 }, { "delete_due_time", 0 },
                { "contents", new JObject { { "type", 3 }, { "selected_idx", row }, { "idx", 0 }, { "text", "" } } },
                { "items", new JArray(new JObject { { "type", reward[0] }, { "idx", reward[1] }, { "count", reward[2] } }) } });
            data["note"]["news"]["mailbox"] = 1;
        }

        // A mail read (mailbox.read: a mail's uid; read_all 1: every mail): an unread mail (state 0) still inside its read_due_time
        // (ms from sent_time, 0: no deadline, on the mailbox's clock) pays its items (a mail item's type is its reward_info idx, 0
        // an item like 2) and becomes read (state 1, read_time now); an expired or already read mail pays nothing. The note's
        // mailbox mark says whether an unread mail is left.
        private void ReadMail(JObject order)
        {
            var box = (JObject)data["mailbox"];
            long now = (long)box["current_server_time"], uid = (long?)order["read"] ?? -1;
            Func<JToken, bool> open = m => (long)m["state"] == 0 && ((long)m["read_due_time"] == 0 || (long)m["sent_time"] + (long)m["read_due_time"] >= now);
            var list = box["list"] as JArray ?? new JArray();
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                foreach (var mail in list.Where(m => open(m) && ((long?)order["read_all"] == 1 || (long)m["uid"] == uid)).ToList())
                {
                    mail["state"] = 1;
                    mail["read_time"] = now;
                    foreach (var item in mail["items"] ?? new JArray())
                        Grant(c, (long)item["type"] == 0 ? 2 : (long)item["type"], (long)item["idx"], (long)item["count"], new JArray());
                }
            }
            if (data.SelectToken("note.news") is JObject) data["note"]["news"]["mailbox"] = list.Any(open) ? 1 : 0;
        }

        // The keep (stay-online) rewards of login_maintain_reward_info (the row the client reads, idx 1). The player's time online
        // (event.connection.elapsed_time, ms) runs on with real time while the server runs; a slot (0-3) whose maintain_time
        // (minutes) it has reached and whose reward_states entry is still 0 is due, and the note says so
        // (note.news.events.connection 1). The claim pays a due slot's reward and marks it received (its state 1); the answer's
        // event.connection lists what was paid: nothing for a slot not reached or already received.
        private void KeepTime()
        {
            var keep = data.SelectToken("event.connection") as JObject;
            if (keep == null) return;
            Tick(keep, "elapsed_time");
            var events = data.SelectToken("note.news.events") as JObject;
            if (events == null) return;
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                events["connection"] = Enumerable.Range(0, 4).Any(i => KeepReward(c, keep, i) != null) ? 1 : 0;
            }
        }

        // A due slot's reward_type, reward_idx, reward_count, else null.
        private object[] KeepReward(SqliteConnection c, JObject keep, long slot)
        {
            var states = keep["reward_states"] as JArray;
            if (states == null || slot < 0 || slot >= states.Count || slot >= 4 || (long)states[(int)slot] != 0) return null;
            var row = Row(c, "SELECT maintain_time_{0}, maintain_reward_type_{0}, maintain_reward_idx_{0}, maintain_reward_count_{0} FROM login_maintain_reward_info WHERE idx = $a"
                .Replace("{0}", (slot + 1).ToString()), 1);
            return row != null && (long)keep["elapsed_time"] >= Convert.ToInt64(row[0]) * 60000 ? row.Skip(1).ToArray() : null;
        }

        private JArray ClaimKeep(long slot)
        {
            var given = new JArray();
            var keep = data.SelectToken("event.connection") as JObject;
            if (keep == null) return given;
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var reward = KeepReward(c, keep, slot);
                if (reward == null) return given;
                keep["reward_states"][(int)slot] = 1;
                Grant(c, Convert.ToInt64(reward[0]), Convert.ToInt64(reward[1]), Convert.ToInt64(reward[2]), given);
            }
            KeepTime();
            return given;
        }

        // The user page's edits (cmd MODIFY, account {...}): the nickname, the greeting and the main ship (main_mentalmodel,
        // a ship uid of the player's, whose ship_idx becomes main_mentalmodel_idx) take the values sent; nothing else in the
        // account is the player's to set. Returns why an edit is refused (not the player's ship), else null.
        private string ModifyAccount(JObject edit)
        {
            var a = Account();
            var uid = edit["main_mentalmodel"];
            if (uid != null)
            {
                var ship = (data["ships"] as JArray ?? new JArray()).FirstOrDefault(s => (long)s["uid"] == (long)uid);
                if (ship == null) return "not the player's ship: " + uid;
                a["main_mentalmodel"] = (long)uid;
                a["main_mentalmodel_idx"] = ship["ship_idx"];
            }
            foreach (var key in new[] { "nickname", "greetings" })
                if (edit[key] != null) a[key] = (string)edit[key];
            return null;
        }

        // The chapter a query names (a chapter read, a stage's go battle) is the one in play, answered as "chapter": the one in
        // play before is kept in chapter_progress under its idx, and the named one comes back from there (a chapter never played
        // is its idx alone with max_stage_idx 0: the client opens it at its first stage). A go battle (an update naming the
        // stage) is also the account's last chapter play, and a sortie counted (achievement chapter_sortie).
        private bool PlayChapter(JObject query, bool update)
        {
            var named = query.SelectToken("chapter.chapter_idx");
            if (named == null || named.Type != JTokenType.Integer || (long)named == 0) return false;
            var stage = query.SelectToken("chapter.latest_stage_idx");
            var last = Account()["last_chapter_play"] as JObject;
            if (update && stage != null && last != null) { last["chapter_idx"] = named; last["latest_stage_idx"] = stage; Achieve("chapter_sortie"); }
            var current = data["chapter"] as JObject;
            if (current != null && (long?)current["chapter_idx"] == (long)named) return update;
            var kept = data["chapter_progress"] as JObject;
            if (kept == null) data["chapter_progress"] = kept = new JObject();
            if (current != null && current["chapter_idx"] != null) kept[(string)current["chapter_idx"]] = current.DeepClone();
            var next = kept[named.ToString()] as JObject;
            kept.Remove(named.ToString());
            data["chapter"] = next ?? new JObject { { "chapter_idx", (long)named }, { "max_stage_idx", 0 }, { "latest_stage_idx", 0 }, { "hidden_stage_idx", 0 },
                { "trophy_reward_states", new JArray(0, 0, 0) }, { "cleared_stages", new JArray() } };
            return true;
        }

        // The end of a strategy stage (cmd REWARD, battle.strategy.result 1 = won): a won stage pays what the map's reward
        // counter shows, 500 gold and 1 diamond for each enemy fleet the map marks sunk (is_destroy), and the stage joins the
        // chapter's cleared stages with the goals it earned. The answer's battle.strategy.result lists the rewards.
        private JArray EndStrategy(int result)
        {
            var reward = new JArray();
            var battle = data["battle"] as JObject;
            if (result != 1 || battle == null) return reward;
            long sunk = (battle.SelectToken("strategy.enemy_fleet") as JArray ?? new JArray()).Count(f => (long?)f["is_destroy"] == 1);
            var finance = data["finance"] as JObject;
            foreach (var pay in new[] { new { idx = 101, key = "gold", count = 500 * sunk }, new { idx = 100, key = "diamond", count = sunk } })
            {
                if (finance != null) finance[pay.key] = ((long?)finance[pay.key] ?? 0) + pay.count;
                reward.Add(new JObject { { "type", 1 }, { "idx", pay.idx }, { "count", pay.count } });
            }
            var chapter = data["chapter"] as JObject;
            if (chapter == null) data["chapter"] = chapter = new JObject();
            var cleared = chapter["cleared_stages"] as JArray;
            if (cleared == null) chapter["cleared_stages"] = cleared = new JArray();
            var stage = cleared.FirstOrDefault(x => (long)x["stage_idx"] == (long)battle["stage_idx"]);
            if (stage == null) cleared.Add(stage = new JObject { { "stage_idx", battle["stage_idx"] }, { "stage_earn_trophy", new JArray(0, 0, 0) } });
            EarnGoals(battle, (JArray)stage["stage_earn_trophy"], sunk);
            stage["destroyed_enemy_count"] = sunk;
            OpenNextStage(chapter, (long)battle["stage_idx"]);
            Achieve("chapter_win"); // the stage's win, counted for the user page
            return reward;
        }

        // An attack started on the map (an update's battle.str_to_tac.standby_info entry in battle mode 1, ATTK) spends the
        // nanomaterial the map asks for it, reckoned as the client's panel reckons it (Fuc.GoBattleRequireNanomaterial): the
        // ships afloat (is_live 1) of the strategy fleet attacking (battle.strategy.my_fleet, by the entry's my_fleet_idx).
        private void SpendAttack(JObject query)
        {
            var standby = query.SelectToken("battle.str_to_tac.standby_info") as JArray;
            var attack = standby == null ? null : standby.FirstOrDefault(x => (long?)x["battle_mode"] == 1);
            if (attack == null) return;
            var fleet = (data.SelectToken("battle.strategy.my_fleet") as JArray ?? new JArray()).FirstOrDefault(f => (long?)f["fleet_idx"] == ((long?)attack["my_fleet_idx"] ?? 0));
            var afloat = (fleet?["ship_info"] as JArray ?? new JArray()).Where(x => (long?)x["is_live"] == 1);
            data["finance"]["nanomaterial"] = (long)data["finance"]["nanomaterial"] - Nanomaterial(afloat.Select(x => new[] { (long)x["idx"], (long)x["level"], (long)x["breakthrough"] }));
        }

        // A daily or raid go-battle spends what the mode's chosen fleet (last_challenge_play.<mode>.fleet_idx) costs in
        // nanomaterial, as a map attack does, once the go itself (its ticket) is taken; with too little nanomaterial it
        // is refused (NOT_ENOUGH_NANOMATERIAL), as it is when the go is (go gives why: no ticket, too few diamonds for an
        // extra one), and nothing is spent.
        private string SpendGo(string mode, Func<string> go)
        {
            long cost = FleetNanomaterial(Account().SelectToken("last_challenge_play." + mode + ".fleet_idx"));
            if ((long)data["finance"]["nanomaterial"] < cost) return "NOT_ENOUGH_NANOMATERIAL";
            string refused = go();
            if (refused != null) return refused;
            data["finance"]["nanomaterial"] = (long)data["finance"]["nanomaterial"] - cost;
            return null;
        }

        // The nanomaterial a sortie of the formation's fleet costs, as the map reckons it (Nanomaterial of its ships).
        private long FleetNanomaterial(JToken fleetIdx)
        {
            var fleet = (JArray)data.SelectToken("main_lobby.setFormation.navy[" + ((long?)fleetIdx ?? 0) + "]");
            return Nanomaterial(data["ships"].Where(x => fleet.Any(uid => (long)uid == (long)x["uid"])).Select(x => new[] { (long)x["ship_idx"], (long)x["level"], (long)x["breakthrough"] }));
        }

        // The nanomaterial ships (each its ship_info idx, level and breakthrough) cost to sortie: for each, its nanomaterial_info
        // row (the ship's class and grade) gives grade_consume, the column of the lowest nanomaterial_level (common_info)
        // reaching the ship's level, and breakthrough_consume of its breakthrough.
        private long Nanomaterial(IEnumerable<long[]> ships)
        {
            long total = 0;
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                foreach (var ship in ships)
                {
                    var level = Row(c, "SELECT MIN(title) FROM common_info WHERE title LIKE 'nanomaterial_level%' AND value >= $a", ship[1]);
                    var cost = Row(c, "SELECT n.grade_consume + n." + level[0] + " + n.breakthrough_consume" + ship[2]
                        + " FROM nanomaterial_info AS n JOIN ship_info AS s ON s.class = n.class AND s.grade = n.grade WHERE s.idx = $a", ship[0]);
                    total += Convert.ToInt64(cost[0]);
                }
            }
            return total;
        }

        // A won stage's goals (its stage_info or hiddenstage_info goal1..3, each a goal_info row) reckoned from the finished
        // map: type 1, value1_count enemy fleets sunk; type 2, won before value1_count turns have ended; type 3, won with
        // fewer than value1_count of the player's ships lost. A goal once earned stays earned.
        private void EarnGoals(JObject battle, JArray trophies, long sunk)
        {
            var goals = Row("SELECT goal1, goal2, goal3 FROM stage_info WHERE idx = $a UNION ALL SELECT goal1, goal2, goal3 FROM hiddenstage_info WHERE idx = $a", (long)battle["stage_idx"]);
            long turns = (long?)battle.SelectToken("strategy.turn_cnt") ?? 0;
            long lost = (long?)battle.SelectToken("strategy.my_ship_destory_cnt") ?? 0;
            for (int i = 0; goals != null && i < 3; i++)
            {
                var goal = Row("SELECT type, value1_count FROM goal_info WHERE idx = $a", goals[i]);
                if (goal != null && (goal[0] == 1 ? sunk >= goal[1] : goal[0] == 2 ? turns < goal[1] : goal[0] == 3 && lost < goal[1])) trophies[i] = 1;
            }
        }

        // A won story stage opens the chapter's next one (stage_info by idx) as its max_stage_idx; the chapter's last one
        // clears the chapter (the account's cleared_chapters, whereupon the client opens the next chapter of its kind) and,
        // every stage of it won, opens its hidden stage (hidden_stage_idx: the chapter's first hiddenstage_info row, if any).
        private void OpenNextStage(JObject chapter, long stageIdx)
        {
            var next = Row("SELECT (SELECT min(n.idx) FROM stage_info AS n WHERE n.chapter_idx = s.chapter_idx AND n.idx > s.idx), s.chapter_idx FROM stage_info AS s WHERE s.idx = $a", stageIdx);
            if (next == null) return;
            if (next[0] > ((long?)chapter["max_stage_idx"] ?? 0)) chapter["max_stage_idx"] = next[0];
            var cleared = Account()["cleared_chapters"] as JArray;
            if (next[0] == 0 && cleared != null && !cleared.Any(x => (long)x == next[1])) cleared.Add(next[1]);
            if (next[0] == 0 && ((long?)chapter["hidden_stage_idx"] ?? 0) == 0)
                chapter["hidden_stage_idx"] = Row("SELECT min(idx) FROM hiddenstage_info WHERE chapter_idx = $a", next[1])[0];
        }

        // A chapter's trophy box claimed (chapter.trophy_reward_idx, the box's index): once the chapter's stages have earned the
        // trophies its chapter_trophy_reward row asks, its reward is paid and its state becomes 2 (received).
        private void ClaimTrophyBox(int box)
        {
            var chapter = (JObject)data["chapter"];
            var states = (JArray)chapter["trophy_reward_states"];
            long trophies = chapter["cleared_stages"].Sum(x => x["stage_earn_trophy"].Count(t => (long)t != 0));
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var row = Row(c, "SELECT trophy_count, reward_type, reward_idx, reward_count FROM chapter_trophy_reward WHERE chapter_idx = $a AND number = $b", chapter["chapter_idx"], box + 1);
                if (row == null || (long)states[box] == 2 || trophies < Convert.ToInt64(row[0])) return;
                states[box] = 2;
                Grant(c, Convert.ToInt64(row[1]), Convert.ToInt64(row[2]), Convert.ToInt64(row[3]), new JArray());
            }
        }

        // A mini game's round ends (mini_game1: the cards, scored in seconds taken, fewer is better; mini_game2: the
        // missiles, scored in missiles caught, more is better): a ticket is spent, the best score kept, and the currency
        // lounge_info names for the game paid, as much as the game's table gives for the score (minigame1_info: the
        // shortest max_time the seconds reach; minigame2_info: the highest score reached; none, nothing).
        private JArray MiniGameResult(string game, long score)
        {
            bool cards = game == "mini_game1";
            var lounge = (JObject)data.SelectToken("base.lounge." + game);
            lounge["available_ticket"] = Math.Max(0L, (long)lounge["available_ticket"] - 1);
            long best = (long?)lounge["best_score"] ?? 0;
            lounge["best_score"] = best == 0 ? score : cards ? Math.Min(best, score) : Math.Max(best, score);
            long idx = 0, count = 0;
            string currency = null;
            using (var c = new SqliteConnection(MasterDb))
            using (var cmd = c.CreateCommand())
            {
                c.Open();
                cmd.CommandText = "SELECT l.reward_type, c.title, " + (cards
                    ? "(SELECT reward_count FROM minigame1_info WHERE max_time >= $score ORDER BY max_time LIMIT 1)"
                    : "(SELECT reward_count FROM minigame2_info WHERE score <= $score ORDER BY score DESC LIMIT 1)")
                    + " FROM lounge_info AS l LEFT JOIN currency_info AS c ON c.idx = l.reward_type WHERE l.open_game = $game";
                cmd.Parameters.AddWithValue("$score", score);
                cmd.Parameters.AddWithValue("$game", cards ? "matching_card_game" : "minimap_touch_game");
                using (var r = cmd.ExecuteReader())
                    if (r.Read())
                    {
                        idx = r.GetInt64(0);
                        currency = r.IsDBNull(1) ? null : r.GetString(1);
                        count = r.IsDBNull(2) ? 0 : r.GetInt64(2);
                    }
            }
            var finance = data["finance"] as JObject;
            if (currency != null && finance != null) finance[currency] = ((long?)finance[currency] ?? 0) + count;
            return new JArray(new JObject { { "type", 1 }, { "idx", idx }, { "count", count } });
        }

        // A new strategy battle (the client sends its map and no enemies) gets the enemy fleets that the
        // master DB places on that map: one fleet a position naming one, with its lead ship (carrying the fleet's Bonus).
        private void PlaceEnemyFleets(JObject query)
        {
            var map = query.SelectToken("battle.strategy.map_idx");
            var fleets = data.SelectToken("battle.strategy.enemy_fleet") as JArray;
            if (map == null || map.Type != JTokenType.Integer || (long)map <= 0 || fleets == null || fleets.Count > 0) return;
            using (var c = new SqliteConnection(MasterDb))
            using (var cmd = c.CreateCommand())
            {
                c.Open();
                cmd.CommandText = "SELECT p.enemy_fleet, s.idx, s.durability, s.operation, s.power, f.bonus_type, f.bonus_amount FROM strategymap_position AS p JOIN fleet_info AS f ON f.idx = p.enemy_fleet "
                    + "JOIN ship_info AS s ON s.idx = f.ship1_idx WHERE p.strategymap_idx = $map AND p.enemy_fleet > 0 ORDER BY p.number";
                cmd.Parameters.AddWithValue("$map", (long)map);
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        fleets.Add(new JObject { { "fleet_idx", r.GetInt64(0) }, { "atk_type", 2 }, { "ship_info", new JArray(Bonus(new JObject {
                            { "uid", 0 }, { "idx", r.GetInt64(1) }, { "fleet_pos", 0 }, { "is_live", 1 }, { "level", 1 }, { "power", r.GetInt64(4) },
                            { "hp", r.GetInt64(2) }, { "maxHp", r.GetInt64(2) }, { "mp", r.GetInt64(3) }, { "maxMp", r.GetInt64(3) } }, r.GetValue(5), r.GetValue(6))) } });
            }
        }

        // A battle started straight from the lobby (no strategy map: challenge, PvP, raid) gets its enemy fleet from the
        // master DB: the fleet_info row named like the stage (else the first row) with its lead ship; enemy uids are not
        // positive (0, -1, ...). The battle map is the first tactics map; no placement buff.
        private void PlaceBattleEnemies(JObject query)
        {
            var battle = data["battle"] as JObject;
            var map = query.SelectToken("battle.strategy.map_idx");
            var fleets = data.SelectToken("battle.strategy.enemy_fleet") as JArray;
            if (battle == null || map == null || map.Type != JTokenType.Integer || (long)map != 0 || fleets == null || fleets.Count > 0 || !(battle["str_to_tac"] is JObject)) return;
            using (var c = new SqliteConnection(MasterDb))
            using (var cmd = c.CreateCommand())
            {
                c.Open();
                cmd.CommandText = "SELECT f.idx, s.idx, s.durability, s.operation, s.power, f.bonus_type, f.bonus_amount FROM fleet_info AS f JOIN ship_info AS s ON s.idx = f.ship1_idx "
                    + "ORDER BY f.idx = $stage DESC, f.idx LIMIT 1";
                cmd.Parameters.AddWithValue("$stage", (long?)battle["stage_idx"] ?? 0);
                var challengeFleet = ChallengeEnemy(c, battle);
                if (challengeFleet != null) fleets.Add(challengeFleet);
                else using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        fleets.Add(new JObject { { "fleet_idx", r.GetInt64(0) }, { "atk_type", 2 }, { "ship_info", new JArray(Bonus(new JObject {
                            { "uid", 0 }, { "idx", r.GetInt64(1) }, { "fleet_pos", 0 }, { "is_live", 1 }, { "level", 1 }, { "power", r.GetInt64(4) },
                            { "hp", r.GetInt64(2) }, { "maxHp", r.GetInt64(2) }, { "mp", r.GetInt64(3) }, { "maxMp", r.GetInt64(3) } }, r.GetValue(5), r.GetValue(6))) } });
                cmd.CommandText = "SELECT min(idx) FROM tacticsmap_info";
                var mapIdx = cmd.ExecuteScalar();
                battle["str_to_tac"]["tacticsmap_idx"] = mapIdx is long ? (long)mapIdx : 0;
            }
            battle["buff_idx"] = 0;
        }

        // An infinite battle's (type 2) enemy is its stage's wave (InfiniteWave); a PvP battle's (type 4) is the opponent kept in pvp.battle: its defence fleet's ships (ship_info's
        // durability and operation); a raid battle's (type 5) is the raid_boss_info boss of the stage_idx (ship idx 0, which
        // the client replaces with the stage), its durability less what its phase took already (phase 1: the boss's
        // phase1_damages, by its place in the phase; later phases: total_damages past the bosses before it). Else null.
        private JObject ChallengeEnemy(SqliteConnection c, JObject battle)
        {
            long type = (long?)battle["type"] ?? 0;
            if (type == 2) return InfiniteWave(c, (long?)battle["stage_idx"] ?? 0);
            var ships = new JArray();
            if (type == 4)
                foreach (var s in data.SelectToken("challenge.pvp.battle.opponent.defense_fleet") as JArray ?? new JArray())
                {
                    var row = Row(c, "SELECT durability, operation FROM ship_info WHERE idx = $a", s["ship_idx"]);
                    if (row != null) ships.Add(new JObject { { "uid", -ships.Count }, { "idx", s["ship_idx"] }, { "fleet_pos", ships.Count }, { "is_live", 1 },
                        { "level", s["level"] }, { "power", s["power"] }, { "hp", Convert.ToInt64(row[0]) }, { "maxHp", Convert.ToInt64(row[0]) }, { "mp", Convert.ToInt64(row[1]) }, { "maxMp", Convert.ToInt64(row[1]) } });
                }
            var raid = data.SelectToken("challenge.raid");
            if (type == 5 && raid != null)
            {
                var boss = Row(c, "SELECT durability, raid_phase, (SELECT count(*) FROM raid_boss_info AS o WHERE o.raid_phase = b.raid_phase AND o.idx < b.idx), "
                    + "(SELECT coalesce(sum(durability), 0) FROM raid_boss_info AS o WHERE o.raid_phase = b.raid_phase AND o.idx < b.idx) FROM raid_boss_info AS b WHERE idx = $a", battle["stage_idx"]);
                if (boss == null) return null;
                long durability = Convert.ToInt64(boss[0]), phase = Convert.ToInt64(boss[1]);
                long taken = phase == 1 ? (long)raid["phase1_damages"][(int)Convert.ToInt64(boss[2])] : Math.Max(0, (long)raid["total_damages"][(int)phase - 1] - Convert.ToInt64(boss[3]));
                ships.Add(new JObject { { "uid", 0 }, { "idx", 0 }, { "fleet_pos", 0 }, { "is_live", 1 }, { "level", 1 }, { "power", 0 },
                    { "hp", durability - taken }, { "maxHp", durability }, { "mp", 0 }, { "maxMp", 0 } });
            }
            return ships.Count == 0 ? null : new JObject { { "fleet_idx", 0 }, { "atk_type", 2 }, { "ship_info", ships } };
        }

        // An infinite battle's wave (type 2): its infinitestage_info stage's fleet with the fleet's lead ship. Null for no
        // such stage.
        private static JObject InfiniteWave(SqliteConnection c, long stage)
        {
            var row = Row(c, "SELECT f.idx, s.idx, s.durability, s.operation, s.power, f.bonus_type, f.bonus_amount FROM infinitestage_info AS i JOIN fleet_info AS f ON f.idx = i.fleet_idx "
                + "JOIN ship_info AS s ON s.idx = f.ship1_idx WHERE i.idx = $a", stage);
            return row == null ? null : new JObject { { "fleet_idx", Convert.ToInt64(row[0]) }, { "atk_type", 2 }, { "ship_info", new JArray(Bonus(new JObject {
                { "uid", 0 }, { "idx", Convert.ToInt64(row[1]) }, { "fleet_pos", 0 }, { "is_live", 1 }, { "level", 1 }, { "power", Convert.ToInt64(row[4]) },
                { "hp", Convert.ToInt64(row[2]) }, { "maxHp", Convert.ToInt64(row[2]) }, { "mp", Convert.ToInt64(row[3]) }, { "maxMp", Convert.ToInt64(row[3]) } }, row[5], row[6])) } };
        }

        // A fleet's bonus (fleet_info bonus_type and bonus_amount) on its lead ship, whose sinking gives it to the other side;
        // a fleet without one (NULL) leaves the ship without the keys, as the client tells a bonus ship by the key.
        private static JObject Bonus(JObject ship, object type, object amount)
        {
            if (type is string) { ship["bonus_type"] = (string)type; ship["bonus_amount"] = Convert.ToInt64(amount); }
            return ship;
        }

        // The end of a PvP, daily, raid or infinite battle (cmd Complete, after CompleteBattle). PvP (type 4) is won, as the client counts it,
        // while a ship of the player's fleet is afloat: common_info pvp_win_point (else pvp_lose_point) is added to the
        // pvp point, a win or lose counted (and the achievement's pvp_win), the battle entered in the history, the opponent let go; the answer's
        // battle.tactics.result.pvp has the grade, point and added_point. Raid (type 5): the damage the fleet delivered (its
        // ships' attacked_damage, at most the boss's HP) is added to the raid's delivered_damage and its phase's total_damages (phase 1: the boss's
        // phase1_damages too), and the fleet's ships are exhausted (exhausted_ship_uids) for the raid.
        private void EndChallengeBattle(JObject sent)
        {
            long type = (long?)sent["type"] ?? 0;
            var result = (JObject)data["battle"]["tactics"]["result"];
            var blue = sent.SelectToken("tactics.result.ships.blue") as JArray ?? new JArray();
            var pvp = data.SelectToken("challenge.pvp") as JObject;
            var raid = data.SelectToken("challenge.raid") as JObject;
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                if (type == 4 && pvp != null)
                {
                    bool win = blue.Any(s => (long)s["hp"] > 0);
                    long added = Convert.ToInt64(Row(c, "SELECT value FROM common_info WHERE title = $a", win ? "pvp_win_point" : "pvp_lose_point")[0]);
                    pvp["point"] = ((long?)pvp["point"] ?? 0) + added;
                    pvp[win ? "win" : "lose"] = ((long?)pvp[win ? "win" : "lose"] ?? 0) + 1;
                    if (win) Achieve("pvp_win");
                    RecordPvp(pvp.SelectToken("battle.opponent"), win, added);
                    pvp.Remove("battle");
                    result["win"] = win ? 1 : 0;
                    result["pvp"] = new JObject { { "grade", pvp["grade"] }, { "point", pvp["point"] }, { "added_point", added } };
                }
                // A daily battle (type 1) won enters its stage in challenge.daily.cleared_stages ({stage_idx, clear_cnt}),
                // which opens the slot's hard stage.
                var daily = data.SelectToken("challenge.daily.cleared_stages") as JArray;
                if (type == 1 && daily != null && (long)result["win"] == 1)
                {
                    var cleared = daily.FirstOrDefault(x => (long)x["stage_idx"] == (long)sent["stage_idx"]);
                    if (cleared == null) daily.Add(cleared = new JObject { { "stage_idx", sent["stage_idx"] }, { "clear_cnt", 0 } });
                    cleared["clear_cnt"] = (long)cleared["clear_cnt"] + 1;
                }
                // An infinite wave (type 2) won: the run goes on at the stage's next_idx (the last stage again after the
                // last), its fleet placed as the battle's enemy for the next wave, and max_wave is at least the won stage's place
                // in infinitestage_info; the wave's nanomaterial adds to the run's total; the ships the fleet sank in the run
                // (its ships' destroyed_ship, counted on from wave to wave) raise max_destroyed_ship and todays_max_destroyed_ship.
                // The answer's battle.tactics.result.infinite has the stage and the total.
                var infinite = data.SelectToken("challenge.infinite") as JObject;
                if (type == 2 && infinite != null)
                {
                    long stage = (long)sent["stage_idx"], next = stage;
                    if ((long)result["win"] == 1)
                    {
                        var row = Row(c, "SELECT next_idx FROM infinitestage_info WHERE idx = $a", stage);
                        if (row != null && Convert.ToInt64(row[0]) != 0) next = Convert.ToInt64(row[0]);
                        infinite["latest_stage_idx"] = next;
                        infinite["max_stage_idx"] = Math.Max((long)infinite["max_stage_idx"], next);
                        data["battle"]["strategy"]["enemy_fleet"] = new JArray(InfiniteWave(c, next));
                        infinite["max_wave"] = Math.Max((long)infinite["max_wave"], Convert.ToInt64(Row(c, "SELECT count(*) FROM infinitestage_info WHERE idx <= $a", stage)[0]));
                    }
                    foreach (var record in new[] { "max_destroyed_ship", "todays_max_destroyed_ship" })
                        infinite[record] = Math.Max((long)infinite[record], blue.Sum(s => (long?)s["destroyed_ship"] ?? 0));
                    infinite["total_nanomaterial"] = (long)infinite["total_nanomaterial"]
                        + ((JArray)result["reward"]).Where(r => Currency(c, (long)r["type"], (long)r["idx"]) == "nanomaterial").Sum(r => (long)r["count"]);
                    result["infinite"] = new JObject { { "latest_stage_idx", next }, { "total_nanomaterial", infinite["total_nanomaterial"] } };
                }
                var boss = type == 5 && raid != null ? Row(c, "SELECT raid_phase, (SELECT count(*) FROM raid_boss_info AS o WHERE o.raid_phase = b.raid_phase AND o.idx < b.idx) "
                    + "FROM raid_boss_info AS b WHERE idx = $a", sent["stage_idx"]) : null;
                if (boss == null) return;
                // No more than the boss had left when the battle placed it.
                long damage = Math.Min(blue.Sum(s => (long?)s["attacked_damage"] ?? 0), (long?)data.SelectToken("battle.strategy.enemy_fleet[0].ship_info[0].hp") ?? long.MaxValue), phase = Convert.ToInt64(boss[0]);
                raid["delivered_damage"] = ((long?)raid["delivered_damage"] ?? 0) + damage;
                raid["total_damages"][(int)phase - 1] = (long)raid["total_damages"][(int)phase - 1] + damage;
                if (phase == 1) raid["phase1_damages"][(int)Convert.ToInt64(boss[1])] = (long)raid["phase1_damages"][(int)Convert.ToInt64(boss[1])] + damage;
                var exhausted = raid["exhausted_ship_uids"] as JArray;
                if (exhausted == null) raid["exhausted_ship_uids"] = exhausted = new JArray();
                foreach (var s in blue.Where(s => s["uid"] != null && !exhausted.Any(u => (long)u == (long)s["uid"]))) exhausted.Add(s["uid"]);
            }
        }

        // A PvP battle fought enters challenge.pvp_history's offense_list, newest first, as the history panel reads it: the
        // opponent's name, level, mental model, points and grade, its defence fleet's power, the win and the points added.
        private void RecordPvp(JToken opponent, bool win, long added)
        {
            if (opponent == null) return;
            var history = data["challenge"]["pvp_history"] as JObject;
            if (history == null) data["challenge"]["pvp_history"] = history = new JObject { { "offense_list", new JArray() }, { "defense_list", new JArray() } };
            ((JArray)history["offense_list"]).Insert(0, new JObject { { "name", opponent["nickname"] }, { "level", opponent["level"] }, { "win", win ? 1 : 0 },
                { "added_point", added }, { "mental_model_idx", opponent["mental_model_idx"] }, { "power", (opponent["defense_fleet"] ?? new JArray()).Sum(s => (long?)s["power"] ?? 0) },
                { "point", opponent["point"] }, { "grade", opponent["grade"] } });
        }

        // One more of an account.achievement counter, as the user page shows them (sorties, wins, ships built, missions).
        private void Achieve(string counter)
        {
            var achievement = Account()["achievement"] as JObject;
            if (achievement != null) achievement[counter] = ((long?)achievement[counter] ?? 0) + 1;
        }

        // Whether the stored values at a path (a JSON path, wildcards allowed) hold a stage idx.
        private bool Cleared(string path, long stage) { return data.SelectTokens(path).SelectMany(t => t is JArray ? t.Children() : (IEnumerable<JToken>)new[] { t }).Any(t => (long)t == stage); }

        // A won simulation battle (battle type 3; the result's win worked out by CompleteBattle) enters its stage_idx in
        // challenge.simulation.cleared_stages and opens the next simulationstage_info stage as max_stage_idx.
        private void ClearSimulation(JToken sent)
        {
            var simulation = data.SelectToken("challenge.simulation") as JObject;
            if (simulation == null || (long?)data.SelectToken("battle.tactics.result.win") != 1) return;
            long stage = (long)sent["stage_idx"];
            var cleared = simulation["cleared_stages"] as JArray;
            if (cleared == null) simulation["cleared_stages"] = cleared = new JArray();
            if (!cleared.Any(x => (long)x == stage)) cleared.Add(stage);
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var next = Row(c, "SELECT min(idx) FROM simulationstage_info WHERE idx > $a", stage);
                if (next != null && !(next[0] is DBNull) && Convert.ToInt64(next[0]) > ((long?)simulation["max_stage_idx"] ?? 0)) simulation["max_stage_idx"] = Convert.ToInt64(next[0]);
            }
        }

        // The battle result (cmd Complete): a win (every red ship sunk, a blue one afloat) pays the enemy fleet's
        // fleet_info rewards (Grant); a won daily battle (type 1) gives the user its dailystage_info stage's user_exp
        // (userlevel_info's steps) and each of the fleet's ships its ship_exp (GainExp, up to the ship's next breakthrough
        // gate). The answer's battle.tactics.result holds the user's and the ships' level/exp, old and new, and the rewards.
        private void CompleteBattle(JObject sent)
        {
            var red = sent.SelectToken("ships.red") as JArray ?? new JArray();
            var blue = sent.SelectToken("ships.blue") as JArray ?? new JArray();
            bool win = red.All(s => (long)s["hp"] <= 0) && blue.Any(s => (long)s["hp"] > 0);
            var reward = new JArray();
            var account = Account();
            var ships = new JObject();
            foreach (var s in blue)
            {
                var stored = (data["ships"] as JArray ?? new JArray()).FirstOrDefault(x => (string)x["uid"] == (string)s["uid"]);
                long level = stored != null ? (long?)stored["level"] ?? 1 : 1, exp = stored != null ? (long?)stored["exp"] ?? 0 : 0;
                ships[(string)s["uid"]] = new JObject { { "level", new JObject { { "old", level }, { "new", level } } }, { "exp", new JObject { { "old", exp }, { "new", exp } } } };
            }
            long userLevel = (long?)account["level"] ?? 1, userExp = (long?)account["exp"] ?? 0;
            if (win)
                using (var c = new SqliteConnection(MasterDb))
                {
                    c.Open();
                    var fleet = data.SelectToken("battle.str_to_tac.enemy_fleet_idx");
                    for (int i = 1; i <= 12; i++)
                    {
                        var row = Row(c, "SELECT reward" + i + "_type, reward" + i + "_idx, reward" + i + "_count FROM fleet_info WHERE idx = $a", fleet != null ? (long)fleet : 0);
                        if (row != null && !(row[0] is DBNull) && Convert.ToInt64(row[0]) != 0) Grant(c, Convert.ToInt64(row[0]), Convert.ToInt64(row[1]), Convert.ToInt64(row[2]), reward);
                    }
                    var gain = (long?)data.SelectToken("battle.type") == 1 ? Row(c, "SELECT user_exp, ship_exp FROM dailystage_info WHERE idx = $a", (long?)data.SelectToken("battle.stage_idx") ?? 0) : null;
                    if (gain != null)
                    {
                        GainExp(account, Convert.ToInt64(gain[0]), long.MaxValue, "userlevel_info");
                        Accrue(account, "userlevel_info");
                        foreach (var stored in (data["ships"] as JArray ?? new JArray()).Where(x => ships[(string)x["uid"]] != null))
                        {
                            GainExp(stored, Convert.ToInt64(gain[1]), LevelCap(stored));
                            Accrue(stored);
                            ships[(string)stored["uid"]]["level"]["new"] = stored["level"];
                            ships[(string)stored["uid"]]["exp"]["new"] = stored["exp"];
                        }
                    }
                }
            var battle = data["battle"] as JObject;
            if (battle == null) data["battle"] = battle = new JObject();
            // A won battle of a stage's map (type 0) sinks the enemy fleet it was fought with, marked on the map as its return marks it.
            var fought = win && (long?)battle["type"] == 0 ? (battle.SelectToken("strategy.enemy_fleet") as JArray ?? new JArray())
                .FirstOrDefault(f => (long?)f["fleet_idx"] == (long?)battle.SelectToken("str_to_tac.enemy_fleet_idx")) : null;
            if (fought != null) fought["is_destroy"] = 1;
            battle["tactics"] = new JObject { { "result", new JObject {
                { "win", win ? 1 : 0 }, { "user", new JObject { { "level", new JObject { { "old", userLevel }, { "new", account["level"] ?? userLevel } } },
                    { "exp", new JObject { { "old", userExp }, { "new", account["exp"] ?? userExp } } } } },
                { "ships", ships }, { "reward", reward } } } };
        }

        // A mode's fleet chosen (account.<mode>.fleet_idx; pvp's offense_fleet_idx or defense_fleet_idx; chapter the scenario's)
        // is kept in the account's last_challenge_play (last_chapter_play for the chapter), not merged.
        private bool ChooseFleet(JObject query)
        {
            var account = query["account"] as JObject;
            bool chosen = false;
            foreach (var mode in new[] { "daily", "infinite", "simulation", "raid", "pvp", "chapter" })
            {
                var choice = account == null ? null : account[mode] as JObject;
                if (choice == null) continue;
                account.Remove(mode);
                Merge((JObject)(mode == "chapter" ? Account()["last_chapter_play"] : Account()["last_challenge_play"][mode]), choice);
                chosen = true;
            }
            return chosen;
        }

        // PvP and raid orders under challenge, answered here and not stored as sent: a store's buy_item {uid, count} pays
        // the shop_info price (its sale price if set) times count in the shop's currency, puts the item into the item
        // storage and marks the store's row sold (state 1), named in the store's bought_item; a league_result claim
        // (league_result: 1) pays the result's rewards and empties them (a raid's got_reward back to 0). Returns why a
        // buy is refused (not on sale, sold, not enough currency), else null.
        private string ChallengeOrders(JObject query)
        {
            foreach (var store in new[] { "pvp_store", "raid_store" })
            {
                var buy = query.SelectToken("challenge." + store + ".buy_item") as JObject;
                if (buy == null) continue;
                buy.Parent.Remove();
                var row = (data.SelectToken("challenge." + store + ".list") as JArray ?? new JArray()).FirstOrDefault(x => (long)x["uid"] == (long)buy["uid"]);
                if (row == null || (long)row["state"] == 1) return "not on sale: " + buy["uid"];
                string currency;
                long cost;
                using (var c = new SqliteConnection(MasterDb))
                using (var cmd = c.CreateCommand())
                {
                    c.Open();
                    cmd.CommandText = "SELECT c.title, CASE WHEN s.sale_price <> 0 THEN s.sale_price ELSE s.currency_price END FROM shop_info AS s "
                        + "JOIN currency_info AS c ON c.idx = s.currency_type WHERE s.idx = $uid";
                    cmd.Parameters.AddWithValue("$uid", (long)row["uid"]);
                    using (var r = cmd.ExecuteReader())
                    {
                        if (!r.Read()) return "not on sale: " + buy["uid"];
                        currency = r.GetString(0);
                        cost = r.GetInt64(1) * (long)buy["count"];
                    }
                }
                var finance = data["finance"] as JObject;
                if (finance == null || ((long?)finance[currency] ?? 0) < cost) return "not enough " + currency;
                finance[currency] = (long)finance[currency] - cost;
                AddItem((long)row["idx"], (long)buy["count"]);
                row["state"] = 1;
                data["challenge"][store]["bought_item"] = new JObject { { "uid", row["uid"] }, { "idx", row["idx"] }, { "count", buy["count"] } };
            }
            foreach (var mode in new[] { "pvp", "raid" })
            {
                var claim = query.SelectToken("challenge." + mode + ".league_result");
                if (claim == null || claim.Type != JTokenType.Integer) continue;
                claim.Parent.Remove();
                var result = data.SelectToken("challenge." + mode + ".league_result") as JObject;
                if (result == null) continue;
                using (var c = new SqliteConnection(MasterDb))
                {
                    c.Open();
                    foreach (var reward in result["rewards"] as JArray ?? new JArray())
                        Grant(c, (long)reward["type"], (long)reward["idx"], (long)reward["count"], new JArray());
                }
                result["rewards"] = new JArray();
                if (mode == "raid") result["got_reward"] = 0;
            }
            // The PvP go-battle (pvp.battle.opponent {username}, an opponent of the list) spends a ticket (SpendTicket, an
            // extra one's price reset_price<max_extra_ticket - extra tickets left + 1>), counts a sortie (achievement
            // pvp_sortie) and keeps the opponent as pvp.battle.opponent.
            var duel = query.SelectToken("challenge.pvp.battle.opponent.username");
            if (duel != null)
            {
                query.SelectToken("challenge.pvp.battle").Parent.Remove();
                var pvp = (JObject)data["challenge"]["pvp"];
                var opponent = (data.SelectToken("challenge.pvp_opponent_list.list") as JArray ?? new JArray()).FirstOrDefault(o => (string)o["username"] == (string)duel);
                if (opponent == null) return "no such opponent: " + duel;
                string refused = SpendTicket((JValue)pvp["available_ticket"], (JValue)pvp["available_extra_ticket"], "challenge_pvp", (long)pvp["max_extra_ticket"] - (long)pvp["available_extra_ticket"] + 1);
                if (refused != null) return refused;
                pvp["battle"] = new JObject { { "opponent", opponent.DeepClone() } };
                Achieve("pvp_sortie");
            }
            // The raid go-battle (raid.latest_phase_idx) goes only for a raid_boss_info boss; else the challenge entry is
            // refused (INVALID_CONDITION_MENTAL_MODEL). It spends its fleet's nanomaterial (SpendGo).
            var raidGo = query.SelectToken("challenge.raid.latest_phase_idx");
            if (raidGo != null && Row("SELECT idx FROM raid_boss_info WHERE idx = $a", (long)raidGo) == null) return "INVALID_CONDITION_MENTAL_MODEL";
            return raidGo != null ? SpendGo("raid", () => null) : null;
        }

        // The lobby's orders, answered here and not stored as sent. main_lobby as a plain value (cmd Add) adds an empty fleet
        // to setFormation.navy for common_info fleet_expand_cost diamonds (too few refuse: NOT_ENOUGH_DIAMOND); ships as an
        // object keyed by uid (cmd Update) sets each named ship's crew_list; chapter.fallback gives the saved stage up (the
        // battle is cleared). Lists refreshed are RefreshList's. Returns why an order is refused, else null.
        private string LobbyOrders(JObject query, int cmd)
        {
            if ((cmd & CmdAdd) != 0 && query["main_lobby"] is JValue)
            {
                query.Remove("main_lobby");
                var finance = (JObject)data["finance"];
                long cost = Common("fleet_expand_cost");
                if ((long)finance["diamond"] < cost) return "NOT_ENOUGH_DIAMOND";
                finance["diamond"] = (long)finance["diamond"] - cost;
                ((JArray)data.SelectToken("main_lobby.setFormation.navy")).Add(new JArray(0, 0, 0));
            }
            if ((cmd & CmdUpdate) == 0) return null;
            var crews = query["ships"] as JObject;
            if (crews != null)
            {
                query.Remove("ships");
                foreach (var order in crews.Properties())
                {
                    var ship = (data["ships"] as JArray ?? new JArray()).FirstOrDefault(s => (string)s["uid"] == order.Name);
                    if (ship != null && order.Value["crew_list"] != null) ship["crew_list"] = order.Value["crew_list"].DeepClone();
                }
            }
            var fallback = query.SelectToken("chapter.fallback");
            if (fallback != null)
            {
                fallback.Parent.Remove();
                data["battle"] = new JObject { { "is_save", 0 } };
            }
            return RefreshList(query, "pvp_opponent_list", "challenge.pvp_opponent_list") ?? RefreshList(query, "pvp_store", "challenge.pvp_store.refresh")
                ?? RefreshList(query, "raid_store", "challenge.raid_store.refresh");
        }

        // A challenge list refreshed (the order at the path given): the PvP opponent list is drawn again from the league's
        // captains (pvp_league.players), those not on it first in a random order, as many as it held; a shop's list is its
        // shop_info rows (shop_type pvp_shop or raid_shop), all on sale. Before its time (pvp_opponent_cooltime minutes,
        // pvpshop_reset_time or raidshop_reset_time hours after the list's start_time, on the challenge's clock) a refresh
        // costs pvp_reset_price PvP coins (the raid shop raid_reset_price raid coins); the list then starts again. Returns
        // why it is refused (not enough coins), else null.
        private string RefreshList(JObject query, string list, string path)
        {
            var order = query.SelectToken(path);
            if (order == null || order.Type != JTokenType.Integer) return null;
            order.Parent.Remove();
            var challenge = (JObject)data["challenge"];
            var stored = (JObject)challenge[list];
            bool raid = list == "raid_store";
            long now = Tick(challenge), due = (long)stored["start_time"]
                + (list == "pvp_opponent_list" ? Common("pvp_opponent_cooltime") * 60000 : Common(raid ? "raidshop_reset_time" : "pvpshop_reset_time") * Hour);
            string coin = raid ? "raid_coin" : "pvp_coin";
            long price = now < due ? Common(raid ? "raid_reset_price" : "pvp_reset_price") : 0, held = (long?)data["finance"][coin] ?? 0;
            if (held < price) return "not enough " + coin;
            data["finance"][coin] = held - price;
            stored["start_time"] = now;
            if (list == "pvp_opponent_list")
            {
                var listed = ((JArray)stored["list"]).Select(o => (string)o["username"]).ToList();
                var drawn = (data.SelectToken("pvp_league.players") as JArray ?? new JArray()).OrderBy(p => listed.Contains((string)p["username"])).ThenBy(p => random.Next());
                stored["list"] = new JArray(drawn.Take(Math.Max(listed.Count, 1)).Select(p => p.DeepClone()));
                return null;
            }
            var rows = new JArray();
            using (var c = new SqliteConnection(MasterDb))
            using (var cmd = c.CreateCommand())
            {
                c.Open();
                cmd.CommandText = "SELECT idx, item_index, item_count FROM shop_info WHERE shop_type = $a ORDER BY priority";
                cmd.Parameters.AddWithValue("$a", raid ? "raid_shop" : "pvp_shop");
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) rows.Add(new JObject { { "uid", r.GetInt64(0) }, { "idx", r.GetInt64(1) }, { "count", r.GetInt64(2) }, { "state", 0 } });
            }
            stored["list"] = rows;
            return null;
        }

        // A common_info value.
        private long Common(string title) { return Row("SELECT value FROM common_info WHERE title = $a", title)[0]; }

        // An item joins the slot holding it already, else the expendable items.
        private void AddItem(long idx, long count)
        {
            var held = data["item_storage"].SelectTokens("*.list[?(@.idx == " + idx + ")]").FirstOrDefault();
            AddItem(held == null ? "expendable" : held.Path.Split('.')[1], idx, count);
        }

        // A page of the raid ranking (ten a page): the league's other players (raid_league.players) and this player (the
        // raid's delivered damage, the main fleet's lead ship) ranked by damage delivered.
        private JArray RaidRankingPage(int page)
        {
            var players = (data.SelectToken("raid_league.players") as JArray ?? new JArray()).Select(p => (JObject)p.DeepClone()).ToList();
            var raid = data.SelectToken("challenge.raid");
            if (raid != null)
            {
                var a = Account();
                var lead = data.SelectToken("main_lobby.setFormation.navy[" + ((long?)data.SelectToken("main_lobby.main_fleet_idx") ?? 0) + "][0]");
                var ship = lead == null ? null : (data["ships"] as JArray ?? new JArray()).FirstOrDefault(x => (long)x["uid"] == (long)lead);
                players.Add(new JObject { { "username", a["username"] }, { "nickname", a["nickname"] }, { "level", a["level"] ?? 1 },
                    { "mental_model_idx", ship == null ? 0 : ship["ship_idx"] }, { "delivered_damage", raid["delivered_damage"] }, { "cleared_time", raid["played_time"] } });
            }
            var ranked = players.OrderByDescending(p => (long)p["delivered_damage"]).ToList();
            for (int i = 0; i < ranked.Count; i++) ranked[i]["ranking"] = i + 1;
            return new JArray(ranked.Skip((page - 1) * 10).Take(10));
        }

        // A clock (a section's current_server_time, or another stored time) starts at the seeded value and runs on with real
        // time while the server runs, so each answer carries the time it was given at.
        private readonly Dictionary<string, long> clockSetAt = new Dictionary<string, long>();
        private const long Hour = 3600000;

        private long Tick(JToken owner, string field = "current_server_time")
        {
            string key = owner.Path + "." + field;
            long real = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), last;
            long now = (long)owner[field] + (clockSetAt.TryGetValue(key, out last) ? real - last : 0);
            owner[field] = now;
            clockSetAt[key] = real;
            return now;
        }

        // The base (asked for or ordered): on its clock (Tick), an extension whose time has run out (excavator or kitchen extension_end_time)
        // raises that building a level (a new excavator mines from then on), and each built excavator's mined_mineral is its level row's
        // mineral_per_hour for the time since its mining_start_time, up to the row's max_mineral. Orders (cmd Update or Add) are carried
        // out and left out of the merge; the answer is null, or why one is refused. extend_station, extend_excavator.<kind> and extend_kitchen pay the next level's row (base_info / excavator{gold,nano,dia}_info on idx % 10 = level, as the
        // client reads them; foodstorage_info on storage_level) when the player's level (station) or the base's level
        // allows: the station rises at once, the others after the row's time in minutes. gain.<kind> pays the excavator's whole mined
        // amount (at least the row's min_mineral) into finance and starts its mining again. dormitory.kitchen.buy_food
        // {idx, count} pays food_info's price count times into the kitchen's storage (under 999 of a kind).
        // dormitory.kitchen.calc_exp feeds the resting ships from the meal, one food a ship an hour since the last
        // reckoning, each (its slot and the ship in ships) earning the dormitory's exp_per_hour an hour (a level's exp is shiplevel_info's step),
        // up to the ship's next breakthrough's needed_level (LevelCap), where the rest's exp is lost.
        // dormitory.kitchen.consume_food [{idx, count}] takes that food from the storage into the meal (food_info's food_amount
        // each, the meal held to the storage level's food_max), after reckoning the meal so far. dormitory.slots.<index> {uid}
        // puts that ship (or none, uid 0) into an open slot, after reckoning the meal so far; a ship rests in one slot at most.
        // dormitory given as a plain value (cmd Add) opens the first closed slot for its dormitoryslot_info price (the rows in idx
        // order, one a slot) in diamonds (too few refuse: NOT_ENOUGH_DIAMOND); slotAnswer is then that slot alone, under its index.
        private string Base(JObject order, bool update, out JObject slotAnswer)
        {
            slotAnswer = null;
            var b = data["base"] as JObject;
            if (b == null) return null;
            long now = Tick(data["base"]), baseLevel = (long)b["station"]["level"];
            var kitchen = b.SelectToken("dormitory.kitchen") as JObject;
            foreach (var building in ((JObject)b["excavator"]).Properties().Select(p => p.Value).Concat(new[] { kitchen }).OfType<JObject>())
                if ((long)building["extension_end_time"] > 0 && (long)building["extension_end_time"] <= now)
                {
                    building["level"] = (long)building["level"] + 1;
                    if ((long?)building["mining_start_time"] == 0) building["mining_start_time"] = building["extension_end_time"];
                    building["extension_end_time"] = 0;
                }
            var tables = new Dictionary<string, string> { { "gold", "excavatorgold_info" }, { "nanomaterial", "excavatornano_info" }, { "diamond", "excavatordia_info" } };
            foreach (var kind in tables.Keys)
            {
                var excavator = b["excavator"][kind] as JObject;
                var row = excavator == null || (long)excavator["level"] == 0 ? null : Row("SELECT mineral_per_hour, max_mineral FROM " + tables[kind] + " WHERE idx % 10 = $a", (long)excavator["level"]);
                if (row != null) excavator["mined_mineral"] = Math.Min(row[1], row[0] * (double)(now - (long)excavator["mining_start_time"]) / Hour);
            }
            if (!update) return null;
            var finance = (JObject)data["finance"];
            Func<string, long, string> pay = (key, price) =>
            {
                if ((long?)finance[key] < price) return "not enough " + key;
                finance[key] = (long)finance[key] - price;
                return null;
            };
            if (order.Remove("extend_station"))
            {
                var row = Row("SELECT user_level, gold FROM base_info WHERE idx % 10 = $a", baseLevel + 1);
                if (row == null || (long)Account()["level"] < row[0]) return "station at its top or player level too low";
                string refused = pay("gold", row[1]);
                if (refused != null) return refused;
                b["station"]["level"] = baseLevel + 1;
            }
            var excavators = order["extend_excavator"] as JObject;
            order.Remove("extend_excavator");
            foreach (var kind in excavators == null ? new string[0] : excavators.Properties().Select(p => p.Name).Where(tables.ContainsKey))
            {
                var excavator = (JObject)b["excavator"][kind];
                var row = Row("SELECT base_level, gold, time FROM " + tables[kind] + " WHERE idx % 10 = $a", (long)excavator["level"] + 1);
                if (row == null || baseLevel < row[0] || (long)excavator["extension_end_time"] != 0) return "excavator at its top, base level too low or extension running";
                string refused = pay("gold", row[1]);
                if (refused != null) return refused;
                excavator["extension_end_time"] = now + row[2] * 60000;
            }
            if (order.Remove("extend_kitchen"))
            {
                var row = Row("SELECT base_level, currency_price, time, currency_type FROM foodstorage_info WHERE storage_level = $a", (long)kitchen["level"] + 1);
                if (row == null || baseLevel < row[0] || (long)kitchen["extension_end_time"] != 0) return "kitchen at its top, base level too low or extension running";
                string refused = pay(Currency(row[3]), row[1]);
                if (refused != null) return refused;
                kitchen["extension_end_time"] = now + row[2] * 60000;
            }
            var gains = order["gain"] as JObject;
            order.Remove("gain");
            foreach (var kind in gains == null ? new string[0] : gains.Properties().Select(p => p.Name).Where(tables.ContainsKey))
            {
                var excavator = (JObject)b["excavator"][kind];
                var row = Row("SELECT min_mineral FROM " + tables[kind] + " WHERE idx % 10 = $a", (long)excavator["level"]);
                long mined = (long)Math.Floor((double)excavator["mined_mineral"]);
                if ((long)excavator["level"] == 0 || row == null || mined < row[0] || mined == 0) return "nothing mined to collect";
                finance[kind] = ((long?)finance[kind] ?? 0) + mined;
                excavator["mined_mineral"] = 0;
                excavator["mining_start_time"] = now;
            }
            var dormitory = b["dormitory"] as JObject;
            if (order["dormitory"] != null && !(order["dormitory"] is JObject))
            {
                order.Remove("dormitory");
                var slots = (JArray)dormitory["slots"];
                var closed = slots.FirstOrDefault(s => (long)s["state"] == 0);
                var row = closed == null ? null : Row("SELECT dia FROM dormitoryslot_info ORDER BY idx LIMIT 1 OFFSET $a", slots.IndexOf(closed));
                if (row == null) return "no closed slot";
                if (pay("diamond", row[0]) != null) return "NOT_ENOUGH_DIAMOND";
                closed["state"] = 1;
                slotAnswer = new JObject { { slots.IndexOf(closed).ToString(), closed.DeepClone() } };
            }
            var placed = order.SelectToken("dormitory.slots") as JObject;
            if (placed != null)
            {
                placed.Parent.Remove();
                Feed(dormitory, now);
                var slots = (JArray)dormitory["slots"];
                foreach (var p in placed.Properties())
                {
                    int index;
                    long uid = (long?)p.Value["uid"] ?? 0;
                    var ship = (data["ships"] as JArray ?? new JArray()).FirstOrDefault(s => (long)s["uid"] == uid);
                    if (!int.TryParse(p.Name, out index) || index < 0 || index >= slots.Count || (long)slots[index]["state"] == 0) return "no such open slot";
                    if (uid != 0 && (ship == null || slots.Where((s, i) => i != index).Any(s => (long)s["uid"] == uid))) return "no such ship or resting elsewhere";
                    var slot = (JObject)slots[index];
                    long level = ship == null ? 0 : (long)ship["level"], exp = ship == null ? 0 : (long)ship["exp"];
                    foreach (var value in new Dictionary<string, long> { { "state", uid == 0 ? 1 : 2 }, { "uid", uid }, { "level", level }, { "old_level", level }, { "exp", exp },
                        { "old_exp", exp }, { "earned_exp", 0 }, { "max_exp", uid == 0 ? 0 : LevelStep(level) }, { "accrued_exp", 0 }, { "old_accrued_exp", 0 },
                        { "accrued_earned_exp", 0 }, { "accrued_max_exp", uid == 0 ? 0 : LevelStep(level) }, { "usage_start_time", uid == 0 ? 0 : now } })
                        slot[value.Key] = value.Value;
                }
                MealEnd(dormitory);
            }
            var kitchenOrder = order.SelectToken("dormitory.kitchen") as JObject;
            var buy = kitchenOrder == null ? null : kitchenOrder["buy_food"] as JObject;
            if (buy != null)
            {
                kitchenOrder.Remove("buy_food");
                long idx = (long)buy["idx"], count = (long)buy["count"];
                var row = Row("SELECT currency_price, currency_type FROM food_info WHERE idx = $a", idx);
                var storage = (JArray)kitchen["storage"];
                var kept = storage.FirstOrDefault(f => (long)f["idx"] == idx);
                if (row == null || count <= 0 || (kept == null ? 0 : (long)kept["count"]) + count >= 999) return "no such food or too many";
                string refused = pay(Currency(row[1]), row[0] * count);
                if (refused != null) return refused;
                if (kept == null) storage.Add(kept = new JObject { { "idx", idx }, { "count", 0 }, { "buff_start_time", 0 }, { "buff_end_time", 0 } });
                kept["count"] = (long)kept["count"] + count;
            }
            var consumed = kitchenOrder == null ? null : kitchenOrder["consume_food"] as JArray;
            if (consumed != null)
            {
                kitchenOrder.Remove("consume_food");
                var storage = (JArray)kitchen["storage"];
                var taken = consumed.Select(f => new { kept = storage.FirstOrDefault(s => (long)s["idx"] == (long)f["idx"]), count = (long)f["count"],
                    row = Row("SELECT food_amount FROM food_info WHERE idx = $a", (long)f["idx"]) }).ToList();
                if (taken.Any(f => f.kept == null || f.row == null || f.count <= 0 || (long)f.kept["count"] < f.count)) return "not so much of that food stored";
                Feed(dormitory, now);
                var meal = (JObject)kitchen["meal"];
                var max = Row("SELECT food_max FROM foodstorage_info WHERE storage_level = $a", (long)kitchen["level"]);
                foreach (var f in taken) f.kept["count"] = (long)f.kept["count"] - f.count;
                meal["current_amount"] = Math.Min(max == null ? 0 : max[0], (long)meal["current_amount"] + taken.Sum(f => f.row[0] * f.count));
                MealEnd(dormitory);
            }
            if (kitchenOrder != null && kitchenOrder.Remove("calc_exp")) Feed((JObject)b["dormitory"], now);
            return null;
        }

        private void Feed(JObject dormitory, long now)
        {
            var meal = (JObject)dormitory["kitchen"]["meal"];
            var resting = ((JArray)dormitory["slots"]).Where(s => (long)s["state"] == 2 && (long)s["uid"] != 0).ToList();
            long last = (long)meal["exp_refreshed_time"], amount = (long)meal["current_amount"];
            long hours = last == 0 ? 0 : Math.Max(0, (now - last) / Hour), fed = resting.Count == 0 ? 0 : Math.Min(hours, amount / resting.Count);
            long refreshed = last == 0 || fed < hours ? now : last + fed * Hour, left = amount - fed * resting.Count;
            meal["last_exp_refreshed_time"] = last == 0 ? now : last;
            meal["exp_refreshed_time"] = refreshed;
            meal["last_current_amount"] = amount;
            meal["current_amount"] = left;
            MealEnd(dormitory);
            foreach (var slot in resting)
            {
                long earned = fed * (long)dormitory["exp_per_hour"];
                slot["old_level"] = slot["level"];
                slot["old_exp"] = slot["exp"];
                slot["old_accrued_exp"] = slot["accrued_exp"];
                slot["earned_exp"] = earned;
                slot["accrued_exp"] = (long)slot["accrued_exp"] + earned;
                var ship = (data["ships"] as JArray ?? new JArray()).FirstOrDefault(s => (long)s["uid"] == (long)slot["uid"]);
                long cap = ship == null ? long.MaxValue : LevelCap(ship);
                GainExp(slot, earned, cap);
                if (ship != null) { GainExp(ship, earned, cap); Accrue(ship); } // the rest's exp is the ship's
            }
        }

        // The level a ship's exp stops at: its next breakthrough's needed_level (ship_breakthrough_augment), none after the last.
        private long LevelCap(JToken ship)
        {
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var next = Row(c, "SELECT needed_level FROM ship_breakthrough_augment WHERE ship_idx = $a AND breakthrough_count = $b", ship["ship_idx"], ((long?)ship["breakthrough"] ?? 0) + 1);
                return next != null ? Convert.ToInt64(next[0]) : long.MaxValue;
            }
        }

        // Adds exp to a level (a ship's or a resting slot's level, exp, max_exp; the user's with userlevel_info): each level
        // takes the table's step, up to top (where the exp left over is lost) or the table's last level (where the exp runs on).
        private void GainExp(JToken holder, long earned, long top, string table = "shiplevel_info")
        {
            long level = (long)holder["level"], exp = (long)holder["exp"] + earned, step;
            while ((step = LevelStep(level, table)) > 0 && exp >= step && LevelStep(level + 1, table) > 0 && level < top) { exp -= step; level++; }
            holder["level"] = level;
            holder["exp"] = level == top ? 0 : exp;
            holder["max_exp"] = LevelStep(level, table);
        }

        // A ship's (or with userlevel_info the user's) exp counted from level 1, as the growth preview reads it: accrued_max_exp
        // is the table's experience_max of its level, accrued_exp what it has of it.
        private void Accrue(JToken ship, string table = "shiplevel_info")
        {
            var row = Row("SELECT experience_max FROM " + table + " WHERE level = $a", (long)ship["level"]);
            ship["accrued_max_exp"] = row == null ? 0 : row[0];
            ship["accrued_exp"] = (long)ship["accrued_max_exp"] - (long)ship["max_exp"] + (long)ship["exp"];
        }

        // When the meal runs out: one food a resting ship an hour from the last reckoning (0 with no ship resting or no food).
        private static void MealEnd(JObject dormitory)
        {
            var meal = (JObject)dormitory["kitchen"]["meal"];
            long resting = ((JArray)dormitory["slots"]).Count(s => (long)s["state"] == 2 && (long)s["uid"] != 0), left = (long)meal["current_amount"];
            meal["consuming_end_time"] = resting == 0 || left == 0 ? 0 : (long)meal["exp_refreshed_time"] + left / resting * Hour;
        }

        // The exp a ship's level takes (or the user's, with userlevel_info): the table's experience_max runs on from level to
        // level; 0 past the table.
        private long LevelStep(long level, string table = "shiplevel_info")
        {
            var row = Row("SELECT a.experience_max - ifnull((SELECT b.experience_max FROM " + table + " AS b WHERE b.level = a.level - 1), 0) FROM " + table + " AS a WHERE a.level = $a", level);
            return row == null ? 0 : row[0];
        }

        // The finance key of a currency_info idx (its title).
        private string Currency(long idx)
        {
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var title = Row(c, "SELECT title FROM currency_info WHERE idx = $a", idx);
                return title == null ? "" : (string)title[0];
            }
        }

        // The first row of a master DB query with one value ($a), as numbers; null when none.
        private long[] Row(string sql, object value)
        {
            using (var c = new SqliteConnection(MasterDb))
            {
                c.Open();
                var row = Row(c, sql, value);
                return row == null ? null : row.Select(v => v is DBNull ? 0 : Convert.ToInt64(v)).ToArray();
            }
        }

        private JObject Log(JObject req)
        {
            var sid = (string)req["sid"];
            if (!sids.Contains(sid ?? "")) return NoSession();
            var entries = req["data"] as JArray ?? new JArray();
            foreach (var e in entries) Logs.Add(new JObject { { "sid", sid }, { "log_type", req["log_type"] }, { "entry", e.DeepClone() } });
            return new JObject { { "ret_code", 0 } };
        }

        private static JObject NoSession()
        {
            return new JObject { { "ret_code", FailedToGetSessionBySid }, { "message", "FAILED_TO_GET_SESSION_BY_SID" } };
        }

        // Objects merge key by key; arrays element by element as the client sends them (its saves send only what changed):
        // an empty element keeps what is stored there, an object or array element merges into the stored one, and the
        // array takes the sent length; any other value replaces.
        private static void Merge(JObject target, JObject source)
        {
            foreach (var p in source.Properties())
            {
                var merged = Merge(target[p.Name], p.Value);
                if (merged != target[p.Name]) target[p.Name] = merged;
            }
        }

        private static JToken Merge(JToken stored, JToken sent)
        {
            if (stored is JObject && sent is JObject) { Merge((JObject)stored, (JObject)sent); return stored; }
            var storedItems = stored as JArray;
            if (storedItems == null || !(sent is JArray)) return sent.DeepClone();
            return new JArray(sent.Select((item, i) => i >= storedItems.Count ? item.DeepClone()
                : item is JContainer && !item.HasValues ? storedItems[i] : Merge(storedItems[i], item)));
        }

        // An empty object (or a non-object) removes the key; a non-empty object removes the nested keys it names.
        private static void DeleteFrom(JObject target, JObject names)
        {
            foreach (var p in names.Properties())
            {
                var s = p.Value as JObject;
                var t = target[p.Name] as JObject;
                if (s != null && s.Count > 0 && t != null) DeleteFrom(t, s);
                else target.Remove(p.Name);
            }
        }
    }
}

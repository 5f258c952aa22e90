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
        private const int CmdAdd = 1, CmdGet = 2, CmdUpdate = 4, CmdDelete = 8, CmdSell = 32, CmdItemStorage = 64, CmdComplete = 256, CmdReward = 1024;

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

        private JObject Login(JObject req)
        {
            var a = Account();
            string username = (string)req["username"];
            if (!Registered(username, (string)req["social_id"]))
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
            if ((cmd & CmdDelete) != 0) { DeleteFrom(data, query); changed = true; }
            if ((cmd & (CmdAdd | CmdUpdate)) != 0) { Merge(data, query); PlaceEnemyFleets(query); PlaceBattleEnemies(query); Develop(query); Research(query); changed = true; }
            if ((cmd & (CmdSell | CmdItemStorage)) != 0) { Sell(query); changed = true; }
            if ((cmd & CmdComplete) != 0 && query.SelectToken("battle.tactics.result") is JObject) { CompleteBattle((JObject)query.SelectToken("battle.tactics.result")); changed = true; }
            JArray stageReward = null;
            if ((cmd & CmdReward) != 0 && query.SelectToken("battle.strategy.result") != null) { stageReward = EndStrategy((int)query.SelectToken("battle.strategy.result")); changed = true; }
            if (changed) Save();
            foreach (var p in asked.Properties())
                res[p.Name] = data[p.Name] != null ? data[p.Name].DeepClone() : new JObject();
            if (stageReward != null && res.SelectToken("battle.strategy") is JObject) res["battle"]["strategy"]["result"] = stageReward;
            return res;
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
                    using (var c = new SqliteConnection("Data Source=" + Path.Combine(WorkDir, "arpeggio.db") + ";Pooling=False"))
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

        // Ship growth (character_development enhance/breakthrough): the source ships and items the request
        // names are used up, and the answer is the target ship as stored (the exp the real server works
        // out from them is not reckoned here).
        private void Develop(JObject query)
        {
            var dev = query["character_development"] as JObject;
            var order = dev == null ? null : (dev["enhance"] ?? dev["breakthrough"]) as JObject;
            var ships = data["ships"] as JArray;
            if (order == null || ships == null) return;
            var used = order["source_ship_uids"].Select(u => (long)u).ToList();
            foreach (var ship in ships.Where(x => used.Contains((long)x["uid"])).ToList()) ship.Remove();
            foreach (var item in (order["ship_fragment_items"] ?? order["hyuga_items"]).Children())
                foreach (var kept in data["item_storage"].SelectTokens("*.list[?(@.idx == " + (long)item["idx"] + ")]").ToList())
                    kept["count"] = (long)kept["count"] - (long)item["count"];
            var target = ships.First(x => (long)x["uid"] == (long)order["target_ship_uid"]);
            data["character_development"] = new JObject { { "ship_uid", target["uid"] }, { "exp", target["exp"] }, { "level", target["level"] },
                { "breakthrough", target["breakthrough"] }, { "great_success", 0 } };
        }

        // Skill research (ship_skill_research): the ship's skill named by research_target keeps the research tree nodes
        // sent, and the answer lists them under that skill (the material the real server takes for them is not reckoned here).
        private void Research(JObject query)
        {
            var order = query["ship_skill_research"] as JObject;
            var ships = data["ships"] as JArray;
            if (order == null || order["research_target"] == null || ships == null) return;
            string skill = (string)order["research_target"];
            var nodes = order["research_tree_indices"];
            ships.First(x => (long)x["uid"] == (long)order["ship_uid"])[skill]["research_tree_indices"] = nodes.DeepClone();
            data["ship_skill_research"] = new JObject { { skill, new JObject { { "research_tree_indices", nodes.DeepClone() } } } };
        }

        // The end of a strategy stage (cmd REWARD, battle.strategy.result 1 = won): a won stage pays what the map's reward
        // counter shows, 500 gold and 1 diamond for each enemy fleet sunk (all of the map's), and the stage joins the
        // chapter's cleared stages with its first goal (the clear) earned. The answer's battle.strategy.result lists the rewards.
        private JArray EndStrategy(int result)
        {
            var reward = new JArray();
            var battle = data["battle"] as JObject;
            if (result != 1 || battle == null) return reward;
            long sunk = (battle.SelectToken("strategy.enemy_fleet") as JArray ?? new JArray()).Count;
            var finance = data["finance"] as JObject;
            foreach (var pay in new[] { new { idx = 101, key = "gold", count = 500 * sunk }, new { idx = 102, key = "diamond", count = sunk } })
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
            stage["stage_earn_trophy"][0] = 1;
            stage["destroyed_enemy_count"] = sunk;
            return reward;
        }

        // A new strategy battle (the client sends its map and no enemies) gets the enemy fleets that the
        // master DB places on that map: one fleet a position naming one, with its lead ship.
        private void PlaceEnemyFleets(JObject query)
        {
            var map = query.SelectToken("battle.strategy.map_idx");
            var fleets = data.SelectToken("battle.strategy.enemy_fleet") as JArray;
            if (map == null || map.Type != JTokenType.Integer || (long)map <= 0 || fleets == null || fleets.Count > 0) return;
            using (var c = new SqliteConnection("Data Source=" + Path.Combine(WorkDir, "arpeggio.db") + ";Pooling=False"))
            using (var cmd = c.CreateCommand())
            {
                c.Open();
                cmd.CommandText = "SELECT p.enemy_fleet, s.idx, s.durability, s.operation, s.power FROM strategymap_position AS p JOIN fleet_info AS f ON f.idx = p.enemy_fleet "
                    + "JOIN ship_info AS s ON s.idx = f.ship1_idx WHERE p.strategymap_idx = $map AND p.enemy_fleet > 0 ORDER BY p.number";
                cmd.Parameters.AddWithValue("$map", (long)map);
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        fleets.Add(new JObject { { "fleet_idx", r.GetInt64(0) }, { "atk_type", 2 }, { "ship_info", new JArray(new JObject {
                            { "uid", 0 }, { "idx", r.GetInt64(1) }, { "fleet_pos", 0 }, { "is_live", 1 }, { "level", 1 }, { "power", r.GetInt64(4) },
                            { "hp", r.GetInt64(2) }, { "maxHp", r.GetInt64(2) }, { "mp", r.GetInt64(3) }, { "maxMp", r.GetInt64(3) } }) } });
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
            using (var c = new SqliteConnection("Data Source=" + Path.Combine(WorkDir, "arpeggio.db") + ";Pooling=False"))
            using (var cmd = c.CreateCommand())
            {
                c.Open();
                cmd.CommandText = "SELECT f.idx, s.idx, s.durability, s.operation, s.power FROM fleet_info AS f JOIN ship_info AS s ON s.idx = f.ship1_idx "
                    + "ORDER BY f.idx = $stage DESC, f.idx LIMIT 1";
                cmd.Parameters.AddWithValue("$stage", (long?)battle["stage_idx"] ?? 0);
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        fleets.Add(new JObject { { "fleet_idx", r.GetInt64(0) }, { "atk_type", 2 }, { "ship_info", new JArray(new JObject {
                            { "uid", 0 }, { "idx", r.GetInt64(1) }, { "fleet_pos", 0 }, { "is_live", 1 }, { "level", 1 }, { "power", r.GetInt64(4) },
                            { "hp", r.GetInt64(2) }, { "maxHp", r.GetInt64(2) }, { "mp", r.GetInt64(3) }, { "maxMp", r.GetInt64(3) } }) } });
                cmd.CommandText = "SELECT min(idx) FROM tacticsmap_info";
                var mapIdx = cmd.ExecuteScalar();
                battle["str_to_tac"]["tacticsmap_idx"] = mapIdx is long ? (long)mapIdx : 0;
            }
            battle["buff_idx"] = 0;
        }

        // The battle result (cmd Complete): a win (every red ship sunk, a blue one afloat) pays the enemy fleet's
        // fleet_info rewards, currencies into finance. The answer's battle.tactics.result holds the user's and the
        // ships' level/exp (unchanged here) and the rewards.
        private void CompleteBattle(JObject sent)
        {
            var red = sent.SelectToken("ships.red") as JArray ?? new JArray();
            var blue = sent.SelectToken("ships.blue") as JArray ?? new JArray();
            bool win = red.All(s => (long)s["hp"] <= 0) && blue.Any(s => (long)s["hp"] > 0);
            var reward = new JArray();
            if (win)
                using (var c = new SqliteConnection("Data Source=" + Path.Combine(WorkDir, "arpeggio.db") + ";Pooling=False"))
                using (var cmd = c.CreateCommand())
                {
                    c.Open();
                    var fleet = data.SelectToken("battle.str_to_tac.enemy_fleet_idx");
                    for (int i = 1; i <= 12; i++)
                    {
                        cmd.Parameters.Clear();
                        cmd.CommandText = "SELECT reward" + i + "_type, reward" + i + "_idx, reward" + i + "_count, "
                            + "(SELECT c.title FROM currency_info AS c, reward_info AS t WHERE t.idx = reward" + i + "_type AND t.table_name = 'currency_info' AND c.idx = reward" + i + "_idx) "
                            + "FROM fleet_info WHERE idx = $fleet";
                        cmd.Parameters.AddWithValue("$fleet", fleet != null ? (long)fleet : 0);
                        using (var r = cmd.ExecuteReader())
                            while (r.Read())
                            {
                                if (r.IsDBNull(0) || r.GetInt64(0) == 0) continue;
                                reward.Add(new JObject { { "type", r.GetInt64(0) }, { "idx", r.GetInt64(1) }, { "count", r.GetInt64(2) } });
                                var finance = data["finance"] as JObject;
                                if (!r.IsDBNull(3) && finance != null) finance[r.GetString(3)] = ((long?)finance[r.GetString(3)] ?? 0) + r.GetInt64(2);
                            }
                    }
                }
            var account = Account();
            var ships = new JObject();
            foreach (var s in blue)
            {
                var stored = (data["ships"] as JArray ?? new JArray()).FirstOrDefault(x => (string)x["uid"] == (string)s["uid"]);
                long level = stored != null ? (long?)stored["level"] ?? 1 : 1, exp = stored != null ? (long?)stored["exp"] ?? 0 : 0;
                ships[(string)s["uid"]] = new JObject { { "level", new JObject { { "old", level }, { "new", level } } }, { "exp", new JObject { { "old", exp }, { "new", exp } } } };
            }
            long userLevel = (long?)account["level"] ?? 1, userExp = (long?)account["exp"] ?? 0;
            var battle = data["battle"] as JObject;
            if (battle == null) data["battle"] = battle = new JObject();
            battle["tactics"] = new JObject { { "result", new JObject {
                { "win", win ? 1 : 0 }, { "user", new JObject { { "level", new JObject { { "old", userLevel }, { "new", userLevel } } }, { "exp", new JObject { { "old", userExp }, { "new", userExp } } } } },
                { "ships", ships }, { "reward", reward } } } };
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

        // Objects merge key by key; any other value replaces.
        private static void Merge(JObject target, JObject source)
        {
            foreach (var p in source.Properties())
            {
                var t = target[p.Name] as JObject;
                var s = p.Value as JObject;
                if (t != null && s != null) Merge(t, s);
                else target[p.Name] = p.Value.DeepClone();
            }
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

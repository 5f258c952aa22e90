using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace arpeggio.net {

    /// <summary>
    /// Logs piled by type until the connector sends them. Each type is kept in the file
    /// ./arpeggio.{log_type}.log, one JSON object a line, so unsent logs outlive the app.
    /// </summary>
    public class PiledLogsBundle {
        private readonly Dictionary<string, JsonObjects> piles = new Dictionary<string, JsonObjects>();

        private static string path(string log_type) {
            return "./arpeggio." + log_type + ".log";
        }

        /// <summary>UTF-8 bytes of every piled log.</summary>
        public long size {
            get {
                return piles.Values.SelectMany(list => list).Sum(datum => (long)Encoding.UTF8.GetByteCount(datum.ToString()));
            }
        }

        public IEnumerable<string> log_types {
            get { return piles.Keys.ToList(); }
        }

        public void load() {
            piles.Clear();
            foreach (string file in Directory.GetFiles(".", "arpeggio.*.log")) {
                string name = Path.GetFileName(file);
                string log_type = name.Substring("arpeggio.".Length, name.Length - "arpeggio.".Length - ".log".Length);
                piles[log_type] = new JsonObjects(File.ReadAllLines(file).Where(line => line.Length > 0).Select(JsonObject.parse));
            }
        }

        public void @add(string log_type, JsonObject datum) {
            pile(log_type).Add(datum);
            File.AppendAllText(path(log_type), datum.ToString() + "\n");
        }

        /// <summary>A copy of the type's piled logs; later adds do not change it.</summary>
        public JsonObjects getList(string log_type) {
            return new JsonObjects(pile(log_type));
        }

        /// <summary>After a failed send the type's logs stay piled; the file is written again from them.</summary>
        public void restore(string log_type) {
            File.WriteAllLines(path(log_type), pile(log_type).Select(datum => datum.ToString()));
        }

        /// <summary>After a successful send the type's logs are dropped, file included.</summary>
        public void flush(string log_type) {
            piles.Remove(log_type);
            File.Delete(path(log_type));
        }

        private JsonObjects pile(string log_type) {
            JsonObjects list;
            if (!piles.TryGetValue(log_type, out list)) {
                piles[log_type] = list = new JsonObjects();
            }
            return list;
        }
    }
}

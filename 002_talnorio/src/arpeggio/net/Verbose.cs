using UniRx;

namespace arpeggio.net {

    /// <summary>
    /// Levelled client log: a message is written when its level is at most Verbose.level.
    /// </summary>
    public static class Verbose {
        public static int level = 1;

        public static void log(int lv, string format, params object[] args) {
            if (lv > level) {
                return;
            }
            UnityEngine.Debug.Log(args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        /// <summary>
        /// Writes the message as log does and, once a session exists, also sends it to the game
        /// server's log.
        /// </summary>
        public static void log2ServerInstantly(int lv, string format, params object[] args) {
            log(lv, format, args);
            if (Connector.instance == null || !Connector.instance.connected) {
                return;
            }
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            Connector.instance.logInstantly("client.verbose", new JsonObject { { "level", lv }, { "message", message } })
                .Subscribe(_ => { }, _ => { });
        }
    }
}

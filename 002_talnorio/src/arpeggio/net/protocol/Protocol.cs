/*
 * Holds the server result codes, the exceptions raised for a failed or unanswered request, and the
 * classes that carry a request with its answer. Error turns a numeric ret_code into a message
 * through the Code names. Preload and Login extend ReturnedData, so each keeps its request and
 * response JSON beside its own fields.
 */
using System;

namespace arpeggio.net.protocol {

    /// <summary>
    /// Result codes in a response's ret_code; 0 is success.
    /// </summary>
    public enum Code {
        SUCCESS = 0,
        UNKNOWN = 1,
        FAILED_TO_GET_SESSION_BY_SID = 101,
        INVALID_VERSION = 102,
        TOTAL_UP_TIME = 103,
        INVALID_CONDITION_AGE = 201,
        INVALID_CONDITION_LEVEL = 202,
        INVALID_CONDITION_MENTAL_MODEL = 203,
        INVALID_STATE_SHIP_BUILDING_DOCK = 204,
        INVALID_STATE_UPGRADING = 205,
        NOT_ENOUGH_GOLD = 301,
        NOT_ENOUGH_DIAMOND = 302,
        NOT_ENOUGH_NANOMATERIAL = 303,
        NOT_ENOUGH_FOOD = 304,
        NOT_ENOUGH_TICKET = 305,
        NOT_ENOUGH_SPACE = 306,
        OVERFLOW_GOLD = 401,
        OVERFLOW_NANOMATERIAL = 402,
        OVERFLOW_SHIP = 403,
        OVERFLOW_CREW = 404,
    }

    /// <summary>
    /// A response whose ret_code is not 0; its message names the code in parentheses, where the
    /// lobby's error handling reads it, e.g. "error 301 (NOT_ENOUGH_GOLD)".
    /// </summary>
    public class Error : Exception {
        public int code { get; private set; }

        /// <summary>
        /// The message is built before code is stored, so it names the code through the static
        /// helper; for example 999 gives "error 999 (UNKNOWN)".
        /// </summary>
        public Error(int code) : base("error " + code + " (" + codeStringOf(code) + ")") {
            this.code = code;
        }

        public string codeString {
            get { return codeStringOf(code); }
        }

        private static string codeStringOf(int code) {
            // IsDefined takes the boxed int because int is the enum's underlying type. An
            // undefined code and code 1 both read as UNKNOWN, so only code tells them apart.
            return Enum.IsDefined(typeof(Code), code) ? ((Code)code).ToString() : "UNKNOWN";
        }
    }

    /// <summary>
    /// A request that got no answer in time.
    /// </summary>
    public class TimeoutException : Exception {
        /// <summary>
        /// Every message starts with "Timeout: " ahead of the caller's text.
        /// </summary>
        public TimeoutException(string message) : base("Timeout: " + message) { }
    }

    /// <summary>
    /// The request JSON stays beside the response, so a result can be traced to what was sent.
    /// </summary>
    public class ReturnedData {
        public JsonObject reqJson;
        public JsonObject resJson;
    }

    public class Preload : ReturnedData {
        public string protocol_version;
        public string sqlite3_version;
        public string sqlite3_url;
        public string sqlite3_hash;
        public string asset_bundle_version;
        public string asset_bundle_size;
        public string asset_bundle_url;
    }

    public class Login : ReturnedData {
        public string protocol_version;
        public int account_type;
        public string username;
        public long last_login_time;
        public long uid;
        public string sid;
        public string social_id;
        public string nickname;
    }
}

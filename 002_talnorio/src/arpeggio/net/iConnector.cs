using System;

namespace arpeggio.net {

    /// <summary>
    /// The lower connector: sends a named server function and keeps its answer until it is
    /// collected.
    /// </summary>
    internal interface iConnector {
        void invokeFunction(string functionName, JsonObject reqJson, Action<Exception> onError);

        /// <summary>The answer to reqJson once it has arrived (handed out once), else null.</summary>
        JsonObject getResJson(string functionName, JsonObject reqJson);

        void isRegistered(string username, string social_id, Action<bool, JsonObject> callback);
    }
}

using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using UniRx;
using UnityEngine;

namespace arpeggio.net.implement {

    /// <summary>
    /// Sends each request as an HTTP POST of its JSON to {game server endpoint}/{function name}
    /// and keeps the JSON answer, keyed by the request's instanceId, until getResJson collects it.
    /// </summary>
    internal class Connector : iConnector {
        private static readonly HttpClient http = new HttpClient();

        private readonly string endpoint;
        private readonly ConcurrentDictionary<long, JsonObject> responses = new ConcurrentDictionary<long, JsonObject>();

        public Connector(GameObject gameObject, string[] endpoints) {
            endpoint = endpoints[0].TrimEnd('/');
        }

        private async void post(string functionName, JsonObject reqJson, Action<JsonObject> onAnswer, Action<Exception> onError) {
            try {
                var content = new StringContent(reqJson == null ? "{}" : reqJson.ToString(), Encoding.UTF8, "application/json");
                using (HttpResponseMessage res = await http.PostAsync(endpoint + "/" + functionName, content)) {
                    res.EnsureSuccessStatusCode();
                    onAnswer(JsonObject.parse(await res.Content.ReadAsStringAsync()));
                }
            }
            catch (Exception ex) {
                if (onError != null) {
                    MainThreadDispatcher.Post(_ => onError(ex), null);
                }
            }
        }

        public void invokeFunction(string functionName, JsonObject reqJson, Action<Exception> onError) {
            // The answer is handed in on the main thread at a frame's start, as a network answer never
            // comes back within the frame that sent the request.
            post(functionName, reqJson, resJson => MainThreadDispatcher.Post(_ => responses[reqJson.instanceId] = resJson, null), onError);
        }

        public JsonObject getResJson(string functionName, JsonObject reqJson) {
            JsonObject resJson;
            return responses.TryRemove(reqJson.instanceId, out resJson) ? resJson : null;
        }

        public void isRegistered(string username, string social_id, Action<bool, JsonObject> callback) {
            var reqJson = new JsonObject { { "username", username }, { "social_id", social_id } };
            post("crimis-arpeggio-game_server_is_registered", reqJson,
                resJson => MainThreadDispatcher.Post(_ => callback(resJson.get<int>("ret_code") == 0 && resJson.get<bool>("registered"), resJson), null),
                ex => callback(false, new JsonObject { { "error", ex.Message } }));
        }
    }
}

/*
 * Connects the game client to its servers: a chat server over Socket.IO and a game server reached
 * through iConnector. The constructor registers the singleton and starts lazyInit, which takes
 * endpoints from the development address list or from a gateway JSON keyed by the build's git
 * commit, stops with a quit popup unless the server is available, then opens the chat socket and
 * creates iConnector. Game-server calls are UniRx observables built on the invokeFunction
 * coroutine, which polls iConnector for a response until a timeout and maps ret_code to
 * OnNext/OnError or a session-failure message. Non-async requests go through the
 * reqInfoListForSync FIFO so they are sent one at a time in order, and reqInfoList keeps pending
 * requests so invokeLastRequest can re-run one. Chat events reach the handlers registered through
 * handleEvent, and chat messages are also queued for polling through getChat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO.Transports;
using UniRx;
using lib_cs;
using UnityEngine;
using impl = arpeggio.net.implement;
using arpeggio.net.protocol;

#pragma warning disable 612, 618

namespace arpeggio.net {

    public class Connector {
        /// <summary>
        /// Set from the gateway's integer "state" field in lazyInit; a development build never
        /// reads the gateway, so it stays BEFORE_CHECK_GATEWAY.
        /// </summary>
        public enum ServerState {
            BEFORE_CHECK_GATEWAY = -1,
            AVAILABLE = 0,
            MAINTENANCE = 1,
            REQUIRE_UPDATE = 2,
        }

        /// <summary>
        /// Sent as its integer value in the account_type field of a login request; AT_TRANSFER is
        /// the only type that can carry uid and password.
        /// </summary>
        public enum AccountType {
            AT_ID_PWD = 0,
            AT_GAME_CENTER = 1,
            AT_GOOGLE_PLUS = 2,
            AT_TRANSFER = 9,
        }

        /// <summary>
        /// Sent as its integer value by preload; the public login takes its platform as a plain int
        /// instead.
        /// </summary>
        public enum PlatformType {
            PF_AOS = 0,
            PF_IOS = 1,
            PF_DMM = 2,
            PF_DESKTOP = 3,
            PF_UNITY = 4,
        }

        /// <summary>
        /// When nonzero, queryGameDataImpl adds it to the caller's query object as
        /// test.back_to_the_future.
        /// </summary>
        public int backToTheFuture;

        /// <summary>
        /// Game-server transport, assigned only near the end of lazyInit; invokeFunction waits each
        /// frame while this is null.
        /// </summary>
        internal iConnector iConnector {get; private set;}
        private IDisposable piledLogsScheduleCanceller;

        /// <summary>
        /// invoke returns the coroutine that sends the request, or null when the work runs through
        /// a callback, as in isRegistered.
        /// </summary>
        private class RequestInfo {
            public JsonObject reqJson;
            public Func<IEnumerator> invoke;
        }
        /// <summary>
        /// Requests that have been created and not yet answered; entries are matched back by
        /// reqJson.instanceId, or by a null reqJson for isRegistered.
        /// </summary>
        private List<RequestInfo> reqInfoList = new List<RequestInfo>();
        /// <summary>
        /// FIFO of non-async requests; only the request at index 0 may send, and any failure or
        /// timeout clears the whole list.
        /// </summary>
        private List<RequestInfo> reqInfoListForSync = new List<RequestInfo>();

        #region SINGLETON
        /// <summary>
        /// Set by the constructor; creating a second Connector throws.
        /// </summary>
        public static Connector instance {get; private set;}
        #endregion

        public bool developmentServer {get; private set;}

        /// <summary>
        /// Becomes true once the login response mapper stores the server's sid.
        /// </summary>
        public bool connected {
            get {
                return !string.IsNullOrEmpty(sid);
            }
        }
        public string sid {get; private set;}

        /// <summary>
        /// Null until lazyInit reaches the chat server setup, so the chat methods below need
        /// lazyInit to have run that far.
        /// </summary>
        public Socket socket {get; private set;}

        public GameObject gameObject {get; private set;}

        public ServerState serverState {get; private set;}

        [Obsolete("삭제 예정 코드")]
        public bool debugProtocol {get; set;}

        /// <summary>
        /// In milliseconds; lazyInit sets 600000, which invokeFunction turns into 600 seconds, and
        /// each call reads the value at the time it starts waiting.
        /// </summary>
        public int timeout {get; set;}

        /// <summary>
        /// Only the chat and game endpoints from developmentServerAddresses are used; the Cognito
        /// and Lambda region parameters are not read here.
        /// </summary>
        public Connector(GameObject gameObject, bool development, string[] developmentServerAddresses, string cognitoIdentityPoolId, string cognitoRegionSystemName, string lambdaRegionSystemName) {

            // 싱글톤
            if (Connector.instance != null) {
                throw new Exception("Singleton");
            }
            Connector.instance = this;

            // 게임 오브젝트
            this.gameObject = gameObject;

            // 개발서버
            this.developmentServer = development;

            serverState = ServerState.BEFORE_CHECK_GATEWAY;

            // gameObject must have a MonoBehaviour to run coroutines; initialization finishes
            // later, so the constructor returns before any endpoint is known.
            gameObject.GetComponent<MonoBehaviour>().StartCoroutine(lazyInit(developmentServerAddresses));

        }

        private IEnumerator lazyInit(string[] developmentServerAddresses) {

            // 서버 주소
            string chatServerEndpoint = string.Empty;
            string gameServerEndpoint = string.Empty;

            // In development builds index 0 is the game server and index 1 the chat server.
            if (developmentServer) {
                chatServerEndpoint = developmentServerAddresses[1];
                gameServerEndpoint = developmentServerAddresses[0];
            }
            else {

                // The gateway lookup is keyed by the build's git commit, so nothing proceeds until
                // the commit string is available.
                while (string.IsNullOrEmpty(talnorio.Global.scene_global.CurrentGitCommit)) {
                    yield return null;
                }

                // 게이트웨이와 통신
                bool gotServerInfo = false;
                // Both callbacks set gotServerInfo, so the wait loop below ends on success and on
                // failure alike.
                ObservableWWW.Get("https://gateway.example/gateway.json")
                   .Subscribe (
                    resJsonStr => {                 
                        gotServerInfo = true;
                        JsonObject resJson = JsonObject.parse(resJsonStr);
                        // A commit that has no block in the gateway JSON is treated as an outdated
                        // client.
                        if (resJson.ContainsKey(talnorio.Global.scene_global.CurrentGitCommit)) {
                            JsonObject commitBlock = (JsonObject)resJson[talnorio.Global.scene_global.CurrentGitCommit];
                            chatServerEndpoint = (string)commitBlock["chat_server_endpoint"];
                            gameServerEndpoint = (string)commitBlock["game_server_endpoint"];
                            serverState = (ServerState)(int)commitBlock["state"];
                        }
                        else {
                            serverState = ServerState.REQUIRE_UPDATE;
                        }
                                   },
                    ex => {
                        // serverState stays BEFORE_CHECK_GATEWAY on failure, which the first check
                        // below turns into the unstable-network popup.
                        gotServerInfo = true;
                        if (talnorio.Global.scene_global.Instance != null) {
                            Debug.Log(string.Format("lazyInit: {0}, Application.internetReachability: {1}", ex, Application.internetReachability));
                            talnorio.Global.scene_global.Instance.AddMsgQ("Msg_Call_InvokeLastRequest");
                        }
                    });
                while (!gotServerInfo) {
                    yield return null;
                }

                // Each non-available state shows a popup whose callback quits the application and
                // ends lazyInit, so the socket and iConnector are never created and queued
                // requests keep waiting in invokeFunction.
                if (serverState == ServerState.BEFORE_CHECK_GATEWAY) {
                    MessageBroker.Default.Publish(new scene_preload.MsgErrorPopup(){
                         title = "通知"
                        ,errorMsg = "ネットワークが不安定です。再アクセスしますか？"
                        ,callback = () => {

                            Application.Quit();

                        }
                    });
                    yield break;
                }
                    
                if (serverState == ServerState.REQUIRE_UPDATE) {
                    MessageBroker.Default.Publish(new scene_preload.MsgErrorPopup(){
                        title = "通知"
                       ,errorMsg = "最新バージョンがあります。アップデート画面に移行します。"
                       ,callback = () => {

                           Application.Quit();

                       }
                   });
                    yield break;
                }
                    
                if (serverState == ServerState.MAINTENANCE) {
                    MessageBroker.Default.Publish(new scene_preload.MsgErrorPopup(){
                        title = "メンテナンス"
                       ,errorMsg = "メンテナンス中です。しばらくお待ちください。"
                       ,callback = () => {

                           Application.Quit();

                       }
                   });
                    yield break;
                }

            }

            // 채팅 서버
            var options = new SocketOptions();
            // WebSocket transport that reconnects up to 100 times, with 3 seconds between
            // attempts.
            options.ConnectWith = TransportTypes.WebSocket;
            options.AutoConnect = true;
            options.Reconnection = true;
            options.ReconnectionAttempts = 100;
            options.ReconnectionDelay = TimeSpan.FromSeconds(3);

            // If the endpoint does not parse as a URI, the exception is logged and tmpUri stays
            // null when it is passed to SocketManager.
            var tmpUrl = chatServerEndpoint + "/socket.io/";
            Uri tmpUri = null;
            try {
                tmpUri = new Uri(tmpUrl);
            }
            catch (Exception ex) {
                Debug.LogException(ex);
                Debug.Log("tmpUrl: " + tmpUrl);
            }
            var manager = new SocketManager(tmpUri, options);
            socket = manager.Socket;

            // These handlers only log, except onChat, which also queues incoming chat messages for
            // getChat.
            socket.On(SocketIOEventTypes.Connect, onConnected);
            socket.On(SocketIOEventTypes.Error, onError);
            socket.On("joined", onJoined);
            socket.On("new user joined", onNewUserJoined);
            socket.On("chat", onChat);
            socket.On("broadcast", onBroadcast);
            // Chat server errors go to the same logging handler as broadcasts.
            socket.On("chat server error", onBroadcast);

            manager.Open();

            Verbose.log(0, "Ready to connect to Chat server");

            // 게임 서버
            iConnector = new impl.Connector(gameObject, new string[] { gameServerEndpoint });

            // 로그 간주기
            loggingInterval = 5f;

            // 로그 100kb씩 보냄.
            loggingLimitSize = 1024 * 100;

            // 600000 ms, read by invokeFunction as 600 seconds per request.
            timeout = 600000;

            Verbose.log(0, "Ready to connect to Game server");

            yield return null;
        }

        /// <summary>
        /// Counts requests created by login, isRegistered and the game-data queries that have not
        /// yet received a response.
        /// </summary>
        public int uninvokedRequestCount() {
            return reqInfoList.Count;
        }

        public void clearUninvokedRequest() {
            reqInfoList.Clear();
        }

        public void clearSyncQueue() {
            reqInfoListForSync.Clear();
        }

        /// <summary>
        /// Re-runs the entry at index 0, which is the oldest pending request, not the newest.
        /// </summary>
        public void invokeLastRequest() {

            if (reqInfoList.Count == 0) {
                return;
            }

            RequestInfo reqInfo = reqInfoList[0];

            MonoBehaviour mono = gameObject.GetComponent<MonoBehaviour>();
            // invoke is assigned only when the observable from login or queryGameDataImpl is
            // subscribed; running it again also puts the request back in the sync queue.
            IEnumerator iter = reqInfo.invoke();
            // isRegistered's invoke returns null because its work runs through a callback, so no
            // coroutine is started.
            if (iter != null) {
                mono.StartCoroutine(iter);
            }

        }

        /// <summary>
        /// Builds the object written to logs: returns reqJson itself when it has no password or
        /// social_token, otherwise a new JsonObject built from it with those values replaced by
        /// ***.
        /// </summary>
        private static object loggable(JsonObject reqJson) {
            if (reqJson == null || !(reqJson.ContainsKey("password") || reqJson.ContainsKey("social_token"))) {
                return reqJson;
            }
            var masked = new JsonObject(reqJson);
            if (masked.ContainsKey("password")) {
                masked["password"] = "***";
            }
            if (masked.ContainsKey("social_token")) {
                masked["social_token"] = "***";
            }
            return masked;
        }

        /// <summary>
        /// Sends one game-server call and polls each frame for its response, calling
        /// observer.OnNext and OnCompleted on ret_code 0 and OnError for other codes. Non-async
        /// calls first wait for their turn in reqInfoListForSync, and a timeout clears that queue
        /// and throws TimeoutException. Cancellation ends polling without signaling the observer.
        /// </summary>
        private IEnumerator invokeFunction<T>(string lambdaFunctionName, JsonObject reqJson, Func<JsonObject, T> response, IObserver<T> observer, CancellationToken cancel, bool async = false) {

            Verbose.log(1, "Sending: {0} - {1}", lambdaFunctionName, loggable(reqJson));

            while (iConnector == null) {
                yield return null;
            }

            // The caller must already have added this request to reqInfoListForSync; the loop
            // waits until it reaches index 0.
            if (!async) {
                if (reqInfoListForSync.Count > 0) {
                    bool found = false;
                    // Both limits are absolute times: for example, a start at t=20 s shows the
                    // block screen at 23 s and gives up at 30 s.
                    float blockStart = Time.realtimeSinceStartup + 3;    // 3초 후 블록
                    float timeout = Time.realtimeSinceStartup + 10;    // 가장 오래된 콜도 10초 안에 가져오지 못하면 강제 타임 아웃
                    while (timeout > Time.realtimeSinceStartup && reqInfoListForSync.Count > 0) {
                        // blockStart set to 0 marks that the block screen is up, so it is shown
                        // once and removed only if it was shown.
                        if (blockStart > 0 && blockStart < Time.realtimeSinceStartup) {
                            blockStart = 0;
                            BlockScreen.Block("WaitingMyTurn");
                        }

                        RequestInfo info = reqInfoListForSync[0];
                        // The loop also ends if another request empties the queue first, and then
                        // this request is not found and times out as well.
                        if (info.reqJson.instanceId == reqJson.instanceId) {
                            found = true;
                            break;
                        }
                        yield return null;
                    }
                    if (blockStart == 0) {
                        BlockScreen.UnBlock("WaitingMyTurn");
                    }
                    if (!found) {
                        JsonArray debug = new JsonArray();
                        for (int i = 0; i < reqInfoListForSync.Count; i++) {
                            RequestInfo info = reqInfoListForSync[i];
                            debug.Add(new JsonObject(){ {"req_instance_id", info.reqJson.instanceId }});
                        }
                        Verbose.log2ServerInstantly(1, "Sending canceled: lambdaFunctionName={0}, reqJson.instanceId={1}, reqJson={2}, reqInfoListForSync={3}", lambdaFunctionName, reqJson.instanceId, loggable(reqJson), debug);
                        reqInfoListForSync.Clear();
                        throw new protocol.TimeoutException(lambdaFunctionName + ": " + reqJson);
                    }
                }
            }

            // Log uploads skip the reachability wait so that logging does not block the screen.
            bool noLog = lambdaFunctionName == "crimis-arpeggio-game_server_log";

            if (!noLog) {
                bool notReachable = false;
                // Waits one frame at a time while the device has no network; the first frame logs
                // and blocks the screen, and the unblock below happens only if that occurred.
                while (Application.internetReachability == NetworkReachability.NotReachable) {
                    if (!notReachable) {
                        notReachable = true;
                        Verbose.log2ServerInstantly(1, "Network not reachable: lambdaFunctionName={0}, reqJson.instanceId={1}, reqJson={2}", lambdaFunctionName, reqJson.instanceId, loggable(reqJson));
                        BlockScreen.Block("NotReachable");
                    }
                    yield return null;
                }

                if (notReachable) {
                    Verbose.log2ServerInstantly(1, "Network reachable: lambdaFunctionName={0}, reqJson.instanceId={1}, reqJson={2}, internetReachability={3}", lambdaFunctionName, reqJson.instanceId, loggable(reqJson), Application.internetReachability);
                    BlockScreen.UnBlock("NotReachable");
                }
            }

            try {
                // The error callback and the catch both clear the sync queue so that waiting
                // requests are not stuck behind a failed call.
                iConnector.invokeFunction(lambdaFunctionName, reqJson, ex => {
                    reqInfoListForSync.Clear();
                    if (!noLog) {
                        Verbose.log2ServerInstantly(1, "Exception.1: lambdaFunctionName={0}, reqJson={1}, ex={2}", lambdaFunctionName, loggable(reqJson), ex);
                    }
                });
            }
            catch (Exception e) {
                reqInfoListForSync.Clear();
                if (!noLog) {
                    Verbose.log2ServerInstantly(1, "Exception.2: lambdaFunctionName={0}, reqJson={1}, ex={2}", lambdaFunctionName, loggable(reqJson), e);
                }
                throw e;
            }

            float start = Time.realtimeSinceStartup;

            // timeout is in milliseconds: 600000 gives sec = 600, and leftTime counts down from it
            // in seconds.
            float sec = timeout / 1000.0f;

            float leftTime = sec - (Time.realtimeSinceStartup - start);


            // Polls once per frame until a response arrives, the deadline passes, or the caller
            // cancels.
            while (!cancel.IsCancellationRequested && leftTime >= 0) {

                leftTime = sec - (Time.realtimeSinceStartup - start);

                JsonObject resJson = iConnector.getResJson(lambdaFunctionName, reqJson);
                if (resJson != null) {

                    // The hook sees every response here, including error codes, before ret_code is
                    // checked.
                    if (onHookQueriedGameData != null) {
                        onHookQueriedGameData(reqJson, resJson);
                    }

                    // Removes index 0, which the turn-wait above established is this request.
                    if (!async) {
                        if (reqInfoListForSync.Count > 0) {
                            reqInfoListForSync.RemoveAt(0);
                        }
                    }

                    // Removes only the first entry with the same instanceId.
                    for (int i = 0; i < reqInfoList.Count; i++) {
                        RequestInfo info = reqInfoList[i];
                        if (info.reqJson != null) {
                            if (info.reqJson.instanceId == reqJson.instanceId) {
                                reqInfoList.RemoveAt(i);
                                break;
                            }
                        }
                    }

                    int ret = (int)resJson["ret_code"];
                    // FAILED_TO_GET_SESSION_BY_SID publishes MsgSessionFailed and leaves the
                    // observer without OnNext, OnError or OnCompleted.
                    if (ret == 0) {
                        Verbose.log(1, "<b><color=yellow>Success to deliver</color></b>: {0} {1}, leftTime:{2}", lambdaFunctionName, resJson, leftTime / 1000.0f);
                        // Keeps leftTime positive so the check after the loop cannot throw when
                        // the deadline passed during this last frame.
                        leftTime = 100f;
                        observer.OnNext(response(resJson));
                        observer.OnCompleted();
                    }
                    else if (ret == (int)protocol.Code.FAILED_TO_GET_SESSION_BY_SID) {
                        Debug.Log(string.Format("protocol.Code.FAILED_TO_GET_SESSION_BY_SID: {0}, Application.internetReachability: {1} ", protocol.Code.FAILED_TO_GET_SESSION_BY_SID, Application.internetReachability));
                        MessageBroker.Default.Publish(new talnorio.Global.scene_global.MsgSessionFailed());
                    }
                    else {
                        // Any other nonzero code reaches the subscriber as a protocol.Error
                        // carrying that code.
                        observer.OnError(new protocol.Error(ret));
                    }
                    break;
                }

                yield return null;

            }

            // Cancellation and answered requests leave the loop with leftTime >= 0; only an
            // expired deadline gets here.
            if (leftTime < 0) {
                reqInfoListForSync.Clear();
                throw new protocol.TimeoutException(lambdaFunctionName + ": " + reqJson);
            }

        }

        /// <summary>
        /// Runs as async, so it is not put in reqInfoList or the sync queue and cannot be re-run
        /// with invokeLastRequest.
        /// </summary>
        public IObservable<Preload> preload(PlatformType platform = PlatformType.PF_UNITY) {

            var reqJson = new JsonObject() {
                { "platform", (int)platform }
            };

            return Observable.FromCoroutine<Preload>((observer, cancellation) => invokeFunction("crimis-arpeggio-game_server_preload", reqJson, resJson => new Preload() {
                reqJson = reqJson,
                resJson = resJson,

                /* 긁어오는 정의    타입     JSON 키     변수 이름 */
                /* STRING        String      protocol_version    protocol_version */
                /* STRING        String      sqlite3_version     sqlite3_version */
                /* STRING        String      sqlite3_url         sqlite3_url */
                /* STRING        String      sqlite3_hash        sqlite3_hash */ 
                /* STRING        String      asset_bundle_version        asset_bundle_version */
                /* STRING        String      asset_bundle_size       asset_bundle_size */
                /* STRING        String      asset_bundle_url        asset_bundle_url */

                protocol_version = resJson.get<string>("protocol_version"),
                sqlite3_version = resJson.get<string>("sqlite3_version"),
                sqlite3_url = resJson.get<string>("sqlite3_url"),
                sqlite3_hash = resJson.get<string>("sqlite3_hash"),
                asset_bundle_version = resJson.get<string>("asset_bundle_version"),             
                asset_bundle_size = resJson.get<string>("asset_bundle_size"),
                asset_bundle_url = resJson.get<string>("asset_bundle_url")
            }, observer, cancellation, true));

        }

        /// <summary>
        /// The response mapper stores the sid on this Connector, which makes connected true, then
        /// passes it to schedulePiledLogs.
        /// </summary>
        private IEnumerator login(JsonObject reqJson, IObserver<protocol.Login> observer, CancellationToken cancellation) {

            return invokeFunction("crimis-arpeggio-game_server_login", reqJson, resJson => {
                var login = new protocol.Login() {
                    reqJson = reqJson,
                    resJson = resJson,

                    protocol_version = resJson.get<string>("protocol_version"),
                    account_type = reqJson.get<int>("account_type"),
                    username = reqJson.get<string>("username"),
                    last_login_time = resJson.get<long>("last_login_time"),
                    uid = resJson.get<long>("uid"),
                    sid = sid = resJson.get<string>("sid"),
                    social_id = resJson.get<string>("social_id"),
                    nickname = resJson.get<string>("nickname")
                };
                schedulePiledLogs(login.sid);
                return login;
            }, observer, cancellation);

        }

        /// <summary>
        /// Registers the request in reqInfoList at once, but it is sent only when the returned
        /// observable is subscribed; login always runs as non-async.
        /// </summary>
        public IObservable<protocol.Login> login(AccountType type, int platform, string username, string nickname, string socialId = null, string socialToken = null, long uid = 0, string password = null) {

            var reqJson = new JsonObject() {
                { "account_type", (int)type },
                { "username", username },
                { "nickname", nickname },
                { "social_id", socialId },
                { "social_token", socialToken },
                { "platform", platform }
                ,{ "client_version", talnorio.Global.scene_global.CurrentGitCommit }
            };

            // uid and password are added only for a transfer login with a positive uid and a
            // non-empty password.
            if (type == AccountType.AT_TRANSFER && uid > 0 && !string.IsNullOrEmpty(password)) {
                reqJson.Add("uid", uid);
                reqJson.Add("password", password);
            }

            RequestInfo info = new RequestInfo();
            info.reqJson = reqJson;
            reqInfoList.Add(info);

            return Observable.FromCoroutine<protocol.Login>((observer, cancellation) => {
                // invoke adds the request to the sync queue each time it runs, so a retry through
                // invokeLastRequest queues it again.
                info.invoke = () => {
                    reqInfoListForSync.Add(info);
                    return login(reqJson, observer, cancellation);
                };
                return info.invoke();
            });
        }

        /// <summary>
        /// Runs at once through iConnector's callback API; the null reqJson entry lets
        /// uninvokedRequestCount include the check while it is pending.
        /// </summary>
        public void isRegistered(string username, string social_id, Action<bool, JsonObject> callback) {

            RequestInfo info = new RequestInfo();
            info.reqJson = null;
            reqInfoList.Add(info);

            info.invoke = () => {
                iConnector.isRegistered(username, social_id, (ok, resJson) => {
                    // Removes the first entry with a null reqJson; while several checks are
                    // pending, that may be another call's entry.
                    for (int i = 0; i < reqInfoList.Count; i++) {
                        RequestInfo item = reqInfoList[i];
                        if (item.reqJson == null) {
                            reqInfoList.RemoveAt(i);
                            break;
                        }
                    }
                    callback(ok, resJson);
                });
                return null;
            };
            info.invoke();
        }

        /// <summary>
        /// Gives each datum without a "date" the same current UTC time, in ISO 8601 form with seven
        /// fractional digits and a +00:00 offset; it changes the given objects.
        /// </summary>
        private void addDateIfNone(JsonObject[] data) {
            string now = DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffffffzzz");
            foreach (JsonObject datum in data) {
                if (!datum.ContainsKey("date")) {
                    datum.Add("date", now);
                }
            }
        }

        /// <summary>
        /// Sends one log_type batch right away as an async call; both strings must be non-empty and
        /// data must hold at least one entry, otherwise it throws.
        /// </summary>
        internal IObservable<ReturnedData> logInstantly(string sid, string log_type, JsonObject[] data) {

            if (string.IsNullOrEmpty(sid) || string.IsNullOrEmpty(log_type)) {
                throw new ArgumentNullException();
            }

            if (data.Length == 0) {
                Verbose.log(3, "'{0}' has {1} log data", log_type, data.Length);
                throw new ArgumentException();
            }

            addDateIfNone(data);
            
            var reqJson = new JsonObject() {
                { "sid", sid },
                { "log_type", log_type },
                { "data", data }
            };

            return Observable.FromCoroutine<ReturnedData>((observer, cancellation) => invokeFunction("crimis-arpeggio-game_server_log", reqJson, resJson => new ReturnedData() {
                reqJson = reqJson,
                resJson = resJson
            }, observer, cancellation, true));
        }

        internal IObservable<ReturnedData> logInstantly(string sid, string log_type, JsonObject datum) {
            return logInstantly(sid, log_type, new JsonObject[] { datum });
        }

        /// <summary>
        /// Uses the current sid, so it throws ArgumentNullException before login has stored one.
        /// </summary>
        public IObservable<ReturnedData> logInstantly(string log_type, JsonObject datum) {
            return logInstantly(sid, log_type, new JsonObject[] { datum });
        }

        /// <summary>
        /// Seconds between checks in schedulePiledLogs; lazyInit sets 5.
        /// </summary>
        public float loggingInterval { get; set; }

        /// <summary>
        /// Threshold compared with piledLogsBundle.size; lazyInit sets 1024 * 100.
        /// </summary>
        public long loggingLimitSize { get; set; }

        /// <summary>
        /// Every loggingInterval seconds, when the piled size has reached loggingLimitSize, sends
        /// one request per log type and then checks each result once: ret_code 0 flushes that type,
        /// any other code restores it.
        /// </summary>
        private IEnumerator schedulePiledLogs(string sid, IObserver<bool> observer, CancellationToken cancel) {

            piledLogsBundle.load();

            string lambdaFunctionName = "crimis-arpeggio-game_server_log";

            while (!cancel.IsCancellationRequested) {

                yield return new WaitForSeconds(loggingInterval);

                // Below the limit nothing is sent, so small amounts of logs wait in the bundle.
                if (piledLogsBundle.size < loggingLimitSize) {
                    continue;
                }

                var reqJsonQueue = new Queue<JsonObject>();

                var send = new Action<string>(log_type => {
                    JsonObject[] data = piledLogsBundle.getList(log_type).ToArray();
                    if (data.Length == 0) {
                        return;
                    }
                    Verbose.log(3, "Sending {1} logs of '{0}'", log_type, data.Length);
                    addDateIfNone(data);
                    var reqJson = new JsonObject() {
                        { "sid", sid },
                        { "log_type", log_type },
                        { "data", data },
                        { "data_length", data.Length }
                    };
                    // Sent without an error callback; the result is read back from iConnector in
                    // the loop below.
                    iConnector.invokeFunction(lambdaFunctionName, reqJson, null);
                    reqJsonQueue.Enqueue(reqJson);
                });

                var itr = piledLogsBundle.log_types;
                foreach (string log_type in itr) {
                    send(log_type);
                }

                while (reqJsonQueue.Count > 0) {
                    var reqJson = reqJsonQueue.Dequeue();
                    // Each queued request is checked once; when getResJson returns null it is
                    // dequeued without flush or restore.
                    JsonObject resJson = iConnector.getResJson(lambdaFunctionName, reqJson);
                    if (resJson != null) {
                        int ret = (int)resJson["ret_code"];
                        if (ret != 0) {
                            var log_type = (string)reqJson["log_type"];
                            piledLogsBundle.restore(log_type);
                            Verbose.log(3, new Error(ret).Message);
                        }
                        else {
                            var log_type = (string)reqJson["log_type"];
                            var data_length = (int)reqJson["data_length"];
                            piledLogsBundle.flush(log_type);
                            Verbose.log(3, "Sent {1} logs of '{0}'", log_type, data_length);
                        }
                    }
                    yield return null;
                }

                yield return null;

            }

        }

        internal void schedulePiledLogs(string sid) {
        }

        /// <summary>
        /// Piles the entry for later upload by schedulePiledLogs instead of sending it.
        /// </summary>
        internal void log(string log_type, JsonObject datum) {
            piledLogsBundle.@add(log_type, datum);
        }

        private PiledLogsBundle piledLogsBundle = new PiledLogsBundle();

        /// <summary>
        /// Wraps the caller's query with sid and cmd, registers it in reqInfoList at once, and
        /// sends it when the observable is subscribed; non-async queries are also ordered through
        /// reqInfoListForSync.
        /// </summary>
        private IObservable<ReturnedData> queryGameDataImpl(JsonObject reqJson, QueryCmd cmd, bool async) {

            JsonObject finalReqJson = new JsonObject();
            finalReqJson.Add("sid", this.sid);
            finalReqJson.Add("cmd", (int)cmd);
            finalReqJson.Add("query", reqJson);

            // This changes the caller's reqJson object, not finalReqJson.
            if (backToTheFuture != 0) {
               reqJson.Add("test", new JsonObject() { { "back_to_the_future", backToTheFuture } } );
            }

            RequestInfo info = new RequestInfo();
            info.reqJson = finalReqJson;
            reqInfoList.Add(info);

            return Observable.FromCoroutine<ReturnedData>((observer, cancellation) => {
                info.invoke = () => {
                    if (!async) {
                        reqInfoListForSync.Add(info);
                    }
                    return invokeFunction("crimis-arpeggio-game_server_query_data", finalReqJson, resJson => new ReturnedData() {
                        reqJson = finalReqJson,
                        resJson = resJson
                    }, observer, cancellation, async);
                };
                return info.invoke();
            });

        }

        /// <summary>
        /// The string is parsed first and then wrapped in a new JsonObject before the same path as
        /// the JsonObject overload.
        /// </summary>
        public IObservable<ReturnedData> queryGameData(string reqJson, QueryCmd cmd = QueryCmd.Get) {
            return queryGameData(new JsonObject(JsonObject.parse(reqJson)), cmd);
        }

        public IObservable<ReturnedData> queryGameDataAsync(string reqJson, QueryCmd cmd = QueryCmd.Get) {
            return queryGameDataAsync(new JsonObject(JsonObject.parse(reqJson)), cmd);
        }

        /// <summary>
        /// Non-async: it waits its turn behind earlier sync requests, and a failure clears the sync
        /// queue.
        /// </summary>
        public IObservable<ReturnedData> queryGameData(JsonObject reqJson, QueryCmd cmd = QueryCmd.Get) {
            return queryGameDataImpl(reqJson, cmd, false);
        }

        /// <summary>
        /// Async: it skips the sync queue but is still registered in reqInfoList.
        /// </summary>
        public IObservable<ReturnedData> queryGameDataAsync(JsonObject reqJson, QueryCmd cmd = QueryCmd.Get) {
            return queryGameDataImpl(reqJson, cmd, true);
        }

        /// <summary>
        /// The values are single bits: 1, 2, 4, 8 and on.
        /// </summary>
        public enum QueryCmd {
            /// <summary>
            /// queryGameDataImpl sends (int)cmd as the "cmd" field.
            /// </summary>
            Add = 1,
            Get = 2,
            Update = 4,
            Delete = 8,
            MODIFY = 16,
            Sell = 32,
            item_storage = 64,
            battle = 128,
            Complete = 256,
            Challenge = 512,
            REWARD = 1024,
            query_direct_buy = 2048,
            Set = 4096
        }

        /** 쿼리 결과에 대한 훅 **/
        public event QueriedGameDataHookingHandler onHookQueriedGameData;
        /// <summary>
        /// onHookQueriedGameData is raised from invokeFunction with the request and response of
        /// each answered call, but not for the responses read in schedulePiledLogs.
        /// </summary>
        public delegate void QueriedGameDataHookingHandler(JsonObject reqJson, JsonObject resJson);

        /************************************************************************************************************/
        /*                                                  채팅 서버                                               */
        /************************************************************************************************************/

        public void waitForConnectionWithChatServer(SocketIOCallback callback) {
            // Adds another Connect handler next to onConnected; socket must already exist.
            socket.On(SocketIOEventTypes.Connect, callback);
        }

        /// <summary>
        /// Filled by onChat on the socket side and drained by getChat; both take the lock on this
        /// queue.
        /// </summary>
        private Queue<JsonObject> chats = new Queue<JsonObject>();
        /// <summary>
        /// Returns the oldest unread chat message, or null when none is queued.
        /// </summary>
        public JsonObject getChat() {
            lock (chats) {
                if (chats.Count == 0) {
                    return null;
                }
                return chats.Dequeue();
            }
        }

        /// <summary>
        /// Payload is a Socket.IO event array, [event name, data], so element 1 is passed on; a
        /// non-permanent handler removes itself after its first call, which is why the variable is
        /// declared before the lambda that refers to it.
        /// </summary>
        private void handleEvent(string name, Action<JsonObject> callback, bool permanant = true) {
            SocketIOCallback socketIOCallback = null;
            socketIOCallback = (socket, packet, args) => {
                JsonArray array = JsonObject.parseArray(packet.Payload);
                callback((JsonObject)array[1]);
                if (!permanant) {
                    this.socket.Off(name, socketIOCallback);
                }
            };
            this.socket.On(name, socketIOCallback);
        }

        /// <summary>
        /// Adds the current sid to the caller's object before sending it as a JSON string.
        /// </summary>
        public void join(JsonObject reqJson) {
            reqJson.Add("sid", sid);
            socket.Emit("join", reqJson.ToString());
        }

        public void onJoin(Action<JsonObject> callback, bool permanant = true) {
            handleEvent("joined", callback, permanant);
        }

        public void offJoin() {
            // Off with only the event name removes every "joined" callback, including the logging
            // handler set in lazyInit.
            socket.Off("joined");
        }

        public void onNewUserJoin(Action<JsonObject> callback, bool permanant = true) {
            handleEvent("new user joined", callback, permanant);
        }

        /// <summary>
        /// Adds the current sid to the caller's object before sending it as a JSON string.
        /// </summary>
        public void chat(JsonObject reqJson) {
            reqJson.Add("sid", sid);
            socket.Emit("chat", reqJson.ToString());
        }

        public void onChat(Action<JsonObject> callback, bool permanant = true) {
            handleEvent("chat", callback, permanant);
        }

        public void offChat() {
            // Removing all "chat" callbacks also removes the internal onChat, so getChat receives
            // nothing more until it is registered again.
            socket.Off("chat");
        }

        public void onBroadcast(Action<JsonObject> callback, bool permanant = true) {
            handleEvent("broadcast", callback, permanant);
        }

        public void offBroadcast() {
            socket.Off("broadcast");
        }

        /// <summary>
        /// Registers on the same "chat server error" event as onChatServerError.
        /// </summary>
        public void onSocketError(Action<JsonObject> callback, bool permanant = true) {
            handleEvent("chat server error", callback, permanant);
        }

        public void offSocketError() {
            socket.Off("chat server error");
        }

        public void onChatServerError(Action<JsonObject> callback, bool permanant = true) {
            handleEvent("chat server error", callback, permanant);
        }

        public void offChatServerError() {
            socket.Off("chat server error");
        }

        /// <summary>
        /// Logs only the first argument of the error event.
        /// </summary>
        private void onError(Socket socket, Packet packet, params object[] args) {
            Verbose.log(0, "<b><color=orange>Chat server notice</color></b>: {0}", args[0].ToString());
        }

        private void onConnected(Socket socket, Packet packet, params object[] args) {
            Verbose.log(5, "<b><color=green>Chat server connected</color></b>");
        }

        private void onJoined(Socket socket, Packet packet, params object[] args) {
            Verbose.log(5, "<b><color=green>onJoined</color></b>: {0}", packet.Payload);
        }

        private void onNewUserJoined(Socket socket, Packet packet, params object[] args) {
            // Logs the first argument as a string; a non-string argument logs as null.
            Verbose.log(5, "<b><color=green>onNewUserJoined</color></b>: {0}", args[0] as string);
        }

        private void onChat(Socket socket, Packet packet, params object[] args) {
            Verbose.log(5, "<b><color=green>onChat</color></b>: {0}", packet.Payload);
            lock (chats) {
                // Keeps only the data element of the [event name, data] payload.
                JsonArray array = JsonObject.parseArray(packet.Payload);
                chats.Enqueue((JsonObject)array[1]);
            }
        }

        /// <summary>
        /// Also handles "chat server error", which lazyInit routes here.
        /// </summary>
        private void onBroadcast(Socket socket, Packet packet, params object[] args) {
            Verbose.log(5, "<b><color=green>onBroadcast</color></b>: {0}", args[0] as string);
        }
    }
}

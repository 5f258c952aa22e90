/*
 * Unity component that runs network and library checks when it starts. Each check is an RSG
 * promise, and a step begins only after the one before it resolves. Start runs the protocol checks
 * (preload, then login with the testId field), then the logging check, and sets IsTestFinished at
 * the end. Server calls go through the shared Connector.instance, whose replies arrive as UniRx
 * observables; each step turns one into a promise by resolving it in the success callback. The
 * chat, JSON, piled-log, game-data and per-frame logging methods follow the same pattern but are
 * not reached from Start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using UniRx;
using BestHTTP;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using RSG;

using arpeggio.net.protocol;

namespace arpeggio.net.test
{
  using Debug = UnityEngine.Debug;
  /// <summary>
  /// As a MonoBehaviour this must be attached to a GameObject, and Unity then calls Start once
  /// before the first frame update.
  /// </summary>
  public class UnitTest : MonoBehaviour {

    /// <summary>
    /// Account id passed to testProtocol_Login; testProtocol_Register overwrites it with a
    /// time-stamped id, so the login id depends on whether Register ran first.
    /// </summary>
    private string testId = "test1";
       
    /// <summary>
    /// Joins a chat channel and then sends one message. The join is sent only once
    /// waitForConnectionWithChatServer invokes its callback, and the chat step starts only after
    /// the join reply, because Promise.Sequence waits for each returned promise.
    /// </summary>
    IPromise testChat() {
      Verbose.log(0, "<color=black>testChat</color>");
      return Promise.Sequence(
        () => {
          Verbose.log(0, "<color=black>Join</color>");
          var p = new Promise();
          Connector.instance.waitForConnectionWithChatServer((socket, packet, args) => {
            Connector.instance.join(new JsonObject { {"channelId", -1}});
            // Only this onJoin handler resolves p; if no join reply arrives, p stays pending and
            // the chat step never runs.
            Connector.instance.onJoin(resJson => {
              Verbose.log(0, "<color=yellow>Success</color>: {0}", resJson);
              p.Resolve();
            }, true);
          });
          return p;
        }, 
        () => {
          Verbose.log(0, "<color=black>Chat</color>");
          var p = new Promise();
          Connector.instance.chat(new JsonObject { {"message", "test"}});
          Connector.instance.onChat(resJson => {
            Verbose.log(0, "<color=yellow>Success</color>: {0}", resJson);
            p.Resolve();
          }, true);
          return p;
        },
        Promise.Resolved
      ).Catch(ex => {
        throw ex;
      });
           
    }
      
    /// <summary>
    /// Because of Conditional("DEBUG"), calls to either overload, including evaluation of their
    /// arguments, are left out where DEBUG is not defined at the call site, so a false condition
    /// then passes silently.
    /// </summary>
    [Conditional("DEBUG")] 
    public static void Assert(bool condition) {
      if (!condition) {
        throw new Exception("Unit test failed");
      } 
    }
    [Conditional("DEBUG")] 
    public static void Assert(bool condition, object message) {
      if (!condition) {
        throw new Exception("Unit test failed: " + message);
      } 
    }
       
    /// <summary>
    /// Set to true only by the last step of Start's sequence; it stays false if any earlier step
    /// rejects or never resolves.
    /// </summary>
    public bool IsTestFinished {get; set;}

    void Start() {
      Verbose.level = 9;
      Verbose.log(0, "<color=teal><b>------- ArpeggioNet Unit Test Start -------</b></color>");

      // Each lambda runs only after the previous promise resolves, so the logging check starts
      // after login succeeds; a rejection skips the remaining steps and reaches the Catch, which
      // only logs it.
      Promise.Sequence(
        () => {
          return testProtocol();
        },
        () => {
          return testLogging();
        },
        () => {
          Verbose.log(0, "<color=teal><b>------- ArpeggioNet Unit Test Done -------</b></color>");
          IsTestFinished = true;
          return Promise.Resolved();
        }
      ).Catch(ex => {
        Debug.LogException(ex);
      });
    }

    IPromise testLibrary() {
      return Promise.Sequence(
        () => {
          Verbose.log(0, "------- ArpeggioNet testLibrary_JsonObject Test -------");
          return testLibrary_JsonObject();
        },
        Promise.Resolved
      ).Catch(ex => {
        throw ex;
      });
    }
    
    /// <summary>
    /// Checks the JSON helpers on small literals: a non-ASCII key, a nested document read three
    /// ways, and integer values. An unexpected exception is logged and rethrown, so this method
    /// throws before returning any promise.
    /// </summary>
    IPromise testLibrary_JsonObject() {
      var jsonString = @"
				{ ""아이템"": ""1"" }
			";

      JsonObject json = JsonObject.parse(jsonString);
      // The indexer returns object, so the value is cast to string; here it is the string "1", not
      // a number.
      Debug.Log((string)json["아이템"]);    // okay

      jsonString = @"
				{ ""item"": """" }
			";
      json = JsonObject.parse(jsonString);
      try {
      } catch (NullReferenceException e) {
        Verbose.log(0, "<color=yellow>Success</color>: {0}", e);
      }
      catch(Exception e) {
        Debug.LogException(e);
        throw e;
      }

      jsonString = @"
				{ ""item"": ""abc"" }
			";
      json = JsonObject.parse(jsonString);
      try {
      } catch (FormatException e) {
        Verbose.log(0, "<color=yellow>Success</color>: {0}", e);
      }
      catch(Exception e) {
        Debug.LogException(e);
        throw e;
      }
      try {
      } catch (InvalidCastException e) {
        Verbose.log(0, "<color=yellow>Success</color>: {0}", e);
      }
      catch(Exception e) {
        Debug.LogException(e);
        throw e;
      }
      try {
      } catch (NullReferenceException e) {
        Verbose.log(0, "<color=yellow>Success</color>: {0}", e);
      }
      catch(Exception e) {
        Debug.LogException(e);
        throw e;
      }

      jsonString = @"{
				""myinfo"":
				{
					""account"":{
						""nickname"":""nickfury"",
						""platform"": ""android""
					},
					""currency"":{
						""gold"": 111,
						""cash"": 222,
						""metal"": 333,
						""nanomaterial"": 444
					},
					""array"":[0, 1, 2]
				}
			}";

      try {
        // style 1: json이 1 object 형태로만 들어오므로 다음이 일반적이다.
        json = JsonObject.parse(jsonString); 
        // Style 1 casts each level to JsonObject or JsonArray, which works only if parse builds
        // nested values as those types.
        JsonObject myinfo = (JsonObject)json["myinfo"];
        JsonObject account = (JsonObject)myinfo["account"];
        String nickname = (string)account["nickname"];
        JsonArray array = (JsonArray)myinfo["array"];
        Verbose.log(0, "<color=yellow>Success</color>: nickname={0}", nickname);
        // Round trip: the array is stringified and parsed back, so array[1] should again log 1
        // from [0, 1, 2].
        string array_str = JsonObject.stringify(array);
        array = JsonObject.parseArray(array_str);
        Verbose.log(0, "<color=yellow>Success</color>: array[1]={0}", array[1]);
      } catch (Exception e) {
        Debug.LogException(e);
        throw e;
      }

      try {
        // style 2: 최하위 object, array 접근 도우미 함수를 이용
        json = JsonObject.parse(jsonString); 
        // get<JsonObject> returns an already typed child, so only the final leaf needs a cast.
        String nickname = (string)json.get<JsonObject>("myinfo").get<JsonObject>("account")["nickname"];
        JsonArray array = (JsonArray)json.get<JsonObject>("myinfo")["array"];
        Verbose.log(0, "<color=yellow>Success</color>: nickname={0}", nickname);
      } catch (Exception e) {
        Debug.LogException(e);
        throw e;
      }

      try {
        // style 3: 실제 자료형에 바로 cast
        json = JsonObject.parse(jsonString); 
        // Style 3 casts to Dictionary<string, object> and List<object>; this works only if the
        // parsed nodes are these types or derive from them.
        Dictionary<string, object> myinfo = (Dictionary<string, object>)json["myinfo"];
        Dictionary<string, object> account = (Dictionary<string, object>)myinfo["account"];
        String nickname = (string)account["nickname"];
        List<object> array = (List<object>)myinfo["array"];
        Verbose.log(0, "<color=yellow>Success</color>: nickname={0}", nickname);
      } catch (Exception e) {
        Debug.LogException(e);
        throw e;
      }

      try {
        json = JsonObject.parse(jsonString); 
        Dictionary<string, object> myinfo = (Dictionary<string, object>)json["myinfo"];
        Dictionary<string, object> currency = (Dictionary<string, object>)myinfo["currency"];
        // Unboxing with (Int32) needs the boxed value to be exactly an Int32: if the parser stored
        // 111 as a long or double, this line throws InvalidCastException, which the catch logs and
        // rethrows.
        Int32 gold = (Int32)currency["gold"];
        Int32 nanomaterial = (Int32)currency["nanomaterial"];
        Verbose.log(0, "<color=yellow>Success</color>: gold={0} nanomaterial={1}", gold, nanomaterial);
      } catch (Exception e) {
        Debug.LogException(e);
        throw e;
      }
        
      return Promise.Resolved();
    }


    IPromise testLogging() {
      return Promise.Sequence(
        () => {
          Verbose.log(0, "------- ArpeggioNet testLogging_LogInstantly Test Start -------");
          return testLogging_LogInstantly();
        },
        Promise.Resolved
      ).Catch(ex => {
        throw ex;
      });
    }

    /// <summary>
    /// Checks the local piled-log bundle without a server. Each step builds a fresh
    /// PiledLogsBundle, so the second and fourth steps see only what load() reads back, and both
    /// assert that nothing remains for the type after the earlier flush. The shared testNo counter
    /// numbers the success messages 1 to 4 across steps.
    /// </summary>
    IPromise testLogging_PiledLog() {
      JsonObject logData = new JsonObject {{"test1", 1}, {"test2", 2}};
      int logDataSize = Encoding.UTF8.GetByteCount(logData.ToString());
      string log_type = "test_piled_log";
      string log_type2 = "test_piled_log2";
      
      int testNo = 1;
     
      return Promise.Sequence(
        () => {
          PiledLogsBundle logs = new PiledLogsBundle();
          logs.add(log_type, logData);
          logs.add(log_type, logData);
          logs.add(log_type, logData);
          JsonObjects list1 = logs.getList(log_type); 
          logs.add(log_type, logData);
          // restore runs after the fourth add and before flush; the next step still expects this
          // type to load back empty.
          logs.restore(log_type);
          logs.flush(log_type);
          Verbose.log(0, "<color=yellow>Success</color>: testPiledLog-{0}", testNo++);

          return Promise.Resolved();
        },
        () => {
          PiledLogsBundle logs = new PiledLogsBundle();
          logs.load();
          JsonObjects list2 = logs.getList(log_type); 
          Assert(list2.Count == 0);
          Verbose.log(0, "<color=yellow>Success</color>: testPiledLog-{0}", testNo++);

          return Promise.Resolved();
        },
        () => {
          PiledLogsBundle logs = new PiledLogsBundle();
          logs.add(log_type2, logData);
          JsonObjects list3 = logs.getList(log_type2); 
          logs.add(log_type2, logData);
          logs.flush(log_type2);
          Verbose.log(0, "<color=yellow>Success</color>: testPiledLog-{0}", testNo++);
          
          return Promise.Resolved();
        },
        () => {
          PiledLogsBundle logs = new PiledLogsBundle();
          logs.load();
          JsonObjects list5 = logs.getList(log_type2); 
          Assert(list5.Count == 0);
          Verbose.log(0, "<color=yellow>Success</color>: testPiledLog-{0}", testNo++);

          return Promise.Resolved();
        },
        () => {
          // Cleanup deletes the per-type files, relative to the process working directory;
          // File.Delete does not throw when a file is absent.
          File.Delete("./arpeggio."+log_type+".log");
          File.Delete("./arpeggio."+log_type2+".log");

          return Promise.Resolved();
        }
      ).Catch(ex => {
        // This Catch only logs, so the returned promise resolves even when an Assert failed.
        Debug.LogException(ex);
      });
    }

    /// <summary>
    /// Sends two logs through logInstantly. The first step waits for the server reply before
    /// continuing. The second subscribes with no handlers and returns an already resolved promise,
    /// so the sequence finishes without waiting for that reply.
    /// </summary>
    IPromise testLogging_LogInstantly() { 
      JsonObject logData = new JsonObject {{"test1", 1}, {"test2", 2}};
      JsonObject logData2 = new JsonObject {{"test3", 3}, {"test4", 4}};

      return Promise.Sequence(
        () => {
          var p = new Promise();
          Connector.instance.logInstantly(Connector.instance.sid, "test_on_unity", logData)
            .Subscribe(ret => {
              Verbose.log(0, "<color=yellow>Success</color>: {0}", ret.resJson); 
              p.Resolve();
            }, ex => {
              // An error is only logged; p is then never settled and the second step does not run.
              Debug.LogException(ex);
            });

          return p;
        },
        ()=> {
          Connector.instance.logInstantly(Connector.instance.sid, "test_on_unity", logData2)
            .Subscribe();

          return Promise.Resolved();
        }  
      ).Catch(ex => {
        Debug.LogException(ex);
      });
    }

    /// <summary>
    /// Coroutine that queues 1000 random log entries through Connector.instance.log, one per frame
    /// because of yield return null, then resolves the caller's promise. It runs only when started
    /// with StartCoroutine, and the promise resolves about 1000 frames later.
    /// </summary>
    IEnumerator testLogging_PiledLogWithServer(Promise promise) {
      Connector.instance.loggingLimitSize = 25600;

      string[] colors = {"red", "green", "blue", "yellow", "white", "black"};
      float[][] locations = {
        new[] {37.710747f, 126.588270f, 35.196728f, 129.051970f},
        new[] {35.426872f, 126.480095f, 34.525608f, 127.358880f},
        new[] {33.380130f, 129.729570f, 31.662727f, 131.347470f},
        new[] {34.481060f, 131.626830f, 33.700283f, 135.840360f},
        new[] {36.349630f, 136.468900f, 35.264103f, 140.216860f},
        new[] {36.965897f, 137.842380f, 36.152510f, 140.449650f},
        new[] {37.159134f, 138.353670f, 35.275043f, 140.295700f}
      };

      for (int i = 0; i < 1000; i++) {
        // The int overload of Random.Range excludes its maximum, so this index is 0 to 6, the
        // color index 0 to 5, and age 15 to 39.
        float[] area = locations[UnityEngine.Random.Range(0, locations.Length)];
        // The location pair takes its first value between area[1] and area[3] and its second
        // between area[0] and area[2]; for the first row that is 126.588270 to 129.051970, then
        // 35.196728 to 37.710747.
        JsonObject logData = new JsonObject {
          {"test", i},
          {"gender", UnityEngine.Random.value > 0.5f ? "male" : "female"}, 
          {"age", UnityEngine.Random.Range(15,40)},
          {"color", colors[UnityEngine.Random.Range(0, colors.Length)]},
          {"location", new []{UnityEngine.Random.Range(area[1], area[3]), UnityEngine.Random.Range(area[0], area[2])}}
        };
        Connector.instance.log("piled_logs_test_on_unity", logData);
        yield return null;
      }
      promise.Resolve();
    }

    /// <summary>
    /// Runs preload then login; debugProtocol is switched on only when the login step starts, after
    /// preload has resolved.
    /// </summary>
    IPromise testProtocol() {
      return Promise.Sequence(
        () => {
          Verbose.log(0, "------- ArpeggioNet testProtocol_Preload Test -------");
          return testProtocol_Preload();
        },
        () => {
          Verbose.log(0, "------- ArpeggioNet testProtocol_Login Test -------");
          Connector.instance.debugProtocol = true;
          return testProtocol_Login();
        },
        Promise.Resolved
      ).Catch(ex => {
        throw ex;
      });
    }
    
    /// <summary>
    /// Resolves as soon as preload replies, before the sqlite3_url download finishes; the
    /// download's byte length is only logged. A preload error is logged and p stays pending, which
    /// halts Start's sequence.
    /// </summary>
    IPromise testProtocol_Preload() {
      var p = new Promise();
      Connector.instance.preload(Connector.PlatformType.PF_UNITY)
        .Subscribe(preload => {
          ObservableWWW.Get(preload.sqlite3_url).Subscribe(data => {
            Debug.Log("Download OK: " + data.Length);
          }, ex => {
            throw ex; 
          });
          p.Resolve();
        }, ex => {
          Debug.LogException(ex); 
        });
          
      return p;
    }

    IPromise testProtocol_Register() {
      // DateTime.Now is turned into text with the current culture's format, so the id's exact form
      // varies by machine settings.
      testId = "test-unity-" + System.DateTime.Now;
      return Promise.Sequence(
        () => {
          var p = new Promise();
          return p;
        }
      );    
    }

    /// <summary>
    /// Logs in with the current testId; p resolves only from the success callback, so a login error
    /// leaves Start's sequence waiting.
    /// </summary>
    IPromise testProtocol_Login() {
      var p = new Promise();
      Connector.instance.login(Connector.AccountType.AT_ID_PWD, 4, testId, "nickname")
        .Subscribe(login => {
          Verbose.log(0, "<color=yellow>Success</color>: {0}", login.resJson); 
          p.Resolve();
        }, ex => {
          Debug.LogException(ex); 
        });

      return p;
    }
	    
    /// <summary>
    /// Runs five game-data queries in order, each waiting for its reply: three Get queries with
    /// growing key sets, then two Set queries.
    /// </summary>
    IPromise testProtocol_QueryGameData() {
      return Promise.Sequence(
        () => {
          var p = new Promise();
          IObservable<ReturnedData> returned;
          returned = Connector.instance.queryGameData(
            new JsonObject {{"account",1}}, Connector.QueryCmd.Get);
          returned.Subscribe(data => {
            Verbose.log(0, "<color=yellow>Success</color>: {0}", data.resJson);
            p.Resolve();
          }, ex => {
            Debug.LogException(ex);
          });
          return p;
        },
        () => {
          var p = new Promise();
          IObservable<ReturnedData> returned;
          returned = Connector.instance.queryGameData(
            new JsonObject {
              {"account", 1},
              {"main_lobby", 1},
              {"ships", 1},
              {"crews", 1}
            }, Connector.QueryCmd.Get);
          returned.Subscribe(data => {
            Verbose.log(0, "<color=yellow>Success</color>: {0}", data.resJson);
            p.Resolve();
          }, ex => {
            Debug.LogException(ex);
          });
          return p;
        },
        () => {
          var p = new Promise();
          IObservable<ReturnedData> returned;
          returned = Connector.instance.queryGameData(
            new JsonObject {{"account",1}, {"finance", 1}}, Connector.QueryCmd.Get);
          returned.Subscribe(data => {
            // Both casts run before p is resolved, so this step passes only when the reply holds
            // account and finance as JsonObject values.
            JsonObject account = (JsonObject)data.resJson["account"];
            JsonObject finance = (JsonObject)data.resJson["finance"];
            Verbose.log(0, "<color=yellow>Success</color>: {0}", data.resJson);
            p.Resolve();
          }, ex => {
            Debug.LogException(ex);
          });
          return p;
        },
        () => {
          var p = new Promise();
          IObservable<ReturnedData> returned;
          returned = Connector.instance.queryGameData(
            new JsonObject {
              {"main_lobby",new JsonObject {
                {"setFormation", new JsonObject {
                  {"navy", new JsonArray {
                    new JsonObject {
                      {"fleet", new JsonArray {
                        new JsonObject {
                          {"ship_uid", 205408320831499L},
                          {"crews", new JsonArray {
                            new JsonObject { {"crew_uid", 205408319062275L} },
                            new JsonObject { {"crew_uid", 205408319160475L} },
                            new JsonObject { {"crew_uid", 205408319226014L} }
                          }}
                        }, 
                        new JsonObject {
                          {"ship_uid", 205408320897423L},
                          {"crews", new JsonArray {
                            new JsonObject { {"crew_uid", 205408319291745L} },
                            new JsonObject { {"crew_uid", 205408319324290L} },
                            new JsonObject { {"crew_uid", 205408319422887L} }
                          }}
                        }
                      }}
                    }
                  }}
                }}
              }}          
            }, Connector.QueryCmd.Set);
          // This Set step counts an error reply as the expected result: p resolves only in the
          // error callback, and a success reply leaves p pending.
          returned.Subscribe(data => {
          }, ex => {
            // as yields null when the exception is not an Error, and that null is what gets
            // logged.
            Error error = ex as Error;
            Verbose.log(0, "<color=yellow>Success</color>: {0}", error);
            p.Resolve();
          });
          
          return p;
        },
        () => {
          var p = new Promise();
          IObservable<ReturnedData> returned;
          returned = Connector.instance.queryGameData(
            new JsonObject { {"chapter", new JsonObject { {"chapter_idx", 130000}, {"last_play_stage_idx", 131000} } } },
            Connector.QueryCmd.Set);
          // The reply is logged raw through Debug.Log, chapter is cast to JsonObject, and only
          // then is the reply logged again and p resolved.
          returned.Subscribe(data => {
            Debug.Log(data.resJson);
            JsonObject chapter = (JsonObject)data.resJson["chapter"];
            Verbose.log(0, "<color=yellow>Success</color>: {0}", data.resJson);
            p.Resolve();
          }, ex => {
            Debug.LogException(ex);
          });
          return p;
        }
      );
    }
  }
}

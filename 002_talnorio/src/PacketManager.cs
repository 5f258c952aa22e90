/*
 * Acts as the client's gateway between the game screens and the game server. Each public request
 * method builds a JsonObject payload naming the data sections to fetch or change, sends it through
 * Connector.instance.queryGameData with a QueryCmd, and on reply writes the returned JSON strings
 * into databox.Core.data entries. Global_InitData subscribes to several of those entries and
 * rebuilds the Wserver_ mirror objects from them, so storing a section's string is how most
 * replies reach the mirrors; some handlers instead edit a mirror and store it re-serialized. Most
 * requests wrap the round trip in a tagged BlockScreen.Block and UnBlock, and most error replies
 * go to Global_TreatErrorMsg. When Connector.instance is null, methods return at once, run the
 * callback, or change mirrors locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using talnorio.Mainlobby;
using talnorio.Global;
using talnorio.Global.UI;
using arpeggio.net;
using arpeggio.net.protocol;

using UniRx;

using Newtonsoft.Json;             // Make and change Json.
using Newtonsoft.Json.Linq;        // Analyze Json

using talnorio.Global.Tutorial;         // Is FreePlay ?

using databox = talnorio.databox;
using Chapter = talnorio.Mainlobby.Chapter;

/// <summary>
/// Other code reaches the instance through scene_mainlobby.Instance.packetManager, as the offline
/// branch of Setformation_Request_AddFleet does. That makes the Wserver_ fields shared state
/// between this class and the scene's page managers.
/// </summary>
public class PacketManager {


    //-------------------------------------------------------------
    // Data 동기화 Class Group
    //-------------------------------------------------------------
    public Finance   Wserver_finance;                    // Finance
    public Account   Wserver_account;                    // Account 
    public Main_lobby Wserver_main_lobby;                // Main lobby
    public Chapter   Wserver_chapter;                    // Chapter

    /// <summary>
    /// After Global_InitData's subscriber runs, each ship's crew_list holds at least five entries,
    /// padded with zeros. Setformation_Request_CrewChangeInShip reads exactly five entries per ship
    /// and depends on that padding.
    /// </summary>
    public List<Ships> Wserver_ships;                    // Ships
    public List<Crews> Wserver_crews;                    // Crews
    public Mailbox Wserver_mailbox;                      // Mailbox

    /// <summary>
    /// Not filled by Global_InitData. The ship-building handlers index docks by the dock number the
    /// server returns, update state, ship_idx and complete_time in place, then store the whole
    /// object serialized under "ship_building".
    /// </summary>
    public Ship_Building Wserver_ship_building;          // Ship Building
    public Challenge Wserver_challenge;                  // Challenge
    /// <summary>
    /// The four challenge sub-objects are copied from Wserver_challenge by the "challenge"
    /// subscriber, but only when the parsed value is non-null, so a reply lacking a part keeps the
    /// earlier object. Reward and store handlers edit these copies, assign them back into
    /// Wserver_challenge, and then serialize the parent.
    /// </summary>
    public Challenge.Pvp Wserver_pvp;                    // PVP
    public Challenge.Store Wserver_pvp_store;            // PVP_Store
    public Challenge.Raid Wserver_raid;                  // Raid
    public Challenge.Store Wserver_raid_store;           // Raid_Store

    public Action onUnBlockComplete;

    // @@@ 싱크 작업 @@@
    public PacketManager()
    {

    }


    //-------------------------------------------------------------
    // 공용 통신 Method
    //-------------------------------------------------------------
    // Public '공용' SendPacket
    public void Global_SendPacket(EServerDataKey _ServerDataKey, EServerDataChallengeKey _ServerDataChallengeKey = EServerDataChallengeKey.None, Action _OnReply = null, Connector.QueryCmd queryCmd = Connector.QueryCmd.Get | Connector.QueryCmd.Update, List<int> _ListShipArrayIndex = null) {
        // Connector.instance being non-null is the online test used throughout the class. With a
        // live connector, the request is built per key and sent in Global_SendToServer; the
        // challenge key and ship index list are passed along with it.
        if (Connector.instance != null) {      // If online-mode, send packet.
            Global_SendToServer(_ServerDataKey, _ServerDataChallengeKey, _OnReply, queryCmd, _ListShipArrayIndex);

        }
        else {  // If local-mode, send packet.
            // With no connector, the call goes to Global_SendToLocal with a block time of 3, and
            // no network request is made.
            Global_SendToLocal(_ServerDataKey, _ServerDataChallengeKey, _OnReply, 3f);

        }
    }

    // Packet을 송신한다.
    void Global_SendToServer(EServerDataKey _ServerDataKey, EServerDataChallengeKey _ServerDataChallengeKey, Action _OnReply, Connector.QueryCmd queryCmd, List<int> _ListShipArrayIndex = null) {
        // The payload starts as {key: 1}, for example {"finance": 1} for EServerDataKey.finance.
        // It keeps that shape when queryCmd lacks the Update flag, so a Get-only call asks just
        // for the current section.
        JsonObject j;
        // QueryCmd == Get 이면 Data Refresh만 시키는 요청.
        // QueryCmd != Get 이면 server data update 및 cash down.


        j = new JsonObject() {
            { _ServerDataKey.ToString(),    1 }
        };

        string json = string.Empty;

        // Only chapter, main_lobby, account, finance, ships and crews have cases. Any other key,
        // such as mission, leaves the switch with nothing sent and _OnReply not called.
        switch (_ServerDataKey) {


            // -----------------------------------------------------
            //  case Chapter:
            // -----------------------------------------------------
            case EServerDataKey.chapter:
                // Flag test example: the default Get|Update ANDed with Update equals Update, so
                // the mirror is uploaded. A plain Get ANDed with Update gives zero, so only
                // {"chapter": 1} is sent.
                if ((queryCmd & Connector.QueryCmd.Update) == Connector.QueryCmd.Update) {
                    // The whole Wserver_chapter object is serialized and parsed back into a
                    // JsonObject. The server receives the full mirror rather than just the changed
                    // fields.
                    json = JsonConvert.SerializeObject(Wserver_chapter);

                    j = new JsonObject() {
                        { "chapter",    JsonObject.parse(json) }
                    };

                }

                // The tag given to Block is matched by UnBlock after the reply is stored. On
                // error, Global_TreatErrorMsg lifts every block through UnBlockAll instead.
                BlockScreen.Block("PacketManager.Global_SendToServer.chapter");
	            Connector.instance.queryGameData(j, queryCmd)
                    .Subscribe(
		                data =>
		                {
				            // The reply section is cast to JsonObject and serialized again before
				            // storing, so subscribers of "chapter" get a string produced by
				            // JsonConvert, not the raw reply text.
				            JsonObject Data = (JsonObject)data.resJson["chapter"];
                            talnorio.databox.Core.data["chapter"].Value = JsonConvert.SerializeObject(Data);

                            // The callback runs after the section is stored and before the block
                            // is lifted. It therefore sees the new chapter data while input is
                            // still blocked.
                            if (_OnReply != null)
                            _OnReply();

                            BlockScreen.UnBlock("PacketManager.Global_SendToServer.chapter");
                        },
		                ex =>
		                {
				            // Error replies pass through Global_TreatErrorMsg, which clears screen
				            // blocks and may show a popup for known codes. _OnReply is not called
				            // on failure.
				            Global_TreatErrorMsg(ex, "PacketManager.Global_SendToServer.chapter");
                        }
                    );
                break;


            // -----------------------------------------------------
            //  case Main_lobby:
            // -----------------------------------------------------
            case EServerDataKey.main_lobby:
                if ((queryCmd & Connector.QueryCmd.Update) == Connector.QueryCmd.Update) {
                    // Same pattern as chapter: the serialized main lobby mirror, including any
                    // fleet padding added by Global_InitData, is sent when the Update flag is
                    // present.
                    json = JsonConvert.SerializeObject(Wserver_main_lobby);
                    j = new JsonObject() {
                        { "main_lobby",    JsonObject.parse(json) }
                    };
                }

                BlockScreen.Block("PacketManager.Global_SendToServer.main_lobby");
	            Connector.instance.queryGameData(j, queryCmd)
                    .Subscribe(
		                data =>
		                {
				            JsonObject Data = (JsonObject)data.resJson["main_lobby"];

                            // Storing main_lobby triggers the Global_InitData subscriber, which
                            // rebuilds Wserver_main_lobby and pads each fleet to three slots
                            // again.
                            databox.Core.data["main_lobby"].Value = JsonConvert.SerializeObject(Data);

                            if (_OnReply != null)
                            _OnReply();

                            BlockScreen.UnBlock("PacketManager.Global_SendToServer.main_lobby");
                        },
			            ex =>
			            {
				            Global_TreatErrorMsg(ex, "PacketManager.Global_SendToServer.main_lobby");
                        }
                    );
                break;


            // -----------------------------------------------------
            //  case Account:
            // -----------------------------------------------------
            case EServerDataKey.account:
                if ((queryCmd & Connector.QueryCmd.Update) == Connector.QueryCmd.Update) {
                    // The account mirror is uploaded whole when the Update flag is set. A Get-only
                    // call sends {"account": 1}.
                    json = JsonConvert.SerializeObject(Wserver_account);
                    j = new JsonObject() {
                        { "account",    JsonObject.parse(json) }
                    };
                }
                BlockScreen.Block("PacketManager.Global_SendToServer.account");
	            Connector.instance.queryGameData(j, queryCmd)
                    .Subscribe(
		                data =>
		                {
				            JsonObject Data = (JsonObject)data.resJson["account"];
                            // Storing the re-serialized account section makes the subscriber
                            // replace Wserver_account with a fresh object.
                            databox.Core.data["account"].Value = JsonConvert.SerializeObject(Data);

                            if (_OnReply != null)
                                _OnReply();

                            BlockScreen.UnBlock("PacketManager.Global_SendToServer.account");
                        },
			            ex =>
			            {
				            Global_TreatErrorMsg(ex, "PacketManager.Global_SendToServer.account");
                        }
                    );
                break;


            // -----------------------------------------------------
            //  case Finance:
            // -----------------------------------------------------
            case EServerDataKey.finance:
                if ((queryCmd & Connector.QueryCmd.Update) == Connector.QueryCmd.Update) {
                    // Finance follows the same upload-or-fetch rule as the other sections in this
                    // switch.
                    json = JsonConvert.SerializeObject(Wserver_finance);
                    j = new JsonObject() {
                        { "finance",    JsonObject.parse(json) }
                    };

                }

                BlockScreen.Block("PacketManager.Global_SendToServer.finance");
	            Connector.instance.queryGameData(j, queryCmd)
                    .Subscribe(
		                data =>
		                {
				            JsonObject Data = (JsonObject)data.resJson["finance"];
                            // Storing finance rebuilds Wserver_finance through its subscriber.
                            databox.Core.data["finance"].Value = JsonConvert.SerializeObject(Data);

                            if (_OnReply != null)
                            _OnReply();

                            BlockScreen.UnBlock("PacketManager.Global_SendToServer.finance");
                        },
		                ex =>
		                {
				            Global_TreatErrorMsg(ex, "PacketManager.Global_SendToServer.finance");
                        }
                    );
                break;


            // -----------------------------------------------------
            //  case Ships:
            // ----------------------------------------------------- 		//
            case EServerDataKey.ships:
                if ((queryCmd & Connector.QueryCmd.Update) == Connector.QueryCmd.Update) {
                    // Wserver_ships is a list, so the payload under "ships" is a JSON array of
                    // ship objects.
                    json = JsonConvert.SerializeObject(Wserver_ships);
                    j = new JsonObject() {
                        { "ships",    JsonObject.parse(json) }
                    };

                }
                BlockScreen.Block("PacketManager.Global_SendToServer.ships");
	            Connector.instance.queryGameData(j, queryCmd)
                    .Subscribe(
		                data =>
		                {
				            // Ships are not stored here directly: the raw reply text goes to
				            // scene_mainlobby.InitShip_AfterData with true as its second argument,
				            // and that method handles storing and follow-up work.
				            scene_mainlobby.Instance.InitShip_AfterData(data.resJson["ships"].ToString(), true);

                            if (_OnReply != null)
                                _OnReply();

                            BlockScreen.UnBlock("PacketManager.Global_SendToServer.ships");
                        },
		                ex =>
		                {
				            Global_TreatErrorMsg(ex, "PacketManager.Global_SendToServer.ships");
                        }
                    );

                break;


            // -----------------------------------------------------
            //  case Crews:
            // ----------------------------------------------------- 		//
            case EServerDataKey.crews:
                if ((queryCmd & Connector.QueryCmd.Update) == Connector.QueryCmd.Update) {
                    // The crews list mirror is serialized as an array when uploading.
                    json = JsonConvert.SerializeObject(Wserver_crews);

                    j = new JsonObject() {
                        { "crews",    JsonObject.parse(json) }
                    };

                }
                BlockScreen.Block("PacketManager.Global_SendToServer.crews");
	            Connector.instance.queryGameData(j, queryCmd)
                    .Subscribe(
			            data =>
			            {
				            // Unlike the other sections, crews are stored as the reply's raw
				            // string without a JsonObject round trip.
				            databox.Core.data["crews"].Value = data.resJson["crews"].ToString();

                            if (_OnReply != null)
                                _OnReply();

                            BlockScreen.UnBlock("PacketManager.Global_SendToServer.crews");

                        },
                        ex =>
                        {
                            Global_TreatErrorMsg(ex, "PacketManager.Global_SendToServer.crews");
                        }
                    );
                break;
        }
    }


    // Server에 송신하지 않고 Local 저장만 한다.
    void Global_SendToLocal(EServerDataKey _ServerDataKey, EServerDataChallengeKey _ServerDataChallengeKey = EServerDataChallengeKey.None, Action _OnReply = null, float BlockTime = 3f) {
    }


    // 최초 데이터 Sync.
    public void Global_InitData() {
        // Registers one subscriber per section: ships, account, finance, crews, main_lobby,
        // mailbox and challenge. From then on, setting a section's Value rebuilds its mirror, so
        // this must run before handlers that read Wserver_ships, Wserver_challenge or the store
        // mirrors. Calling it again adds another set of subscribers.
        try {
            // 1. Ship Server 데이터
            databox.Core.data["ships"].Subscribe(
                jsondata => {       // Update내부는 완벽히 Data가 Refresh된 이후에 Update가 된다.
                    // The ships string is expected to be a JSON array; the list is replaced
                    // wholesale, then padded below.
                    Wserver_ships = JsonConvert.DeserializeObject<List<Ships>>(jsondata);

                    for (int j = 0; j < Wserver_ships.Count; j++) {
                        // Padding example: a crew_list of [3, 8] gets 5 - 2 = 3 zeros and becomes
                        // [3, 8, 0, 0, 0]. A list longer than five yields a negative addcrews, so
                        // the inner loop does not run and the list keeps its length.
                        if (Wserver_ships[j].crew_list.Count != 5) {
                            long addcrews = 5 - Wserver_ships[j].crew_list.Count;

                            for (int i = 0; i < addcrews; i++) {
                                long tmp = 0;
                                Wserver_ships[j].crew_list.Add(tmp);
                            }

                        }
                    }
                }
            );

            // 2. Account 서버 데이터.
            databox.Core.data["account"].Subscribe(
                jsondata => {       // Update내부는 완벽히 Data가 Refresh된 이후에 Update가 된다.
                    // Wserver_account is replaced with a new object on every stored account
                    // string, so Challenge_Request_ChangeModeFleet edits whichever object is
                    // current when it runs.
                    Wserver_account = JsonConvert.DeserializeObject<Account>(jsondata);
                }
            );

            // 3. Finance 서버 데이터.
            databox.Core.data["finance"].Subscribe(
                jsondata => {       // Update내부는 완벽히 Data가 Refresh된 이후에 Update가 된다.
					Wserver_finance = JsonConvert.DeserializeObject<Finance>(jsondata);
                }
            );

            // 4. Crew 서버 데이터.
            databox.Core.data["crews"].Subscribe(
                jsondata => {       // Update내부는 완벽히 Data가 Refresh된 이후에 Update가 된다.
                    // Crews are deserialized as a list; an empty JSON array gives an empty list.
                    Wserver_crews = JsonConvert.DeserializeObject<List<Crews>>(jsondata);
                }
            );

            // 5. Main_lobby 서버 데이터
            databox.Core.data["main_lobby"].Subscribe(
                jsondata => {       // Update내부는 완벽히 Data가 Refresh된 이후에 Update가 된다.
                    // The main lobby object is rebuilt and then each fleet in setFormation.navy is
                    // padded.
                    Wserver_main_lobby = JsonConvert.DeserializeObject<Main_lobby>(jsondata);

                    // Fleet padding example: a fleet [12] has amount 1, so j runs from 1 to 2 and
                    // adds two zeros, giving [12, 0, 0]. A fleet already holding three or more
                    // entries is left unchanged.
                    for (int i = 0; i < Wserver_main_lobby.setFormation.navy.Count; i++) {
                        int amount = Wserver_main_lobby.setFormation.navy[i].Count;
                        if (amount < 3) {
                            for (int j = amount; j < 3; j++) {
                                long empty = 0;
                                Wserver_main_lobby.setFormation.navy[i].Add(empty);
                            }

                        }

                    }

                }
            );

            // 6. Mail 서버 데이터
            databox.Core.data["mailbox"].Subscribe(
                jsondata => {       // Update내부는 완벽히 Data가 Refresh된 이후에 Update가 된다.
                    // Mailbox is mirrored here, but the mail request methods read it through
                    // scene_mainlobby.InitMail_AfterData rather than this field.
                    Wserver_mailbox = JsonConvert.DeserializeObject<Mailbox>(jsondata);

                }
            );

            // 7. Challenge 서버 데이터.
            databox.Core.data["challenge"].Subscribe(
                jsondata => {       // Update내부는 완벽히 Data가 Refresh된 이후에 Update가 된다.
                    // After the full challenge object is rebuilt, its pvp, raid, pvp_store and
                    // raid_store parts are copied to the separate Wserver_ fields. A null part
                    // leaves the previous field value in place.
                    Wserver_challenge = JsonConvert.DeserializeObject<Challenge>(jsondata);
                    // 개별 추출 테이블
                    if (Wserver_challenge.pvp != null)
                        Wserver_pvp = Wserver_challenge.pvp;
                    if (Wserver_challenge.raid != null)
                        Wserver_raid = Wserver_challenge.raid;
                    if (Wserver_challenge.pvp_store != null)
                        Wserver_pvp_store = Wserver_challenge.pvp_store;
                    if (Wserver_challenge.raid_store != null)
                        Wserver_raid_store = Wserver_challenge.raid_store;

                }
            );

        }
        catch (Exception) {

        }
    }


    // 메인로비 > 데이리 리프레쉬
    public void Global_Request_MainlobbyDailyRefresh() {
        // Offline, the daily refresh does nothing and no callback exists to notify.
        if (Connector.instance == null)
            return;

        // Four sections are requested together with value 1, meaning fetch only; the reply must
        // contain all four keys because each is read without a null check.
        JsonObject j = new JsonObject() {
            { "event", 1 },
            { "note", 1 },
            { "mission", 1 },
            { "mailbox", 1}
        };
        // The block stays up until the mailbox step at the end of the success handler finishes.
        BlockScreen.Block("PacketManager.Global_Request_MainlobbyDailyRefresh");
        // After this request the event, note, mission and mailbox sections are stored from the reply.
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
        .Subscribe(
		    data =>
		    {
				// on going event data
				databox.Core.data["event"].Value = data.resJson["event"].ToString();
                // The event section is stored first so EventManager's refresh reads the new value
                // from databox.
                scene_mainlobby.Instance.EventManager.RefreshServerData_Event();

                // note data
				databox.Core.data["note"].Value = data.resJson["note"].ToString();
				// The note refresh runs on both the scene and its EventManager, after the note
				// string is stored.
				scene_mainlobby.Instance.RefreshServerData_Note();
				scene_mainlobby.Instance.EventManager.RefreshServerData_Note();
				// mission data, stored from the reply before it is parsed
				databox.Core.data["mission"].Value = data.resJson["mission"].ToString();
				// Missions are deserialized from the just-stored databox entry, not from the reply
				// object, so the scene's server_missions matches what databox holds.
				scene_mainlobby.Instance.server_missions = JsonConvert.DeserializeObject<Mission> (databox.Core.data["mission"].ToString());
				// Subscribers to MsgServerDataChange learn that all mission categories changed;
				// AllMission distinguishes this from the per-category publishes elsewhere.
				MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.mission, missionkey = EServerDataMissionKey.AllMission });

                databox.Core.data ["mailbox"].Value = data.resJson ["mailbox"].ToString ();
                // InitMail_AfterData runs after the mailbox string is stored so the mail UI is
                // rebuilt from the new list.
                scene_mainlobby.Instance.InitMail_AfterData ();

                BlockScreen.UnBlock ("PacketManager.Global_Request_MainlobbyDailyRefresh");
            },
		    ex =>
		    {
			    Global_TreatErrorMsg(ex, "PacketManager.Global_Request_MainlobbyDailyRefresh");
            });
    }


    // 메인로비 > 서버 데이터 요청
	public void Global_Request_MainlobbyServerData() {
		// Offline, the full main lobby fetch is skipped entirely.
		if (Connector.instance == null)
			return;
	
		// Nine sections are fetched in one Get request; the handler stores them in a fixed order
		// and then rebuilds the lobby.
		JsonObject j = new JsonObject() {
			{ "ships",    1 },
			{ "account",    1 },
			{ "finance",    1 },
			{ "crews",    1 },
			{ "main_lobby",    1 },
			{ "mission",    1 },
			{ "item_storage",  1 },
			{ "battle",    1 },
			{ "notice", 1 }
		};

		BlockScreen.Block("PacketManager.Global_Request_MainlobbyServerData");
		Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
			.Subscribe(
				data =>
				{
					// If the player has left the main lobby scene, or the scene instance is gone,
					// by the time the reply arrives, the reply is dropped without touching
					// databox.
					if (Singleton<SceneManager>.Instance.CurrScene != SceneManager.eSCENENAMES.scene_mainlobby 
						|| scene_mainlobby.Instance == null)
						return;

					// Notice data
					databox.Core.data["notice"].Value = data.resJson["notice"].ToString();

					// The notice string must be stored before LoadEventImage runs, since the main
					// page builds its event images after the notice update.
					Page_Main_Manager pageMainMng = scene_mainlobby.Instance.GetPageManager(PageName.Main) as Page_Main_Manager;
					pageMainMng.LoadEventImage();

					// Ships go through InitShip_AfterData with its default second argument rather
					// than being stored here.
					scene_mainlobby.Instance.InitShip_AfterData(data.resJson["ships"].ToString());
					databox.Core.data["account"].Value = data.resJson["account"].ToString();
					databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
					databox.Core.data["crews"].Value = data.resJson["crews"].ToString();
					databox.Core.data["main_lobby"].Value = data.resJson["main_lobby"].ToString();

					databox.Core.data["mission"].Value = data.resJson["mission"].ToString();
					// Missions are deserialized from the stored entry and then announced as
					// AllMission, the same sequence used by the daily refresh.
					scene_mainlobby.Instance.server_missions = JsonConvert.DeserializeObject<Mission>(databox.Core.data["mission"].ToString());
					MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.mission, missionkey = EServerDataMissionKey.AllMission });

					databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();
					// When the reply has no battle section, the stored battle JSON is parsed, its
					// is_save field set to 0, and written back. Other fields of the old battle
					// data are kept.
					if (data.resJson["battle"] != null)
						databox.Core.data["battle"].Value = data.resJson["battle"].ToString();
					else
					{
						JsonObject curBattleJson = JsonObject.parse(databox.Core.data["battle"].Value);
						curBattleJson.set("is_save", 0);
						databox.Core.data["battle"].Value = curBattleJson.ToString();
					}

					// InitMainLobby_AfterData runs after every section above is stored, so it can
					// read all of them; CreteAllData follows on the item manager.
					scene_mainlobby.Instance.InitMainLobby_AfterData();
					Singleton<ItemDataMgr>.Instance.CreteAllData();

					BlockScreen.UnBlock("PacketManager.Global_Request_MainlobbyServerData");
				},
				ex =>
				{
					Global_TreatErrorMsg(ex, "PacketManager.Global_Request_MainlobbyServerData");
				});
	}




	/// <summary>
	/// Uses the shared PopupOk instance with the title text of key ui_101. Assigning OnOk an empty
	/// action replaces any handler a previous user of the instance left, so closing this popup runs
	/// nothing else.
	/// </summary>
	void ShowPopup(string MSG) {
		PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_101");
		PopupBase<PopupOk>.Instance.TEXT = MSG;
		PopupBase<PopupOk>.Instance.OnOk = () => {
		};
		PopupBase<PopupOk>.Instance.Open();
	}

	// 에러메세지를 정리해서 출력함
	void Global_TreatErrorMsg(Exception Ex, string UnBlockString) {
		// Blocks are cleared first, whatever the error, so an unrecognized error still returns
		// control to the player even though no popup appears.
		BlockScreen.UnBlockAll();
		// The exception message is split on both parentheses. A message of the form
		// prefix(CODE)suffix gives three pieces, and the middle one is compared with each Code
		// member's string form.
		string[] errList = Ex.Message.Split(new string[] { "(", ")" }, StringSplitOptions.None);

		// Pieces are checked in order, and the first piece matching a known code shows one popup
		// and ends the loop. Messages with no matching piece show nothing.
		foreach (string msg in errList) {
			if (msg.Equals(Code.OVERFLOW_GOLD.ToString())) {
				// The overflow text key ui_1187 gets its ui_text placeholder replaced with the
				// gold name from the scene's globalString; the nanomaterial case below uses the
				// same key with a different name.
				string text = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1187", "ui_text", scene_mainlobby.Instance.globalString.GOLD);
				ShowPopup(text);
				break;
			}
            else if (msg.Equals(Code.OVERFLOW_NANOMATERIAL.ToString())) {
				string text = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1187", "ui_text", scene_mainlobby.Instance.globalString.NANO);
				ShowPopup(text);
				break;
			}
            else if (msg.Equals(Code.TOTAL_UP_TIME.ToString())) {
                // Each remaining branch maps one server code to one localized text key and shows
                // it with ShowPopup.
                ShowPopup (Localization.Get ("ui_1109"));
                break;
            }
            else if (msg.Equals(Code.INVALID_CONDITION_LEVEL.ToString())) {
                ShowPopup(Localization.Get("ui_1188"));
                break;
            }
			else if (msg.Equals(Code.NOT_ENOUGH_GOLD.ToString())) {
				ShowPopup(Localization.Get("ui_682"));
				break;
			}
			else if (msg.Equals(Code.INVALID_CONDITION_MENTAL_MODEL.ToString())) {
                // 챌린지모드 입장시 제한시간도달로 인해 메인로비로 튕김..
                if (scene_mainlobby.Instance.NowPage == PageName.MainChallenge) {
                    // While the player is on the MainChallenge page, this code produces no popup
                    // at all and the loop simply stops.
                    break;
                }

                ShowPopup(Localization.Get("ui_1239"));
				break;
			}
			else if (msg.Equals(Code.NOT_ENOUGH_SPACE.ToString()))
			{
				ShowPopup(Localization.Get("ui_628"));
				break;
			}
			else if (msg.Equals(Code.NOT_ENOUGH_DIAMOND.ToString()))
			{
				ShowPopup(Localization.Get("ui_880"));
				break;
			}
			else if (msg.Equals(Code.INVALID_CONDITION_AGE.ToString()))
			{
				ShowPopup(Localization.Get("ui_904"));
				break;
			}
			else if (msg.Equals(Code.OVERFLOW_CREW.ToString()) || msg.Equals(Code.OVERFLOW_SHIP.ToString()))
			{
				// Crew overflow and ship overflow share one message key.
				ShowPopup(Localization.Get("ui_938"));
				break;
			}
			else if (msg.Equals(Code.INVALID_STATE_SHIP_BUILDING_DOCK.ToString()))
			{
				ShowPopup(Localization.Get("ui_1306"));
				break;
			}
			else if (msg.Equals (Code.INVALID_STATE_UPGRADING.ToString ())) {
				ShowPopup (Localization.Get ("ui_1307"));
				break;
			}
			else if (msg.Equals(Code.NOT_ENOUGH_FOOD.ToString()))
			{
				ShowPopup(Localization.Get("ui_1308"));
				break;
			}
		}
	}

	/// <summary>
	/// 본진 컨디션 및 친밀도 갱신 패킷
	/// </summary>
	/// <param name="_IsDim">
	/// BlockScreen 사용여부, true면 사용.
	/// </param>
	public void Global_Request_ConditionNFavorability(bool _IsDim) {
		// Offline, the refresh of ships and account is skipped.
		if (Connector.instance == null) {
			return;
		}
		JsonObject j;
		j = new JsonObject() {
			{ "ships",    1 },
			{ "account",    1 }
		};

		// _IsDim decides whether the screen is blocked; the matching UnBlock below uses the same
		// condition, so the two stay paired on success.
		if (_IsDim)
			BlockScreen.Block("PacketManager.Global_Request_ConditionNFavorability");

		Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
		.Subscribe(
		data => {
				// Ships go to InitShip_AfterData with false as the second argument, unlike the
				// true passed by Global_SendToServer's ships case; account is stored raw.
				scene_mainlobby.Instance.InitShip_AfterData(data.resJson["ships"].ToString(), false);
				databox.Core.data["account"].Value = data.resJson["account"].ToString();

			if (_IsDim)
				BlockScreen.UnBlock("PacketManager.Global_Request_ConditionNFavorability");
			},
		ex => {
				Global_TreatErrorMsg(ex, "PacketManager.Global_Request_ConditionNFavorability");
			});
	}

	/// <summary>
	/// Fetches only the account section and stores it. The block is lifted before the callback
	/// runs, so the callback may start its own blocked request.
	/// </summary>
	public void ReqAccountData(Action callback) {
		if (Connector.instance == null) {
			return;
		}
		JsonObject j;
		j = new JsonObject() {
			{ "account",    1 }
		};

		BlockScreen.Block("PacketManager.ReqAccountData");

		Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
		.Subscribe(
		data => {
				databox.Core.data["account"].Value = data.resJson["account"].ToString();

				BlockScreen.UnBlock("PacketManager.ReqAccountData");
				if (callback != null)
				{
					callback();
				}
			},
		ex => {
				Global_TreatErrorMsg(ex, "PacketManager.ReqAccountData");
			});
	}

    /// <summary>
    /// Sends a "test" section carrying a fixed back_to_the_future value of 3600000 with a Get
    /// command. The reply contents are ignored; only the callback and unblock run.
    /// </summary>
    public void Test_Request_ServerTimeAdd(Action _OnReply = null) {
        if(Connector.instance == null) {
            return;
        }
        JsonObject j;

        j = new JsonObject() {
            {"test", new JsonObject() {
                { "back_to_the_future", 3600000},
            }
            },
        };

        BlockScreen.Block("PacketManager.Test_Request_ServerTimeAdd");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data =>
                {
                    if(_OnReply != null) {
                        _OnReply();
                    }
                    BlockScreen.UnBlock("PacketManager.Test_Request_ServerTimeAdd");
                },
                ex =>
                {
                    Global_TreatErrorMsg(ex, "PacketManager.Test_Request_ServerTimeAdd");
                }
                );

    }

    //-------------------------------------------------------------------------------------------

    public void Setformation_Request_CrewChangeInShip(List<int> _ListShipArrayIndex) {
        // Offline, the current ships mirror is serialized and stored as is, so the ships
        // subscriber rebuilds Wserver_ships from it. The index list is not used on this path.
        if (Connector.instance == null) {
            string crewLs = JsonConvert.SerializeObject(Wserver_ships);
            databox.Core.data["ships"].Value = crewLs;
            return;
        }
        string strJson = string.Empty;
        // The list must hold at least two indices: index 0 is the ship gaining crew and index 1
        // the ship losing crew. Null lists and lists longer than two return with nothing sent.
        if (_ListShipArrayIndex == null || _ListShipArrayIndex.Count > 2) { return; }
        if (_ListShipArrayIndex[0] >= Wserver_ships.Count || _ListShipArrayIndex[1] >= Wserver_ships.Count) { return; }
        // An index of -1 means no ship for that role, giving null here. Indices at or past the end
        // of Wserver_ships were rejected just above.
        Ships _In = _ListShipArrayIndex[0] == -1 ? null : Wserver_ships[_ListShipArrayIndex[0]];
        Ships _Out = _ListShipArrayIndex[1] == -1 ? null : Wserver_ships[_ListShipArrayIndex[1]];

        // The payload is written as text rather than built with JsonObject. Example: ship uid 22
        // with user_uid 7 and crew [5,0,0,0,0] as out, and uid 11 with crew [9,0,0,0,0] as in,
        // gives { "ships" : { "22": {...,"crew_list" : [5,0,0,0,0]}, "11": {...,"crew_list" :
        // [9,0,0,0,0]}}}.
        strJson = "{ \"ships\" : ";
        strJson += "{ \"" + _Out.uid.ToString() + "\": { \"uid\" : " + _Out.uid.ToString() + ", \"user_uid\" : " + _Out.user_uid.ToString() + ", \"crew_list\" : [";
        // Exactly five entries are written per ship, matching the padding Global_InitData applies;
        // a comma goes before every entry except the first.
        for (int j = 0; j < 5; j++) {
            if (j > 0) { strJson += ","; }
            strJson += _Out.crew_list[j];
        }
        strJson += "]}";

        // The in ship is appended as a second key only when it exists, so a single-ship change
        // sends one object under "ships".
        if (_In != null) {
            strJson += ", \"" + _In.uid.ToString() + "\": { \"uid\" : " + _In.uid.ToString() + ", \"user_uid\" : " + _In.user_uid.ToString() + ", \"crew_list\" : [";
            for (int j = 0; j < 5; j++) {
                if (j > 0) { strJson += ","; }
                strJson += _In.crew_list[j];
            }
            strJson += "]}";
        }

        strJson += "}}";


        BlockScreen.Block("PacketManager.Setformation_Request_CrewChangeInShip");
        // This call passes the hand-built string instead of a JsonObject, with the Update command.
        Connector.instance.queryGameData(strJson, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    // The reply's ships are matched to mirror entries by uid, and only crew_list
                    // is copied over. A returned uid with no match in Wserver_ships is ignored.
                    List<Ships> change_ships = JsonConvert.DeserializeObject<List<Ships>>(data.resJson["ships"].ToString());
                    for (int i = 0; i < change_ships.Count; i++) {
                        for (int j = 0; j < Wserver_ships.Count; j++) {
                            if (Wserver_ships[j].uid == change_ships[i].uid) {
                                Wserver_ships[j].crew_list = change_ships[i].crew_list;
                                break;
                            }
                        }

                    }
                    // The merged mirror is serialized and passed to InitShip_AfterData with true,
                    // the same path Global_SendToServer uses for ships.
                    string newKeys = JsonConvert.SerializeObject(Wserver_ships);
                    scene_mainlobby.Instance.InitShip_AfterData(newKeys, true);

                    BlockScreen.UnBlock("PacketManager.Setformation_Request_CrewChangeInShip");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Setformation_Request_CrewChangeInShip");
                });
    }

    /// <summary>
    /// Offline, an empty fleet list is appended to the main lobby mirror and Global_SendToLocal is
    /// called for main_lobby. No fleet padding is applied to the new empty fleet here.
    /// </summary>
    public void Setformation_Request_AddFleet(Action _OnReply = null) {
        if (Connector.instance == null) {
            List<long> tmp = new List<long>();

            scene_mainlobby.Instance.packetManager.Wserver_main_lobby.setFormation.navy.Add(tmp);
            Global_SendToLocal(EServerDataKey.main_lobby);
            return;
        }

        // Online, main_lobby is requested with 1 and finance carries {"cmd": 2}; the request uses
        // Get combined with Add.
        JsonObject j = new JsonObject() {
			{ "main_lobby",    1 },
			{ "finance",   new JsonObject(){ { "cmd", 2} }
            }
        };

        BlockScreen.Block("PacketManager.Setformation_Request_AddFleet");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get | Connector.QueryCmd.Add)
        .Subscribe(
		data =>
		{
				// Finance is stored before main_lobby; both subscribers rebuild their mirrors, and
				// the main lobby subscriber pads the new fleet to three slots.
				databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
				databox.Core.data["main_lobby"].Value = data.resJson["main_lobby"].ToString();
				if (_OnReply != null)
					_OnReply();

				BlockScreen.UnBlock("PacketManager.Setformation_Request_AddFleet");
			},
		ex =>
		{
			Global_TreatErrorMsg(ex, "PacketManager.Setformation_Request_AddFleet");
		});
    }
    //-------------------------------------------------------------------------------------------

    public void Pvp_Is_ExistReward(Action<bool> _OnReply) {
        // Offline, the callback is not called, so a caller waiting on the bool gets no answer.
        if (Connector.instance == null) {
            return;
        }

        // Asks for challenge.pvp.league_result with a nested object; the reply is expected to nest
        // the same way.
        JsonObject j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { "pvp", new JsonObject() {
                        { "league_result",
                            1 }
                        }
                    }
                }
            }
        };


        BlockScreen.Block("PacketManager.Pvp_Is_ExistReward");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    // Each level is turned to a string and parsed again: challenge, then pvp, then
                    // league_result, then its grade field.
                    JsonObject jsonObj = JsonObject.parse(data.resJson["challenge"].ToString());
                    string strChallenge = jsonObj["pvp"].ToString();

                    jsonObj = JsonObject.parse(strChallenge);
                    string strPvp = jsonObj["league_result"].ToString();

                    jsonObj = JsonObject.parse(strPvp);
                    string grade = jsonObj.get<string>("grade");
                    // A grade equal to the empty string reports false (no reward); any other grade
                    // reports true.
                    if(grade == string.Empty) {
                        _OnReply(false);
                    }
                    else {
                        _OnReply(true);
                    }

                    BlockScreen.UnBlock("PacketManager.Pvp_Is_ExistReward");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Pvp_Is_ExistReward");
                });

    }

    /// <summary>
    /// Builds one of three raid request shapes from _Subkey and sends it with the caller's
    /// queryCmd. Every reply is handled the same way: raid.league_result is read and stored back
    /// into the challenge mirrors.
    /// </summary>
    public void Raid_Request_Reward(string _Subkey, Action _OnReply, Connector.QueryCmd queryCmd,
        long param1 = 0, long param2 = 0) {
        if (Connector.instance == null) {
            return;
        }
        JsonObject j = null;
        // "get_league_reward" is sent inside a nested "test" object together with league_result.
        if (_Subkey == "get_league_reward") {
            j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { "raid", new JsonObject() {
                        { "test", new JsonObject() {
                            { "get_league_reward", 1},
                            { "league_result", 1}
                        } }
                    } }
                }
            }
            };
        }
        else if (_Subkey == "total_up_start_time") {
            // Example: _Subkey "total_up_start_time" with param1 = 100 and param2 = 200 sends
            // {"challenge":{"raid":{"total_up_start_time":100,"total_up_end_time":200}}}. param1
            // and param2 are read only in this branch.
            j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { "raid", new JsonObject() {
                        { "total_up_start_time", param1},
                        { "total_up_end_time", param2},
                    } }
                }
            }
            };
        }
        else {
            // Any other subkey is sent as {subkey: 1} under challenge.raid.
            j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { "raid", new JsonObject() {
                        { _Subkey, 1}
                        } }
                }
            }
            };
        }

        BlockScreen.Block("PacketManager.Raid_Request_Reward");
        Connector.instance.queryGameData(j, queryCmd)
            .Subscribe(
                data => {
                    // The reply is drilled down challenge, then raid, then league_result; each
                    // level must be present.
                    JsonObject jsonObj = JsonObject.parse(data.resJson["challenge"].ToString());
                    string stRaid = jsonObj["raid"].ToString();

                    jsonObj = JsonObject.parse(stRaid);
                    string stLeagueResult = jsonObj["league_result"].ToString();

                    // Only league_result on the raid mirror is replaced; other raid fields keep
                    // their earlier values.
                    Wserver_raid.league_result = JsonConvert.DeserializeObject<Challenge.Raid.Raid_League_Result>(stLeagueResult);
                    // The edited raid object is put back into the parent so the serialization
                    // below carries it.
                    Wserver_challenge.raid = Wserver_raid;

                    // Storing the re-serialized parent makes the challenge subscriber rebuild
                    // Wserver_challenge and re-copy the raid and store fields from it.
                    string newKeys = JsonConvert.SerializeObject(Wserver_challenge);
                    databox.Core.data["challenge"].Value = newKeys;
                    if (_OnReply != null) { _OnReply(); }
                    BlockScreen.UnBlock("PacketManager.Raid_Request_Reward");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Raid_Request_Reward");
                });
    }

    /// <summary>
    /// Same three request shapes and reply handling as Raid_Request_Reward, applied to the pvp
    /// branch and its PVP_League_Result type.
    /// </summary>
    public void Pvp_Request_Reward(string _Subkey, Action _OnReply, Connector.QueryCmd queryCmd,
        long param1 = 0, long param2 = 0) {
        if (Connector.instance == null) {
            return;
        }
        JsonObject j = null;
        if (_Subkey == "get_league_reward") {
            j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { "pvp", new JsonObject() {
                        { "test", new JsonObject() {
                            { "get_league_reward", 1},
                            { "league_result", 1}
                        } }
                        } }
                }
            }
            };
        }
        else if (_Subkey == "total_up_start_time") {
            // Example: _Subkey "total_up_start_time" with params 100 and 200 sends the two times
            // under challenge.pvp.
            j = new JsonObject() {
                {"challenge",
                    new JsonObject() {
                        { "pvp", new JsonObject() {
                            { "total_up_start_time", param1},
                            { "total_up_end_time", param2},
                        } }
                    }
                }
            };
        }
        else {
            j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { "pvp", new JsonObject() {
                        { _Subkey, 1}
                        } }
                }
            }
            };
        }

        BlockScreen.Block("PacketManager.Pvp_Request_Reward");
        Connector.instance.queryGameData(j, queryCmd)
            .Subscribe(
                data => {
                    JsonObject jsonObj = JsonObject.parse(data.resJson["challenge"].ToString());
                    string strPvp = jsonObj["pvp"].ToString();

                    jsonObj = JsonObject.parse(strPvp);
                    string strLeagueResult = jsonObj["league_result"].ToString();

                    // Only league_result is replaced on the pvp mirror before it is written back
                    // into Wserver_challenge and stored.
                    Wserver_pvp.league_result = JsonConvert.DeserializeObject<Challenge.Pvp.PVP_League_Result>(strLeagueResult);
                    Wserver_challenge.pvp = Wserver_pvp;

                    string newKeys = JsonConvert.SerializeObject(Wserver_challenge);
                    databox.Core.data["challenge"].Value = newKeys;
                    if (_OnReply != null) { _OnReply(); }
                    BlockScreen.UnBlock("PacketManager.Pvp_Request_Reward");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Pvp_Request_Reward");
                });
    }

    /// <summary>
    /// Refreshes the PVP opponent list with an Update command; finance goes along with {"cmd": 2},
    /// and both sections are stored from the reply.
    /// </summary>
    public void Pvp_Request_OpponentListRefresh(Action _OnReply = null) {
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { "pvp_opponent_list", 1}
                }
            },
            {
                "finance",
                new JsonObject() {
                    { "cmd", 2 }
                }
            }
        };

        BlockScreen.Block("PacketManager.Pvp_Request_OpponentListRefresh");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["challenge"].Value = data.resJson["challenge"].ToString();
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();

                    if (_OnReply != null) _OnReply();
                    BlockScreen.UnBlock("PacketManager.Pvp_Request_OpponentListRefresh");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Pvp_Request_OpponentListRefresh");
                });

    }

    // _OnReply는 special Scene 데이터 동기화 용도.
    public void PvpRaid_Request_RewardReply(Action _OnReply = null, Connector.QueryCmd queryCmd = Connector.QueryCmd.Get) {
        // Offline, neither the fetch nor the callback runs.
        if (Connector.instance == null) {
            return;
        }


        // Fetches item storage, crews and finance with 1 and the caller's command, by default Get.
        JsonObject j = new JsonObject() {
            {
                "item_storage", 1
            },
            {
                "crews", 1
            },
            {
                "finance", 1
            }
        };

        BlockScreen.Block("PacketManager.PvpRaid_Request_RewardReply");
        Connector.instance.queryGameData(j, queryCmd)
            .Subscribe(
                data => {
                    // All three sections are stored before the optional callback, so it can read
                    // them.
                    databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();
                    databox.Core.data["crews"].Value = data.resJson["crews"].ToString();
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    if (_OnReply != null)
                        _OnReply();
                    BlockScreen.UnBlock("PacketManager.PvpRaid_Request_RewardReply");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.PvpRaid_Request_RewardReply");
                });
    }

    // Raid 랭킹 서버 데이터 요청.
    public void Raid_Request_RankingServerdata(int _PageIndex, Action _OnReply = null) {
        // Offline, the ranking request is skipped.
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject();
        // The page index is sent as the value of raid_ranking_list; the whole returned challenge
        // string replaces the stored challenge section.
        j = new JsonObject() {
            {
                "challenge",
                new JsonObject() {
                    { "raid_ranking_list", _PageIndex }
                }
            }
        };

        BlockScreen.Block("PacketManager.Raid_Request_RankingServerdata");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    databox.Core.data["challenge"].Value = data.resJson["challenge"].ToString();
                    if (_OnReply != null) _OnReply();
                    BlockScreen.UnBlock("PacketManager.Raid_Request_RankingServerdata");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Raid_Request_RankingServerdata");
                });
    }


    // Raid > Store > Refresh
    public void Raid_Request_StoreRefresh(Action _OnReply = null) {
        // Sends {"refresh": 1} under the raid_store key with Update; the whole challenge section
        // in the reply replaces the stored one.
        if (Connector.instance == null) {
            return;
        }

        // The key comes from EServerDataChallengeKey.raid_store.ToString(), which must match the
        // server's section name.
        JsonObject j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { EServerDataChallengeKey.raid_store.ToString(),
                        new JsonObject { { "refresh", 1 } }
                    }
                }
            }
        };

        BlockScreen.Block("PacketManager.Raid_Request_StoreRefresh");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["challenge"].Value = data.resJson["challenge"].ToString();
                    if (_OnReply != null)
                        _OnReply();

                    BlockScreen.UnBlock("PacketManager.Raid_Request_StoreRefresh");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Raid_Request_StoreRefresh");
                });
    }

    // Raid > Store > Buy
    public void Raid_Request_StoreBuy(long _UID, long _Count, Action _OnReply = null) {
        // Offline, nothing is bought and no callback runs.
        if (Connector.instance == null) {
            return;
        }

        // The buy carries the item uid and count, and asks for finance and item_storage with
        // {"cmd": 2}; the reply's values for both are stored before the store state is updated.
        JsonObject j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { EServerDataChallengeKey.raid_store.ToString(),
                        new JsonObject
                        {
                            { "buy_item",
                                new JsonObject{
                                    { "uid", _UID },
                                    { "count", _Count }
                                }
                            }
                        }
                    }
                }
            },
            {   "finance",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            },
            {   "item_storage",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.Raid_Request_StoreBuy");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();

                    // On Success Update Server Data
                    JsonObject _First = JsonObject.parse(data.resJson["challenge"].ToString());
                    // The reply is drilled down challenge, then raid_store, then bought_item, to
                    // read the uid the server reports as bought.
                    string _ToParseStr = _First["raid_store"].ToString();

                    _First = JsonObject.parse(_ToParseStr);
                    _ToParseStr = _First["bought_item"].ToString();

                    _First = JsonObject.parse(_ToParseStr);
                    long _Buyuid = _First.get<long>("uid");

                    // The first store entry whose uid matches gets state 1; with no match, the
                    // list is unchanged but still written back.
                    for (int i = 0; i < Wserver_raid_store.list.Count; i++) {
                        if (Wserver_raid_store.list[i].uid == _Buyuid) {
                            Wserver_raid_store.list[i].state = 1;
                            break;
                        }
                    }

                    // The store mirror is put back into Wserver_challenge and serialized, so the
                    // challenge subscriber rebuilds the mirrors with the new state.
                    Wserver_challenge.raid_store = Wserver_raid_store;
                    string newKeys = JsonConvert.SerializeObject(Wserver_challenge);
                    databox.Core.data["challenge"].Value = newKeys;
                    if (_OnReply != null)
                        _OnReply();

                    BlockScreen.UnBlock("PacketManager.Raid_Request_StoreBuy");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Raid_Request_StoreBuy");
                });
    }

    // Raid > GoBattle
    public void Raid_Request_GoBattle(long _Latest_Phase_Idx, Action _OnReply = null, Action<string, EServerDataKey, EServerDataChallengeKey> _OnErrorReply = null) {
        // GRequestGoBattle stops a second battle request while one is pending. It is set here and
        // cleared in both the success and error handlers below.
        if (scene_mainlobby.Instance.GRequestGoBattle) {
            return;
        }
        scene_mainlobby.Instance.GRequestGoBattle = true;
        // Sends the latest phase index under challenge.raid and asks for account with {"cmd": 2};
        // only account is stored from the reply.
        JsonObject j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { "raid",
                        new JsonObject {
                        { "latest_phase_idx", _Latest_Phase_Idx } }
                        }
                    }
            },
            {   "account",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            }
        };

        BlockScreen.Block("PacketManager.Raid_Request_GoBattle");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["account"].Value = data.resJson["account"].ToString();
                    // The flag is cleared before the callback, so the callback may start another
                    // battle request.
                    scene_mainlobby.Instance.GRequestGoBattle = false;
                    if (_OnReply != null)
                        _OnReply();

                    BlockScreen.UnBlock("PacketManager.Raid_Request_GoBattle");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Raid_Request_GoBattle");
                    // The flag is cleared after the error is handled; _OnErrorReply is not used by
                    // this method.
                    scene_mainlobby.Instance.GRequestGoBattle = false;
                }
            );
    }

    // # PVP Category
    // -----------------------------------------------------
    // case PVP > Store > Refresh
    // -----------------------------------------------------
    public void Pvp_Request_StoreRefresh(Action _OnReply = null) {
        // PVP counterpart of Raid_Request_StoreRefresh, using the pvp_store key.
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { EServerDataChallengeKey.pvp_store.ToString(),
                        new JsonObject { { "refresh", 1 } }
                    }
                }
            }
        };

        BlockScreen.Block("PacketManager.Pvp_Request_StoreRefresh");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["challenge"].Value = data.resJson["challenge"].ToString();
                    if (_OnReply != null)
                        _OnReply();

                    BlockScreen.UnBlock("PacketManager.Pvp_Request_StoreRefresh");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Pvp_Request_StoreRefresh");
                });
    }


    // -----------------------------------------------------
    // case PVP > Store > Buy
    // -----------------------------------------------------
    public void Pvp_Request_StoreBuy(long _UID, long _Count, Action _OnReply = null) {
        // PVP counterpart of Raid_Request_StoreBuy: the same payload and reply handling, working
        // on pvp_store and Wserver_pvp_store.
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { EServerDataChallengeKey.pvp_store.ToString(),
                        new JsonObject
                        {
                            { "buy_item",
                                new JsonObject{
                                    { "uid", _UID },
                                    { "count", _Count }
                                }
                            }
                        }
                    }
                }
            },
            {   "finance",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            },
            {   "item_storage",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.Pvp_Request_StoreBuy");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();

                    // On Success Update Server Data
                    JsonObject _First = JsonObject.parse(data.resJson["challenge"].ToString());
                    string _ToParseStr = _First["pvp_store"].ToString();

                    _First = JsonObject.parse(_ToParseStr);
                    _ToParseStr = _First["bought_item"].ToString();

                    _First = JsonObject.parse(_ToParseStr);
                    long _Buyuid = _First.get<long>("uid");

                    // The first pvp store entry matching the bought uid gets state 1.
                    for (int i = 0; i < Wserver_pvp_store.list.Count; i++) {
                        if (Wserver_pvp_store.list[i].uid == _Buyuid) {
                            Wserver_pvp_store.list[i].state = 1;
                            break;
                        }
                    }

                    // Written back into Wserver_challenge and stored, which rebuilds
                    // Wserver_pvp_store through the challenge subscriber.
                    Wserver_challenge.pvp_store = Wserver_pvp_store;
                    string newKeys = JsonConvert.SerializeObject(Wserver_challenge);
                    databox.Core.data["challenge"].Value = newKeys;
                    if (_OnReply != null)
                        _OnReply();

                    BlockScreen.UnBlock("PacketManager.Pvp_Request_StoreBuy");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Pvp_Request_StoreBuy");
                });
    }

    // Pvp 랭킹 서버 데이터 요청.
    public void PVP_Request_RankingServerdata(int _PageIndex, Action _OnReply = null) {
        // The page index is sent as pvp_ranking_list; the whole challenge reply replaces the
        // stored section.
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject();
        j = new JsonObject() {
            {
                "challenge",
                new JsonObject() {
                    { "pvp_ranking_list", _PageIndex }
                }
            }
        };

        BlockScreen.Block("PacketManager.PVP_Request_RankingServerdata");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    databox.Core.data["challenge"].Value = data.resJson["challenge"].ToString();
                    if (_OnReply != null) _OnReply();
                    BlockScreen.UnBlock("PacketManager.PVP_Request_RankingServerdata");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.PVP_Request_RankingServerdata");
                });
    }

    // PVP > GoBattle
    public void PVP_Request_GoBattle(MatchingItemInfo _EnemyInfo, Action _OnReply = null, Action<string, EServerDataKey, EServerDataChallengeKey> _OnErrorReply = null) {
        // Shares GRequestGoBattle with the other battle requests, so a pending raid, PVP or
        // scenario battle request blocks this one.
        if (scene_mainlobby.Instance.GRequestGoBattle) {
            return;
        }
        scene_mainlobby.Instance.GRequestGoBattle = true;
        // The opponent is identified only by its userName, nested under
        // challenge.pvp.battle.opponent; account is fetched with {"cmd": 2}.
        JsonObject j = new JsonObject() {
            {
                "challenge",
                new JsonObject {
                    {
                        "pvp",
                        new JsonObject {
                            {
                                "battle",
                                new JsonObject {
                                    {
                                        "opponent",
                                        new JsonObject {
                                            { "username", _EnemyInfo.userName }
                                        }
                                    },
                                }
                            },
                        }
                    },
                }
            },
            {
                "account",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            }
        };

        BlockScreen.Block("PacketManager.PVP_Request_GoBattle");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["account"].Value = data.resJson["account"].ToString();
                    scene_mainlobby.Instance.GRequestGoBattle = false;
                    if (_OnReply != null)
                        _OnReply();

                    BlockScreen.UnBlock("PacketManager.PVP_Request_GoBattle");

                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.PVP_Request_GoBattle");
                    scene_mainlobby.Instance.GRequestGoBattle = false;
                }
            );
    }

    // Challenge_Mode > GoBattle
    public void Challenge_Request_GoBattle(EServerDataKey _ServerDataKey, EServerDataChallengeKey _ServerDataChallengeKey, long _StageIdx, bool _IsBreak = false, Action _OnReply = null, Action<string, EServerDataKey, EServerDataChallengeKey> _OnErrorReply = null, Connector.QueryCmd queryCmd = Connector.QueryCmd.Get | Connector.QueryCmd.Update,
        float BlockTime = 10f
        ) {
        // Guarded by the shared GRequestGoBattle flag. This method puts up no screen block, and
        // its error path does not call Global_TreatErrorMsg.
        if (scene_mainlobby.Instance.GRequestGoBattle) {
            return;
        }
        scene_mainlobby.Instance.GRequestGoBattle = true;
        JsonObject j;
        j = new JsonObject() {
            {
                _ServerDataKey.ToString(), 1
            }
        };
        string json = string.Empty;


        // Only the challenge key is handled. For other keys, no request is sent.
        switch (_ServerDataKey) {
            // -----------------------------------------------------
            //  case Infinite_Mode:	ChallengeMode::InfiniteMode
            // -----------------------------------------------------
            case EServerDataKey.challenge:
                // The inner switch replaces the initial {key: 1} payload for daily, simulation and
                // infinite; for other challenge keys the initial payload is sent unchanged.
                switch (_ServerDataChallengeKey) {
                    // Entering or resuming Scenario mode in Daily category. Registration time.
                    case EServerDataChallengeKey.daily:
                        // Daily and simulation send the stage index as latest_stage_idx and fetch
                        // account with {"cmd": 2}.
                        j = new JsonObject() {
                            {
                                "challenge",
                                new JsonObject {
                                    { "daily",
                                        new JsonObject {
                                            { "latest_stage_idx", _StageIdx }
                                        } }
                                }
                            },
                            {
                                "account",  new JsonObject{
                                    { "cmd", 2}
                                }
                            }
                        };
                        break;

                    // Enter or Resume Status
                    case EServerDataChallengeKey.simulation:
                        j = new JsonObject() {
                            {
                                "challenge",
                                new JsonObject {
                                    { "simulation",
                                        new JsonObject {
                                            { "latest_stage_idx", _StageIdx }
                                        } }
                                }
                            },
                            {
                                "account",  new JsonObject{
                                    { "cmd", 2}
                                }
                            }
                        };
                        break;

                    // Enter or Resume Status [Change]
                    case EServerDataChallengeKey.infinite:
                        // Infinite without _IsBreak sends {"infinite": 1}. With _IsBreak, the
                        // stage index is sent as max_stage_idx instead.
                        if (!_IsBreak) {
                            j = new JsonObject() {
                                {
                                    "challenge",
                                    new JsonObject {
                                        { "infinite", 1 }
                                    }
                                },
                                {
                                    "account",  new JsonObject{
                                        { "cmd", 2}
                                    }
                                }
                            };
                        }
                        else {
                            j = new JsonObject() {
                                {
                                    "challenge",
                                    new JsonObject {
                                        { "infinite",
                                            new JsonObject{
                                                { "max_stage_idx", _StageIdx }
                                            }
                                        }
                                    }
                                },
                                {
                                    "account",  new JsonObject{
                                        { "cmd", 2}
                                    }
                                }
                            };

                        }
                        break;
                }

		        // Sent with the caller's queryCmd, by default Get combined with Update.
		        Connector.instance.queryGameData(j, queryCmd)
			        .Subscribe(
				        data =>
				        {
                            databox.Core.data["account"].Value = data.resJson["account"].ToString();

                            // The challenge section is read from the reply but not stored here;
                            // only account is stored.
                            JsonObject challengeObj = (JsonObject)data.resJson["challenge"];
                            scene_mainlobby.Instance.GRequestGoBattle = false;
                            if (_OnReply != null)
                                _OnReply();
                        },
				        ex =>
				        {
                            // The message is split on parentheses like Global_TreatErrorMsg. The
                            // first piece matching one of four shortage codes goes to
                            // _OnErrorReply with the keys of this request.
                            string strErr = ex.Message;
                            string[] errorArr = strErr.Split(new string[] { "(", ")" }, StringSplitOptions.None);
                            foreach (var err in errorArr) {
                                if (err.Equals(Code.NOT_ENOUGH_DIAMOND.ToString()) || err.Equals(Code.NOT_ENOUGH_NANOMATERIAL.ToString()) || err.Equals(Code.NOT_ENOUGH_TICKET.ToString()) || err.Equals(Code.NOT_ENOUGH_GOLD.ToString())) {
						            _OnErrorReply(err, _ServerDataKey, _ServerDataChallengeKey);
                                    scene_mainlobby.Instance.GRequestGoBattle = false;
                                    break;
                                }
                            }
                            // The flag is cleared whether or not a code matched.
                            scene_mainlobby.Instance.GRequestGoBattle = false;
                        });

                break;
            // -----------------------------------------------------
        }
    }


    //-------------------------------------------------------------
    // @@@ PacketManager Scenario First_Category @@@
    // -> Scenario
    // -> Simmulation

    // Relay Cancellation
    public void Scenario_Request_RelayPlayGiveUp(Action _OnReply) {
        // Offline, the give-up is not sent and the callback does not run.
        if (Connector.instance == null) {
            return;
        }

        // Sends chapter.fallback = 1 and asks for battle with {"cmd": 2}, using Update.
        JsonObject j = new JsonObject() {
            {"chapter",
                new JsonObject() {
                    { "fallback", 1 }
                }
            },
            {
                "battle",
                new JsonObject() {
                    { "cmd", 2 }
                }
            }
        };

        BlockScreen.Block("PacketManager.Scenario_Request_RelayPlayGiveUp");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    // As in the main lobby fetch, a missing battle section in the reply leads to
                    // is_save being set to 0 on the stored battle JSON.
                    if (data.resJson["battle"] != null)
                        databox.Core.data["battle"].Value = data.resJson["battle"].ToString();
                    else
                    {
                        JsonObject curBattleJson = JsonObject.parse(databox.Core.data["battle"].Value);
                        curBattleJson.set("is_save", 0);
                        databox.Core.data["battle"].Value = curBattleJson.ToString();
                    }

                    if (_OnReply != null)
                        _OnReply();

                    BlockScreen.UnBlock("PacketManager.Scenario_Request_RelayPlayGiveUp");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Scenario_Request_RelayPlayGiveUp");
                }
            );

    }


    // Try to go Battle
    public void Scenario_Request_GoBattle(long _ChapterIdx, long _LatestStageIdx, Action _OnReply = null, Action<string, EServerDataKey, EServerDataChallengeKey> _OnErrorReply = null) {
        // Guarded by the shared GRequestGoBattle flag, which is set before the offline check
        // below.
        if (scene_mainlobby.Instance.GRequestGoBattle) {
            return;
        }
        scene_mainlobby.Instance.GRequestGoBattle = true;
        if (Connector.instance == null) {
            return;
        }

        // Sends the chapter index and latest stage index under chapter, and fetches account with
        // {"cmd": 2}. No screen block is used for this request.
        JsonObject j = new JsonObject() {
            {"chapter",
                new JsonObject() {
                    { "chapter_idx", _ChapterIdx },
                    { "latest_stage_idx", _LatestStageIdx }
                }
            },
            {   "account",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            }
        };

        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["account"].Value = data.resJson["account"].ToString();
                    // On Success Update Server Data
                    JObject jChapter = JObject.Parse(data.resJson["chapter"].ToString());
                    // Only chapter_idx and latest_stage_idx from the reply are copied into
                    // Wserver_chapter; other chapter fields keep their mirror values.
                    Wserver_chapter.chapter_idx = jChapter.Value<long>("chapter_idx");
                    Wserver_chapter.latest_stage_idx = jChapter.Value<long>("latest_stage_idx");
                    // The updated mirror is serialized and stored under chapter after account was
                    // stored above.
                    databox.Core.data["chapter"].Value = JsonConvert.SerializeObject(Wserver_chapter);
                    // Inner Callback
                    if (_OnReply != null) _OnReply();
                    scene_mainlobby.Instance.GRequestGoBattle = false;
                },

                ex => {
                    // Three shortage codes are forwarded to _OnErrorReply with
                    // EServerDataKey.chapter. Unlike Challenge_Request_GoBattle, a gold shortage
                    // is not among them.
                    string strErr = ex.Message;
                    string[] errorArr = strErr.Split(new string[] { "(", ")" }, StringSplitOptions.None);
                    foreach (var err in errorArr) {
                        if (err.Equals(Code.NOT_ENOUGH_DIAMOND.ToString()) || err.Equals(Code.NOT_ENOUGH_NANOMATERIAL.ToString()) || err.Equals(Code.NOT_ENOUGH_TICKET.ToString())) {
                            _OnErrorReply(err, EServerDataKey.chapter, EServerDataChallengeKey.None);
                            scene_mainlobby.Instance.GRequestGoBattle = false;
                            break;
                        }
                    }
                    scene_mainlobby.Instance.GRequestGoBattle = false;
                }

            );

    }

    /// <summary>
    /// Scenario모드에서 스테이지별 별획득 보상받기
    /// </summary>
    /// <param name="_ChapterIndex">_Chapter index.</param>
    /// <param name="_ArrayIndex">_Array index.</param>
    /// <param name="_OnReply">_On reply.</param>
    public void Scenario_Request_StageProgressRewardData(long _ChapterIndex, int _ArrayIndex, Action _OnReply) {
        // Offline, no reward is requested.
        if (Connector.instance == null) {
            return;
        }

        // Sends the chapter index and the trophy reward index, and fetches finance, item_storage
        // and crews with 1 in a Get request.
        JsonObject j = new JsonObject() {
            {"chapter",
                new JsonObject() {
                    { "chapter_idx", _ChapterIndex },
                    { "trophy_reward_idx", _ArrayIndex }
                }
            },
            { "finance",
                1
            },
            { "item_storage",
                1
            },
            { "crews",
                1
            }
        };
        BlockScreen.Block("PacketManager.Scenario_Request_StageProgressRewardData");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    // The reply's chapter is deserialized to check the reward slot before anything
                    // is stored.
                    Chapter _TempChapter = JsonConvert.DeserializeObject<Chapter>(data.resJson["chapter"].ToString());
                    // Nothing is stored and the callback is not called unless the server's
                    // trophy_reward_states entry at _ArrayIndex equals 2.
                    if (_TempChapter.trophy_reward_states[_ArrayIndex] != 2L) {
                        return;
                    }

                    // Only that one entry of the mirror is set to 2; the rest of Wserver_chapter
                    // is kept and then serialized.
                    Wserver_chapter.trophy_reward_states[_ArrayIndex] = 2L;

                    // On Success Update Server Data
                    string newKeys = JsonConvert.SerializeObject(Wserver_chapter);
                    // The chapter mirror is stored first, then the finance, item storage and crews
                    // sections from the reply, all before the callback.
                    databox.Core.data["chapter"].Value = newKeys;
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();
                    databox.Core.data["crews"].Value = data.resJson["crews"].ToString();


                    // Inner Callback
                    if (_OnReply != null) _OnReply();

                    BlockScreen.UnBlock("PacketManager.Scenario_Request_StageProgressRewardData");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Scenario_Request_StageProgressRewardData");
                }
            );

    }

    // 챕터 ( idx || Last play ) 에 해당하는 Server chapter를 가져온다.
    public void Scenario_Request_ChapterDataByIndex(long _ChapterIdx, Action<Chapter> _OnReply = null) {
        // Fetches one chapter by index and hands the deserialized object to the callback without
        // storing it in databox or the mirror.
        if (Connector.instance == null) {
            return;
        }
        JsonObject j = new JsonObject() {
            {
                "chapter",
                new JsonObject() {
                    { "chapter_idx", _ChapterIdx }
                }
            }
        };

        BlockScreen.Block("PacketManager.Scenario_Request_ChapterDataByIndex");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
                .Subscribe(
                    data => {
                        Chapter _ChapterServerData = JsonConvert.DeserializeObject<Chapter>(data.resJson["chapter"].ToString());
                        if (_OnReply != null)
                            _OnReply(_ChapterServerData);

                        BlockScreen.UnBlock("PacketManager.Scenario_Request_ChapterDataByIndex");
                    },
                    ex => {
                        Global_TreatErrorMsg(ex, "PacketManager.Scenario_Request_ChapterDataByIndex");
                    });
    }


    /// <summary>
    /// Offline, the callback is not called.
    /// </summary>
    public void Scenario_Is_SimulationClear(long _StageIdx, Action<bool> _OnReply = null) {
        if (Connector.instance == null) {
            return;
        }

        // The block is set before the payload is built; the request asks whether the stage index
        // is in the simulation's cleared list.
        BlockScreen.Block("PacketManager.Scenario_Is_SimulationClear");
        JsonObject j = new JsonObject() {
            {"challenge",
                    new JsonObject() {
                        { "simulation", new JsonObject() {
                            { "verify_cleared_stage_idx",
                                 _StageIdx }
                            }
                        }
                    }
            }
        };

        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    JsonObject jsonObj = JsonObject.parse(data.resJson["challenge"].ToString());
                    string strSimulation = jsonObj["simulation"].ToString();
                    // After drilling to challenge.simulation, an object with no keys reports false
                    // (not cleared); any keys at all report true.
                    jsonObj = JsonObject.parse(strSimulation);

                    // 클리어하지 못햇을 경우.
                    if(jsonObj.Keys.Count == 0) {
                        _OnReply(false);
                    }
                    // 클리어 했을 경우
                    else {
                        _OnReply(true);
                    }

                    BlockScreen.UnBlock("PacketManager.Scenario_Is_SimulationClear");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Scenario_Is_SimulationClear");
                }
            );

    }


    /// <summary>
    /// Same check as Scenario_Is_SimulationClear, but on the chapter section directly.
    /// </summary>
    public void Scenario_Is_StageClear(long _StageIdx, Action<bool> _OnReply = null) {
        if (Connector.instance == null) {
            return;
        }

        BlockScreen.Block("PacketManager.Scenario_Is_StageClear");
        JsonObject j = new JsonObject() {
            {"chapter",
                    new JsonObject() {
                            { "verify_cleared_stage_idx",
                                 _StageIdx 
                            }
                    }
            }
        };

        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    // An empty chapter object in the reply reports false; a non-empty one reports
                    // true.
                    JsonObject jsonObj = JsonObject.parse(data.resJson["chapter"].ToString());
                    // 클리어하지 못햇을 경우.
                    if (jsonObj.Keys.Count == 0) {
                        _OnReply(false);
                    }
                    // 클리어 했을 경우
                    else {
                        _OnReply(true);
                    }

                    BlockScreen.UnBlock("PacketManager.Scenario_Is_StageClear");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Scenario_Is_StageClear");
                }
            );
    }

    /// <summary>
    /// Scenario
    /// Relay와 다른점은 받아와서 저장한 Server 데이터를 Scene에서 이용하기 위함.
    /// 따라서 Relay는 Local 에 저장해 데이터를 조회한다.
    /// </summary>
    public void Scenario_Request_ChapterServerData(long _Chapteridx, Action _OnReply = null) {

        // Offline Mode의 경우 차후 지원할 예정. 일단은 Online 모드에서만 진행. 미리 Return
        if (Connector.instance == null) {
            // Offline, the chapter UI is rebuilt from whatever is already stored and the callback
            // runs without a request.
            scene_mainlobby.Instance.InitChapter_AfterData();
            if (_OnReply != null)
                _OnReply();
            return;
        }

        // One block covers both branches below; each branch lifts it in its success handler.
        BlockScreen.Block("PacketManager.Scenario_Request_ChapterServerData");
        // 인덱스 없이 요청되면 가장 최근 플레이 정보를 불러온다.
        if (_Chapteridx == 0) {
            // With index 0, the chapter is chosen from a local SQL query. The request is built
            // inside the query's callback, so it is sent only after the query returns.
            SQLMainLobbyQuery.GetNowPlayChapter(delegate (long _ReturnChapter, string StrCase) {
                JsonObject j = null;
                // A returned chapter of 0 means the query found no stored chapter. The account's
                // last_chapter_play.chapter_idx is used instead, and StrCase is sent as the
                // message of client.chapter.info.
                if (_ReturnChapter == 0) {
                    // Query 결과값이 Local SQL에 Chapter_1_Rector02가 없을 때, case 1
                    // 아예 정보가 없다는 뜻.
                    long chapter_idx = scene_mainlobby.Instance.server_account.last_chapter_play.chapter_idx;
                    j = new JsonObject() {
                        { "chapter",
                            new JsonObject() {
                                    // 마지막 로그인 정보에 기록된 Chapter 정보
                                   { "chapter_idx", chapter_idx } 
                            }
                        },
                        {
                            "client.chapter.info",   new JsonObject {
                                    { "message",
                                         StrCase}
                            }
                        }
                    };
                }
                else {
                    // Query 결과값이 Local SQL에 1초과의 Chapter 정보일 때, case 2
                    j = new JsonObject() {
                        { "chapter",
                            new JsonObject() {
                                   { "chapter_idx", _ReturnChapter }
                            }
                        }
                    };
                }

                // Both cases store the returned chapter string and rebuild the chapter UI before
                // the callback.
                Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
                        .Subscribe(
                            data => {
                                databox.Core.data["chapter"].Value = data.resJson["chapter"].ToString();
                                scene_mainlobby.Instance.InitChapter_AfterData();
                                if (_OnReply != null)
                                    _OnReply();

                                BlockScreen.UnBlock("PacketManager.Scenario_Request_ChapterServerData");

                            },
                            ex => {
                                Global_TreatErrorMsg(ex, "PacketManager.Scenario_Request_ChapterServerData");
                            }
                        );
            });
        }

        else {  // 인덱스로 요청되면, 해당 챕터의 정보를 서버에 요청.
            // A non-zero index is requested directly, with no local query.
            JsonObject j = new JsonObject() {
                    {
                        "chapter",
                        new JsonObject() {
                            { "chapter_idx",
                                _Chapteridx }
                        }
                    }
                };



            Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
                .Subscribe(
                    data => {
                        databox.Core.data["chapter"].Value = data.resJson["chapter"].ToString();
                        scene_mainlobby.Instance.InitChapter_AfterData();
                        if (_OnReply != null)
                            _OnReply();

                        BlockScreen.UnBlock("PacketManager.Scenario_Request_ChapterServerData");
                    },
                    ex => {
                        Global_TreatErrorMsg(ex, "PacketManager.Scenario_Request_ChapterServerData");
                    }
                );
        }

    }


    // Base_Expedition
    // -> Station
    // -> Dormitory
    // -> Excavator
    // -> Lounge
    // Base >> 강화 요청 후 결과.
    public void Base_Request_ExpRefresh(Action _OnReply = null) {
        // Offline, the recalculation is skipped.
        if (Connector.instance == null) {
            return;
        }

        // Asks the server to recalculate kitchen experience through
        // base.dormitory.kitchen.calc_exp = 1, using Update.
        JsonObject j = new JsonObject() {
            {
                "base",
                new JsonObject() {
                    {
                        "dormitory",
                        new JsonObject() {
                            {
                                "kitchen",
                                new JsonObject() {
                                    { "calc_exp", 1  }
                                 }
                            }
                        }
                    }
                }
            }
        };
        BlockScreen.Block("PacketManager.Base_Request_ExpRefresh");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    // The reply itself is not read. A full base refresh is started, and the
                    // caller's callback runs after that refresh stores its data.
                    Base_Request_ServerData(() => {
                        if (_OnReply != null)
                            _OnReply();
                    });
                    // This block is lifted right after the nested refresh starts; the nested
                    // request keeps its own block up until its reply.
                    BlockScreen.UnBlock("PacketManager.Base_Request_ExpRefresh");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_ExpRefresh");
                }
            );
    }

    // Server Data > Base > Lounge
    public void Base_Request_LoungeServerData(Action _OnReply = null) {
        // Offline, nothing is requested.
        if (Connector.instance == null) {
            return;
        }

        // The dotted key base.lounge is sent as a single key name; the reply is ignored, and a
        // full base refresh supplies the data.
        JsonObject j = new JsonObject() {
            { "base.lounge", 1 }
        };
        BlockScreen.Block("PacketManager.Base_Request_LoungeServerData");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {


                    // The callback runs inside the refresh's callback, after base data is stored
                    // and the base page refreshed.
                    Base_Request_ServerData(() => {
                        if (_OnReply != null)
                            _OnReply();
                    });
                    BlockScreen.UnBlock("PacketManager.Base_Request_LoungeServerData");

                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_LoungeServerData");
                }
            );
    }


    // Base > Lounge > MinigGam1 Reward
    public void Base_Request_GetMiniGame1Reward(int _Score, Action<int, int, int, int> _OnReply = null) {
        // Offline, the callback is not called.
        if (Connector.instance == null) {
            return;
        }

        // The score goes under the dotted key base.lounge.mini_game1.result, and finance is
        // fetched with {"cmd": 2}.
        JsonObject j = new JsonObject() {
            {   "base.lounge.mini_game1.result",
                new JsonObject() {
                    { "score", _Score}
                }
            },
            { "finance",
                new JsonObject(){
                    {"cmd" , 2 }
                }
            }
        };

        BlockScreen.Block("PacketManager.Base_Request_GetMiniGame1Reward");

        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {                    
                    // Finance is stored before the reward is read, so the finance mirror updates
                    // even though base is not stored here.
                    databox.Core.data ["finance"].Value = data.resJson["finance"].ToString ();

                    // The reply is drilled down base, then lounge, then mini_game1 to read
                    // best_score and the result array.
                    JObject jsonObj = JObject.Parse(data.resJson["base"].ToString());
                    JObject jsonObjLounge = JObject.Parse (jsonObj ["lounge"].ToString ());
                    JObject jsonObjMg1 = JObject.Parse(jsonObjLounge["mini_game1"].ToString());

                    int _BestScore = jsonObjMg1.Value<int>("best_score");

                    // Only the first element of the result array is read; its type, idx and count
                    // go to the callback along with the best score.
                    JArray _TempArray = jsonObjMg1["result"] as JArray;
                    JObject jsonObjResult = _TempArray[0] as JObject;
                    int _type = jsonObjResult.Value<int>("type");
                    int _idx = jsonObjResult.Value<int>("idx");
                    int _count = jsonObjResult.Value<int>("count");

                    // The callback is invoked directly, so callers of this method must supply one.
                    _OnReply(_type, _idx, _count, _BestScore);
                    BlockScreen.UnBlock("PacketManager.Base_Request_GetMiniGame1Reward");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_GetMiniGame1Reward");

                }
            );
    }

    // Base > Lounge > MinigGam2 Reward
    public void Base_Request_GetMiniGame2Reward(int _Score, Action<int, int, int, int> _OnReply = null) {
        // Same flow as Base_Request_GetMiniGame1Reward, using mini_game2 in both the request key
        // and the reply path.
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject() {
            {   "base.lounge.mini_game2.result",
                new JsonObject() {
                    { "score", _Score}
                }
            },
            { "finance",
                new JsonObject(){
                    {"cmd" , 2 }
                }
            }
        };

        BlockScreen.Block("PacketManager.Base_Request_GetMiniGame2Reward");

        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data ["finance"].Value = data.resJson["finance"].ToString ();

                    JObject jsonObj = JObject.Parse(data.resJson["base"].ToString());
                    JObject jsonObjLounge = JObject.Parse (jsonObj ["lounge"].ToString ());
                    JObject jsonObjMg2 = JObject.Parse(jsonObjLounge["mini_game2"].ToString());

                    int _BestScore = jsonObjMg2.Value<int>("best_score");

                    JArray _TempArray = jsonObjMg2["result"] as JArray;
                    JObject jsonObjResult = _TempArray[0] as JObject;
                    int _type = jsonObjResult.Value<int>("type");
                    int _idx = jsonObjResult.Value<int>("idx");
                    int _count = jsonObjResult.Value<int>("count");

                    _OnReply(_type, _idx, _count, _BestScore);
                    BlockScreen.UnBlock("PacketManager.Base_Request_GetMiniGame2Reward");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_GetMiniGame2Reward");

                }
            );
    }

    // Base >> 서버 정보 리프레쉬
    public void Base_Request_ServerData(Action _OnReply = null) {
        // Offline, no refresh happens and the callback does not run. Many base methods nest their
        // callbacks inside this one, so offline those callbacks do not run either.
        if (Connector.instance == null) {
            return;
        }

        // Fetches the four base parts station, dormitory, excavator and lounge with 1.
        JsonObject j = new JsonObject() {
            {
                "base",
                new JsonObject() {
                        { "station", 1  },
                        { "dormitory", 1  },
                        { "excavator", 1  },
                        { "lounge", 1  }
                }
            }
        };
        BlockScreen.Block("PacketManager.Base_Request_ServerData");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    // The whole base string replaces the stored one, then the base page reads it
                    // through RefreshBaseServerData.
                    databox.Core.data["base"].Value = data.resJson["base"].ToString();
                    // The page manager is cast directly; the base page must be registered under
                    // PageName.Base for the refresh to run.
                    Page_Base_Manager page_service = (Page_Base_Manager)scene_mainlobby.Instance.GetPageManager(PageName.Base);
                    page_service.RefreshBaseServerData();

                    if (_OnReply != null)
                        _OnReply();
                    BlockScreen.UnBlock("PacketManager.Base_Request_ServerData");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_ServerData");
                }
            );
    }


    /// <summary>
    /// 본진 레벨업
    /// </summary>
    /// <param name="_OnReply">_On reply.</param>
    public void Base_Request_BaseLevelup(Action<int> _OnReply) {
        // GRequestBaseLevelup is shared with Base_Request_ExcavatorLevelup, so only one of the two
        // can be pending at a time.
        if (scene_mainlobby.Instance.GRequestBaseLevelup) {
            return;
        }
        scene_mainlobby.Instance.GRequestBaseLevelup = true;

        if (Connector.instance == null) {
            return;
        }

        // Sends base.extend_station = 1 and fetches finance with {"cmd": 2}, using Update.
        JsonObject j = new JsonObject() {
            {"base",
                new JsonObject() {
                    { "extend_station",
                        1  
                    }
                }
            },
            {   "finance",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.Base_Request_BaseLevelup");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    // The new station level is read from the reply at base.station.level before
                    // the base refresh is started.
                    JsonObject _JsonObj = JsonObject.parse(data.resJson["base"].ToString());
                    string _jsonStr = _JsonObj["station"].ToString();
                    _JsonObj = JsonObject.parse(_jsonStr);
                    int BaseLevel = _JsonObj.get<int>("level");

                    // The level captured here is passed to the callback after the refresh stores
                    // the full base data.
                    Base_Request_ServerData(() => {
                        _OnReply(BaseLevel);
                    });



                    BlockScreen.UnBlock("PacketManager.Base_Request_BaseLevelup");
                    // The flag is cleared when the refresh starts, not when it finishes.
                    scene_mainlobby.Instance.GRequestBaseLevelup = false;
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_BaseLevelup");
                    scene_mainlobby.Instance.GRequestBaseLevelup = false;
                }
            );

    }


    /// <summary>
    /// 발굴기 레벨업
    /// </summary>
    /// <param name="_Species">_Species.</param>
    /// <param name="_OnReply">_On reply.</param>
    public void Base_Request_ExcavatorLevelup(ExcavatorSpecies _Species, Action<long> _OnReply) {
        // Shares GRequestBaseLevelup with Base_Request_BaseLevelup.
        if (scene_mainlobby.Instance.GRequestBaseLevelup) {
            return;
        }
        scene_mainlobby.Instance.GRequestBaseLevelup = true;

        if (Connector.instance == null) {
            return;
        }

        // The excavator kind is sent as its enum name under extend_excavator, and the same name is
        // used below to read the reply.
        JsonObject j = new JsonObject() {
            {"base",
                new JsonObject() {
                    { "extend_excavator",
                        new JsonObject() {
                            { _Species.ToString(), 1 },
                        }
                    }
                }
            },
            {   "finance",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.Base_Request_ExcavatorLevelup");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();

                    // On Success Update Server Data
                    JsonObject _JsonObj = JsonObject.parse(data.resJson["base"].ToString());
                    // The reply is drilled down base, then excavator, then the species name, to
                    // read extension_end_time.
                    string _jsonStr = _JsonObj["excavator"].ToString();

                    _JsonObj = JsonObject.parse(_jsonStr);
                    _jsonStr = _JsonObj[_Species.ToString()].ToString();

                    _JsonObj = JsonObject.parse(_jsonStr);
                    // The end time is captured and passed to the callback after the base refresh.
                    long EndTime = _JsonObj.get<long>("extension_end_time");


                    Base_Request_ServerData(() => {
                        _OnReply(EndTime);
                    });

                    BlockScreen.UnBlock("PacketManager.Base_Request_ExcavatorLevelup");
                    scene_mainlobby.Instance.GRequestBaseLevelup = false;
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_ExcavatorLevelup");
                    scene_mainlobby.Instance.GRequestBaseLevelup = false;
                });
    }

    /// <summary>
    /// 재화 획득
    /// </summary>
    /// <param name="_Species">_Species.</param>
    /// <param name="_OnReply">_On reply.</param>
    public void Base_Request_BaseGain(ExcavatorSpecies _Species, Action<int, string> _OnReply) {
        // Offline, nothing is gained and no callback runs.
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject() {
            {"base",
                new JsonObject() {
                    { "gain",
                            new JsonObject() {
                            { _Species.ToString(), 1 },
                        }
                    }
                }
            },
            {   "finance",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.Base_Request_BaseGain");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    // The gain is computed inside the base refresh callback, so base data is
                    // stored before the amount is worked out.
                    Base_Request_ServerData(() => {
                        Page_Base_Manager th = scene_mainlobby.Instance.GetPageManager(PageName.Base) as Page_Base_Manager;
                        // The reply's finance is deserialized but not stored here; its string is
                        // passed to the callback instead.
                        Finance _Temp = JsonConvert.DeserializeObject<Finance>(data.resJson["finance"].ToString());
                        int _Result = 0;

                        // The gain is the new amount minus the scene's server_finance value for
                        // that currency, which this method does not update. Example: gold 1000
                        // before and 1250 in the reply gives 250.
                        switch (_Species) {
                            case ExcavatorSpecies.diamond:
                                _Result = (int)(_Temp.diamond - scene_mainlobby.Instance.server_finance.diamond);
                                break;
                            case ExcavatorSpecies.gold:
                                _Result = (int)(_Temp.gold - scene_mainlobby.Instance.server_finance.gold);
                                break;
                            case ExcavatorSpecies.nanomaterial:
                                _Result = (int)(_Temp.nanomaterial - scene_mainlobby.Instance.server_finance.nanomaterial);
                                break;
                        }

                        _OnReply(_Result, data.resJson["finance"].ToString());
                    });




                    BlockScreen.UnBlock("PacketManager.Base_Request_BaseGain");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_BaseGain");
                });

    }


    // Base > TestMineral
    public void Test_Request_BaseMineral(int Amount) {
        // Offline, nothing is sent.
        if (Connector.instance == null) {
            return;
        }

        // The same Amount is sent for mined gold, nanomaterial and diamond inside a base.test
        // object, with a Get command.
        JsonObject j = new JsonObject() {
            {"base",
                new JsonObject() {
                    { "test",
                        new JsonObject() {
                            { "mined_gold", Amount  },
                            { "mined_nanomaterial", Amount  },
                            { "mined_diamond", Amount  }
                        }
                    }
                }
            }
        };
        BlockScreen.Block("PacketManager.Test_Request_BaseMineral");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    // The base reply is parsed but not stored or used further.
                    JsonObject _BaseData = JsonObject.parse(data.resJson["base"].ToString());

                    BlockScreen.UnBlock("PacketManager.Test_Request_BaseMineral");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Test_Request_BaseMineral");

                }
            );
    }



    // Base > Dormitory  슬롯 체인지
    public void Base_Request_DormitorySlotChange(int _SlotIndex, long _ShipUID, Action _OnReply) {
        // Offline, the slot is not changed and the callback does not run.
        if (Connector.instance == null) {
            return;
        }

        // The slot index becomes a string key; for example, slot 2 with ship uid 40 sends slots
        // {"2": {"uid": 40}} under base.dormitory.
        JsonObject j = new JsonObject() {
            {"base",
                new JsonObject() {
                    { "dormitory",
                            new JsonObject() {
                            { "slots",
                                new JsonObject() {
                                    {_SlotIndex.ToString(), new JsonObject(){
                                        {"uid", _ShipUID }
                                        }
                                    }

                                }
                            }                              
                        }
                    }
                }
            }
        };
        BlockScreen.Block("PacketManager.Base_Request_DormitorySlotChange");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    // The reply is ignored; a full base refresh runs and the callback fires after
                    // it.
                    Base_Request_ServerData(() => {
						_OnReply();
					});
					BlockScreen.UnBlock("PacketManager.Base_Request_DormitorySlotChange");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_DormitorySlotChange");
                }
            );

    }
    // Base > Dormitory  슬롯 추가
    public void Base_Request_DormitorySlotAdd(Action<int> _OnReply) {
        // Offline, no slot is added.
        if (Connector.instance == null) {
            return;
        }

        // Requests dormitory with 1 and finance with {"cmd": 2}, using the Add command.
        JsonObject j = new JsonObject() {
            {"base",
                new JsonObject() {
                    { "dormitory", 1 }
                }
            },
            {
                "finance",
                new JsonObject() {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.Base_Request_DormitorySlotAdd");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Add)
            .Subscribe(
                data => {
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();

                    // On Success Update Server Data
                    JsonObject _JsonObj = JsonObject.parse(data.resJson["base"].ToString());
                    string _jsonStr = _JsonObj["dormitory"].ToString();

                    _JsonObj = JsonObject.parse(_jsonStr);
                    _jsonStr = _JsonObj["slots"].ToString();

                    _JsonObj = JsonObject.parse(_jsonStr);
                    string _JsonToString = string.Empty;

                    // The last key the slots object yields is kept and converted to an int.
                    // Example: keys "0", "1", "2" give slot 2 if enumerated in that order; a
                    // non-numeric key would make Convert.ToInt32 throw.
                    foreach (var key in _JsonObj.Keys) {
                        _JsonToString = key.ToString();
                    }

                    int _OutParse = Convert.ToInt32(_JsonToString);
                    _OnReply(_OutParse);
                    BlockScreen.UnBlock("PacketManager.Base_Request_DormitorySlotAdd");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_DormitorySlotAdd");
                });
    }

    // Base > Dormitory  Food Add
    public void Base_Request_FoodBuy(long idx, int count, Action _OnReply) {

        // Offline, nothing is bought.
        if (Connector.instance == null) {
            return;
        }

        // The food idx and count go under base.dormitory.kitchen.buy_food, with finance fetched
        // using {"cmd": 2}.
        JsonObject j = new JsonObject() {
            {"base",
                new JsonObject() {
                    { "dormitory",
                            new JsonObject() {
                            { "kitchen",
                                new JsonObject() {
                                    {"buy_food",
                                        new JsonObject(){
                                        { "idx",
                                            idx},
                                        {"count",
                                            count}
                                        }

                                    }

                                }
                            }
                        }
                    }
                }
            },
            {   "finance",
                new JsonObject
                {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.Base_Request_FoodBuy");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();

                    // Unlike most base methods, this one lifts its own block inside the refresh
                    // callback, so the screen stays blocked through the refresh.
                    Base_Request_ServerData(() => {
                        _OnReply();
                        BlockScreen.UnBlock("PacketManager.Base_Request_FoodBuy");
                    });
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_FoodBuy");
                }
            );
    }

    // Base > Dormitory kitchen 레벨업
    public void Base_Request_KitchenLevelup(Action<Dormitory.Kitchen> _OnReply = null) {
        // Offline, the level up is not sent.
        if (Connector.instance == null) {
            return;
        }

        // Sends base.extend_kitchen = 1 and finance with {"cmd": 2}; this method merges the reply
        // into stored base data instead of running a full refresh.
        JsonObject j = new JsonObject() {
            {"base",
                new JsonObject() {
                    { "extend_kitchen",
                            1
                        }
                    }
            },
            {
                "finance",
                new JsonObject() {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.Base_Request_KitchenLevelup");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    // On Success Update Server Data
                    JObject _First = JObject.Parse(data.resJson["base"].ToString());
                    // The stored base JSON is parsed so just a few fields can be replaced:
                    // current_server_time, then dormitory.kitchen.
                    JObject _Temp = JObject.Parse(databox.Core.data["base"].Value);
                    _Temp["current_server_time"] = _First["current_server_time"];

                    JObject _Second = JObject.Parse(_Temp["dormitory"].ToString());
                    JObject _Third = JObject.Parse(_First["dormitory"].ToString());
                    // Only the kitchen object inside dormitory is swapped for the reply's; other
                    // dormitory fields keep their stored values.
                    _Second["kitchen"] = _Third["kitchen"];
                    _Temp["dormitory"] = _Second;

                    // The merged object is serialized and stored, then the base page reads it
                    // through RefreshBaseServerData.
                    databox.Core.data["base"].Value = JsonConvert.SerializeObject(_Temp);

                    Page_Base_Manager th = (Page_Base_Manager)scene_mainlobby.Instance.GetPageManager(PageName.Base);
                    th.RefreshBaseServerData();

                    // The kitchen passed to the callback comes from the merged data, which equals
                    // the reply's kitchen.
                    Dormitory.Kitchen _SetFood = JsonConvert.DeserializeObject<Dormitory.Kitchen>(_Second["kitchen"].ToString());

                    _OnReply(_SetFood);

                    BlockScreen.UnBlock("PacketManager.Base_Request_KitchenLevelup");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_KitchenLevelup");
                });
    }

    // Base > Dormitory kitchen food insert.
    public void Base_Request_KitchenFoodInsert(List<long> _ListFoodIdx, Action<Dormitory.Kitchen> _OnReply) {
        // GRequestBaseFoodInsert stops a second insert while one is pending; it is cleared in the
        // refresh callback or in the error handler.
        if(scene_mainlobby.Instance.GRequestBaseFoodInsert) {
            return;
        }
        scene_mainlobby.Instance.GRequestBaseFoodInsert = true;

        if (Connector.instance == null) {
            return;
        }

        // Duplicate food indices are counted. For example, [5, 5, 9] becomes
        // [{"idx":5,"count":2},{"idx":9,"count":1}].
        JsonArray _temp = ConvertListToJsonArray(_ListFoodIdx);

        JsonObject j = new JsonObject()
        {
            {"base",
                new JsonObject()
                {
                    {"dormitory",
                        new JsonObject()
                        {
                            {"kitchen",
                                new JsonObject()
                                {
                                    {"consume_food", _temp}
                                }
                            }
                        }
                    }
                }
            }
        };

        BlockScreen.Block("PacketManager.Base_Request_KitchenFoodInsert");

        // Sent with Get combined with Update; the reply is not read here.
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get | Connector.QueryCmd.Update)
            .Subscribe(
                data => {


                    // After the base refresh, the callback gets the kitchen from the base page's
                    // ServerDormitory, which the refresh has just rebuilt.
                    Base_Request_ServerData(() => {
                        Page_Base_Manager th = (Page_Base_Manager)scene_mainlobby.Instance.GetPageManager(PageName.Base);
                        _OnReply(th.ServerDormitory.kitchen);

                        BlockScreen.UnBlock("PacketManager.Base_Request_KitchenFoodInsert");
                        scene_mainlobby.Instance.GRequestBaseFoodInsert = false;
                    });
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Base_Request_KitchenFoodInsert");
                    scene_mainlobby.Instance.GRequestBaseFoodInsert = false;
                }
            );
    }

    // Challenge Change Mode Fleet.
    // Index looks like 0, 1 ,2, 3, 4.
    public void Challenge_Request_ChangeModeFleet(int FleetIndex, FormationModifyMode _fmMode) {
        // Offline, the fleet index is written straight into the account mirror field for the
        // chosen mode, then the mirror is stored serialized, which rebuilds Wserver_account.
        if (Connector.instance == null) {
            switch (_fmMode) {
                case FormationModifyMode.PVP_Defense:
                    Wserver_account.last_challenge_play.pvp.defense_fleet_idx = FleetIndex;
                    break;
                case FormationModifyMode.PVP_Offense:
                    Wserver_account.last_challenge_play.pvp.offense_fleet_idx = FleetIndex;
                    break;
                case FormationModifyMode.DailyBattle:
                    Wserver_account.last_challenge_play.daily.fleet_idx = FleetIndex;
                    break;
                case FormationModifyMode.Infinite:
                    Wserver_account.last_challenge_play.infinite.fleet_idx = FleetIndex;
                    break;
                case FormationModifyMode.Scenario:
                    Wserver_account.last_chapter_play.fleet_idx = FleetIndex;
                    break;
                case FormationModifyMode.Simulation:
                    Wserver_account.last_challenge_play.simulation.fleet_idx = FleetIndex;
                    break;
                case FormationModifyMode.Raid:
                    Wserver_account.last_challenge_play.raid.fleet_idx = FleetIndex;
                    break;
            }

            // The account subscriber replaces Wserver_account with a new object made from this
            // string.
            string newKeys = JsonConvert.SerializeObject(Wserver_account);
            databox.Core.data["account"].Value = newKeys;
            return;

        }

        JsonObject j = null;

        // Online, one nested account payload is built per mode. A mode with no case leaves j null.
        switch (_fmMode) {
            case FormationModifyMode.Raid:
                j = new JsonObject() {
                    { "account",
                        new JsonObject() {
                            { "raid",
                                new JsonObject() {
                                     { "fleet_idx", FleetIndex }
                                 }
                            }
                        }
                    }
                };
                break;
            case FormationModifyMode.PVP_Defense:
                j = new JsonObject() {
                    { "account",
                        new JsonObject() {
                            { "pvp",
                                new JsonObject() {
                                     { "defense_fleet_idx", FleetIndex }
                                 }
                            }
                        }
                    }
                };
                break;
            case FormationModifyMode.PVP_Offense:
                j = new JsonObject() {
                    { "account",
                        new JsonObject() {
                            { "pvp",
                                new JsonObject() {
                                     { "offense_fleet_idx", FleetIndex }
                                 }
                            }
                        }
                    }
                };
                break;
            case FormationModifyMode.DailyBattle:
                j = new JsonObject() {
                    { "account",
                        new JsonObject() {
                            { "daily",
                                new JsonObject() {
                                     { "fleet_idx", FleetIndex }
                                 }
                            }
                        }
                    }
                };
                break;
            case FormationModifyMode.Infinite:
                j = new JsonObject() {
                    { "account",
                        new JsonObject() {
                            { "infinite",
                                new JsonObject() {
                                     { "fleet_idx", FleetIndex }
                                 }
                            }
                        }
                    }
                };
                break;
            // The Scenario mode sends under account.chapter, while its mirror field is
            // last_chapter_play.fleet_idx.
            case FormationModifyMode.Scenario:
                j = new JsonObject() {
                    { "account",
                        new JsonObject() {
                            { "chapter",
                                new JsonObject() {
                                     { "fleet_idx", FleetIndex }
                                 }
                            }
                        }
                    }
                };
                break;
            case FormationModifyMode.Simulation:
                j = new JsonObject() {
                    { "account",
                        new JsonObject() {
                            { "simulation",
                                new JsonObject() {
                                     { "fleet_idx", FleetIndex }
                                 }
                            }
                        }
                    }
                };
                break;

        }


        BlockScreen.Block("PacketManager.Challenge_Request_ChangeModeFleet");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
            .Subscribe(
                data => {

                    // The reply's account is deserialized, and only the field for this mode is
                    // copied into the mirror; other mirror fields keep their local values.
                    Account serverData = JsonConvert.DeserializeObject<Account>(data.resJson["account"].ToString());
                    switch (_fmMode) {
                        case FormationModifyMode.PVP_Defense:
                            Wserver_account.last_challenge_play.pvp.defense_fleet_idx = serverData.last_challenge_play.pvp.defense_fleet_idx;
                            break;
                        case FormationModifyMode.PVP_Offense:
                            Wserver_account.last_challenge_play.pvp.offense_fleet_idx = serverData.last_challenge_play.pvp.offense_fleet_idx;
                            break;
                        case FormationModifyMode.DailyBattle:
                            Wserver_account.last_challenge_play.daily.fleet_idx = serverData.last_challenge_play.daily.fleet_idx;
                            break;
                        case FormationModifyMode.Infinite:
                            Wserver_account.last_challenge_play.infinite.fleet_idx = serverData.last_challenge_play.infinite.fleet_idx;
                            break;
                        case FormationModifyMode.Scenario:
                            Wserver_account.last_chapter_play.fleet_idx = serverData.last_chapter_play.fleet_idx;
                            break;
                        case FormationModifyMode.Simulation:
                            Wserver_account.last_challenge_play.simulation.fleet_idx = serverData.last_challenge_play.simulation.fleet_idx;
                            break;
                        case FormationModifyMode.Raid:
                            Wserver_account.last_challenge_play.raid.fleet_idx = serverData.last_challenge_play.raid.fleet_idx;
                            break;
                    }

                    // The edited mirror is stored serialized, which rebuilds Wserver_account
                    // through its subscriber.
                    string newKeys = JsonConvert.SerializeObject(Wserver_account);

                    databox.Core.data["account"].Value = newKeys;

                    BlockScreen.UnBlock("PacketManager.Challenge_Request_ChangeModeFleet");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Challenge_Request_ChangeModeFleet");
                });
    }

    /// <summary>
    /// Requests one challenge sub-section by its enum name with the caller's command, by default
    /// Get.
    /// </summary>
    public void Challenge_Request_Serverdata(EServerDataChallengeKey _ESubChallenge, Action _OnReply = null, Connector.QueryCmd queryCmd = Connector.QueryCmd.Get) {
        if (Connector.instance == null) {
            return;
        }

        JsonObject j;
        j = new JsonObject() {
            {"challenge",
                new JsonObject() {
                    { _ESubChallenge.ToString(),  1  }
                }
            },
        };

        // The whole challenge string in the reply replaces the stored section, so the mirrors are
        // rebuilt with whatever sub-sections the server sent.
        BlockScreen.Block("PacketManager.Challenge_Request_Serverdata");
        Connector.instance.queryGameData(j, queryCmd)
            .Subscribe(
                data => {
                    // 서버 정보를 갱신한다.
                    databox.Core.data["challenge"].Value = data.resJson["challenge"].ToString();

                    // pvp opponent 의 정보를 가져오는 경우이고 
                    if (_ESubChallenge == EServerDataChallengeKey.pvp_opponent_list 
                        && queryCmd == Connector.QueryCmd.Update) {
                        // finace 정보도 갱신 ( 코인 정보 )
                        databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    }

                    // 정보를 갱신한 다음 가져온 정보에 대한 Scene 조작을 한다.
                    scene_mainlobby.Instance.InitChallenge_AfterData();

                    // Run Immediately 
                    if (_OnReply != null) _OnReply();

                    // Finance is stored only for pvp_opponent_list when queryCmd is exactly
                    // Update; a combined Get|Update does not match. InitChallenge_AfterData then
                    // runs before the callback and unblock.
                    BlockScreen.UnBlock("PacketManager.Challenge_Request_Serverdata");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Challenge_Request_Serverdata");
                });
    }


    // 데이터 받는 방식 바뀜..주의 요망
    public void Mission_Request_ServerData(EServerDataMissionKey MissionType, Action _OnReply = null) {
        // Offline, the callback still runs, with no data change.
        if (Connector.instance == null) {
            if (_OnReply != null)
                _OnReply();
            return;
        }

        JsonObject j = new JsonObject() {
            { "mission", 1  }
        };
        BlockScreen.Block("PacketManager.Mission_Request_ServerData");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    // Data에 감시자를 붙였기 때문에 해당 Data의 값만 변경하면
                    // 자동으로 실제 GameData도 변경된다. 
                    databox.Core.data["mission"].Value = data.resJson["mission"].ToString();
                    // Missions are deserialized from the stored entry so the scene's
                    // server_missions matches databox.
                    scene_mainlobby.Instance.server_missions = JsonConvert.DeserializeObject<Mission>(databox.Core.data["mission"].ToString());

                    // 메일 수령할 때는 Broker로 알리지 않는다.
                    // 메일함 남은 갯수를 출력하는 것 하고 관련있기 때문에.
                    if (MissionType != EServerDataMissionKey.None) {
                        // With MissionType None, no MsgServerDataChange is published; other values
                        // are published as the changed mission key.
                        MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.mission, missionkey = MissionType });
                    }
                    if (_OnReply != null) _OnReply();
                    BlockScreen.UnBlock("PacketManager.Mission_Request_ServerData");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Mission_Request_ServerData");
                });
    }

    // 미션 ~~ 현재위치 요청
    public void Mission_Send_CurrentScene(string name) {
        // Sends the scene name under current_scene with Update; the reply content is not read.
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject() {
            { "current_scene", new JsonObject() {
                { "name", name }
            } }
        };
        BlockScreen.Block("PacketManager.Mission_Send_CurrentScene");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
       .Subscribe(
       data => {
                BlockScreen.UnBlock("PacketManager.Mission_Send_CurrentScene");

            },
       ex => {
                Global_TreatErrorMsg(ex, "PacketManager.Mission_Send_CurrentScene");
            });
    }


    // Reward를 수령한다.
    public void Mission_Request_GetReward(long _MissionIdx, string _MissionType = "") {

        // Offline, no reward is claimed.
        if (Connector.instance == null) {
            return;
        }

        JsonObject j;

        // A mission index of 0 claims by category. The type string picks a JSON array of category
        // names sent as mission.reward.types.
        if (_MissionIdx == 0) {
            string Type = string.Empty;
            switch (_MissionType) {
                case "daily":
                    // Example: "daily" sends ["daily", "dailyprogress"]; "achieve", "main" and
                    // "sub" send one name each.
                    Type = "[\"daily\", \"dailyprogress\"]";
                    break;
                case "event":
                    Type = "[\"event\", \"eventprogress\"]";
                    break;
                case "achieve":
                    Type = "[\"achieve\"]";
                    break;
                case "main":
                    Type = "[\"main\"]";
                    break;
                case "sub":
                    Type = "[\"sub\"]";
                    break;
                case "weekly":
                    Type = "[\"weekly\", \"weeklyprogress\"]";
                    break;
            }

            j = new JsonObject() {
                { "mission",
                    new JsonObject() {
                        { "reward",
                            new JsonObject() {
                                { "types", JsonObject.parseArray(Type) },
                            }
                        }
                    }
                },
                { "finance",
                    1
                },
                { "item_storage",
                    1
                },
                { "crews",
                    1
                }
            };
        }
        else {

            // A non-zero index claims that single mission through mission.reward.mission_idx.
            j = new JsonObject() {
                { "mission",
                    new JsonObject() {
                        { "reward",
                            new JsonObject() {
                                { "mission_idx", _MissionIdx },
                            }
                        }
                    }
                },
                { "finance",
                    1
                },
                { "item_storage",
                    1
                },
                { "crews",
                    1
                }
            };
        }

        BlockScreen.Block("PacketManager.Mission_Request_GetReward");
        // Both shapes fetch finance, item_storage and crews with 1 and use a Get command.
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    // Missions are stored and deserialized first, and NormalMission is published
                    // before the reward sections are stored.
                    databox.Core.data["mission"].Value = data.resJson["mission"].ToString();
                    scene_mainlobby.Instance.server_missions = JsonConvert.DeserializeObject<Mission>(databox.Core.data["mission"].ToString());
                    MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.mission, missionkey = EServerDataMissionKey.NormalMission });
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();
                    databox.Core.data["crews"].Value = data.resJson["crews"].ToString();
                    BlockScreen.UnBlock("PacketManager.Mission_Request_GetReward");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.Mission_Request_GetReward");
                });
    }

    /// <summary>
    /// Offline, the ship-building UI is rebuilt from stored data and the callback runs.
    /// </summary>
    public void ShipBuilding_Request_ServerData(Action _Action = null) {

        // Offline Mode의 경우 차후 지원할 예정. 일단은 Online 모드에서만 진행. 미리 Return
        if (Connector.instance == null) {
            scene_mainlobby.Instance.InitShipBuilding_AfterData();
            if(_Action != null) {
                _Action();
            }
            return;
        }

        JsonObject j = null;
        // Item storage is requested only outside free play; the success handler repeats the same
        // check before reading it, so the two must stay in step.
        if(!Singleton<TutorialPlayer>.Instance.IsFreePlay()) {
            j = new JsonObject() {
                { "ship_building", 1  },
                { "finance", 1 },
                { "item_storage", 1}
            };
        }
        else {
            j = new JsonObject() {
                { "ship_building", 1  },
                { "finance", 1 }
            };
        }

        

        BlockScreen.Block("PacketManager.ShipBuilding_Request_ServerData");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
            .Subscribe(
                data => {
                    // Ship building and finance are stored before the UI is rebuilt.
                    databox.Core.data["ship_building"].Value = data.resJson["ship_building"].ToString();
                    databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                    if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
                    {
                        databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();
                    }
                    

                    scene_mainlobby.Instance.InitShipBuilding_AfterData();

                    if (_Action != null)
                        _Action();

                    BlockScreen.UnBlock("PacketManager.ShipBuilding_Request_ServerData");
                },
                ex => {
                    Global_TreatErrorMsg(ex, "PacketManager.ShipBuilding_Request_ServerData");
                }
            );
    }

    // 배 건조 건조
    public void ShipBuilding_Request_BuildingShip(int _DockIdx, long _BuildingIdx, long _CoreCount, long _BlueprintCount, Action _OnReply) {
        // GRequestShipBuild stops a second build while one is pending; it is set before the
        // offline check.
        if(scene_mainlobby.Instance.GRequestShipBuild) {
            return;
        }
        scene_mainlobby.Instance.GRequestShipBuild = true;

        // Offline, the dock is filled locally: the ship idx comes from a local SQL lookup of the
        // building info, the state becomes 2, and the completion time is computed.
        if (Connector.instance == null) {
            // ShipBuilder Building 구조체에서.. Building Info Master ID를 뽑아 이에 따른 정보 추출.
            long _T1 = SQLMainLobbyQuery.GetShipIdxInBuildingInfo(_BuildingIdx);

            Wserver_ship_building.docks[_DockIdx].ship_idx = _T1;

            Wserver_ship_building.docks[_DockIdx].state = 2;

            DateTime _T = scene_mainlobby.Instance.GServerLocalTime.AddDays(2f);

            // The completion time is the gap from the scene's server-local time to that time plus
            // two days, as converted by GetGapTimeToLong.
            Wserver_ship_building.docks[_DockIdx].complete_time = Singleton<MainLobbyUtilManager>.Instance.GetGapTimeToLong(_T, scene_mainlobby.Instance.GServerLocalTime);

            Global_SendToLocal(EServerDataKey.ship_building);
            return;
        }

        // Online, the dock, building info idx, core and blueprint item counts are sent, with
        // finance and item_storage fetched using {"cmd": 2}.
        JsonObject j = new JsonObject() {
            { "ship_building",
                new JsonObject() {
                    { "dock_idx", _DockIdx },
                    { "ship_building_info_idx", _BuildingIdx },
                    { "core_item_count" , _CoreCount},
                    { "blueprint_item_count" , _BlueprintCount}
                }
            },
            { "finance",
                new JsonObject() {
                    { "cmd", 2 }
                }
            },
            { "item_storage",
                new JsonObject() {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.ShipBuilding_Request_BuildingShip");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
                .Subscribe(
                    data => {
                        // Finance and item storage are stored first, then the dock update is
                        // parsed.
                        databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                        databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();

                        // On Success Update Server Data // 첫 번째 오브젝트
                        JsonObject _InnerJson = JsonObject.parse(data.resJson["ship_building"].ToString());
                        string _wResult = string.Empty;
                        // The last key of the ship_building reply is taken as the dock index.
                        // Example: a reply {"1": {...}} updates docks[1].
                        foreach (var key in _InnerJson.Keys) {
                            _wResult = key.ToString();
                        }

                        string _jsonStr = _InnerJson[_wResult].ToString();
                        _InnerJson = JsonObject.parse(_jsonStr);

                        // The key string is converted to an int; it must be a valid index into
                        // Wserver_ship_building.docks.
                        int curSeaViewIdx = Convert.ToInt32(_wResult);

                        long _state = _InnerJson.get<long>("state");
                        Wserver_ship_building.docks[curSeaViewIdx].state = _state;

                        long _ship_idx = _InnerJson.get<long>("ship_idx");
                        Wserver_ship_building.docks[curSeaViewIdx].ship_idx = _ship_idx;

                        long _completion_time = _InnerJson.get<long>("complete_time");
                        Wserver_ship_building.docks[curSeaViewIdx].complete_time = _completion_time;

                        // After state, ship_idx and complete_time are copied, the whole
                        // ship-building mirror is serialized and stored.
                        string newKeys = JsonConvert.SerializeObject(Wserver_ship_building);
                        databox.Core.data["ship_building"].Value = newKeys;

                        // The flag is cleared before the callback, so the callback may request
                        // another build.
                        scene_mainlobby.Instance.GRequestShipBuild = false;
                        if (_OnReply != null)
                            _OnReply();

                        BlockScreen.UnBlock("PacketManager.ShipBuilding_Request_BuildingShip");
                    },
                    ex => {
                        Global_TreatErrorMsg(ex, "PacketManager.ShipBuilding_Request_BuildingShip");
                        scene_mainlobby.Instance.GRequestShipBuild = false;
                    });
    }

    // 도크 추가
    public void ShipBuilding_Request_AddDock(Action _OnReply = null) {
        // Offline, the first dock whose state is 0 gets state 1; if none has state 0, nothing
        // changes.
        if (Connector.instance == null) {
            for (int i = 0; i < Wserver_ship_building.docks.Count; i++) {
                if (Wserver_ship_building.docks[i].state == 0) {
                    Wserver_ship_building.docks[i].state = 1;
                    break;
                }
            }

            Global_SendToLocal(EServerDataKey.ship_building);
            return;
        }
        // Online, ship_building is requested with 1 and finance with {"cmd": 2}, using the Add
        // command.
        JsonObject j = new JsonObject() {
            { "ship_building",
                1
            },
            {
                "finance",
                new JsonObject() {
                    { "cmd", 2 }
                }
            }
        };

        BlockScreen.Block("PacketManager.ShipBuilding_Request_AddDock");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Add)
                .Subscribe(
                    data => {
                        databox.Core.data["finance"].Value = data.resJson["finance"].ToString();

                        // On Success Update Server Data
                        JsonObject _ResultJson = JsonObject.parse(data.resJson["ship_building"].ToString());
                        string _ResultStr = string.Empty;
                        // As in the build handler, the last key of the reply is the dock index;
                        // only that dock's state is updated here.
                        foreach (var key in _ResultJson.Keys) {
                            _ResultStr = key.ToString();
                        }

                        string _jsonStr = _ResultJson[_ResultStr].ToString();
                        _ResultJson = JsonObject.parse(_jsonStr);

                        int _OutParse = Convert.ToInt32(_ResultStr);

                        int _state = _ResultJson.get<int>("state");
                        Wserver_ship_building.docks[_OutParse].state = _state;

                        string newKeys = JsonConvert.SerializeObject(Wserver_ship_building);
                        databox.Core.data["ship_building"].Value = newKeys;

                        if (_OnReply != null)
                            _OnReply();

                        BlockScreen.UnBlock("PacketManager.ShipBuilding_Request_AddDock");
                    },
                    ex => {
                        Global_TreatErrorMsg(ex, "PacketManager.ShipBuilding_Request_AddDock");
                    });
    }

    // 티켓 사용
    public void ShipBuilding_Request_UseTicket(int _DockIdx, Action _OnReply = null) {
        // Offline, the dock's state is set to 3 directly.
        if (Connector.instance == null) {
            Wserver_ship_building.docks[_DockIdx].state = 3;
            Global_SendToLocal(EServerDataKey.ship_building);
            return;
        }

        // Sends the dock index with build_fast = 1, and finance with {"cmd": 2}, using Update.
        JsonObject j = new JsonObject() {
            { "ship_building",
                new JsonObject() {
                    { "dock_idx", _DockIdx  },
                    { "build_fast", 1 }
                }
            },
            {
                "finance",
                new JsonObject() {
                    { "cmd", 2 }
                }
            }
        };
        BlockScreen.Block("PacketManager.ShipBuilding_Request_UseTicket");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
                .Subscribe(
                    data => {
                        databox.Core.data["finance"].Value = data.resJson["finance"].ToString();

                        // On Success Update Server Data
                        JsonObject _InnerJson = JsonObject.parse(data.resJson["ship_building"].ToString());
                        string _wResult = string.Empty;
                        // The reply is handled like the build reply: the last key is the dock
                        // index, and state, ship_idx and complete_time are copied before the
                        // mirror is stored.
                        foreach (var key in _InnerJson.Keys) {
                            _wResult = key.ToString();
                        }

                        string _jsonStr = _InnerJson[_wResult].ToString();
                        _InnerJson = JsonObject.parse(_jsonStr);

                        int curSeaViewIdx = Convert.ToInt32(_wResult);

                        long _state = _InnerJson.get<long>("state");
                        Wserver_ship_building.docks[curSeaViewIdx].state = _state;


                        long _ship_idx = _InnerJson.get<long>("ship_idx");
                        Wserver_ship_building.docks[curSeaViewIdx].ship_idx = _ship_idx;

                        long _completion_time = _InnerJson.get<long>("complete_time");
                        Wserver_ship_building.docks[curSeaViewIdx].complete_time = _completion_time;

                        string newKeys = JsonConvert.SerializeObject(Wserver_ship_building);
                        databox.Core.data["ship_building"].Value = newKeys;

                        if (_OnReply != null)
                            _OnReply();

                        BlockScreen.UnBlock("PacketManager.ShipBuilding_Request_UseTicket");
                    },
                    ex => {
                        Global_TreatErrorMsg(ex, "PacketManager.ShipBuilding_Request_UseTicket");
                    });
    }


    // 배 건조 완료 수령
    public void ShipBuilding_Request_GetShip(int _DockIdx, Action _OnReply = null) {
        // Offline, the dock's state is set to 1 directly.
        if (Connector.instance == null) {
            Wserver_ship_building.docks[_DockIdx].state = 1;
            Global_SendToLocal(EServerDataKey.ship_building);
            return;
        }

        // Sends the dock index with move_ship = 1 and fetches ships and account with {"cmd": 2}.
        JsonObject j = new JsonObject() {
            { "ship_building",
                new JsonObject() {
                    { "dock_idx", _DockIdx },
                    { "move_ship", 1 }
                }
            },
            { "ships",
                new JsonObject() {
                    { "cmd", 2 }
                }
            },
            { "account",
                new JsonObject() {
                    { "cmd", 2 }
                }
            }
        };

        BlockScreen.Block("PacketManager.ShipBuilding_Request_GetShip");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
                .Subscribe(
                    data => {
                        // Account is stored and ships go through InitShip_AfterData before the
                        // dock update, so the new ship is in the ship list when the callback runs.
                        databox.Core.data["account"].Value = data.resJson["account"].ToString();
                        scene_mainlobby.Instance.InitShip_AfterData(data.resJson["ships"].ToString());

                        // On Success Update Server Data
                        JsonObject _InnerJson = JsonObject.parse(data.resJson["ship_building"].ToString());
                        string _wResult = string.Empty;
                        foreach (var key in _InnerJson.Keys) {
                            _wResult = key.ToString();
                        }

                        string _jsonStr = _InnerJson[_wResult].ToString();
                        _InnerJson = JsonObject.parse(_jsonStr);

                        int curSeaViewIdx = Convert.ToInt32(_wResult);

                        long _state = _InnerJson.get<long>("state");
                        Wserver_ship_building.docks[curSeaViewIdx].state = _state;

                        long _ship_idx = _InnerJson.get<long>("ship_idx");
                        Wserver_ship_building.docks[curSeaViewIdx].ship_idx = _ship_idx;

                        long _completion_time = _InnerJson.get<long>("complete_time");

                        Wserver_ship_building.docks[curSeaViewIdx].complete_time = _completion_time;

                        string newKeys = JsonConvert.SerializeObject(Wserver_ship_building);
                        databox.Core.data["ship_building"].Value = newKeys;

                        if (_OnReply != null)
                            _OnReply();

                        BlockScreen.UnBlock("PacketManager.ShipBuilding_Request_GetShip");
                    },
                    ex => {
                        Global_TreatErrorMsg(ex, "PacketManager.ShipBuilding_Request_GetShip");
                    });

    }

    //-------------------------------------------------------------
    // Packet Scenario Final_Category 	

    // Mail
    public void Mail_Request_Serverdata() {
        // Offline, the mail UI is rebuilt from stored data.
        if (Connector.instance == null) {
            scene_mainlobby.Instance.InitMail_AfterData();
            return;
        }

        JsonObject j = new JsonObject() {
            { "mailbox",    1  }
        };

        BlockScreen.Block("PacketManager.Mail_Request_Serverdata");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
       .Subscribe(
		    data =>
		    {
                // The mailbox string is stored before InitMail_AfterData so the UI reads the new
                // list.
                databox.Core.data["mailbox"].Value = data.resJson["mailbox"].ToString();
                scene_mainlobby.Instance.InitMail_AfterData();
                BlockScreen.UnBlock("PacketManager.Mail_Request_Serverdata");

            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Mail_Request_Serverdata");
            });

    }


    /// <summary>
    /// Offline, the callback runs with nothing sent.
    /// </summary>
    public void Mail_Request_Read(long _MailUid, Action _OnReply) {
        if (Connector.instance == null) {
            if (_OnReply != null)
                _OnReply();
            return;
        }

        JsonObject j;

        // A uid of -1 reads every mail through read_all = 1; other values read that one mail. Both
        // fetch finance, item_storage and crews.
        if (_MailUid == -1) {
            j = new JsonObject() {
                { "mailbox",    new JsonObject{ { "read_all",1 } } },
                { "finance", 1 },
                {"item_storage", 1},
                {"crews", 1}
            };
        }
        else {
            j = new JsonObject() {
                { "mailbox",    new JsonObject{ { "read", _MailUid}} },
                { "finance", 1 },
                {"item_storage", 1},
                {"crews", 1}
            };
        }

        BlockScreen.Block("PacketManager.Mail_Request_Read");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
       .Subscribe(
		    data =>
		    {
                // The callback runs before the four sections are stored, so it sees the previous
                // stored values.
                if (_OnReply != null)
                    _OnReply();

                databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                databox.Core.data["mailbox"].Value = data.resJson["mailbox"].ToString();
                databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();
                databox.Core.data["crews"].Value = data.resJson["crews"].ToString();
                BlockScreen.UnBlock("PacketManager.Mail_Request_Read");

            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Mail_Request_Read");
            });
    }

    /// <summary>
    /// Sends the given string as newPassword under the dotted key account.transfer with Update; the
    /// reply is not read.
    /// </summary>
    public void SendToPassword_AccountTransfer(string _password) {
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject() {
            { "account.transfer",    new JsonObject{ { "newPassword", _password } } }
        };
        BlockScreen.Block("PacketManager.AccountTransfer");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
       .Subscribe(
		    data =>
		    {

                BlockScreen.UnBlock("PacketManager.AccountTransfer");
            },
            ex =>
            {
                Global_TreatErrorMsg(ex, "PacketManager.AccountTransfer");
            });
    }
    //-------------------------------------------------------------
    // @@@ PacketManager Scenario Final_Category @@@
    //-------------------------------------------------------------
    // Dictionary -> JsonArray
    public JsonArray ConvertDictToJsonArray(Dictionary<long, int> _Dict) {
        // Each entry becomes {"idx": key, "count": value}. The objects are joined into a JSON
        // array string and parsed back into a JsonArray; an empty dictionary gives "[]".
        List<JsonObject> _JsonObjList = new List<JsonObject>();
        foreach(var pair in _Dict) {
            JsonObject tempObj = new JsonObject() {
                { "idx", pair.Key },
                { "count", pair.Value }
            };
            _JsonObjList.Add(tempObj);
        }

        StringBuilder _TempStrBuilder = new StringBuilder();
        _TempStrBuilder.Append("[");
        for (int i = 0; i < _JsonObjList.Count; i++) {
            if (i > 0) { _TempStrBuilder.Append(","); }
            _TempStrBuilder.Append(_JsonObjList[i].ToString());
        }
        _TempStrBuilder.Append("]");

        return JsonObject.parseArray(_TempStrBuilder.ToString());
    }

    /// <summary>
    /// Counts how often each value appears, then builds the idx/count array through
    /// ConvertDictToJsonArray.
    /// </summary>
    public JsonArray ConvertListToJsonArray(List<long> _List) {
        // 먼저 List를 Json으로 파싱하기위해 Dictionary로 형변환
        Dictionary<long, int> _Temp = new Dictionary<long, int>();
        // Example: [7, 7, 7] gives a single entry with idx 7 and count 3.
        for (int j = 0; j < _List.Count; j++) {
            if (_Temp.ContainsKey(_List[j])) {
                _Temp[_List[j]]++;
            }
            else {
                _Temp.Add(_List[j], 1);
            }
        }

        return ConvertDictToJsonArray(_Temp);
    }

    /// <summary>
    /// The strings are joined raw, without quotes, so each must already be valid JSON text.
    /// Example: "1" and "\"a\"" give [1,"a"].
    /// </summary>
    public JsonArray ConvertStringParamToJsonArray(params string[]  StrParam) {

        StringBuilder _TempStrBuilder = new StringBuilder();
        _TempStrBuilder.Append("[");
        for (int i = 0; i < StrParam.Length; i++) {
            if (i > 0) { _TempStrBuilder.Append(","); }
            _TempStrBuilder.Append(StrParam[i].ToString());
        }
        _TempStrBuilder.Append("]");

        return JsonObject.parseArray(_TempStrBuilder.ToString());
    }

    /// <summary>
    /// Joins the objects' text into one array string and parses it.
    /// </summary>
    public JsonArray ConvertJsonListToJsonArray(List<JsonObject> _List) {
        StringBuilder _TempStrBuilder = new StringBuilder();
        _TempStrBuilder.Append("[");
        for (int i = 0; i < _List.Count; i++) {
            if (i > 0) { _TempStrBuilder.Append(","); }
            _TempStrBuilder.Append(_List[i].ToString());
        }
        _TempStrBuilder.Append("]");

        return JsonObject.parseArray(_TempStrBuilder.ToString());
    }

    /// <summary>
    /// Wraps one object's text in brackets to make a one-element array.
    /// </summary>
    public JsonArray ConvertJsonObjToJsonArray(JsonObject _JsonObj) {
        StringBuilder _TempStrBuilder = new StringBuilder();
        _TempStrBuilder.Append("[");
        _TempStrBuilder.Append(_JsonObj.ToString());
        _TempStrBuilder.Append("]");

        return JsonObject.parseArray(_TempStrBuilder.ToString());
    }
    //-------------------------------------------------------------

    public void Request_ItemStorageInfo() {
        // Fetches item storage and stores it. The block tag used here differs from the method
        // name.
        JsonObject  j = new JsonObject() {
            { "item_storage", 1 }
        };
        BlockScreen.Block("PacketManager.Request_item_storage");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
        .Subscribe(
            data => {
                databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();

                BlockScreen.UnBlock("PacketManager.Request_item_storage");
            },
            ex => {
                Global_TreatErrorMsg(ex, "PacketManager.Request_item_storage");
            });
    }

    //  Shop	
    // Main 상점의 개방/폐쇄는 클라이언트로 확인한다.
    public void Shop_Request_AgeLimit(long SelectAge, Action _OnReply = null) {
        // Offline, the callback runs with nothing sent.
        if (Connector.instance == null) {
            if (_OnReply != null)
                _OnReply();
            return;
        }

        JsonObject j;

        j = new JsonObject() {
            {"account",
                new JsonObject() {
                    {"age_around", SelectAge }
                }
            }
        };
        BlockScreen.Block("PacketManager.Shop_Request_AgeLimit");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
       .Subscribe(
		    data =>
		    {
                // Only age_around is copied from the reply into the stored account JSON; the rest
                // of the stored account is kept before it is written back.
                JObject jsonObj = JObject.Parse(data.resJson["account"].ToString());
                JObject jsonCurAccount = JObject.Parse(databox.Core.data["account"].Value);
                jsonCurAccount["age_around"] = jsonObj["age_around"];
                databox.Core.data["account"].Value = JsonConvert.SerializeObject(jsonCurAccount);

                if (_OnReply != null)
                    _OnReply();

                BlockScreen.UnBlock("PacketManager.Shop_Request_AgeLimit");

            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Shop_Request_AgeLimit");
            });
    }

    /// <summary>
    /// Offline, the callback runs with nothing sent.
    /// </summary>
    public void Shop_Request_OpenPackage(long Idx, int Count, Action _OnReply = null) {
        if (Connector.instance == null) {
            if (_OnReply != null)
                _OnReply();
            return;
        }

        JsonObject j;

        // The item idx and subtraction count form one object, which is wrapped into a one-element
        // array under item_storage.expendable.
        j = new JsonObject() {
            {"itemIdx", Idx},
            {"subtractionCount", Count}
        };

        // Finance and crews are fetched with {"cmd": 2}; the item_storage reply is read only for
        // opened_packages.
        JsonObject j2 = new JsonObject() {
            {"item_storage",
            new JsonObject() {
                { "expendable", ConvertJsonObjToJsonArray(j)
                     }
                }
            },
            { "finance",
                new JsonObject() {
                    { "cmd", 2 }
                }
            },
            { "crews",
                new JsonObject() {
                    { "cmd", 2 }
                }
            }
        };

        BlockScreen.Block("PacketManager.Shop_Request_OpenPackage");
        Connector.instance.queryGameData(j2, Connector.QueryCmd.Update)
       .Subscribe(
		    data =>
		    {
                databox.Core.data["finance"].Value = data.resJson["finance"].ToString();

                // On Success Update Server Data
                JsonObject _ResultJson = JsonObject.parse(data.resJson["item_storage"].ToString());
                // Crews are stored, then opened_packages is deserialized and published in
                // Msg_PopupOpen_OpenPackage for the popup.
                databox.Core.data["crews"].Value = data.resJson["crews"].ToString();


                // Json Str to Class type
                List<Store.OpenedPackage> NewPack = JsonConvert.DeserializeObject<List<Store.OpenedPackage>>(_ResultJson["opened_packages"].ToString());

                // 마스터 데이터 및 Local Data .. 갱신
                MessageBroker.Default.Publish(new Msg_PopupOpen_OpenPackage() {
                    listOpenedPackage = NewPack
                });

                // Item storage is fetched again in a separate request, since this handler does not
                // store the item_storage reply.
                Request_ItemStorageInfo();

                if (_OnReply != null)
                    _OnReply();

                BlockScreen.UnBlock("PacketManager.Shop_Request_OpenPackage");

            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Shop_Request_OpenPackage");
            });
    }

    /// <summary>
    /// Sends a buy with pre_order = 1, username from the scene's server account and purchase
    /// details from _Info. There is no screen block, and the reply is not read.
    /// </summary>
    public void Shop_Request_BuyItem_DMMPreOrder(string _ServerShopType, Msg_IAP_Reply _Info) {
        JsonObject j;

        j = new JsonObject() {
			{
				"store",
				new JsonObject() {
					{
						_ServerShopType + ".buy_item",
						new JsonObject() {
							{ "username", scene_mainlobby.Instance.server_account.username },
							{ "uid", _Info.shopBuyingInfo.uid },
							{ "product_id", _Info.shopBuyingInfo.productID },
							{ "currency", _Info.currencyCode },
							{ "count", _Info.shopBuyingInfo.count },
							{ "pre_order", 1 }
						}
					}
				}
			}
		};

		Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
			.Subscribe(
				data => {
				},
				ex => {
					Global_TreatErrorMsg(ex, "PacketManager.Shop_Request_CanBuyLimitAge");
				});
    }

	/// <summary>
	/// Sends the purchase with its receipt and fetches finance, item_storage and crews with {"cmd":
	/// 2}.
	/// </summary>
	public void Shop_Request_BuyItem_CashReceipt(string _ServerShopType, int _AutoOpen, Msg_IAP_Reply _Info)
	{
		JsonObject j;

		j = new JsonObject() {
			{
				"store",
				new JsonObject() {
					{
						_ServerShopType + ".buy_item",
						new JsonObject() {
							{ "username", scene_mainlobby.Instance.server_account.username },
							{ "uid", _Info.shopBuyingInfo.uid },
							{ "product_id", _Info.shopBuyingInfo.productID },
							{ "receipt", _Info.receipt },
							{ "currency", _Info.currencyCode },
							{ "count", _Info.shopBuyingInfo.count }
						}
					}
				}
			},
			{
				"finance",
				new JsonObject() {
					{ "cmd", 2 }
				}
			},
			{
				"item_storage",
				new JsonObject() {
					{ "cmd", 2 }
				}
			},
			{
				"crews",
				new JsonObject() {
					{ "cmd", 2 }
				}
			}
		};

		BlockScreen.Block("PacketManager.Shop_Request_BuyItem_CashReceipt");
		Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
			.Subscribe(
				_x => {
					databox.Core.data["finance"].Value = _x.resJson["finance"].ToString();
					databox.Core.data["item_storage"].Value = _x.resJson["item_storage"].ToString();
					databox.Core.data["crews"].Value = _x.resJson["crews"].ToString();
					JsonObject JsonObjStore = JsonObject.parse(_x.resJson["store"].ToString());

					// When the item is limited or first-double, the shop data is refreshed first
					// and the after-purchase handling runs in that refresh's callback; otherwise
					// it runs at once.
					if (_Info.shopBuyingInfo.isLimited == 1 || _Info.shopBuyingInfo.isFirstDouble == 1)
						Shop_Request_ServerData(() => {
							Shop_TreatAfterBuying(_ServerShopType, _AutoOpen, _Info.shopBuyingInfo.itemName, JsonObjStore);
						});
					else
						Shop_TreatAfterBuying(_ServerShopType, _AutoOpen, _Info.shopBuyingInfo.itemName, JsonObjStore);

					BlockScreen.UnBlock("PacketManager.Shop_Request_BuyItem_CashReceipt");
				},
				ex => {
					// The block is lifted before the error is handled.
					BlockScreen.UnBlock("PacketManager.Shop_Request_BuyItem_CashReceipt");
					Global_TreatErrorMsg(ex, "PacketManager.Shop_Request_CanBuyLimitAge");
				});
	}

    /// <summary>
    /// Asks the server to check a purchase without making it, via verification_only = 1 and count
    /// 1. The callback runs only if the check passes.
    /// </summary>
    public void Shop_Request_CanBuyLimitAge(string ShopType, long uid, int count, string ProductID, Action _OnReply = null) {
        if (Connector.instance == null)
            return;

        JsonObject j;

        string key = ShopType + ".buy_item";
        j = new JsonObject() {
            {"store",
                new JsonObject() {
                    {key,
                        new JsonObject() {
                            {"uid", uid},
                            {"product_id", ProductID},
                            {"count", 1},
                            {"verification_only", 1},                                           
                        }
                    }
                }
            }
        };
        BlockScreen.Block("PacketManager.Shop_Request_CanBuyLimitAge");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
       .Subscribe(
		    data =>
		    {
                BlockScreen.UnBlock("PacketManager.Shop_Request_CanBuyLimitAge");
                if (_OnReply != null)
                    _OnReply();
                return;

            },
		    ex =>
		    {
                BlockScreen.UnBlock("PacketManager.Shop_Request_CanBuyLimitAge");
                Global_TreatErrorMsg(ex, "PacketManager.Shop_Request_CanBuyLimitAge");
            });
    }

    /// <summary>
    /// Offline, nothing is bought.
    /// </summary>
    public void Shop_Request_BuyItem(string ServerShopType, int AutoOpen, Msg_PopupOpen_ShopBuying _ShopBuyingInfo) {
        if (Connector.instance == null)
            return;

        JsonObject j;

        string key = ServerShopType + ".buy_item";
        // A productID of "none" sends the item's idx; otherwise product_id is sent. Both shapes
        // use count 1 and fetch finance, item_storage and crews.
        if (_ShopBuyingInfo.productID == "none") {
            j = new JsonObject() {
                {"store",
                    new JsonObject() {
                        {key,
                            new JsonObject() {
                                {"username", scene_mainlobby.Instance.server_account.username},
                                {"uid", _ShopBuyingInfo.uid},
                                {"idx", _ShopBuyingInfo.idx},
                                {"count", 1},                                           
                            }
                        }
                    }
                },
                {"finance",
                    new JsonObject() {
                        { "cmd", 2 }
                    }
                },
                {"item_storage",
                    new JsonObject() {
                        { "cmd", 2 }
                    }
                },
                {"crews",
                    new JsonObject() {
                        { "cmd", 2 }
                    }
                }
            };
        }
        else {
            j = new JsonObject() {
                {"store",
                    new JsonObject() {
                        {key,
                            new JsonObject() {
                                {"username", scene_mainlobby.Instance.server_account.username},
                                {"uid", _ShopBuyingInfo.uid},
                                {"product_id", _ShopBuyingInfo.productID},
                                {"count", 1},                                           
                            }
                        }
                    }
                },
                {"finance",
                    new JsonObject() {
                        { "cmd", 2 }
                    }
                },
                {"item_storage",
                    new JsonObject() {
                        { "cmd", 2 }
                    }
                },

                {"crews",
                    new JsonObject() {
                        { "cmd", 2 }
                    }
                }
            };
        }


        BlockScreen.Block("PacketManager.Shop_Request_BuyItem");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
       .Subscribe(
		    data =>
		    {
                databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();
                databox.Core.data["crews"].Value = data.resJson["crews"].ToString();

                JsonObject JsonObjStore = JsonObject.parse(data.resJson["store"].ToString());

                BlockScreen.UnBlock("PacketManager.Shop_Request_BuyItem");

                // The block is lifted before the after-purchase step; limited or first-double
                // items refresh the shop data first, as in the receipt purchase.
                if (_ShopBuyingInfo.isLimited == 1 || _ShopBuyingInfo.isFirstDouble == 1)
                    Shop_Request_ServerData(() => {
                        Shop_TreatAfterBuying(ServerShopType, AutoOpen, _ShopBuyingInfo.itemName, JsonObjStore);
                    });
                else
                    Shop_TreatAfterBuying(ServerShopType, AutoOpen, _ShopBuyingInfo.itemName, JsonObjStore);

            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Shop_Request_BuyItem");
            });
    }
    /// <summary>
    /// Decides what the player sees after a purchase, from the store section of the reply.
    /// </summary>
    private void Shop_TreatAfterBuying(string ShopType, int AutoOpen, string ItemName, JsonObject JsonObjStore) {

        // Json Str to Class type
        if (AutoOpen == 1) {
            string key = ShopType + ".opened_packages";
            // With AutoOpen 1, packages are read from the key "<ShopType>.opened_packages". If the
            // first item of the first package has type 3 or 6, Msg_PlayCrewGacha is published;
            // otherwise Msg_PopupOpen_OpenPackage is.
            List<Store.OpenedPackage> NewPack = JsonConvert.DeserializeObject<List<Store.OpenedPackage>>(JsonObjStore[key].ToString());


            // crew에 해당하는 상품이 구매가 되면 크루 획득연출을, 그 이하는 알림창을 띄운다
            if (NewPack[0].items[0].type == 3L || NewPack[0].items[0].type == 6L) {
                // 신규 전용 획득연출 Message Publish
                MessageBroker.Default.Publish(new Msg_PlayCrewGacha() {
                    listOpenedPackage = NewPack
                });
            }
            else {
                // 일반 패키지 획득연출 Publish
                MessageBroker.Default.Publish(new Msg_PopupOpen_OpenPackage() {
                    listOpenedPackage = NewPack
                });
            }
        }
        else {
            // Otherwise, bought_item is read under "<ShopType>.bought_item", and its idx and count
            // are kept for opening later.
            string key = ShopType + ".bought_item";
            JsonObject jsonObjStoreBoughtItem = JsonObject.parse(JsonObjStore[key].ToString());
            long Uid = jsonObjStoreBoughtItem.get<long>("uid");
            long Idx = jsonObjStoreBoughtItem.get<long>("idx");
            int Count = jsonObjStoreBoughtItem.get<int>("count");
            int State = jsonObjStoreBoughtItem.get<int>("state");

            PopupBase<PopupYesNo>.Instance.TITLE = Localization.Get("ui_1258");
            PopupBase<PopupYesNo>.Instance.TEXT = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1259", "ui_text", ItemName);
            // Choosing yes opens the bought package through Shop_Request_OpenPackage with that idx
            // and count.
            PopupBase<PopupYesNo>.Instance.OnYes = () => {
                scene_mainlobby.Instance.packetManager.Shop_Request_OpenPackage(Idx, Count);
            };
            PopupBase<PopupYesNo>.Instance.OnNo = () => {
            };
            string text = Localization.Get("ui_1260");
            // I'll buy the corresponding product now.
            string okYes = Localization.Get("ui_1039");
            //Yes
            PopupBase<PopupYesNo>.Instance.Open(okYes, text);
        }

    }

    // 1.상점 첫방문 혹은 2.시간,나이 필터변경 혹은 3. 구매하기 2초과 후
    //->결과에 따른  6개 상점 리프레시
    public void Shop_Request_ServerData(Action _OnReply = null) {
        // Offline, the shop page refreshes from stored data and the callback runs.
        if (Connector.instance == null) {

            // 로컬 상황이라면 scene mainlobby에서 코드 지우고 여기서 처리.
            Page_Shop_Manager th = scene_mainlobby.Instance.GetPageManager(PageName.Shop) as Page_Shop_Manager;
            th.RefreshServerData();

            if (_OnReply != null)
                _OnReply();
            return;
        }



        // Fetches six store sections with 1 in one Get request; the whole store string replaces
        // the stored one.
        JsonObject j = new JsonObject() {
            { "store",
                new JsonObject() {
                    { "crew_gacha", 1 },
                    { "material_package", 1 },
                    { "event_package", 1 },
                    { "currency", 1},
                    { "diamond", 1},
                    { "service", 1}
                }
            }
        };
        BlockScreen.Block("PacketManager.Shop_Request_ServerData");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
       .Subscribe(
		    data =>
		    {

                // The shop page reads the new store data through RefreshServerData before the
                // callback.
                databox.Core.data["store"].Value = data.resJson["store"].ToString();
                Page_Shop_Manager th = scene_mainlobby.Instance.GetPageManager(PageName.Shop) as Page_Shop_Manager;
                th.RefreshServerData();

                if(_OnReply != null)
                    _OnReply();
                BlockScreen.UnBlock("PacketManager.Shop_Request_ServerData");


            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Shop_Request_ServerData");
            });
    }
    //-------------------------------------------------------------
    // @@@ PacketManager Scenario Final_Category @@@
    //-------------------------------------------------------------

    // 노트 데이터 갱신	
    public void Note_Request_ServerData(Action _OnReply = null) {

        // Offline, notes are not refreshed and no callback runs.
        if (Connector.instance == null) {
            return;
        }
        JsonObject j = new JsonObject() {
            {
                "note", 1
            }
        };
        BlockScreen.Block("PacketManager.Note_Request_ServerData");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
       .Subscribe(
		    data =>
		    {

                // The note string is stored before both note refreshes, the scene's and the
                // EventManager's.
                databox.Core.data["note"].Value = data.resJson["note"].ToString();
                scene_mainlobby.Instance.RefreshServerData_Note();
                scene_mainlobby.Instance.EventManager.RefreshServerData_Note();

                if (_OnReply != null)
                    _OnReply();
                BlockScreen.UnBlock("PacketManager.Note_Request_ServerData");

            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Note_Request_ServerData");
            });
    }

    // 이벤트 데이터 갱신
    public void Event_Request_ServerData(Action _OnReply = null) {

        // Offline, events are not refreshed.
        if (Connector.instance == null) {
            return;
        }
        JsonObject j = new JsonObject() {
            {
                "event", 1
            }
        };
        BlockScreen.Block("PacketManager.Event_Request_ServerData");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
       .Subscribe(
		    data =>
		    {

                // on going event data
                databox.Core.data["event"].Value = data.resJson["event"].ToString();
				// EventManager is null-checked here, unlike in the daily refresh, so this can run
				// before the event manager exists.
				if (scene_mainlobby.Instance.EventManager != null)
				{
					scene_mainlobby.Instance.EventManager.RefreshServerData_Event();
				}

                if (_OnReply != null)
                    _OnReply();
                BlockScreen.UnBlock("PacketManager.Event_Request_ServerData");

            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Event_Request_ServerData");
            });
    }

    // 이벤트 > 미션 보상을 받는다.
    public void EventMission_Request_GetReward(long _MissionIdx, List<MainEventMission_Reward> ListReward) {

        // Offline, no reward is claimed.
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject() {
            {
                "mission",
                new JsonObject() {
                    {
                        "reward",
                        new JsonObject() {
                            {
                                "mission_idx", _MissionIdx
                            }
                        }
                    }
                }
            },
            {
                "finance",
                1
            },
            {
                "item_storage",
                1
            },
            {
                "crews",
                1
            }
        };
        BlockScreen.Block("PacketManager.EventMission_Request_GetReward");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
       .Subscribe(
		    data =>
		    {
                // Missions are stored and announced as EventMission before finance, item storage
                // and crews are stored.
                databox.Core.data["mission"].Value = data.resJson["mission"].ToString();
                scene_mainlobby.Instance.server_missions = JsonConvert.DeserializeObject<Mission>(databox.Core.data["mission"].ToString());
                MessageBroker.Default.Publish(new MsgServerDataChange() { key = EServerDataKey.mission, missionkey = EServerDataMissionKey.EventMission });
                databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
                databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();
                databox.Core.data["crews"].Value = data.resJson["crews"].ToString();

                // The caller's reward list is copied into Msg_MainEvent_Reward with type
                // "eventmission" for the reward display.
                MessageBroker.Default.Publish(new Msg_MainEvent_Reward() {
                    type = "eventmission",
                    listRewardMission = ListReward.ToList()
				});

                // Notes are fetched again after the claim, through a separate blocked request.
                Note_Request_ServerData();

                BlockScreen.UnBlock("PacketManager.EventMission_Request_GetReward");
            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.EventMission_Request_GetReward");
            });
    }

	/// <summary>
	/// Claims an event reward by type, with finance, item_storage and crews fetched using {"cmd":
	/// 2}.
	/// </summary>
	public void Event_Request_Reward(string EventType, int EventIdx, Action callBack = null)
	{

		if (Connector.instance == null) {
			return;
		}

		JsonObject j = null;

		// "attendance" sends {"attendance": 1}. "connection" also sends the event idx under the
		// dotted key connection.idx. "recommendation" returns with nothing sent.
		switch (EventType) {
			case "attendance":
				j = new JsonObject {
					{
						"event",
						new JsonObject {
							{ EventType, 1 }
						}
					},
					{
						"finance",
						new JsonObject {
							{ "cmd", 2 }
						}
					},
					{
						"item_storage",
						new JsonObject {
							{ "cmd", 2 }
						}
					},
					{
						"crews",
						new JsonObject {
							{ "cmd", 2 }
						}
					}
				};
				break;
			case "connection":
				j = new JsonObject {
					{
						"event",
						new JsonObject {
							{ EventType, 1 },
							{ EventType + ".idx", EventIdx }
						}
					},
					{
						"finance",
						new JsonObject {
							{ "cmd", 2 }
						}
					},
					{
						"item_storage",
						new JsonObject {
							{ "cmd", 2 }
						}
					},
					{
						"crews",
						new JsonObject {
							{ "cmd", 2 }
						}
					}
				};
				break;
			case "recommendation":
				return;
		}

		BlockScreen.Block("PacketManager.Event_Request_Reward");
		Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
			.Subscribe(
				data => {
					databox.Core.data["finance"].Value = data.resJson["finance"].ToString();
					databox.Core.data["item_storage"].Value = data.resJson["item_storage"].ToString();
					databox.Core.data["crews"].Value = data.resJson["crews"].ToString();

					JsonObject _GetServerData = JsonObject.parse(data.resJson["event"].ToString());
					// The reward list is read from the reply's event section under the same type
					// name.
					List<MainEvent_Reward> _ListRewardItemInfo = JsonConvert.DeserializeObject<List<MainEvent_Reward>>(_GetServerData[EventType].ToString());

					if (EventType == "attendance" || EventType == "connection") {
						// A reward message is published only for attendance or connection, and
						// only when the list has entries.
						if (_ListRewardItemInfo.Count > 0) {
							MessageBroker.Default.Publish(new Msg_MainEvent_Reward() {
								type = EventType,
								listReward = _ListRewardItemInfo.ToList()
							});
						}

					}

					if (callBack != null)
						callBack.Invoke();

					BlockScreen.UnBlock("PacketManager.Event_Request_Reward");
				},
				ex => {
					Global_TreatErrorMsg(ex, "PacketManager.Event_Request_Reward");
				});
	}

    /// <summary>
    /// Offline, the selection is not sent.
    /// </summary>
    public void Event_Recommendation_Select(int EventIdx, Action _OnReply = null) {
        if (Connector.instance == null) {
            return;
        }

        JsonObject j = new JsonObject() {
            {"event",
                new JsonObject() {
                    { "recommendation.idx", EventIdx }
                }
            }
        };
        BlockScreen.Block("PacketManager.Event_Recommendation_Select");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Update)
       .Subscribe(
		    data =>
		    {

                // The reply is ignored; the event section is fetched again, and the callback runs
                // after that refresh.
                Event_Request_ServerData(() => {
                    if (_OnReply != null)
                        _OnReply();
                }
                );

                BlockScreen.UnBlock("PacketManager.Event_Recommendation_Select");
            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Event_Recommendation_Select");
            });

    }

    // 함선리스트만..
    public void Ship_Request_Serverdata(bool _NeedAbilityUpdate, Action _OnReply) {
        // Offline, the ship list is not fetched and the callback does not run.
        if (Connector.instance == null) {
            return;
        }
        JsonObject j = new JsonObject() {
            {"ships",
                    1 
            }
        };
        BlockScreen.Block("PacketManager.Ship_Request_Serverdata");
        Connector.instance.queryGameData(j, Connector.QueryCmd.Get)
       .Subscribe(
		    data =>
		    {
                // _NeedAbilityUpdate is passed through to InitShip_AfterData as its second
                // argument; the block is lifted before the callback.
                scene_mainlobby.Instance.InitShip_AfterData(data.resJson["ships"].ToString(),_NeedAbilityUpdate);
                BlockScreen.UnBlock("PacketManager.Ship_Request_Serverdata");

                if (_OnReply != null) _OnReply();
                
            },
		    ex =>
		    {
                Global_TreatErrorMsg(ex, "PacketManager.Ship_Request_Serverdata");
            });

    }
}

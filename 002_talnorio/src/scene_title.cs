/*
 * Runs the title scene. It plays the intro animation, then waits for a screen tap and runs login.
 * A tap, throttled to once per 2 s, checks whether the device is registered. A registered device
 * logs in, and an unregistered one gets the terms popup, whose result comes back as MsgReqLogin.
 * After login a random title voice plays, an optional social sign-in check runs, socket event
 * handlers are registered, and the account data is fetched. The scene then loads the main lobby
 * and starts the tutorial if it is not finished. The collider on the touch screen blocks repeat
 * taps while a request is in flight.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using UniRx;

using Newtonsoft.Json;
using arpeggio.net;
using arpeggio.net.protocol;
using talnorio.Global;
using talnorio.Mainlobby;
using talnorio.Mainlobby.Chatting;

public class scene_title : MonoBehaviour {
	bool isLoadComplete;
	public UILabel Label_version;
	public UIButton Btn_LinkAccount;

	public BoxCollider TouchScreenCollider;

	List<string> listSound;	//플레이어 고양이 음성파일이름 모음
	public class MsgGotoMainlobby
	{
	}
	public class MsgClick {
	}
	public Transform Node_Title;

	bool isLoginOK;
	int linkAccountClickCnt;
	
	void Awake() {
		isLoadComplete = false;
		
		// ThrottleFirst drops extra taps for 2 s, so a double tap cannot start two registration
		// checks.
		MessageBroker.Default.Receive<MsgClick>().TakeUntilDestroy(this).ThrottleFirst (TimeSpan.FromSeconds(2)).Subscribe (_x => {
			CheckFirstLogin();
		});
		
		MessageBroker.Default.Receive<MsgGotoMainlobby>().TakeUntilDestroy(this).Subscribe (_x => {
			MainThreadDispatcher.StartCoroutine (CoOnLoginSuccess());
		});

		// Sent after the terms popup; false re-enables the touch screen so the player can tap
		// again.
		MessageBroker.Default.Receive<MsgReqLogin>().TakeUntilDestroy(this).Subscribe (_x => {
			if (_x.ReqLogin)
			{
				ReqLogin();
			}
			else
			{
				TouchScreenCollider.enabled = true;
			}
		});

		// Item data is initialised and then released, leaving the manager ready but empty when the
		// title starts.
		Singleton<ItemDataMgr>.Instance.Init ();
		Singleton<ItemDataMgr>.Instance.ReleaseAllData();
	}

	IEnumerator Start () {
		SetEnterVoiceData ();
		DisplayVersion ();

		yield return CoDisplayTitleScreen();

		// Start stays alive until login has fully succeeded.
		while(!isLoginOK){
			yield return null;
		}

		yield return null;
	}

	void SetEnterVoiceData(){
		List<SQLMultiString> dbList = new List<SQLMultiString> ();
		SQLMainLobbyQuery.GetSQLDataMulti("select title_sound1, title_sound2 from voice_info", ref dbList);

		listSound = new List<string> ();
		for (int i = 0; i < dbList.Count; ++i) {
			for (int j = 0; j < dbList [i].listReturn.Count; ++j) {
				if (dbList [i].listReturn [j] != "0") {
					listSound.Add (dbList [i].listReturn[j]);
				}
			}
		}
	}

	/// <summary>
	/// The version label is set only on these four platforms; any other platform leaves the label's
	/// existing text.
	/// </summary>
	void DisplayVersion() {
		switch( Application.platform ) {
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
		case RuntimePlatform.WebGLPlayer:
		case RuntimePlatform.WindowsEditor:
			Label_version.text = "ver." + talnorio.Global.scene_global.CurrentGitCommit;
			break;
		}
	}

	/// <summary>
	/// The title sprite starts transparent, then the intro clip plays for its full length; only
	/// after that are taps accepted.
	/// </summary>
	IEnumerator CoDisplayTitleScreen()
	{
        Node_Title.GetComponent<UISprite>().alpha = 0;
        yield return new WaitForEndOfFrame();    // wait fot load sprite

        Node_Title.gameObject.SetActive(true);
        Btn_LinkAccount.gameObject.SetActive(true);

        // 계정연동버튼 터치코드추가
        Btn_LinkAccount.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x => {
			// Each link-account click, at most one per 0.5 s, publishes a message that opens the
			// account-link popup.
			Popup_TitleAccountLink.Msg_Popup_TitleAccountLink msg = new Popup_TitleAccountLink.Msg_Popup_TitleAccountLink();
			msg.isOpen = true;
			MessageBroker.Default.Publish(msg);
		});
		
		var compAni = Node_Title.GetComponent<Animation>();
		compAni.Play( "Title_start_01" );
		var seconds = compAni["Title_start_01"].length;
		yield return new WaitForSeconds(seconds);
		
		compAni.Stop("Title_start_01");
		isLoadComplete = true;
				
		TouchScreenCollider.enabled = true;
	}
	
	/// <summary>
	/// Waits up to 10 s for the socket to open and then registers chat, join and broadcast
	/// handlers; the block screen covers this wait.
	/// </summary>
	IEnumerator CoSockEventRegist() {
		BlockScreen.Block( "CoSockEventRegist" , 30f );
		float timeStamp = Time.time;
		while(!Connector.instance.socket.IsOpen) {
			float taken = Time.time - timeStamp;
			if( taken > 10.0f )
				throw new Exception("Socket connect Time Out");
			
			yield return null;
		}
		
		Connector.instance.onChat (resJson => {
			MessageBroker.Default.Publish (new ChatListChannel.MsgChat ());
		});
		Connector.instance.onJoin (resJson => {
			MessageBroker.Default.Publish (new ChatChannelSelect.MsgOnJoin ()
                                           { resJson = resJson });
		});

		Connector.instance.onBroadcast (resJson => {
			
			// A broadcast becomes a toast only when it carries both keys; life_time is parsed as a
			// float duration in seconds.
			if( resJson.ContainsKey("message") && resJson.ContainsKey("life_time") ){
				talnorio.Global.UI.Msg_PopupOpen_MsgToast msg = new talnorio.Global.UI.Msg_PopupOpen_MsgToast ();
				msg.msg = resJson ["message"].ToString ();
				msg.duration = float.Parse (resJson ["life_time"].ToString ());
				MessageBroker.Default.Publish (msg);
			}
		});
		
		BlockScreen.UnBlock( "CoSockEventRegist" );
	}
	
	#region Input
	public void OnClickTouchScreen()
	{
		// Taps during the intro animation are ignored.
		if( isLoadComplete ) {
			MessageBroker.Default.Publish(new MsgClick());
		}
	}
	#endregion
	
	IEnumerator CoOnLoginSuccess()
	{
		BlockScreen.Block( "login" , 30f );
		isLoginOK = false; 
		float pro = 0;
		// A cosmetic delay: pro counts from 0 to 101 in 101 steps of at least 0.01 s, about one
		// second or more depending on frame rate.
		while(pro <= 100) {
			pro++;
			yield return new WaitForSeconds(0.01f);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// Handlers must be in place before the account query, so that server events after login
		// are not missed.
		yield return CoSockEventRegist();	// 접속 완료 이벤트 등록
		
		// On success the account JSON goes into the shared data box, the tutorial state is read
		// from the DB, the main lobby loads, and the tutorial starts if it is incomplete.
		Connector.instance.queryGameData("{ \"account\":{}}" , Connector.QueryCmd.Get)
			.Subscribe (_ret => {
				isLoginOK = true; 
				Singleton<IAPManager>.Instance.InitIAP();
				BlockScreen.UnBlock( "login" );

				talnorio.databox.Core.init();
				if (talnorio.databox.Core.data.ContainsKey ("account")) {
					talnorio.databox.Core.data ["account"].Value = _ret.resJson.get<JsonObject> ("account").ToString ();
				}

				// 튜토리얼 셋팅
				talnorio.Global.Tutorial.TutorialPlayer.Instance.ReadFromDB();
					
				GoToMainLobby ();
			if (Singleton<talnorio.Global.Tutorial.TutorialPlayer>.Instance.iscomplete == false ) {
						MessageBroker.Default.Publish(new talnorio.Global.Tutorial.TutorialPlayer.MsgPlay ());
					}

			}, _ex => {
					// Clears the login flag and the block, then rethrows the error as Error.
					isLoginOK = false;
					BlockScreen.UnBlock( "login" );
					Error ex = _ex as Error;
					throw ex;
			});
	}
	
	void GoToMainLobby()
	{
		// Loads the main lobby with its page fixed to Main before the fade, and sends the tutorial
		// keyword after the fade.
		Singleton<talnorio.Global.SceneManager>.Instance.LoadScene(talnorio.Global.SceneManager.eSCENENAMES.scene_mainlobby, true, true, new talnorio.Global.SceneManager.OnComplete () {
            onComplete_preFade = delegate {
				talnorio.Mainlobby.MsgMainLobbyPageFix s = new talnorio.Mainlobby.MsgMainLobbyPageFix();
				s.FixPage = talnorio.Mainlobby.PageName.Main;
				MessageBroker.Default.Publish(s);
			},
            onComplete_postFade = delegate {
                MessageBroker.Default.Publish(new talnorio.Global.Tutorial.TutorialPlayer.Msg() { keyword = "mainlobby_start_from_title" });
            }
		} 
		);
	}

	/// <summary>
	/// Asks the server whether this device ID is registered; the callback sends a registered device
	/// to login and an unregistered one to the terms popup.
	/// </summary>
	void CheckFirstLogin()
	{
		Connector.instance.isRegistered(
			LoginManager.DeviceUniqueIdentifier, null,
			(bool ok, JsonObject json)=>{

			if(ok)//IsRegistered
			{
				ReqLogin();
			}
			else//NotRegistered
			{
				TouchScreenCollider.enabled = false;
				MessageBroker.Default.Publish(new PopupAcceptTerms.MsgShowPopupAcceptTerms() { isShow = true });
			}
        });
	}
		
	/// <summary>
	/// Disables taps and blocks the screen until the login call completes or fails.
	/// </summary>
	void ReqLogin()
	{
		TouchScreenCollider.enabled = false;
		
		BlockScreen.Block( "login" , 30f );
		
		Connector.instance.login( Connector.AccountType.AT_ID_PWD, LoginManager.GetCurrentFlatformID(), LoginManager.DeviceUniqueIdentifier, LoginManager.GetNickName_ByLocal() )
			.Subscribe(login => {

			// Random.Range with ints excludes the upper bound, so the index is always within
			// listSound.
			int index = UnityEngine.Random.Range (0, listSound.Count);
			string soundFileName = listSound [index];

			MessageBroker.Default.Publish (new VoiceSoundManager.MsgVoiceSound () {
				fileName = soundFileName,
            });

			LoginManager.SocialId = login.social_id;

			// A null, empty or single-space social ID counts as having no social account, so login
			// skips the social sign-in check.
			if( string.IsNullOrEmpty(login.social_id) || login.social_id.Equals(" ") ) {
				MainThreadDispatcher.StartCoroutine( CoOnLoginSuccess() );
			}
			else
			{
				MainThreadDispatcher.StartCoroutine( LoginManager.co_social_signin_chk (()=> {
					MainThreadDispatcher.StartCoroutine( CoOnLoginSuccess() );
			} ));
		}
		}, ex => {
			TouchScreenCollider.enabled = true;
			BlockScreen.UnBlock( "login" );
			Error err = ex as Error;
			Code errCode = (Code)err.code;
			// Only INVALID_VERSION has handling: a popup whose OK quits the application.
			switch (errCode) {
			case Code.INVALID_VERSION: {
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_817",true);
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get("ui_1288", true);
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () => { Application.Quit(); };
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
                break;
				}
			}
		});
	}

	void Update()
	{
		if(Input.anyKeyDown) {
		}
	}

	public class MsgReqLogin
	{
		public bool ReqLogin;
	}
}

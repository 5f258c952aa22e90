/*
 * Runs the platform sign-in that precedes a server login and reports the outcome through static
 * flags. co_social_signin_chk resets the flags, starts SignInAuto and polls every 0.1 s while the
 * screen is blocked. SignInAuto authenticates the local user, asks the server whether that user is
 * registered, and may ask the player which identifier to use before calling LoginSocial, which
 * marks the process complete. All of this state is static, so only one sequence should run at a
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;

using UnityEngine;
using daybreak;
using arpeggio.net;
using arpeggio.net.protocol;
using UniRx;
using talnorio.Global.UI;

namespace talnorio.Global {
	public class LoginManager {
		/// <summary>
		/// Stored from the server login response; an empty or single-space value means no social
		/// login, as IsSocialLogin reports.
		/// </summary>
		static string socialId;

		//임시
		static Action<bool> onSucess_Title;
		static Action<arpeggio.net.protocol.Login> onSucess;
		static Action<Exception> onError;
		static Action<bool, JsonObject> onCheckSuccess;
		static Action onCancle;
		static Action onResolverSuccess;
		static Action onResolverError;
		static Action onResolverCancle;

        static string deviceUniqueIdentifier = string.Empty;

        /// <summary>
        /// Must run before each sign-in, because the static flags would otherwise keep the last
        /// attempt's result and end the polling loop at once.
        /// </summary>
        static void InitBool()
        {
            loginProcessComplete = false;
            loginSuccess = false;
            loginSuccessAndExcuteCallback = true;
            loginCancel = false;
        }

		public static string SocialId
		{
			get
			{
				return socialId;
			}
			set
			{
				socialId = value;
			}
		}

		public static bool IsSocialLogin()
		{
			if (string.IsNullOrEmpty(socialId) || socialId.Equals(" "))
			{
				return false;
			}

			return true;
		}

        #region LogIn Sequence

        static bool loginProcessComplete = false;           // 로그인 프로세스가 완료됐는지
        static bool loginSuccess = false;                   // 로그인에 성공했는지
        static bool loginSuccessAndExcuteCallback = true;   // 로그인 성공하고 콜백 실행할 것인지.
        static bool loginCancel = false;                    // 로그인 취소했는지

        /// <summary>
        /// 이건 타이틀 말고 다른 씬에서 로그인 할 때 사용하는 것. 타이틀에서는 타이틀 꺼 써라
        /// 왜냐하면 타이틀 필요한 거 처리하고 로비 넘어가면서 하는 로그인이 있는 반면 다른 씬에서의 로그인은
        /// 콜백 실행할 필요가 있음.
        /// </summary>
        public static IEnumerator co_social_signin_chk(Action OnSucess, bool isloginInTitle = false)
        {
            BlockScreen.Block("LoginManager.SocialSignIn", 60.0f); // 배리어 껐다가 실패했을 때 처리. 60초 딜레이

            InitBool();

            SignInAuto();

            // SignInAuto answers asynchronously, and this loop waits for it. Choosing No in the
            // identifier popup sets only loginCancel, so that path leaves through the cancel check
            // below.
            while (!loginProcessComplete)
            {
                yield return new WaitForSeconds(.1f);

                // 취소됐으면
                if (loginCancel)
                {
                    BlockScreen.UnBlock("LoginManager.SocialSignIn");
                    MessageBroker.Default.Publish(new scene_title.MsgReqLogin { ReqLogin = false });
                    yield break;
                }
            }

            // Reached on both success and failure; after a failure loginSuccess is still false and
            // no callback runs.
            BlockScreen.UnBlock("LoginManager.SocialSignIn");

            #region Callback
            // In title logins with a successful login, OnSucess runs once from the first branch
            // regardless of the callback flag.
            if (loginSuccess && isloginInTitle)
            {
                if (OnSucess != null)
                    OnSucess();
            }
            else if (loginSuccess && loginSuccessAndExcuteCallback)
            {
                if (OnSucess != null)
                    OnSucess();
            }
            #endregion

            yield return null;
        }

        #endregion

        /// <summary>
        /// Login To deviceId
        /// </summary>
        public static string DeviceUniqueIdentifier
        {
            get
            {
                // The first read generates a GUID and saves it, so later reads, even after a
                // restart, return that value until the setter replaces it.
                if (!PlayerPrefs.HasKey("DeviceUniqueIdentifier"))
                {
                    string generatedID = System.Guid.NewGuid().ToString();
                    PlayerPrefs.SetString("DeviceUniqueIdentifier", generatedID);
                    PlayerPrefs.Save();
                }
                deviceUniqueIdentifier = PlayerPrefs.GetString("DeviceUniqueIdentifier");
                return deviceUniqueIdentifier;
            }
            set
            {
                deviceUniqueIdentifier = value;
                PlayerPrefs.SetString("DeviceUniqueIdentifier", deviceUniqueIdentifier);
                PlayerPrefs.Save();
            }
        }

        // 게임 시작할 때 자동 로그인
        public static void SignInAuto()
        {
            // Every branch ends in LoginSocial, in loginProcessComplete being set, or in a popup
            // whose No sets loginCancel.
            Social.localUser.Authenticate((bool success) =>
{
    if (success)
    {
        Connector.instance.isRegistered(null, Social.localUser.id,
            (bool ok, JsonObject json) =>
            {
                if (ok)
                {
                    string username = string.Empty;

                    // Without a username key, username stays empty, so unless the stored
                    // identifier is also empty the popup branch is taken.
                    if (json.ContainsKey("username"))
                    {
                        username = json["username"].ToString();
                    }

                    if (username == DeviceUniqueIdentifier)
                    {
                    LoginSocial();
                }
                else
                {
                        BlockScreen.UnBlock("LoginManager.SocialSignIn");
                        BlockScreen.UnBlock("login");

                        PopupYesNo.Instance.TITLE = Localization.Get("ui_935");
                        PopupYesNo.Instance.TEXT = Localization.Get("ui_936");

                        PopupYesNo.Instance.OnYes = () =>
                        {
                            {
                                if (json.ContainsKey("username"))
                                {
                                    // Yes adopts the server's username as the device identifier
                                    // and saves it through the setter before logging in with it.
                                    DeviceUniqueIdentifier = json["username"].ToString();
                                }

                                LoginSocial();
                            }

                        };
                        PopupYesNo.Instance.OnNo = () =>
                        {
                            loginCancel = true;
                        };

                        PopupYesNo.Instance.Open();
                    }
                    // Keeps control from reaching the LoginSocial call below, which would log in
                    // twice or before the player answered.
                    return;
                }
                else
                {
                    // Not registered: the login still goes ahead, but co_social_signin_chk will
                    // skip its callback outside the title.
                    loginSuccessAndExcuteCallback = false;
                }

                LoginSocial();
            });
    }
    else
    {
        // Setting completion lets the polling coroutine exit; loginSuccess stays false, so no
        // success callback runs.
        loginProcessComplete = true;

        BlockScreen.UnBlock("LoginManager.SocialSignIn");
        BlockScreen.UnBlock("login");
        MessageBroker.Default.Publish(new scene_title.MsgReqLogin { ReqLogin = false });

        PopupOk.Instance.TITLE = Localization.Get("ui_958");
        PopupOk.Instance.TEXT = Localization.Get("ui_959");

        PopupOk.Instance.OnOk = () =>
        {
        };

        PopupOk.Instance.Open();
    }

    return;
});
        }

        /// <summary>
        /// Login To Server
        /// </summary>
        static void LoginSocial()
        {
            // 로그인 씬에서 이 함수 호출 시 서버와의 커넥팅 블락걸려있음을 가정하고 있다
            BlockScreen.Block("LoginManager.LoginSocial", 30.0f );

            // The first value is overwritten, so every login is sent with AT_GOOGLE_PLUS.
            Connector.AccountType accountType = Connector.AccountType.AT_ID_PWD;
            accountType = Connector.AccountType.AT_GOOGLE_PLUS;

            // The arguments are the platform number, the saved device identifier, the localized
            // default nickname and the platform user id.
            Connector.instance.login(accountType, GetCurrentFlatformID()
                , DeviceUniqueIdentifier
                , GetNickName_ByLocal(), Social.localUser.id)
            .Subscribe(login =>
            {
                loginProcessComplete = true;
                loginSuccess = true;

                SocialId = login.social_id;

                BlockScreen.UnBlock("LoginManager.LoginSocial");

                // Action은 타이틀 씬 끝나고 로비씬 넘어가면서 실행하지만 다른 씬에서의 로그인일 때도 쓰므로 이 곳에서 실행하지 않는다.
            }
            , _ex =>
            {
                loginProcessComplete = true;

                Error error = _ex as Error;
                 // 로그인 에러 에러 에러
                BlockScreen.UnBlock("LoginManager.LoginSocial");

                // Only a version mismatch is handled, with a popup that quits the application on
                // OK; other codes just end the attempt.
                switch (error.code)
                {
                    // 버전체크 미스
                    case (int)Code.INVALID_VERSION:
                    {
                        PopupOk.Instance.TITLE = Localization.Get("ui_817");
                        PopupOk.Instance.TEXT = Localization.Get("ui_1288");

                        PopupOk.Instance.OnOk = () =>
                        {
                            Application.Quit();
                        };

                        PopupOk.Instance.Open();
                        break;
                    }
                }

                return;
            });
        }

		/// <summary>
		/// Maps the runtime platform to the number sent at login; both editors give 4, and any
		/// unlisted platform gives 0, the same as Android.
		/// </summary>
		public static int GetCurrentFlatformID() {
			int platForm = 0;
			switch (Application.platform) {
			case RuntimePlatform.Android:
			platForm = 0;
			break;
			case RuntimePlatform.IPhonePlayer:
			platForm = 1;
			break;
			case RuntimePlatform.WebGLPlayer:
			platForm = 2;
			break;
			case RuntimePlatform.WindowsPlayer:
			platForm = 3;
			break;
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXEditor:
			platForm = 4;
			break;
			}
			return platForm;
		}

		public static string GetNickName_ByLocal()
		{
			string nickName;
			// Picks, from the column named after the current language, the ui_text row whose code
			// matches value2 of the common_info row titled first_nickname.
			string sqlTextQuery = "select " + QuoteIdentifier(Localization.language) + " from ui_text " +
			                      "inner join common_info " +
			                      "on ui_text.code = common_info.value2 " +
			                      "where common_info.title = 'first_nickname'";
			nickName = SQLMainLobbyQuery.GetSQLData_One_ToString(sqlTextQuery);
			return nickName;
		}

		/// <summary>
		/// Wraps the name in double quotes and doubles any quote inside it; null gives an empty
		/// quoted name.
		/// </summary>
		static string QuoteIdentifier(string name)
		{
			return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
		}
	}
}

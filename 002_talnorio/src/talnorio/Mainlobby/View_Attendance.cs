/*
 * Shows the attendance event view, with a day counter, a month-based title, day markers and a
 * background image downloaded from a URL. Awake collects prefixed children into lists and then
 * subscribes to three broker messages. View-open requests toggle and refresh the view, Msg_DownURL
 * of type attendance starts the background download, and Msg_MainEvent_Reward of type attendance
 * asks for the attendance popup to open. The shown data comes from the main lobby scene's server
 * event and from a database query for the event start.
 */
namespace talnorio.Mainlobby {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using talnorio.Global;
	using talnorio.Global.Util;
	using Unity.Linq;
	using UniRx;
	using UniRx.Triggers;

	using Priority = global::Tooltip_Priority;
	using Sub = global::Tooltip_SubText;
	using sub = global::Tooltip_SubTextString;

	/// <summary>
	/// Published with a content type and an image URL; this view acts only on type "attendance".
	/// </summary>
	public class Msg_DownURL {
		public string type;
		public string url;
	}
	public partial class View_Attendance : MonoBehaviour {
	
		private enum eUILabel {
			label_p_title,
			label_p_attendance_day
		}
		private enum eUIObj {
			obj_p_view,
		}
		private enum eUITexture {
			tex_p_bg,
		}
		#region 枚举
		
		/// <summary>
		/// This is the order of the day markers. listDay is filled in traversal order, so day_p_1
		/// must come first.
		/// </summary>
		private enum eAttendanceDay {
			day_p_1,
			day_p_2,
			day_p_3,
			day_p_4,
			day_p_5,
			day_p_6,
			day_p_7,
			day_p_8,
			day_p_9,
			day_p_10,
			day_p_11,
			day_p_12,
			day_p_13,
			day_p_14,
			day_p_15,
			day_p_16,
			day_p_17,
			day_p_18,
			day_p_19,
			day_p_20,
			day_p_21
		}
		

		#endregion 枚举

		List<UIButton>			listBtn = new List<UIButton>();
		List<UILabel>			listLabel = new List<UILabel>();
		List<GameObject>		listObj = new List<GameObject>();
		List<UITexture>			listTexture = new List<UITexture>();
		List<UISprite>			listSprite = new List<UISprite>();
		List<UIProgressBar>		listProgressBar = new List<UIProgressBar>();
		List<GameObject>		listDay = new List<GameObject>();
		void Awake() {
			this.InitUIObj();
			this.TreatBtnClick();

			MessageBroker.Default.Receive<Msg_ViewOpen_MainEvent>().TakeUntilDestroy(this).Subscribe((Msg_ViewOpen_MainEvent _x) => {
				// Any other species hides the view. For Attendance, a missing event manager,
				// server event or server note returns before SetActive, so the view keeps its
				// current state.
				bool show = _x.viewSpecies == Main_View_Species.Attendance;
				
				#region
				// Do not display when event data is not exist.
				if(show) {
					if(scene_mainlobby.Instance.EventManager == null 
						|| scene_mainlobby.Instance.EventManager.ServerEvent == null
						|| scene_mainlobby.Instance.server_note == null) {
						return;
					}
				}
				#endregion
				
				if(show) {
					ShowAttendanceInfo();
				}
				
				this.listObj[(int)eUIObj.obj_p_view].SetActive(show);
			});
			
			MessageBroker.Default.Receive<Msg_DownURL>().TakeUntilDestroy(this).Where(_x => _x.type == "attendance").Subscribe((Msg_DownURL _x) => {
				DownAttendanceBG(_x.url);
			});
			// Popup_Main_Event_Reward receives the same message and fills its slots, while this
			// handler only publishes the open request.
			MessageBroker.Default.Receive<Msg_MainEvent_Reward>().TakeUntilDestroy(this).Where(_x => _x.type == "attendance").Subscribe((Msg_MainEvent_Reward _x) => {
				MessageBroker.Default.Publish(new Msg_PopupOpen_MainEvent() {viewSpecies = Main_View_Species.Attendance, show = true});
			});

		}

		void ShowAttendanceInfo() {

			this.listLabel[(int)eUILabel.label_p_attendance_day].text = scene_mainlobby.Instance.EventManager.ServerEvent.attendance.total.ToString();

			// GetMontyFromPeriod takes the second token of event_start.
			string str_period = SQLMainLobbyQuery.GetSQLData_One_ToString("select event_start from attendance_reward_info limit 1");
			string monty = GetMontyFromPeriod(str_period);

			this.listLabel[(int)eUILabel.label_p_title].text = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_801", "ui_text", new string[] { monty });

			// Hiding every marker first stops a lower total after a refresh from leaving extra
			// days lit.
			for(int loop = 0; loop < listDay.Count; loop++) {
				listDay[loop].SetActive(false);
			}
			// The first total markers are shown, capped at the marker count: total 5 lights
			// day_p_1 to day_p_5, and total 30 with 21 markers lights all 21.
			for(int loop = 0; loop < scene_mainlobby.Instance.EventManager.ServerEvent.attendance.total; loop++) {
				if(listDay.Count <= loop) {
					break;
				}

				listDay[loop].SetActive(true);
			}
		}

		/// <summary>
		/// The value is split on dashes and spaces and element 1 is returned, so a value shaped
		/// YYYY-MM-DD hh:mm gives MM. The split must yield at least two parts.
		/// </summary>
		string GetMontyFromPeriod(string _SQLPeriod) {
			List<string> listPeriod = new List<string>();
			string[] uks = { "-", " " };
			Singleton<MainLobbyUtilManager>.Instance.GetStringListBySplitArray(_SQLPeriod, uks, ref listPeriod);

			return listPeriod[1];
		}

		/// <summary>
		/// Prefixes are sorted as in the reward popup, and day_p_ children are also collected as
		/// GameObjects into listDay.
		/// </summary>
		private void InitUIObj() {
			IEnumerable<GameObject> listDescendants = this.gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") ||
				                                          x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_") || x.name.StartsWith("day_p_"));

			this.listBtn.Clear();
			this.listLabel.Clear();
			this.listObj.Clear();
			this.listSprite.Clear();
			this.listProgressBar.Clear();
			this.listTexture.Clear();
			foreach(GameObject obj in listDescendants) {
				if(obj.name.StartsWith("btn_p_")) {
					//validation
					if(obj.name != ((eUIBtn)listBtn.Count).ToString()) {
						//목록에 등록된 순서로 UIButton이 있어야 한다. null값도 가능.
					}

					UIButton uiButton = obj.GetComponent<UIButton>();
					listBtn.Add(uiButton);
				}
				else if(obj.name.StartsWith("label_p_")) {
					//validation
					if(obj.name != ((eUILabel)listLabel.Count).ToString()) {
					}

					UILabel uiLabel = obj.GetComponent<UILabel>();
					listLabel.Add(uiLabel);
				}
				else if(obj.name.StartsWith("obj_p_")) {
					//validation
					if(obj.name != ((eUIObj)listObj.Count).ToString()) {
					}
					listObj.Add(obj);
				}
				else if(obj.name.StartsWith("day_p_")) {
					//validation
					if(obj.name != ((eAttendanceDay)listDay.Count).ToString()) {
					}
					listDay.Add(obj);
				}
				else if(obj.name.StartsWith("spr_p_")) {
					//validation
					if(obj.name != ((eUISprite)listSprite.Count).ToString()) {
					}
					UISprite uiSprite = obj.GetComponent<UISprite>();
					listSprite.Add(uiSprite);
				}
				else if(obj.name.StartsWith("tex_p")) {
					//validation
					if(obj.name != ((eUITexture)listTexture.Count).ToString()) {
					}
					UITexture uiTexture = obj.GetComponent<UITexture>();
					listTexture.Add(uiTexture);
				}
				else if(obj.name.StartsWith("pgs_p_")) {
					//validation
					if(obj.name != ((eUIProgress)listProgressBar.Count).ToString()) {
					}
					UIProgressBar uiProgressBar = obj.GetComponent<UIProgressBar>();
					listProgressBar.Add(uiProgressBar);
				}
			}
		}

		private void TreatBtnClick() {
		}

		private void DownAttendanceBG(string URL) {
			// The callback assigns the texture only when both the UITexture and the downloaded
			// texture are non-null.
			Singleton<DownLoadImageManager>.Instance.SetDownLoadImage(DownLoadImageManager.DownLoadContentsType.MainEvent_Attendance, URL, (Texture2D _texture) => {
				if( this.listTexture[(int)eUITexture.tex_p_bg] != null && _texture != null ){
					this.listTexture[(int)eUITexture.tex_p_bg].mainTexture = _texture;
				}
			});
		}
	}
}

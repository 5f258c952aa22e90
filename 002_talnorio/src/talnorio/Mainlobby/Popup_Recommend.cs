/*
 * Shows one recommended reward when a MsgPopupOpen_Recommend arrives and, on OK, publishes the
 * choice back through the MessageBroker. Awake loads the character textures into serialized
 * UITexture slots and wires the subscription and the three buttons. On open, the zero-based index
 * becomes a one-based row id, the matching character texture is shown, and the title, reward icon,
 * frame, count and talk text are read from database queries. Cancel and close only hide the view.
 */
namespace talnorio.Mainlobby {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using talnorio.Global;
	using talnorio.Global.Util;
	using Unity.Linq;

	using Priority = global::Tooltip_Priority;
	using Sub = global::Tooltip_SubText;
	using UniRx;
	using UniRx.Triggers;
	using sub = global::Tooltip_SubTextString;
	

	/// <summary>
	/// Carries the zero-based index and the page state that OK echoes back in
	/// Msg_ApplyRecommendSelect.
	/// </summary>
	public class MsgPopupOpen_Recommend {
		public PageState openFromPageState;
		public int recommendIdx;
	}
	
	public class Popup_Recommend : MonoBehaviour {
		#region UI Sturct
		
		[SerializeField]
		private GameObject objView;
		[SerializeField]
		private UILabel labTitle;
		[SerializeField]
		private UISprite sprItemIcon;
		[SerializeField]
		private UISprite sprItemBackground;
		[SerializeField]
		private UILabel labItemCount;
		[SerializeField]
		private UILabel labTalkScript;
		[SerializeField]
		private UIButton btnCancel;
		[SerializeField]
		private UIButton btnOk;
		[SerializeField]
		private UIButton btnClose;
		
		/// <summary>
		/// LoadMentalModelTexture indexes this list in step with LIST_IMAGE_PATH. Each object's
		/// name must end with a digit for ShowMentalModelTexture to toggle it.
		/// </summary>
		[SerializeField] 
		private List<UITexture> listTextureMental = new List<UITexture>();
		
		#endregion

		private int recommendIdx;
		private int recommendIdxForSql;
		public PageState CurPageState;

		private readonly List<string> LIST_IMAGE_PATH = new List<string>()
		{
			"Graphics/ui/images/Char/Tex_Wholebody_MMchar_iona_Default", 
			"Graphics/ui/images/Char/Tex_Wholebody_MMchar_takao_Default",
			"Graphics/ui/images/Char/Tex_Wholebody_MMchar_haruna_Default",
			"Graphics/ui/images/Dialog/scenario_Yotarou_00",
			"Graphics/ui/images/Char/Tex_Wholebody_MMchar_kongou_Default"	
			};		
		private List<Texture> listTextureMentalImage = new List<Texture>();
		/// <summary>
		/// Slot number loop receives the texture at path number loop, and a path whose load yields
		/// null is skipped. The list is indexed without a bounds check, so it needs an entry for
		/// each path that loads.
		/// </summary>
		private void LoadMentalModelTexture()
		{
			for(int loop = 0; loop <LIST_IMAGE_PATH.Count; ++loop)
			{
				//load texture
				string textureName = LIST_IMAGE_PATH[loop];
				if(string.IsNullOrEmpty(textureName)) continue;
				var trgtTexture = Singleton<ResMgr>.Instance.Refrence(textureName, typeof(Texture)) as Texture;
				if(trgtTexture == null) continue;
				
				//insert ui texture
				listTextureMentalImage.Add(trgtTexture);
				
				//apply UI
				var UITex = listTextureMental[loop];
				if(UITex == null) continue;
				UITex.mainTexture = trgtTexture;
			}
			
		}
		
		#region Init
	
		private void Awake() {

			LoadMentalModelTexture();
			
			MessageBroker.Default.Receive<MsgPopupOpen_Recommend>().TakeUntilDestroy(this).Subscribe((MsgPopupOpen_Recommend _x) => {
				CurPageState = _x.openFromPageState;
				recommendIdx = _x.recommendIdx;
				
				SetPopupInfo();
			});
			
			btnCancel.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(x => {
				ClosePopup();
			});
			btnOk.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(x => {
				SendToServerRecommendIdx();
				ClosePopup();
			});
			btnClose.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(x => {
				ClosePopup();
			});
		}
		

		#endregion
		private void ShowMentalModelTexture()
		{
			for(int loop = 0; loop < listTextureMental.Count; ++loop)
			{
				var UITex = listTextureMental[loop];
				if(UITex == null) continue;
				
				// Only the final character is read, so a name ending "_3" gives 3 and one ending
				// "10" gives 0. Names that don't end in a digit keep their current state.
				var splitName = UITex.gameObject.name.Substring(UITex.gameObject.name.Length-1, 1);
				int stat = 0;
				if(int.TryParse(splitName, out stat))
				{
					// With recommendIdx 2 the row id is 3, so only the texture whose name ends in
					// 3 stays active.
					UITex.gameObject.SetActive(recommendIdxForSql == stat);
				}
			}
		}
		
		private void SetPopupInfo() {
			objView.SetActive(true);
			
			//sql idx is one based, recommend idx is zero based
			recommendIdxForSql = recommendIdx + 1;
			
			// The view is already active at this point, so a negative recommendIdx shows the popup
			// with whatever it held before.
			if(recommendIdxForSql <= 0) return;
			ShowMentalModelTexture();
			
			//Title
			string titleTextCode = SQLMainLobbyQuery.GetSQLData_One_ToString("select recommend_popup_text from recommend_reward_info where idx = '" + recommendIdxForSql + "'");
			// The text code from the row is looked up in the column named by the current language.
			// EscapeSqlText doubles single quotes so that the code stays inside the literal.
			string title = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from event_text where code = '" + EscapeSqlText(titleTextCode) + "'");
			labTitle.text = title;
			
			//Item
			int itemType = SQLMainLobbyQuery.GetSQLData_One_ToInt("select recommend_reward_type from recommend_reward_info where idx = '" + recommendIdxForSql + "'");
			int itemIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select recommend_reward_idx from recommend_reward_info where idx = '" + recommendIdxForSql + "'");
			int itemValue = SQLMainLobbyQuery.GetSQLData_One_ToInt("select recommend_reward_count from recommend_reward_info where idx = '" + recommendIdxForSql + "'");
			
			sprItemIcon.spriteName = GetSpriteName_fromSql(itemType, itemIdx);
			sprItemBackground.spriteName = GetBackName_fromSql(itemType, itemIdx);
			labItemCount.text = itemValue.ToString();
			
			//Talk Script
			string scriptTextCode = SQLMainLobbyQuery.GetSQLData_One_ToString("select recommend_text from recommend_reward_info where idx = '" + recommendIdxForSql + "'");
			string scriptString = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from event_text where code = '" + EscapeSqlText(scriptTextCode) + "'");
			labTalkScript.text = scriptString;
		}
		
		private static string EscapeSqlText(string _text) {
			return _text == null ? null : _text.Replace("'", "''");
		}
		
		private string GetSpriteName_fromSql(int _type, int _idx) {
			string spriteName = string.Empty;
			// The reward type names the table whose img column, for the reward idx, holds the
			// sprite name.
			string tableName = SQLMainLobbyQuery.GetSQLData_One_ToString("select table_name from reward_info where idx = '"+_type+"'");
			spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from "+ tableName +" where idx = '"+_idx+"'");
			
			return spriteName;
		}
		/// <summary>
		/// Items use their own grade's frame, currency uses the grade 5 frame, and any other title
		/// returns an empty name.
		/// </summary>
		private string GetBackName_fromSql(int _type, int _idx) {
			string spriteName = string.Empty;
			string typeNameString = SQLMainLobbyQuery.GetSQLData_One_ToString("select title from reward_info where idx = '"+_type+"'");
			if(typeNameString.Equals("item")) {
				int gradeNum = SQLMainLobbyQuery.GetSQLData_One_ToInt("select grade from item_info where idx ='"+_idx+"'");
				spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select grade_iconFrame from item_grade_info where grade_num = '"+gradeNum+"'");
			} else if (typeNameString.Equals("currency")) {// currency => can not read grade info...
				spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select grade_iconFrame from item_grade_info where grade_num = '5'");
			}
			return spriteName;
		}
		
		private void SendToServerRecommendIdx() {
			// This sends the zero-based recommendIdx, not the row id, and it runs before
			// ClosePopup.
			MessageBroker.Default.Publish(new View_Recommend.Msg_ApplyRecommendSelect() {
				CurPageState = CurPageState,
				selectIdx = recommendIdx
			});
		}
		private void ClosePopup() {
			objView.SetActive(false);
		}
	}

}

/*
 * Shows a popup with up to three reward slots when a Msg_MainEvent_Reward arrives on the global
 * MessageBroker. Awake first collects the prefixed child widgets into typed lists, then wires the
 * two buttons, then subscribes. The message's type chooses the title and description text and
 * which of the two fill methods runs, and the view object is switched on afterwards. Both fill
 * methods hide all three slot backgrounds, fill slot N from reward N and reposition the grid.
 * Every widget lookup indexes a list by an enum's ordinal, so each list must be filled in that
 * enum's order.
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

	public partial class Popup_Main_Event_Reward : MonoBehaviour {
		/// <summary>
		/// The ordinals of these enums are indices into the lists that InitUIObj fills, so each
		/// enum's declaration order must match the order in which Descendants() yields the matching
		/// children.
		/// </summary>
		private enum eUIBtn {
			btn_p_ok,
			btn_p_cancel,
		}
		private enum eUILabel {
			label_p_itemcount1,
			label_p_itemcount2,
			label_p_itemcount3,
			label_p_itemdesc,
			label_p_title,
		}
		private enum eUIObj {
			obj_p_view,
		}
		/// <summary>
		/// Backgrounds and icons interleave, so each slot's icon sprite must come right after its
		/// background: index 0 is the slot 1 background, 1 is its icon, 2 is the slot 2 background,
		/// and so on.
		/// </summary>
		private enum eUISprite {
			spr_p_itembg1,
			spr_p_item1,
			spr_p_itembg2,
			spr_p_item2,
			spr_p_itembg3,
			spr_p_item3,
		}
		public enum eUITexture {
			tex_p_item1,
			tex_p_item2,
			tex_p_item3,
		}
		/// <summary>
		/// This grid holds the slot backgrounds. Reposition is called after each fill so the layout
		/// follows the new active states.
		/// </summary>
		[SerializeField]
		UIGrid	gridItem;

		/// <summary>
		/// InitUIObj fills these lists. An entry can be null when a matched child lacks the
		/// component, because GetComponent results are added without a check.
		/// </summary>
		List<UIButton>			listBtn = new List<UIButton>();
		List<UILabel>			listLabel = new List<UILabel>();
		List<GameObject>		listObj = new List<GameObject>();
		List<UITexture>			listTexture = new List<UITexture>();
		List<UISprite>			listSprite = new List<UISprite>();
		List<UIProgressBar>		listProgressBar = new List<UIProgressBar>();

		private void Awake(){
			// InitUIObj must run before TreatBtnClick, which indexes listBtn and would fail on an
			// empty list.
			this.InitUIObj();
			this.TreatBtnClick();
			// TakeUntilDestroy ends the subscription when this component is destroyed. A type
			// other than the three handled strings matches no case, so the labels and slots keep
			// their previous contents while the view is still shown.
			MessageBroker.Default.Receive<Msg_MainEvent_Reward>().TakeUntilDestroy(this).Subscribe((Msg_MainEvent_Reward _x) => {
				switch( _x.type ){
				case("attendance"):
					this.listLabel[(int)eUILabel.label_p_title].text = Localization.Get("ui_791");
					this.listLabel[(int)eUILabel.label_p_itemdesc].text = Localization.Get("ui_800");
					this.ShowItemList(_x.listReward);
					break;
				case("connection"):
					this.listLabel[(int)eUILabel.label_p_title].text = Localization.Get("ui_791");
					this.listLabel[(int)eUILabel.label_p_itemdesc].text = Localization.Get("ui_792");
					this.ShowItemList(_x.listReward);
					break;
				case("eventmission"):
					this.listLabel[(int)eUILabel.label_p_title].text = Localization.Get("ui_791");
					this.listLabel[(int)eUILabel.label_p_itemdesc].text = Localization.Get("ui_1268");
					// Mission rewards carry their own image names, so this path skips the database
					// lookup that ShowItemList performs.
					this.ShowMissionItemList(_x.listRewardMission);
					break;
				}
				// This runs after the fill for every message, including types that match no case.
				this.listObj[(int)eUIObj.obj_p_view].SetActive(true);
			});

		}

		/// <summary>
		/// Reward index 0 to 2 maps to slots 1 to 3, and entries from index 3 on match no case and
		/// are not drawn. A zero count leaves its slot hidden without shifting later rewards:
		/// counts 5, 0, 2 show slots 1 and 3 only.
		/// </summary>
		private void ShowMissionItemList( List<MainEventMission_Reward> listReward ){
			if( listReward.Count > 3 ){
				//unexpected
			}

			// Hiding every slot first stops slots from an earlier, longer list from staying
			// visible.
			this.listSprite[(int)eUISprite.spr_p_itembg1].gameObject.SetActive(false);
			this.listSprite[(int)eUISprite.spr_p_itembg2].gameObject.SetActive(false);
			this.listSprite[(int)eUISprite.spr_p_itembg3].gameObject.SetActive(false);

			for( int loop = 0; loop < listReward.Count; loop++ ){
				if( listReward[loop].count == 0 ) continue;
				switch( loop ){
				case(0):
					this.listSprite[(int)eUISprite.spr_p_itembg1].gameObject.SetActive(true);
					this.listLabel[(int)eUILabel.label_p_itemcount1].text = listReward[loop].count.ToString();
					this.listSprite[(int)eUISprite.spr_p_itembg1].spriteName = listReward[loop].imgBGName;
					// Exactly "sprite" uses the atlas sprite named imgName. Any other imgType
					// loads imgName as a Texture through ResMgr and shows the UITexture instead,
					// and the other widget is switched off so only one icon draws.
					if( listReward[loop].imgType == "sprite" ){
						this.listSprite[(int)eUISprite.spr_p_item1].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item1].gameObject.SetActive(false);
						this.listSprite[(int)eUISprite.spr_p_item1].spriteName = listReward[loop].imgName;
					}
					else{
						this.listSprite[(int)eUISprite.spr_p_item1].gameObject.SetActive(false);
						this.listTexture[(int)eUITexture.tex_p_item1].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item1].mainTexture = Singleton<ResMgr>.Instance.Refrence(listReward[loop].imgName, typeof(Texture) ) as Texture;
					}
					break;
				case(1):
					this.listSprite[(int)eUISprite.spr_p_itembg2].gameObject.SetActive(true);
					this.listLabel[(int)eUILabel.label_p_itemcount2].text = listReward[loop].count.ToString();
					this.listSprite[(int)eUISprite.spr_p_itembg2].spriteName = listReward[loop].imgBGName;
					if( listReward[loop].imgType == "sprite" ){
						this.listSprite[(int)eUISprite.spr_p_item2].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item2].gameObject.SetActive(false);
						this.listSprite[(int)eUISprite.spr_p_item2].spriteName = listReward[loop].imgName;
					}
					else{
						this.listSprite[(int)eUISprite.spr_p_item2].gameObject.SetActive(false);
						this.listTexture[(int)eUITexture.tex_p_item2].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item2].mainTexture = Singleton<ResMgr>.Instance.Refrence(listReward[loop].imgName, typeof(Texture) ) as Texture;
					}
					break;
				case(2):
					this.listSprite[(int)eUISprite.spr_p_itembg3].gameObject.SetActive(true);
					this.listLabel[(int)eUILabel.label_p_itemcount3].text = listReward[loop].count.ToString();
					this.listSprite[(int)eUISprite.spr_p_itembg3].spriteName = listReward[loop].imgBGName;
					if( listReward[loop].imgType == "sprite" ){
						this.listSprite[(int)eUISprite.spr_p_item3].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item3].gameObject.SetActive(false);
						this.listSprite[(int)eUISprite.spr_p_item3].spriteName = listReward[loop].imgName;
					}
					else{
						this.listSprite[(int)eUISprite.spr_p_item3].gameObject.SetActive(false);
						this.listTexture[(int)eUITexture.tex_p_item3].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item3].mainTexture = Singleton<ResMgr>.Instance.Refrence(listReward[loop].imgName, typeof(Texture) ) as Texture;
					}
					break;
				}
			}
			this.gridItem.Reposition();
		}

		/// <summary>
		/// This uses the same slot layout as ShowMissionItemList, but the image data comes from
		/// GetRewardImgNText keyed by each reward's type and idx. Entries are drawn even when their
		/// count is zero.
		/// </summary>
		private void ShowItemList( List<MainEvent_Reward> listReward ){
			if( listReward.Count > 3 ){
				//unexpected
			}

			this.listSprite[(int)eUISprite.spr_p_itembg1].gameObject.SetActive(false);
			this.listSprite[(int)eUISprite.spr_p_itembg2].gameObject.SetActive(false);
			this.listSprite[(int)eUISprite.spr_p_itembg3].gameObject.SetActive(false);

			// These strings are declared once and passed by ref into every lookup, and each slot
			// reads what the lookup wrote for its own entry.
			string spriteName = string.Empty;
			string resourcePath = string.Empty;
			string backGroundSpriteName = string.Empty;
			string displayType = string.Empty;

			for( int loop = 0; loop < listReward.Count; loop++ ){
				SQLMainLobbyQuery.GetRewardImgNText(listReward[loop].type, listReward[loop].idx, ref spriteName, ref resourcePath, ref backGroundSpriteName, ref displayType);
				switch( loop ){
				case(0):
					this.listSprite[(int)eUISprite.spr_p_itembg1].gameObject.SetActive(true);
					this.listLabel[(int)eUILabel.label_p_itemcount1].text = listReward[loop].count.ToString();
					this.listSprite[(int)eUISprite.spr_p_itembg1].spriteName = backGroundSpriteName;
					// resourcePath serves as the atlas sprite name in sprite mode and as the
					// ResMgr texture path otherwise.
					if( displayType == "sprite" ){
						this.listSprite[(int)eUISprite.spr_p_item1].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item1].gameObject.SetActive(false);
						this.listSprite[(int)eUISprite.spr_p_item1].spriteName = resourcePath;
					}
					else{
						this.listSprite[(int)eUISprite.spr_p_item1].gameObject.SetActive(false);
						this.listTexture[(int)eUITexture.tex_p_item1].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item1].mainTexture = Singleton<ResMgr>.Instance.Refrence(resourcePath, typeof(Texture) ) as Texture;
					}
					break;
				case(1):
					this.listSprite[(int)eUISprite.spr_p_itembg2].gameObject.SetActive(true);
					this.listLabel[(int)eUILabel.label_p_itemcount2].text = listReward[loop].count.ToString();
					this.listSprite[(int)eUISprite.spr_p_itembg2].spriteName = backGroundSpriteName;
					if( displayType == "sprite" ){
						this.listSprite[(int)eUISprite.spr_p_item2].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item2].gameObject.SetActive(false);
						this.listSprite[(int)eUISprite.spr_p_item2].spriteName = resourcePath;
					}
					else{
						this.listSprite[(int)eUISprite.spr_p_item2].gameObject.SetActive(false);
						this.listTexture[(int)eUITexture.tex_p_item2].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item2].mainTexture = Singleton<ResMgr>.Instance.Refrence(resourcePath, typeof(Texture) ) as Texture;
					}

					break;
				case(2):
					this.listSprite[(int)eUISprite.spr_p_itembg3].gameObject.SetActive(true);
					this.listLabel[(int)eUILabel.label_p_itemcount3].text = listReward[loop].count.ToString();
					this.listSprite[(int)eUISprite.spr_p_itembg3].spriteName = backGroundSpriteName;
					if( displayType == "sprite" ){
						this.listSprite[(int)eUISprite.spr_p_item3].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item3].gameObject.SetActive(false);
						this.listSprite[(int)eUISprite.spr_p_item3].spriteName = resourcePath;
					}
					else{
						this.listSprite[(int)eUISprite.spr_p_item3].gameObject.SetActive(false);
						this.listTexture[(int)eUITexture.tex_p_item3].gameObject.SetActive(true);
						this.listTexture[(int)eUITexture.tex_p_item3].mainTexture = Singleton<ResMgr>.Instance.Refrence(resourcePath, typeof(Texture) ) as Texture;
					}
					break;
				}
			}
			this.gridItem.Reposition();
		}


		/// <summary>
		/// Each descendant with a known prefix is added to its type's list, one entry per match in
		/// traversal order. The lists are cleared first, so a repeated call rebuilds them instead
		/// of appending.
		/// </summary>
		private void InitUIObj(){
			// The texture prefix "tex_p" has no trailing underscore, so any name starting with
			// tex_p is collected.
			IEnumerable<GameObject> listDescendants = this.gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") ||
				                                          x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_"));
			this.listBtn.Clear();
			this.listLabel.Clear();
			this.listObj.Clear();
			this.listSprite.Clear();
			this.listProgressBar.Clear();
			this.listTexture.Clear();
			foreach(GameObject obj in listDescendants){
				if( obj.name.StartsWith("btn_p_") ) {
					//validation
					if( obj.name != ((eUIBtn)listBtn.Count).ToString() ){
						//목록에 등록된 순서로 UIButton이 있어야 한다. null값도 가능.
					}

					// The entry is added even when it is null, so later indices keep lining up
					// with the enum ordinals.
					UIButton uiButton = obj.GetComponent<UIButton>();
					listBtn.Add(uiButton);
				}
				else if( obj.name.StartsWith("label_p_") ){
					//validation
					if( obj.name != ((eUILabel)listLabel.Count).ToString() ){
					}

					UILabel uiLabel = obj.GetComponent<UILabel>();
					listLabel.Add(uiLabel);
				}
				else if( obj.name.StartsWith("obj_p_") ){
					//validation
					if( obj.name != ((eUIObj)listObj.Count).ToString() ){
					}
					// Only the GameObject is stored here, because obj_p_ entries are only toggled
					// with SetActive.
					listObj.Add(obj);
				}
				else if( obj.name.StartsWith("spr_p_") ){
					//validation
					if( obj.name != ((eUISprite)listSprite.Count).ToString() ){
					}
					UISprite uiSprite = obj.GetComponent<UISprite>();
					listSprite.Add(uiSprite);
				}
				else if( obj.name.StartsWith("tex_p") ){
					//validation
					if( obj.name != ((eUITexture)listTexture.Count).ToString() ){
					}
					UITexture uiTexture = obj.GetComponent<UITexture>();
					listTexture.Add(uiTexture);
				}
				else if( obj.name.StartsWith("pgs_p_") ){
					//validation
					if( obj.name != ((eUIProgress)listProgressBar.Count).ToString() ){
					}
					UIProgressBar uiProgressBar = obj.GetComponent<UIProgressBar>();
					listProgressBar.Add(uiProgressBar);
				}
			}
		}

		/// <summary>
		/// Both buttons only hide the view. ThrottleFirst passes the first click and drops further
		/// clicks for 0.5 seconds after it.
		/// </summary>
		private void TreatBtnClick(){
			listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe((UniRx.Unit _x) => {
				this.listObj[(int)eUIObj.obj_p_view].SetActive(false);
			});
			listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe((UniRx.Unit _x) => {
				this.listObj[(int)eUIObj.obj_p_view].SetActive(false);
			});
		}
	}

}

/*
 * Shows the PVP league reward table as a popup. Awake collects the prefixed child widgets into
 * lists, hooks up the cancel button and gets the scroll manager. Each MsgOpenRewardPopup message
 * then rebuilds the scroll list from the pvpleague_info table and shows the view. For each league
 * row, local SQL lookups supply its display name and its two package rewards before the row goes
 * to the scroll manager. Cancel publishes MsgClosePVPPopup and hides the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Linq;
using System.Linq;
using UniRx;

namespace talnorio.Mainlobby
{
	/// <summary>
	/// Carries no data; only its type matters, as the MessageBroker signal that opens this popup.
	/// </summary>
	public class MsgOpenRewardPopup
	{
		public MsgOpenRewardPopup()
		{
		}
	}
	
	public class Popup_PVPRewardInfoManager : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake from the obj_p_list child; CreateRewardList clears it and then adds one
		/// item per league row.
		/// </summary>
		private ScrollItemListManager scrollManager;
		
	  	/// <summary>
	  	/// InitUIObj fills these lists. The enums below index them, so each enum value must match
	  	/// the position its widget takes among same-prefix widgets in the hierarchy walk order.
	  	/// </summary>
	  	private List<UIButton> listBtn = new List<UIButton>();
	  	private List<UILabel> listLabel = new List<UILabel>();
	  	private List<GameObject> listObj = new List<GameObject>();
	  	private List<UISprite> listSprite = new List<UISprite>();
		
		enum eUIBtn
		{
			btn_p_cancel,
		};
		
	  	enum eUIObj
		{
			obj_p_view,
			obj_p_list,
		};
		
		void Awake()
		{
			InitUIObj();
			TreatBtnClick();
			
			// InitUIObj must run first, because obj_p_list is found by its list position.
			scrollManager = listObj[(int)eUIObj.obj_p_list].GetComponent<ScrollItemListManager>();
			
			MessageBroker.Default.Receive<MsgOpenRewardPopup>()
				.TakeUntilDestroy(this)
				.Subscribe(_x => {
					CreateRewardList();
					listObj[(int)eUIObj.obj_p_view].SetActive(true);
				});
		}
		
		void CreateRewardList()
		{
			scrollManager.InitScroll();
			
			// This column order fixes the listReturn indexes read below: 0 icon, 1 target_rank, 2
			// name, 3 league_reward_idx, 4 target_rate, 5 pvp_group.
			string query = "select icon, target_rank, name, league_reward_idx, target_rate, pvp_group from pvpleague_info where target_rate > 0";
			List<SQLMultiString> pvpRewardByGradeOrder = new List<SQLMultiString>();
			SQLMainLobbyQuery.GetSQLDataMulti(query, ref pvpRewardByGradeOrder);
			
			// Holds one past the previous row's target_rank, so that consecutive rows form ranges;
			// zero means no row has been read yet.
			int rankStart = 0;
			for(int i=0; i < pvpRewardByGradeOrder.Count; i++)
			{
				PVPRewardItemInfo pvpRewardInfo = new PVPRewardItemInfo();
			    SQLMultiString item = pvpRewardByGradeOrder[i];
				
				pvpRewardInfo.gradeImgName = item.listReturn[0];
				
				// pvp_group
				pvpRewardInfo.grade = item.listReturn[5];
				
				if(item.listReturn[1].Equals("0"))
				{
					pvpRewardInfo.rankingSection = string.Empty;
				}
				else
				{
					// Trace: rows with target_rank 3 and then 6 show "3" plus the suffix first;
					// rankStart becomes 4, so the second row shows "4~6" plus the suffix. A first
					// row with target_rank 0 still sets rankStart to 1, so the next row shows a
					// range starting at 1.
					if(rankStart == 0) pvpRewardInfo.rankingSection = item.listReturn[1] + Localization.Get("ui_651",true);		// ex) 3위
					else pvpRewardInfo.rankingSection = (rankStart) + "~" + (item.listReturn[1]) + Localization.Get("ui_651",true);	// ex) 4위 ~ 6위
				}
				
				// Convert.ToInt32 throws a FormatException for a non-numeric target_rank.
				rankStart = Convert.ToInt32(item.listReturn[1]) + 1;
				
				// The target_rate column is shown as the score.
				pvpRewardInfo.score = Convert.ToInt32(item.listReturn[4]);
				// The column read is named by the current Localization.language, so stage_text
				// needs one column per language code.
				pvpRewardInfo.name = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from stage_text where code='" + (item.listReturn)[2] + "'");
				
				// package_idx
				query = "select product_1_type, product_1_idx, product_1_value, product_2_type, product_2_idx, product_2_value from package_info as pi inner join item_info as ii on pi.idx=ii.package_idx where ii.idx='" + (item.listReturn)[3] + "'";
				// The six values arrive in column order: type, index and value of the first
				// product, then the same three for the second. productList must hold all six, or
				// the indexing below throws.
				List<long> productList = new List<long>();
				SQLMainLobbyQuery.GetSQLData(query, ref productList);
				
				SQLMainLobbyQuery.GetRewardImg(productList[0], productList[1], 
					ref pvpRewardInfo.arrayReward[0].rewardImgName, 
					ref pvpRewardInfo.arrayReward[0].rewardImgBGName, 
					ref pvpRewardInfo.arrayReward[0].rewardImgType);
				
				pvpRewardInfo.arrayReward[0].rewardCount = (int)productList[2];
				
				SQLMainLobbyQuery.GetRewardImg(productList[3], productList[4], 
					ref pvpRewardInfo.arrayReward[1].rewardImgName, 
					ref pvpRewardInfo.arrayReward[1].rewardImgBGName, 
					ref pvpRewardInfo.arrayReward[1].rewardImgType);
				
				pvpRewardInfo.arrayReward[1].rewardCount = (int)productList[5];
				
				// The loop index i sets the item's position in the scroll list.
				scrollManager.CreatePosNItem(pvpRewardInfo, i);
			}
		}
		
		private void InitUIObj()
		{
			IEnumerable<GameObject> findObj = gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_") 
			                                                              || x.name.StartsWith("label_p_") 
			                                                              || x.name.StartsWith("obj_p_") 
			                                                              || x.name.StartsWith("spr_p_"));
			
			listBtn.Clear();
			listLabel.Clear();
			listObj.Clear();
			listSprite.Clear();
			
			foreach(var obj in findObj)
			{
				if(obj.name.StartsWith("btn_p_"))
				{
					UIButton btn = obj.GetComponent<UIButton>();
					listBtn.Add(btn);
				}
				else if(obj.name.StartsWith("label_p_"))
				{
					UILabel label = obj.GetComponent<UILabel>();
					listLabel.Add(label);
				}
				else if(obj.name.StartsWith("obj_p_"))
				{
					listObj.Add(obj);
				}
				else if(obj.name.StartsWith("spr_p_"))
				{
					UISprite sprite = obj.GetComponent<UISprite>();
					listSprite.Add(sprite);
				}
			}
		}
		
		private void TreatBtnClick()
		{
			// ThrottleFirst ignores further clicks for half a second after the first, so a double
			// tap publishes the close message only once.
			listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
					.Subscribe(_x =>
						{
					MessageBroker.Default.Publish(new MsgClosePVPPopup() );
					listObj[(int)eUIObj.obj_p_view].SetActive(false);
				});
		}
	}
}

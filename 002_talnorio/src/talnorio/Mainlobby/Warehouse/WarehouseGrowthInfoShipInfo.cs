/*
 * Fills the ship panel of the warehouse growth screen and decides which material items may be fed
 * to the selected ship, on either the reinforce (level and exp) tab or the breakthrough tab. Init
 * loads the exp weights from common_info into expValList and the level cap from shiplevel_info.
 * Refresh, AddItem and Calculate read limitLevel and expValList, so Init must run first. Refresh
 * writes the ship's current values into the labels, calls RemoveAllItem and decides whether
 * growthLockObj is shown. AddItem refuses input while that lock is active, appends to materialList
 * up to ten entries and then calls Calculate. Calculate uses type to recompute the predicted level
 * or breakthrough count, the progress bars and the stat bonuses from materialList.
 */
using UnityEngine;
using talnorio.Global;
using talnorio.Global.UI;
using Newtonsoft.Json.Linq;
using System;

namespace talnorio.Mainlobby.Warehouse
{
	/// <summary>
	/// expValList, materialList, curItem, type, the progress bar objects and expLabel are not
	/// declared here, so they come from the base class.
	/// </summary>
	public class WarehouseGrowthInfoShipInfo : WarehouseGrowthInfoItemInfo {

		[SerializeField] UILabel lvLabel;

		[SerializeField] UILabel shipNameLabel;

		[SerializeField] UILabel mmodelNameLabel;

		[SerializeField] UILabel charTypeLabel;

		/// <summary>
		/// Holds the current breakthrough count as plain digits, because Refresh, AddItem and
		/// CalculateBreakthrough int.Parse it to compare against the maximum breakthrough.
		/// </summary>
		[SerializeField] UILabel breakLabel;

		[SerializeField] UILabel crewCntLabel;

		[SerializeField] UILabel powerLabel;

		[SerializeField] UILabel durabilityLabel;

		/// <summary>
		/// Shows "+0" until CalculateReinforce predicts a level-up, then shows the power gain for
		/// the levels gained; plusDurabilityLabel works the same way.
		/// </summary>
		[SerializeField] UILabel plusPowerLabel;

		[SerializeField] UILabel plusDurabilityLabel;

		/// <summary>
		/// On the reinforce tab this holds the predicted level after the selected materials are
		/// used, on the breakthrough tab the predicted breakthrough count; AddItem parses it, so it
		/// must stay an integer string.
		/// </summary>
		[SerializeField] UILabel lvExpectationLabel;

		// 성장 잠금
		[SerializeField] GameObject growthLockObj;

		// 만렙 색상 변경을 위한 컨테이너
		[SerializeField]
		GameObject lvObj;

		// 최대 레벨 수치
		int limitLevel;

		/// <summary>
		/// 초기화
		/// </summary>
		/// <param name="_ctrl">컨트롤</param>
		/// <param name="_type">타입</param>
		public override void Init(WarehouseGrowthInfoViewItem _ctrl, GrowthTabType _type) {
			// The base setup runs before the queries below fill expValList.
			base.Init(_ctrl, _type);

			// Each returned title becomes a key in expValList with its value parsed as float;
			// CalculateReinforce later looks these keys up, directly or through the WarehouseDef
			// tables.
			DataTable tbData = SqliteDBMgr.Instance.Execute("SELECT title, value FROM common_info WHERE title IN('enhance_exp_default_grade_R', 'enhance_exp_default_grade_SR', 'enhance_exp_default_grade_SSR', 'enhance_exp_item_common', 'enhance_exp_item_rare', 'enhance_exp_item_epic', 'enhance_exp_item_unique', 'enhance_exp_same_character', 'enhance_exp_same_ship', 'enhance_exp_same_class', 'enhance_exp_level', 'enhance_exp_breakthrough')");

			foreach(DataRow expRow in tbData.Rows)
				expValList.Add(expRow["title"].ToString(), float.Parse(expRow["value"].ToString()));
			
			// The highest level in shiplevel_info is the absolute level cap, kept in limitLevel.
			tbData	= SqliteDBMgr.Instance.Execute("SELECT MAX(level) AS level FROM shiplevel_info");
			limitLevel	= int.Parse(tbData[0]["level"].ToString());

			// 성장 잠금 비활성화
			growthLockObj.SetActive(false);
		}

		/// <summary>
		/// 데이터 갱신
		/// </summary>
		/// <param name="_type">타입</param>
		/// <param name="_item">우주선 캐릭터 아이템</param>
		public override void Refresh(GrowthTabType _type, GameObject _item) {
			// type and curItem are stored here because AddItem and the Calculate methods read them
			// later.
			type	= _type;
			curItem	= _item;

			WarehouseCharItem	charCtrl	= curItem.GetComponent<WarehouseCharItem>();

			charImg.mainTexture	= Singleton<Global.Util.ResMgr>.Instance.Refrence<Texture>(charCtrl.LData["head_2d"].ToString());

			shipNameLabel.text = charCtrl.LData["s_name"].ToString();
			charTypeLabel.text	= "(" + charCtrl.LData["s_t_name"].ToString() + ")";
			mmodelNameLabel.text = charCtrl.LData["m_name"].ToString();

			lvLabel.text = charCtrl.JData.Value<string>("level");
			// Example: exp 30 and max_exp 120 show "30/120", and the blue bar below is set to
			// 30/120 = 0.25.
			expLabel.text = charCtrl.JData.Value<string>("exp") + "/" + charCtrl.JData.Value<string>("max_exp");
			lvExpectationLabel.text	= lvLabel.text;

			blueProg.GetComponent<UISprite>().enabled	= true;
			blueProg.GetComponent<UIProgressBar>().value = charCtrl.JData.Value<float>("exp") / charCtrl.JData.Value<float>("max_exp");

			// The yellow predicted-exp bar and its marker stay hidden until materials are added.
			yellowProg.SetActive(false);
			progressbarImg.SetActive(false);

			// This second assignment replaces the text set above, so the ship's class is what
			// stays shown.
			charTypeLabel.text = charCtrl.LData["class"].ToString();

			breakLabel.text = charCtrl.JData.Value<string>("breakthrough");

			// Zero entries in crew_list are counted as empty slots; for [12, 0, 7] the label shows
			// 2.
			JArray	crewList	= charCtrl.JData["crew_list"] as JArray;
			int cCnt	= 0;
			foreach(long crewIdx in crewList) {
				if(crewIdx != 0) {
					cCnt++;
				}
			}
			crewCntLabel.text = cCnt.ToString();

			DefaultAbility totalAbil	= scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility(charCtrl.Uid);
			
			powerLabel.text = totalAbil.power.ToString();
			durabilityLabel.text = totalAbil.durability.ToString();

			plusPowerLabel.text = "+0";
			plusDurabilityLabel.text = "+0";

			// Each arrow is enabled only when a neighbouring item exists in that direction.
			leftBtn.GetComponent<WarehouseGrowthInfoArrowBtn>().SetEnable(_item.GetComponent<WarehouseCharItem>().GetPreItem() != null ? true : false);
			rightBtn.GetComponent<WarehouseGrowthInfoArrowBtn>().SetEnable(_item.GetComponent<WarehouseCharItem>().GetNextItem() != null ? true : false);

			// Clears the materials chosen for the previous ship before the lock state is worked
			// out.
			RemoveAllItem();

			// breakthroughLevel is the level cap for the current breakthrough stage. Once the ship
			// is at its maximum breakthrough it is replaced by limitLevel, so the overall cap
			// applies.
			int breakthroughLevel = WarehouseDef.GetNextBreakthroughLevel(charCtrl.JData);
			int charLevel = int.Parse(lvLabel.text);

			int maxBreakthrough = WarehouseDef.GetMaxBreakthrough(charCtrl.JData);

			if (int.Parse(breakLabel.text) == maxBreakthrough)
				breakthroughLevel = limitLevel;

			switch(type) {
				case GrowthTabType.Reinforce:
				{
					lvObj.SetActive(true);
					// A ship at or above the absolute cap is locked with the max-level message.
					if (limitLevel <= charLevel)
					{
						growthLockObj.SetActive(true);
						growthLockObj.GetComponent<UILabel>().text = Localization.Get("ui_890"); //ko:"이미 최고 레벨 입니다."
					}
					else
					{
						// Below the stage cap, reinforcing is open; at the stage cap the lock asks
						// for a breakthrough first. Example: stage cap 20, level 20, breakthrough
						// 1 of 5 gives the ui_887 lock.
						if (breakthroughLevel > charLevel) 
							growthLockObj.SetActive(false);
						else {
							if (int.Parse(breakLabel.text) == maxBreakthrough) {
								growthLockObj.SetActive(false);
							} else {
								growthLockObj.SetActive(true);
								growthLockObj.GetComponent<UILabel>().text = Localization.Get("ui_887"); //ko:"환생을 진행하여 레벨 제한을 해금해 주세요."
							}
						}
					}
					break;
				}
				case GrowthTabType.Breakthrough:
				{
					// The level container is hidden on the breakthrough tab.
					lvObj.SetActive(false);

					if (int.Parse(breakLabel.text) == maxBreakthrough) {
						growthLockObj.SetActive(true);
						growthLockObj.GetComponent<UILabel>().text = Localization.Get("ui_890");
					} else {
						// Breakthrough is open only when the level equals the stage cap exactly.
						// Otherwise %v0% is replaced with the required level; for a cap of 30 and
						// level 25 the message shows 30.
						if(breakthroughLevel == charLevel) {
							growthLockObj.SetActive(false);
						} else {
							growthLockObj.SetActive(true);
							growthLockObj.GetComponent<UILabel>().text = Localization.Get("ui_882").Replace("%v0%", breakthroughLevel.ToString()); //ko:"레벨 최대에서만 환생이 가능합니다."
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// 리스트에 아이템 추가 가능 여부판단 및 Info, Frame 갱신 처리
		/// </summary>
		/// <param name="_item">추가할 아이템</param>
		/// <returns>추가성공 여부</returns>
		public override bool AddItem(GameObject _item) {
			// 성장잠금시
			if(growthLockObj.activeSelf)
				return false;

			// selectedItem is the candidate material; baseItem is the ship being grown.
			WarehouseItemBase 	selectedItem = _item.GetComponent<WarehouseItemBase>();
			WarehouseCharItem 	baseItem = curItem.GetComponent<WarehouseCharItem>();

			// Same stage-cap derivation as in Refresh, repeated here because the breakthrough
			// count may have changed since then.
			int breakthroughLevel = WarehouseDef.GetNextBreakthroughLevel(baseItem.JData);
			int maxBreakthrough = WarehouseDef.GetMaxBreakthrough(baseItem.JData);

			if (int.Parse(breakLabel.text) == maxBreakthrough)
				breakthroughLevel = limitLevel;

			// At most ten materials; when the list is full the item is unchecked and false is
			// returned.
			if(materialList.Count < 10) {
				// 곂치는 항목은 추가 안되게
				if(SearchItem(selectedItem.Uid) == null) {
					switch(type) {
						case GrowthTabType.Reinforce:
						{
							// The predicted level is checked, not the current one. Once the
							// materials already chosen are predicted to reach the stage cap,
							// further adds are refused. Example: cap 30, level 28, prediction 30
							// shows ui_888/ui_889 and unchecks the item.
							int charLevel = int.Parse(lvExpectationLabel.text);

							if(limitLevel > charLevel) {
								if (int.Parse(breakLabel.text) == maxBreakthrough)
									breakthroughLevel = limitLevel;
								if (breakthroughLevel > charLevel) {
									materialList.Add(_item);
									Calculate();

									charLevel = int.Parse(lvExpectationLabel.text);

									return true;
								}
								else {
									PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_888");
									PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_889");
									PopupBase<PopupOk>.Instance.OnOk = delegate() {
									};
									PopupBase<PopupOk>.Instance.Open();

									selectedItem.SetCheck(false);

									return false;
								}
							}
							else {
								// When the ship is already at the absolute cap the popup is shown,
								// but the item is not unchecked.
								PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_939");
								PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_940");
								PopupBase<PopupOk>.Instance.OnOk = delegate() {
								};
								PopupBase<PopupOk>.Instance.Open();

								return false;
							}
						}
						// Every type other than Reinforce, which in practice is the breakthrough
						// tab, needs the current level to equal the stage cap.
						default:
						{
							if (int.Parse(breakLabel.text) == maxBreakthrough)
								breakthroughLevel = limitLevel;

							int lvLimitMax = int.Parse(lvLabel.text);

							if (breakthroughLevel == lvLimitMax) {
								// Each material counts as one breakthrough exp point. Example:
								// breakthrough_exp 2, one material already chosen, threshold 4:
								// tempBTE 3 is below 4, so the item is accepted. After that
								// tempBTE is 4, and further adds get the ui_941 popup.
								int tempBTE = baseItem.JData.Value<int>("breakthrough_exp") + materialList.Count;
								int bteMax = WarehouseDef.GetNextBreakthroughMaxExp(baseItem.JData);

								if (tempBTE < bteMax) {
									materialList.Add(_item);
									Calculate();

									tempBTE = baseItem.JData.Value<int>("breakthrough_exp") + materialList.Count;

									if (tempBTE >= bteMax) {
										int btCharLevel = int.Parse(lvExpectationLabel.text); 
										if (maxBreakthrough > btCharLevel) {
											DataTable tbData	= SqliteDBMgr.Instance.Execute("SELECT needed_level FROM ship_breakthrough_augment WHERE ship_idx = " + baseItem.JData.Value<int>("ship_idx") + " AND breakthrough_count = " + (btCharLevel + 1));
										}
									}
									return true;
								}
								else {
									int btCharLevel = int.Parse(lvExpectationLabel.text); 
									if (maxBreakthrough > btCharLevel) {
										DataTable tbData	= SqliteDBMgr.Instance.Execute("SELECT needed_level FROM ship_breakthrough_augment WHERE ship_idx = " + baseItem.JData.Value<int>("ship_idx") + " AND breakthrough_count = " + (btCharLevel + 1));
									}

									PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_939");
									PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_941");
									PopupBase<PopupOk>.Instance.OnOk = delegate() {
									};
									PopupBase<PopupOk>.Instance.Open();

									return false;
								}
							} else {
								// The level is below the stage cap, so the breakthrough popup is
								// shown.
								PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_884");
								PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_883");
								PopupBase<PopupOk>.Instance.OnOk = delegate() {
								};
								PopupBase<PopupOk>.Instance.Open();

								return false;
							}
						}
					}
				}
				// A duplicate UID returns false without unchecking the item.
				return false;
			}
			selectedItem.SetCheck(false);
			return false;
		}

		/// <summary>
		/// 예상수치 계산
		/// </summary>
		protected override void Calculate() {
			// Each recalculation clears the growth lock first; any other type than the two below
			// only does this.
			growthLockObj.SetActive(false);
			
			switch(type) {
				case GrowthTabType.Reinforce:
					CalculateReinforce();
					break;
				case GrowthTabType.Breakthrough:
					CalculateBreakthrough();
					break;
			}
		}

        /// <summary>
        /// 강화 예상수치 계산
        /// </summary>
        protected void CalculateReinforce() {
            // Does nothing when no ship is selected.
            if (null == curItem) {
                return;
            }
            WarehouseItemBase 	baseItem	= curItem.GetComponent<WarehouseItemBase>();

            // At the absolute cap there is nothing to predict, so the label shows MAX and all bars
            // are hidden.
            if(baseItem.JData.Value<int>("level") == limitLevel) {
                lvExpectationLabel.text	= limitLevel.ToString();
                expLabel.text	= "MAX";

                blueProg.SetActive(false);
                yellowProg.SetActive(false);
                progressbarImg.SetActive(false);
            }
            else {
                // 선 경험치바 변경
                float curGage	= baseItem.JData.Value<float>("exp") / baseItem.JData.Value<float>("max_exp");
                // The blue bar is hidden when current exp is zero, so an empty fill does not show.
                if(curGage > 0) {
                    blueProg.SetActive(true);
                    blueProg.GetComponent<UIProgressBar>().value = curGage;
                }
                else {
                    blueProg.SetActive(false);
                }

                yellowProg.SetActive(true);
                progressbarImg.SetActive(true);
                expLabel.text	= baseItem.JData.Value<string>("exp") + "/" + baseItem.JData.Value<string>("max_exp");

                // 획득 가능한 총 경험치 계산
                float res	= 0;
                // Character materials and growth items are valued separately; their totals add up
                // in res.
                foreach(GameObject mItem in materialList) {
                    WarehouseCharItem	charCtrl = mItem.GetComponent<WarehouseCharItem>();
                    if(charCtrl != null) {
                        float resSub	= 0;
                        
                        // The base exp comes from the material's grade through
                        // WarehouseDef.defaultCharExpVal, which gives an expValList key. Bonus
                        // weights are in 1/10000 of that base value. Example: base 100 and
                        // enhance_exp_same_class 5000 add 50.
                        string defaultVal	= WarehouseDef.defaultCharExpVal[int.Parse(charCtrl.LData["grade_num"].ToString())];
                        float harvestExp	= expValList[defaultVal];
                        // 본인
                        if(baseItem.Idx == charCtrl.Idx)
                            resSub	+= expValList["enhance_exp_same_character"] / 10000 * harvestExp;
                        
                        if(WarehouseDef.IsSameCharItem(baseItem.LData, charCtrl.LData))
                            resSub	+= expValList["enhance_exp_same_ship"] / 10000 * harvestExp;

                        if(baseItem.LData["class"].ToString() == (charCtrl.LData["class"].ToString()))
                            resSub	+= expValList["enhance_exp_same_class"] / 10000 * harvestExp;

                        // The level and breakthrough bonuses scale with the material's own level
                        // and breakthrough count. Example: weight 100, base 100, level 10 gives
                        // 100/10000*100*10 = 10.
                        resSub	+= expValList["enhance_exp_level"] / 10000 * harvestExp * charCtrl.JData.Value<int>("level");
                        resSub	+= expValList["enhance_exp_breakthrough"] / 10000 * harvestExp * charCtrl.JData.Value<int>("breakthrough");
                        resSub	+= harvestExp;

                        res	+= resSub;
                    }
                    else {
                        WarehouseGrowthItem growthItem = mItem.GetComponent<WarehouseGrowthItem>();

                        // For growth items the grade-based value is used only for the same-class
                        // bonus; the flat value comes from StarCnt.
                        string defaultVal	= WarehouseDef.defaultMaterialExpVal[int.Parse(growthItem.LData["grade"].ToString())];
                        float harvestExp	= expValList[defaultVal];

                        // Star counts other than 2 to 5 add no flat exp.
                        switch(growthItem.StarCnt) {
                            case 2: //일반
                                res	+= expValList["enhance_exp_item_common"];
                                break;
                            case 3: //희귀
                                res	+= expValList["enhance_exp_item_rare"];
                                break;
                            case 4: //전문가
                                res	+= expValList["enhance_exp_item_epic"];
                                break;
                            case 5: //마스터
                                res	+= expValList["enhance_exp_item_unique"];
                                break;
                        }

                        if(baseItem.LData["class"].ToString() == (growthItem.LData["etc_status"].ToString()))
                            res	+= expValList["enhance_exp_same_class"] / 10000 * harvestExp;
                    }
                }

                // tempAccrued moves exp onto the cumulative scale of
                // shiplevel_info.experience_max. Example: accrued_max_exp 500, max_exp 200, exp
                // 50, res 180 gives tempAccrued 300, tempExp 530 and tempExpMax 500, which is a
                // level-up.
                int tempAccrued = baseItem.JData.Value<int>("accrued_max_exp") - baseItem.JData.Value<int>("max_exp");

                // 예상 경험치와 최대 경험치 계산
                float tempExp		= (float)res + baseItem.JData.Value<int>("exp") + tempAccrued;
                float tempExpMax	= baseItem.JData.Value<int>("max_exp") + tempAccrued;

                if(tempExpMax <= tempExp) {
                    // 예상 레벨 계산, 최대 경험치 이상이 예상되면 예상 레벨을 계산해서 보여줌
                    DataTable sTable	= SqliteDBMgr.Instance.Execute("SELECT MIN(level) AS level, MIN(experience_max) AS experience_max FROM shiplevel_info WHERE experience_max > " + (float)tempExp);

                    int curLevel		= baseItem.JData.Value<int>("level");
                    int temp	= 0;
                    // 데이터가 있으면 expLabel 에 예상된 exp 표현, 만렙이면 exp = Max
                    if(sTable.Rows.Count > 0 && sTable[0]["level"] != null) {
                        temp	= int.Parse(sTable[0]["level"].ToString());

                        // 이전 레벨의 MAX exp 구해서 진행바 계산
                        int preLvExp		= 0;
                        // preLvExp is the previous level's cumulative max, so the bar shows
                        // progress inside the predicted level. Example: level 5 max 500, level 6
                        // max 700, tempExp 530 gives 30/200 = 0.15.
                        if(temp > 1) {
                            DataTable preLvTable	= SqliteDBMgr.Instance.Execute("SELECT experience_max FROM shiplevel_info WHERE level = " + (temp - 1).ToString());
                            preLvExp	= int.Parse(preLvTable[0]["experience_max"].ToString());
                        }

                        // 예상 레벨
                        lvExpectationLabel.text	= temp.ToString();

                        // 예상 경험치바 변경
                        int currentExp		= (int)tempExp - preLvExp;
                        int temp1	= int.Parse(sTable[0]["experience_max"].ToString()) - preLvExp;

                        yellowProg.GetComponent<UIProgressBar>().value	= (float)currentExp / (float)temp1;
                        blueProg.SetActive(false);
                        // The marker sprite is moved to the end of the yellow fill.
                        progressbarImg.transform.localPosition = new Vector3(progressbarBackImg.localSize.x * yellowProg.GetComponent<UIProgressBar>().value, progressbarImg.transform.localPosition.y, progressbarImg.transform.localPosition.z);

                        // 레벨업 전 레벨리밋 확인
                        int nextLvLimit	= WarehouseDef.GetNextBreakthroughLevel(baseItem.JData);
                        int maxBreakthrough = WarehouseDef.GetMaxBreakthrough(baseItem.JData);

                        if (int.Parse(breakLabel.text) == maxBreakthrough)
                            nextLvLimit	= limitLevel;

                        // The prediction cannot pass the stage cap, so it is clamped and the bar
                        // is emptied.
                        if(nextLvLimit <= temp) {
                            temp	= nextLvLimit;

                            lvExpectationLabel.text	= temp.ToString();

                            yellowProg.GetComponent<UIProgressBar>().value = 0;
                            progressbarImg.transform.localPosition = new Vector3(progressbarBackImg.localSize.x * yellowProg.GetComponent<UIProgressBar>().value, progressbarImg.transform.localPosition.y, progressbarImg.transform.localPosition.z);
                        }

                        sTable	= SqliteDBMgr.Instance.Execute("SELECT power, durability FROM ship_level_augment WHERE idx = " + baseItem.Idx);

                        // The bonus is the per-level value from ship_level_augment × 0.01 × levels
                        // gained. Example: power 250 and 3 levels gained show "+7.5".
                        plusPowerLabel.text = "+" + (int.Parse(sTable[0]["power"].ToString())	* (temp - curLevel) * 0.01f).ToString();
                        plusDurabilityLabel.text = "+" + (int.Parse(sTable[0]["durability"].ToString()) * (temp - curLevel) * 0.01f).ToString();

                        if(materialList.Count == 0) {
                            yellowProg.SetActive(false);
                            progressbarImg.SetActive(false);
                            expLabel.text	= baseItem.JData.Value<string>("exp") + "/" + baseItem.JData.Value<string>("max_exp");
                        }
                        else {
                            expLabel.text	= baseItem.JData.Value<string>("exp") + "+" + (int)res + "/" + baseItem.JData.Value<string>("max_exp");
                        }
                    }
                    else {
                        // When no level has a larger experience_max, the prediction is the
                        // absolute cap and the label shows MAX.
                        temp	= limitLevel;

                        // 예상 레벨
                        lvExpectationLabel.text	= temp.ToString();

                        expLabel.text	= "MAX";

                        blueProg.SetActive(false);
                        yellowProg.SetActive(false);
                        progressbarImg.SetActive(false);
                    }
                }
                else {
                    // Removing tempAccrued returns the ratio to the current level. Example: exp
                    // 50, res 30, max_exp 200 gives 80/200 = 0.4.
                    yellowProg.GetComponent<UIProgressBar>().value = (tempExp - tempAccrued) / (tempExpMax - tempAccrued);
                    progressbarImg.transform.localPosition = new Vector3(progressbarBackImg.localSize.x * yellowProg.GetComponent<UIProgressBar>().value, progressbarImg.transform.localPosition.y, progressbarImg.transform.localPosition.z);

                    // 예상 레벨
                    lvExpectationLabel.text	= baseItem.JData.Value<string>("level");

                    plusPowerLabel.text = "+0";
                    plusDurabilityLabel.text = "+0";

                    if(materialList.Count == 0) {
                        yellowProg.SetActive(false);
                        progressbarImg.SetActive(false);
                        expLabel.text	= baseItem.JData.Value<string>("exp") + "/" + baseItem.JData.Value<string>("max_exp");
                    }
                    else {
                        expLabel.text	= baseItem.JData.Value<string>("exp") + "+" + (int)res + "/" + baseItem.JData.Value<string>("max_exp");
                    }
                }
            }
        }

        /// <summary>
        /// 환생 예상수치 계산
        /// </summary>
        protected void CalculateBreakthrough() {
            if (null == curItem) {
                return;
            }
            WarehouseItemBase 	baseItem	= curItem.GetComponent<WarehouseItemBase>();
            int maxBreakthrough = 0;
            maxBreakthrough = WarehouseDef.GetMaxBreakthrough(baseItem.JData);

            // At the maximum breakthrough the label shows that maximum and all bars are hidden.
            if (int.Parse(breakLabel.text) == maxBreakthrough) {
                lvExpectationLabel.text = maxBreakthrough.ToString();
                expLabel.text	= "MAX";

                blueProg.SetActive(false);
                yellowProg.SetActive(false);
                progressbarImg.SetActive(false);
            }
            else {
                yellowProg.SetActive(true);
                progressbarImg.SetActive(true);

                int preBTE		= 0;
                int maxBTE		= 0;
                // As in AddItem, each chosen material adds one point to the stored
                // breakthrough_exp.
                int tempBTE	= baseItem.JData.Value<int>("breakthrough_exp") + materialList.Count;

                // 획득 가능한 총 경험치 계산
                DataTable btTable	= SqliteDBMgr.Instance.Execute("SELECT MIN(breakthrough_exp) AS breakthrough_exp, MIN(breakthrough_count) AS breakthrough_count FROM ship_breakthrough_augment WHERE breakthrough_exp = " + WarehouseDef.GetNextBreakthroughMaxExp(baseItem.JData) + " AND ship_idx = " + baseItem.Idx);

                if(btTable.Rows.Count > 0 && btTable[0]["breakthrough_exp"] != null) {
                    // 환생 최대 경험치
                    maxBTE	= int.Parse(btTable[0]["breakthrough_exp"].ToString());

                    int temp	= int.Parse(btTable[0]["breakthrough_count"].ToString());

                    lvExpectationLabel.text = (int.Parse(btTable[0]["breakthrough_count"].ToString()) - 1).ToString();

                    // preBTE is the previous threshold, or 0 for the first, so the bars show
                    // progress between two thresholds. Example: prev 2, threshold 5,
                    // breakthrough_exp 3, one material: tempBTE 4, yellow 2/3, blue 1/3, label
                    // "2/3".
                    if(int.Parse(btTable[0]["breakthrough_count"].ToString()) > 1) {
                        DataTable preLvTable		= SqliteDBMgr.Instance.Execute("SELECT breakthrough_exp FROM ship_breakthrough_augment WHERE breakthrough_count = " + (int.Parse(btTable[0]["breakthrough_count"].ToString()) - 1) + " AND ship_idx = " + baseItem.Idx);
                        preBTE	= int.Parse(preLvTable[0]["breakthrough_exp"].ToString());
                    }
                    else {
                        preBTE	= 0;
                    }

                    // 진행바
                    yellowProg.GetComponent<UIProgressBar>().value = (float)(tempBTE - preBTE) / (float)(maxBTE - preBTE);

                    // The blue bar shows stored progress only when the matched row belongs to the
                    // ship's current breakthrough count.
                    if ((int.Parse(btTable[0]["breakthrough_count"].ToString()) - 1) == baseItem.JData.Value<int>("breakthrough")) {
                        float tempPGB = (float)(baseItem.JData.Value<int>("breakthrough_exp") - preBTE) / (float)(maxBTE - preBTE);
                        if(tempPGB > 0) {
                            blueProg.SetActive(true);
                            blueProg.GetComponent<UIProgressBar>().value = tempPGB;
                        }
                        else {
                            blueProg.SetActive(false);
                        }
                    } else {
                        blueProg.SetActive(false);
                    }

                    progressbarImg.transform.localPosition = new Vector3(progressbarBackImg.localSize.x * yellowProg.GetComponent<UIProgressBar>().value, progressbarImg.transform.localPosition.y, progressbarImg.transform.localPosition.z);

                    expLabel.text	= (tempBTE - preBTE) + "/" + (maxBTE - preBTE);

                    int nextLvLimit	= WarehouseDef.GetNextBreakthroughMaxExp(baseItem.JData);
                    // Reaching the threshold empties both bars and moves the marker back to the
                    // start.
                    if (maxBTE <= tempBTE) {
                        progressbarImg.transform.localPosition = new Vector3(0, progressbarImg.transform.localPosition.y, progressbarImg.transform.localPosition.z);

                        yellowProg.GetComponent<UIProgressBar>().value	= 0;
                        blueProg.GetComponent<UIProgressBar>().value	= 0;
                    }
                    // With no materials the yellow bar and marker are hidden, leaving only the
                    // stored progress.
                    if(materialList.Count == 0) {
                        yellowProg.SetActive(false);
                        progressbarImg.SetActive(false);
                    }
                }
                else {
                    // When no row matches, the ship is treated as finished and MAX is shown.
                    lvExpectationLabel.text = maxBreakthrough.ToString();

                    expLabel.text	= "MAX";

                    blueProg.SetActive(false);
                    yellowProg.SetActive(false);
                    progressbarImg.SetActive(false);
                }
            }
        }
	}
}

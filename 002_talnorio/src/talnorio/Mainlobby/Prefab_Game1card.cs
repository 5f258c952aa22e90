/*
 * Drives one flippable card in the first mini-game. Awake gathers child widgets by name prefix,
 * keeps the TweenRotation's from/to as the two flip poses, and listens for Msg_MiniGame1 steps
 * that flip the card or mark it as a success. A click during a pick step locks the card, flips it
 * and publishes its index. The OnOff coroutine then shows or hides the front object and decides
 * whether the card stays locked. SetCard assigns the index, image and colour and resets the lock.
 */
using Unity.Linq;
using UniRx;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;
using System.Collections;

namespace talnorio.Mainlobby
{
	public class Prefab_Game1card : MonoBehaviour 
	{
		/// <summary>
		/// 카드 클릭하면 나오는 타일 애니메이션
		/// </summary>
		private TweenRotation tweenRotationCard;

		private List<UIButton> listBtn = new List<UIButton>();
		private List<UILabel> listLabel = new List<UILabel>();
		private List<GameObject> listObj = new List<GameObject>();
		private List<UITexture> listTexture = new List<UITexture>();
		private List<UISprite> listSprite = new List<UISprite>();
		private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

		//해당 카드버튼
		private UIButton btnSelect;

		//종에 따라 중지용 변수
		private Page_MiniGame1_Manager.GameStep nowGameStep;
		private Page_MiniGame1_Manager.GameStep oldGameStep;
		/// <summary>
		/// Every assignment shifts the current step into oldGameStep, even when the same step is
		/// assigned again, so oldGameStep is always the step before the latest write.
		/// </summary>
		private Page_MiniGame1_Manager.GameStep pGameStep
		{ 
			get{ return nowGameStep; }
			set{oldGameStep = nowGameStep; nowGameStep = value;}
		}

		[SerializeField]
		private int cardIndex;
		/// <summary>
		/// True while a flip to face-up is running or the card is face up; it blocks clicks and
		/// marks the card as picked for result handling.
		/// </summary>
		private bool cantTouch;
		private bool isRight;
		/// <summary>
		/// Seconds taken off the tween duration before OnOff swaps the front object.
		/// </summary>
		private float adjustTime = 0.4f;
		private Vector3 Tween_0;
		private Vector3 Tween_180;

		private bool testMode;

		

		private Color edgeColor = new Color();
		private enum eUIObj
		{
			obj_u_cardfront = 0,
			obj_u_cardback,
			obj_u_success,
		}
		public enum eUITexture
		{
			tex_u_mental = 0,
		}

		
		private void Awake()
		{
			testMode = false;

			InitUIObj();
			TreatBtnClick();

			MessageBroker.Default.Receive<Msg_MiniGame1>()
				.TakeUntilDestroy(this)
				.Subscribe(_x =>
			{
				// While paused, only a pause message with rePlay resumes play; other steps are
				// dropped, not queued.
				if (pGameStep == Page_MiniGame1_Manager.GameStep.pause)
				{
					// Going through the setter restores the step from before the pause and leaves
					// oldGameStep set to pause.
					if (_x.gameStep == Page_MiniGame1_Manager.GameStep.pause && _x.rePlay)
						pGameStep = oldGameStep;

					return;
				}
                
				// Recorded before the switch, so the cases below compare against the step this
				// message replaced.
				pGameStep = _x.gameStep;
                
				switch (_x.gameStep)
				{
				case Page_MiniGame1_Manager.GameStep.init:
					PlayTween(false);
					break;
				case Page_MiniGame1_Manager.GameStep.gameend:
					//클릭스탑
					return;

				case Page_MiniGame1_Manager.GameStep.showallcard:
					//뒷면임
					PlayTween(true);
					break;
                        
				// An index of -1 means no card was chosen yet; this card's own published click
				// carries its index, so it does not flip itself back.
				case Page_MiniGame1_Manager.GameStep.cardpick_click1:
					//처음 건드리지 않았으면
					if (_x.selectedCardIndex == -1 && oldGameStep == Page_MiniGame1_Manager.GameStep.showallcard)
						PlayTween(false);
					break;
				// Only a card this player turned up that is not already marked right reacts; a
				// wrong pick flips back and, once OnOff finishes, becomes clickable again.
				case Page_MiniGame1_Manager.GameStep.cardpick_result:
					//클릭스탑
					if (cantTouch && !isRight)
					{
						if (_x.isRight)
						{
							isRight = true;
							listObj[(int)eUIObj.obj_u_success].SetActive(true);
						}
                                
						else
						{
							PlayTween(false);
						}
					}
					break;

				}
			});

		}

		private void InitUIObj()
		{
			// List positions follow descendant order, which must match eUIObj and eUITexture for
			// the index lookups elsewhere.
			var listObj = this.gameObject.Descendants()
							.Where(x => x.name.StartsWith("btn_u_") || 
								x.name.StartsWith("label_u_") || 
								x.name.StartsWith("obj_u_") || 
								x.name.StartsWith("spr_u_") || 
								x.name.StartsWith("tex_u") ||
								x.name.StartsWith("pgs_u_"))
							;

			listBtn.Clear();
			listLabel.Clear();
			this.listObj.Clear();
			listSprite.Clear();
			listProgressBar.Clear();
			listTexture.Clear();

			foreach (var item in listObj)
			{
				if (item.name.StartsWith("btn_u_"))
				{
					var uiButton = item.GetComponent<UIButton>();
					listBtn.Add(uiButton);
				}
				else if (item.name.StartsWith("label_u_"))
				{
					var label = item.GetComponent<UILabel>();
					listLabel.Add(label);
				}
				else if (item.name.StartsWith("obj_u_"))
				{
					this.listObj.Add(item);
				}
				else if (item.name.StartsWith("spr_u_"))
				{
					var sprite = item.GetComponent<UISprite>();
					listSprite.Add(sprite);
				}
				else if (item.name.StartsWith("tex_u_"))
				{
					var uiTexture = item.GetComponent<UITexture>();
					listTexture.Add(uiTexture);
				}
				else if (item.name.StartsWith("pgs_u_"))
				{
					var progressBar = item.GetComponent<UIProgressBar>();
					listProgressBar.Add(progressBar);
				}
			}

			tweenRotationCard = this.gameObject.GetComponent<TweenRotation>();
			// PlayTween(true) turns from the first saved pose to the second, and PlayTween(false)
			// turns back, by swapping them on the component.
			Tween_0 = tweenRotationCard.from;
			Tween_180 = tweenRotationCard.to;

			// Index 1 is obj_u_cardback by eUIObj order, and its button is the click target.
			btnSelect = this.listObj[1].GetComponent<UIButton>();
		}


		private void TreatBtnClick()
		{
			btnSelect.OnClickAsObservable()
					.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
					.Subscribe(_x =>
			{
				if (cantTouch)
					return;
                
				//갠만큼 정답
				if (pGameStep == Page_MiniGame1_Manager.GameStep.cardpick_click1 ||
					pGameStep == Page_MiniGame1_Manager.GameStep.cardpick_click2)
				{
					// Locked at once so a second click cannot publish again before OnOff finishes.
					cantTouch = true;
					PlayTween(true);
                    
					if (pGameStep == Page_MiniGame1_Manager.GameStep.cardpick_click1)
					{
						MessageBroker.Default.Publish<Msg_MiniGame1>(new Msg_MiniGame1 { gameStep = Page_MiniGame1_Manager.GameStep.cardpick_click1, selectedCardIndex = cardIndex });
					}
                        
					else if (pGameStep == Page_MiniGame1_Manager.GameStep.cardpick_click2)
					{
						MessageBroker.Default.Publish<Msg_MiniGame1>(new Msg_MiniGame1 { gameStep = Page_MiniGame1_Manager.GameStep.cardpick_click2, selectedCardIndex = cardIndex });
					}

				}
			});
		}


		/// <summary>
		/// 카드 넘김 
		/// </summary>
		private void PlayTween(bool _ShowFront)
		{
			//ON
			if (_ShowFront)
			{
				tweenRotationCard.from = Tween_0;
				tweenRotationCard.to = Tween_180;
				tweenRotationCard.ResetToBeginning();
				tweenRotationCard.PlayForward();
			}
            
			//OFF
			else
			{
				tweenRotationCard.from = Tween_180;
				tweenRotationCard.to = Tween_0;
				tweenRotationCard.ResetToBeginning();
				tweenRotationCard.PlayForward();
			}

			// With a 1 s tween, OnOff waits about 0.6 s in 0.1 s steps; a duration at or below 0.4
			// s skips the wait and applies at once.
			StartCoroutine(OnOff(tweenRotationCard.duration - adjustTime, _ShowFront));
		}

		public void SetCard(int _CardIndex, string _CardImagePath, Color _CardEdgeColor, bool _TestMode)
		{
			// Puts the card straight into the first pick step, so a click works before any message
			// arrives.
			pGameStep = Page_MiniGame1_Manager.GameStep.cardpick_click1;
			cantTouch = false;
			isRight = false;
			cardIndex = _CardIndex;
			listTexture[(int)eUITexture.tex_u_mental].mainTexture = (Texture)Singleton<talnorio.Global.Util.ResMgr>.Instance.Refrence(_CardImagePath, typeof(Texture));
			listObj[(int)eUIObj.obj_u_success].SetActive(false);
			edgeColor = _CardEdgeColor;
			testMode = _TestMode;

			// The edge colour tints the obj_u_cardfront texture.
			UITexture backTexture = listObj[(int)eUIObj.obj_u_cardfront].GetComponent<UITexture>();
			backTexture.color = edgeColor;
		}


		/// <summary>
		/// On off.
		/// </summary>
		/// <returns>The off.</returns>
		/// <param name="_Time">Time.</param>
		/// <param name="_ViewFront">카드 오른쪽을 보여줄지</param>
		IEnumerator OnOff(float _Time, bool _ViewFront)
		{
			float PlayedTime = 0;
			WaitForSeconds w = new WaitForSeconds(0.1f);

			while (PlayedTime < _Time)
			{
				PlayedTime += 0.1f;
				yield return w;
			}

			// In test mode the front object stays active after every flip, face up or not.
			if (testMode)
				this.listObj[(int)eUIObj.obj_u_cardfront].gameObject.SetActive(true);
			else
				this.listObj[(int)eUIObj.obj_u_cardfront].gameObject.SetActive(_ViewFront);
            

			// A face-up card ends locked; a face-down card ends clickable.
			cantTouch = _ViewFront;
		}
	}


}

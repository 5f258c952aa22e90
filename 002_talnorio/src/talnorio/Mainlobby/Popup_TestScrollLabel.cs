/*
 * Gathers the popup's descendant widgets into typed lists by name prefix, so code can reach them
 * by enum index. Awake sets the language, fills the lists, then fills the first label with
 * localized text. Each list is in the order the objects are found in the hierarchy.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Unity.Linq;

namespace talnorio.Mainlobby{
	/// <summary>
	/// ポップアップ：テストスクロールラベル.
	/// </summary>
	public partial class Popup_TestScrollLabel : MonoBehaviour {

		/// <summary>
		/// Each value is an index into listLabel: label_p_program is 0.
		/// </summary>
		enum eUILabel{
			label_p_program,
		}

		List<UIButton>			listBtn			= new List<UIButton>();
		List<UILabel>			listLabel		= new List<UILabel>();
		List<GameObject>		listObj			= new List<GameObject>();
		List<UITexture>			listTexture		= new List<UITexture>();
		List<UISprite>			listSprite		= new List<UISprite>();
		List<UIProgressBar>  	listProgressBar = new List<UIProgressBar>();


		void Awake() {
			// The language is set before the lookup below, so Localization.Get returns ja_jp text.
			Localization.language = "ja_jp";

			InitUIObj();
			TreatBtnClick();

			// Needs at least one "label_p_" descendant. The first one found is the one filled.
			listLabel[(int)eUILabel.label_p_program].text = Localization.Get("ui_602", true);
		}

		/// <summary>
		/// UIオブジェクトを取ってくる
		///  Widget名を使い、コンポーネントを取ってくるこ
		/// </summary>
		private void InitUIObj(){
			// Descendants walks every child and grandchild in hierarchy order, and this order sets
			// each list's indices.
			var listUIObj = gameObject
				.Descendants()
				.Where(x =>
					x.name.StartsWith("btn_p_")
						||
					x.name.StartsWith("label_p_")
						||
					x.name.StartsWith("obj_p_")
						||
					x.name.StartsWith("spr_p_")
						||
					x.name.StartsWith("tex_p")
						||
					x.name.StartsWith("pgs_p_")
				);
			// The lists are cleared, so calling this again rebuilds them instead of appending
			// duplicates.
			listBtn.Clear();
			listLabel.Clear();
			listObj.Clear();
			listSprite.Clear();
			listProgressBar.Clear();
			listTexture.Clear();

			// Each object goes only into the list of the first prefix it matches, because each
			// branch ends in continue.
			foreach(var obj in listUIObj){
				//Buttonのみ
				if(obj.name.StartsWith("btn_p_")){
					if(obj.name != ( (eUIBtn)listBtn.Count ).ToString()){
					}
						// A matching object without the component still adds an entry, so later
						// indices keep their positions.
						var button = obj.GetComponent<UIButton>() as UIButton;
						listBtn.Add(button);
					continue;
				}
				//Labelのみ
				if(obj.name.StartsWith("label_p_")){
					if(obj.name != ( (eUILabel)listLabel.Count ).ToString()){
					}
						var label = obj.GetComponent<UILabel>() as UILabel;
						listLabel.Add(label);

					continue;
				}
				//普通のObj
				if(obj.name.StartsWith("obj_p_")){
					if(obj.name != ( (eUIObj)listObj.Count ).ToString()){
					}
						// Plain objects are stored as GameObjects, with no component lookup.
						listObj.Add(obj);

					continue;
				}
				//スプライト
				if(obj.name.StartsWith("spr_p_")){
					if(obj.name != ( (eUISprite)listSprite.Count ).ToString()){
					}
					var spr = obj.GetComponent<UISprite>() as UISprite;
						listSprite.Add(spr);

					continue;
				}
				//Texture
				if(obj.name.StartsWith("tex_p")){
					// This prefix has no trailing underscore, so any name that starts with "tex_p"
					// matches.
					if(obj.name != ( (eUITexture)listTexture.Count ).ToString()){
					}
						var tex = obj.GetComponent<UITexture>() as UITexture;
						listTexture.Add(tex);
					continue;
				}
				//プログレスバー
				if(obj.name.StartsWith("pgs_p_")){
					if(obj.name != ( (eUIProgress)listProgressBar.Count ).ToString()){
					}
						var pgs = obj.GetComponent<UIProgressBar>() as UIProgressBar;
						listProgressBar.Add(pgs);
					continue;
				}
			}
		}

		/// <summary>
		/// ボタンクリック処理をセットする.
		/// </summary>
		private void TreatBtnClick(){
		}
	}
}

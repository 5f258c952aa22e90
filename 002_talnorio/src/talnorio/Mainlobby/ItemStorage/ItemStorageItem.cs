/*
 * Holds one item slot of the storage screen. ItemStorageDef maps each tab to what its items are
 * used for and lists four type names. ItemStorageItem keeps the entry JObject a list class hands
 * it, pulls display data for its idx from ItemDataMgr, and fills its labels and sprites. Selection
 * is kept only as the active state of the chose object.
 */
using System.Collections.Generic;

using UnityEngine;
using UniRx.Triggers;
using UniRx;
using Newtonsoft.Json.Linq;

using talnorio.Global.Util;

namespace talnorio.Mainlobby.ItemStorage
{
	internal static class ItemStorageDef
	{
		/// <summary>
		/// Material and Reinforce items are sold and Consumption items are used; ItemStorageBottom
		/// indexes this with the current tab.
		/// </summary>
		public static readonly Dictionary<TabType, UseType> useTypeList = new Dictionary<TabType, UseType>
		{
			{ TabType.Material, UseType.Sell },
			{ TabType.Reinforce, UseType.Sell },
			{ TabType.Consumption, UseType.Use },
		};

		public static readonly List<string> typeNameList = new List<string>
        {
            "none", "material", "reinforcement", "expendable"
        };
	}
	public class ItemStorageItem : MonoBehaviour
	{
        [SerializeField] private GameObject chose;
        [SerializeField] private UILabel countLabel;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UISprite img;
        [SerializeField] private UISprite backGradeImg1;
        [SerializeField] private UISprite backGradeImg2;

		JObject data;	
		TabType type;
		string name = string.Empty;
		string propertyName = string.Empty;
        long idx;
		long uid;
        int packageType;
		int grade;
		int price;
        long sellCnt;                 // 판매개수 
		int includeCrew;

		public JObject Data { get { return data; } }
		public TabType ItemType { get { return type; } }
		public string PropertyName { get { return propertyName; } }

		public long Idx { get { return idx; } }
		public long Uid { get { return uid; } }
        public int PackageType { get { return packageType; } }
		public int IncludeCrew { get { return includeCrew; } }

		public string ItemName { get { return name; } }
		public int Grade { get { return grade; } }
        public int Price { get { return price; } }
		public long SellCount 
		{ 
			get 
			{ 
				return sellCnt; 
			}
			set
			{
				sellCnt = value;
			}  
		} 

		/// <summary>
		/// SlotIdx and Count read the stored JObject on each call, so they need Refresh to have
		/// run. slotIdx is present only because the list classes add it before calling Refresh.
		/// </summary>
		public long SlotIdx { get { return data.Value<long>("slotIdx"); } }
        public long Count { get { return data.Value<long>("count"); } }


        /// <summary>
        /// Selection lives in the chose object's active flag, set through SetChoose.
        /// </summary>
        public bool IsChoose { get { return chose.activeSelf; } }

		
		private void Awake()
		{
			// Keeps the title to one line, cut off with an ellipsis when it is too long.
			titleLabel.overflowMethod = UILabel.Overflow.ClampContent;
			titleLabel.overflowEllipsis = true;
			titleLabel.maxLineCount = 1;
		}

		public void SetChoose(bool _isChoose)
		{
			chose.SetActive(_isChoose);
		}

		public void Refresh(TabType _itemType, string _propertyName, JObject _data) 
		{
			type = _itemType;
			propertyName = _propertyName;
			data = _data;

			idx = data.Value<long>("idx");

			// Display fields come from ItemDataMgr keyed by idx; from the JSON entry only idx,
			// count and slotIdx are used.
			var dat = Singleton<ItemDataMgr>.Instance.GetStorageData(idx);
			grade = dat.grade;
			price = dat.price;
			name = dat.name;
			includeCrew = dat.includeCrew;
			packageType = dat.packageType;
			
			// The label is the JSON count string with dat.count appended directly after it, with
			// no separator.
			countLabel.text = _data.Value<string>("count") + dat.count;
			titleLabel.text = dat.title;
			img.spriteName = dat.img;
			backGradeImg1.spriteName = dat.gradeImg1;
			backGradeImg2.spriteName = dat.gradeImg2;
		}
	}
}

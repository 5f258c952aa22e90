/*
 * One entry in a fleet selection list. SetData labels it with a localized prefix plus the fleet
 * index and shows the completion marks when is_use is nonzero. SetChoose switches between the on
 * and off visuals.
 */
using UnityEngine;
using talnorio.Global.UI;
using talnorio.Global.Model;
using talnorio.Global.Net;
using talnorio.Mainlobby;
using talnorio.Naming;
using static talnorio.Battle.scene_battle;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using talnorio.Global.Util;

using UniRx;
using UniRx.Triggers;
using arpeggio.net;

using talnorio.databox;

namespace talnorio.Strategy
{
	public class StrategyFleetNameItem : MonoBehaviour
	{	
		private FleetPlacementType type;
        [SerializeField] UILabel onNameText;
        [SerializeField] GameObject onComplate;
        [SerializeField] UILabel offNameText;
        [SerializeField] GameObject offComplate;
        [SerializeField] GameObject on;
        [SerializeField] GameObject off;

		private bool isChoose;
		private int fleetIdx;

		public int FleetIdx
		{
			get
			{
				return fleetIdx;
			}
		}	
		
		/// <summary>
		/// Every entry starts unselected, showing its off visual.
		/// </summary>
		public void Awake()
		{
			SetChoose(false);
		}
		
		public void SetData(JObject _fleetJObj)
		{
			fleetIdx = _fleetJObj.Value<int>("fleet_idx");
			onNameText.text = Localization.Get("ui_1007")+" "+fleetIdx;
			// Both states share one text, so choosing an entry does not change its label.
			offNameText.text = onNameText.text;
			
			// The completion mark is set the same way on both variants, so it stays consistent
			// whichever one is shown.
			if(_fleetJObj.Value<int>("is_use") == 0)
			{
				onComplate.SetActive(false);
				offComplate.SetActive(false);
			}
			else
			{
				onComplate.SetActive(true);
				offComplate.SetActive(true);
			}
		}
		
		public void SetChoose(bool _isChoose)
		{
			isChoose= _isChoose;
			if(isChoose)
			{
				on.SetActive(true);
				off.SetActive(false);
			}
			else
			{
				on.SetActive(false);
				off.SetActive(true);
			}
		}
	}
}

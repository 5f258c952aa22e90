/*
 * Passes a fleet array through to its child name list and relays the chosen fleet index upward.
 * Init hands this object to the list as its parent, so it must run before SetData. Selections then
 * reach the StrategyFleetPlacement on the parent given to Init.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Strategy
{
	public class StrategyFleetNameView : MonoBehaviour
	{
		private FleetPlacementType type;

		[SerializeField]
		private GameObject nameList;
		
		private GameObject parent;

		public void Awake()
		{
		}

		public void Init(FleetPlacementType _type, GameObject _parent)
		{
			type = _type;
			
			parent = _parent;

			nameList.GetComponent<StrategyFleetNameList>().Init(type, base.gameObject);
		}

		public void SetData(JArray _data)
		{
			nameList.GetComponent<StrategyFleetNameList>().SetData(_data);
			
			GetComponent<UIPanel>().Refresh();
		}

		public void OnSeleteItem(int fleetPos)
		{			
			parent.GetComponent<StrategyFleetPlacement>().OnSeleteItem(fleetPos);
		}
	}
}

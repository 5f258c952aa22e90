/*
 * Fills one ship slot from a ship JSON entry. It shows the leader mark for fleet position 0, reads
 * the ship name from the local SQLite tables in the current localization language, and shows one
 * crew panel per part index. The extra info marker is shown only when the crew at part index 0 has
 * a match_ship equal to this ship's idx.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Strategy
{
	public class StrategyFleetShipInfo : MonoBehaviour
	{
		[SerializeField]
		protected GameObject line;
		[SerializeField]
		protected GameObject leader;
		[SerializeField]
		protected GameObject moreInfo;
		[SerializeField]
		protected UITexture shipImg;
		[SerializeField]
		protected UILabel shipNameText;
		[SerializeField]
		protected List<GameObject> crewInfo;
		
		protected GameObject mainObj;

		private void Awake()
		{
		}

		public void SetData(JToken _data)
		{
			leader.SetActive(_data.Value<int>("fleet_pos") == 0);

			const string shipInfoQueryNameProperty = "shipname";
			const string shipInfoQueryClassProperty = "class";
			const string shipInfoQueryImage2DProperty = "model_2D_strategy";
			const string shipInfoQueryClassNameProperty = "classname";

			// The language code is used as a column name of ship_text, so each localization needs
			// a matching column.
			string language = Localization.language;
			string shipInfoQueryText = "SELECT t." + language + " AS " + shipInfoQueryNameProperty +
									   ", i." + shipInfoQueryClassProperty +
									   ", i." + shipInfoQueryImage2DProperty +
									   ", ut.ja_jp AS " + shipInfoQueryClassNameProperty +
									   " FROM ship_text AS t" +
									   " LEFT JOIN ship_info AS i ON t.code = i.name" +
									   " LEFT JOIN ui_text AS ut ON ut.code = i.class_name" +
										" WHERE i.idx = " + _data.Value<int>("idx");
			
			var shipInfo = Singleton<SqliteDBMgr>.Instance.Execute(shipInfoQueryText);
			shipNameText.text = shipInfo[0][shipInfoQueryNameProperty].ToString();
			
			// All markers and crew panels are reset first, so a slot reused for another ship keeps
			// nothing from the previous one.
			moreInfo.SetActive(false);

			crewInfo.ForEach((obj) =>
			{
				obj.SetActive(false);
			});

			var crewInfoArr = (JArray)_data["crew_info"];
			
			foreach (var obj in crewInfoArr.Children<JObject>())
			{
				var index = obj.Value<int>("partIdx");
				
				// partIdx indexes crewInfo directly, so it must be below the number of serialized
				// crew panels.
				crewInfo[index].SetActive(true);
				crewInfo[index].GetComponent<StrategyFleetCrewInfo>().SetData(obj);

				if (index == 0)
				{
					const string crewInfoQueryMatchShipProperty = "match_ship";

					var crewIdx = obj.Value<int>("idx");
					var crewInfoQueryText = "SELECT " + crewInfoQueryMatchShipProperty +
											" FROM crew_info WHERE idx = " + crewIdx;
					var crewInfo = Singleton<SqliteDBMgr>.Instance.Execute(crewInfoQueryText);
					var shipIdx = _data.Value<int>("idx");

					// match_ship is turned into a string and parsed, so a non-integer value throws
					// FormatException.
					if (int.Parse(crewInfo[0][crewInfoQueryMatchShipProperty].ToString()) == shipIdx)
					{
						moreInfo.SetActive(true);
					}
				}
			}
		}
	}
}

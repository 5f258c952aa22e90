/*
 * Loads the "battle" entry of databox.Core.data as JSON and keeps three views into it: the whole
 * tree, the first standby_info entry (ship lists) and the str_to_tac result object. Init must run
 * before the count methods or Save are used; until then rootData is null and Save does nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Switching.Sound;
using Switching.Crypto;

namespace talnorio.Battle {
public class StrToTacData : Singleton<StrToTacData> {
	#region databox
	public JToken rootData;
	public JToken shipData;
	public JToken resultData;
	#endregion
	private void coreInit() {
		this.rootData = JToken.Parse(databox.Core.data["battle"].Value);
		var a_standby_info = rootData["str_to_tac"]["standby_info"] as JArray;
		this.shipData = a_standby_info[0];
		this.resultData = rootData["str_to_tac"]["result"];

		// The counters and result are reset to 0 on every init and written back right away by
		// Save.
		this.resultData["my_team_remain_cnt"] = 0;
		this.resultData["enemy_team_remain_cnt"] = 0;
		this.resultData["my_team_total_cnt"] = 0;
		this.resultData["enemy_team_total_cnt"] = 0;
		this.resultData["result"] = 0;
		rootData["str_to_tac"]["result"].Replace(this.resultData);
		Save();
	}
	public void Init() {
        databox.Core.init();
		this.coreInit();
	}
	/// <returns>my ship count</returns>
	public int MyShipCount() {
		return (this.shipData["my_ship"] as JArray).Count();
	}
	/// <returns>enemy ship count</returns>
	public int EnemyShipCount() {
		return (this.shipData["enemy_ship"] as JArray).Count();
	}
	public void Save() {
		if(this.rootData is null) {
			return;
		}
		// Putting resultData back into the tree first means edits to resultData reach the stored
		// string.
		this.rootData["str_to_tac"]["result"].Replace(this.resultData);
		databox.Core.data["battle"].Value = JsonConvert.SerializeObject(this.rootData);
	}
}
}

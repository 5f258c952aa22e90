/*
 * Fixed lookup data for the strategy scene: a screen-to-reference scale factor, a list of PageName
 * values, and buff effect prefab names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace talnorio.Strategy {
	using Mainlobby;
	
	//////////////////////////////////////////////////////////////////
	internal static class StrategyDef
	{	
		/// <summary>
		/// This is the reference size of 1280x800 divided by the screen size, fixed when the class
		/// is first used; a 2560x1600 screen gives (0.5, 0.5, 1).
		/// </summary>
		public static readonly Vector3 screenRate = new Vector3(1280.0f/Screen.width,800.0f/Screen.height,1.0f);
		
		public static readonly List<PageName> lobbyPage = new List<PageName>{ 
			PageName.StageSelect , 
			PageName.BattleDaily ,
			PageName.BattleInfinite,
			PageName.BattleSimulation
		};

		/// <summary>
		/// The list is indexed by buff number: entry 0 is empty, and entries 2 and 4 name the same
		/// prefab.
		/// </summary>
		public static readonly List<string> buffEffect = new List<string>(){
			string.Empty,
			"prefab_buff_durability",
			"prefab_buff_attack",
			"prefab_buff_defense",
			"prefab_buff_attack",
			"prefab_buff_bonustorepedo",
			"prefab_buff_outbreak",
			"prefab_buff_disturb",
			"prefab_buff_bonusGold",
		};
	}
}

/*
 * Broker payloads for the kitchen popup: show or hide it with a kitchen snapshot, add one food by
 * index and amount, or deliver the kitchen after a purchase.
 */
using Unity.Linq;
using talnorio.Common;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class Msg_PopupOpen_Kitchen
	{
		public bool show;
		public Dormitory.Kitchen kitchen = new Dormitory.Kitchen();
	}

	public class Msg_KitchenAddFood
	{
		public long idx;
		public int insert;
	}
	
	public class Msg_Server_FoodBuy
	{
		public Dormitory.Kitchen kitchen = new Dormitory.Kitchen();
	}
}

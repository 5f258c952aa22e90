/*
 * Opens the chat list on the Channel view at Awake, but only when Connector.instance exists.
 */
using arpeggio.net;
using UnityEngine;

namespace talnorio.Mainlobby.Chatting {
	public class ChatMain : MonoBehaviour {
		[SerializeField] private GameObject listMain;

		private void Awake() {
			if (Connector.instance != null)
				listMain.GetComponent<ChatListMain> ().Init(this, ViewType.Channel);
		}
	}
}

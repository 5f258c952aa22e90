/*
 * Tests adding and removing a click handler at run time on the first UIButton found. Up arrow adds
 * OnClickSub to onClick, and Down arrow removes it.
 */
using UnityEngine;

public class btntest : MonoBehaviour {

	Transform      tmpTr ;
	EventDelegate  onClickSub;

	void Start () {
		// One delegate is created once, so Remove matches the same one that Add registered.
		onClickSub = new EventDelegate(this, "OnClickSub");
		tmpTr = FindObjectOfType<UIButton>().transform;
	}

	void Update () {
		if( Input.GetKeyDown(KeyCode.UpArrow) )
		{
			UIButton btn = tmpTr.GetComponent<UIButton>();
			EventDelegate.Add (btn.onClick, onClickSub);
		}
		if( Input.GetKeyDown(KeyCode.DownArrow) )
		{
			UIButton btn = tmpTr.GetComponent<UIButton>();
			EventDelegate.Remove (btn.onClick, onClickSub);
		}
	}

	public void OnClickSub() { }
	public void OnClick() { }
}

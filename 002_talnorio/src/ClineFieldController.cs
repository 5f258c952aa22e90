using UnityEngine;
using UnityEngine.Events;
using talnorio.graphic.posteffect;

public class ClineFieldController : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	public void ShowToggle(bool isShow){

	}
	// Update is called once per frame
	void Update () {
	}
}

/*
 * Scene helper for battle testing. NoAttk broadcasts a shoot-off toggle over the UniRx message
 * broker, and RefreshMap replaces the current battle map under the scene's environment node with a
 * fresh copy of testMap.
 */
using UnityEngine;
using UniRx;
using System.Collections;

namespace talnorio.Battle {
public class node_env : MonoBehaviour {

	public GameObject testMap;
    public void NoAttk()
    {
        MessageBroker.Default.Publish(
            new NodeTurretBase.MsgToggleShoot {isToggleOn = NodeTurretBase.Switch.OFF, receiver = null});
    }
    public void NoMove()
    {
    }
    public void RefreshMap()
    {
        if (testMap == null)
            return;
        Transform node_BattleMAP = null;
        if (scene_battle.Instance == null)
            return;
        if (scene_battle.Instance.node_env == null)
            return;

        // The first child whose name does not contain common is taken as the current map. Destroy
        // takes effect at the end of the frame, so the old and new maps exist together for that
        // frame.
        foreach (Transform node in scene_battle.Instance.node_env)
        {
            if(!node.name.Contains("common"))
            {
                node_BattleMAP = node;
                break;
            }
        }
        if(node_BattleMAP!=null)
            Destroy(node_BattleMAP.gameObject);

        GameObject obj = Instantiate(testMap) as GameObject;
        obj.transform.parent = scene_battle.Instance.node_env;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
    }
    IEnumerator Start () {
        yield return null;
	}	

	// Update is called once per frame
	void Update () {
		
	}
}
}

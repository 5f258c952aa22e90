/*
 * Waits until the ControllerReplaceShipForSkill in the scene reports its replacement complete,
 * then sets the start colour of every child particle system to that controller's glow colour. If
 * no such controller exists, the loop is skipped and the colours are left as they are.
 */
using UnityEngine;
using System.Collections;
using talnorio.Battle;

public class ControllerReplaceColorForKleinField : MonoBehaviour {

    ControllerReplaceShipForSkill crss;

	// Use this for initialization
	void Awake () {
	}

    IEnumerator Start()
    {
        crss = FindObjectOfType<ControllerReplaceShipForSkill>();
        // Polls once per frame, so the colour change happens on the first frame after
        // isReplaceComplte turns true.
        while (crss != null && !crss.isReplaceComplte)
        {
            yield return null;
        }
        if (crss != null)
        {
            var ps = GetComponentsInChildren<ParticleSystem>();

            if(ps != null)
            {
                foreach(var _ps in ps)
                {
                    var set = _ps.main;
                    var col = set.startColor;
                    col.color = crss.glow;
                    set.startColor = col;
                }
            }
        }
        yield return null;
    }

	// Update is called once per frame
	void Update () {
	
	}
}

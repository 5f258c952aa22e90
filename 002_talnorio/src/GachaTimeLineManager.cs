/*
 * Exposes three Inspector-assigned PlayableDirector timelines; it has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Playables;

public class GachaTimeLineManager : MonoBehaviour {

    public PlayableDirector TimeLine_First;
    public PlayableDirector TimeLine_Second;
    public PlayableDirector TimeLine_Third;
}

/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using talnorio;
using arpeggio.net;
using arpeggio.net.protocol;

public class scene_strategy : MonoBehaviour {

}

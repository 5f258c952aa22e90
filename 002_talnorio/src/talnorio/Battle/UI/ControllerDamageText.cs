/*
 * Pops up a damage or heal number over a world position. Play switches on the one child object
 * that matches the TYPE and writes the text into that child's label. It places this object over
 * the point through the main camera and starts a one-second drift, shrink and fade. The returned
 * observable completes when that second is up, so callers can chain on it.
 */
using UnityEngine;
using UniRx;
using System;

namespace talnorio.Battle.UI
{
	public class ControllerDamageText : MonoBehaviour
	{
		public enum TYPE
		{
			NORMAL,		
			DEF,
			CRITICAL,
			HEAL
		}

		public class MsgShow
		{
			public string text;
			public Color32 clr;
			public Vector3 startPos;
			public Vector3 endPos;
			public float duration;
		}

		/// <summary>
		/// Set in Awake from the first UILabel found under this object.
		/// </summary>
		private UILabel uiLabel;


		[SerializeField]
		private GameObject normal;
		/// <summary>
		/// Each style's label is found on first use of that style, and SetLabel caches it in these
		/// fields.
		/// </summary>
		private UILabel uiLabelNormal;
		[SerializeField]
		private GameObject healing;
		private UILabel uiLabelHealing;
		[SerializeField]
		private GameObject def;
		private UILabel uiLabelDef;
		[SerializeField]
		private GameObject critical;
		private UILabel uiLabelCritical;
		/// <summary>
		/// Particle system of the critical style, cached on the first CRITICAL play.
		/// </summary>
		private ParticleSystem ps;

		// Use this for initialization
		void Awake ()
		{
			uiLabel = base.transform.GetComponentInChildren<UILabel> ();
		}

		/// <summary>
		/// label is passed by ref so the lookup result is stored in the caller's field and happens
		/// only once per style. Alpha is set back to 1 on every call, so a faded label shows fully
		/// again.
		/// </summary>
		private void SetLabel (ref UILabel label, GameObject obj, string text)
		{
			if (label == null) {
				label = obj.transform.FindIgnoreActivePath ("singleLabel").GetComponent<UILabel>();
			}
			label.text = text;
			label.alpha = 1.0f;
		}


		public IObservable<Unit> Play (Vector3 worldPos, string text, ControllerDamageText.TYPE type)
		{
			// critical or others.
			switch (type) {

			case TYPE.CRITICAL:
				{
					this.critical.SetActive(true);
					this.normal.SetActive(false);
					this.healing.SetActive(false);
					this.def.SetActive(false);
					if (this.ps == null)
					{
						this.ps = this.critical.transform.FindIgnoreActivePath("ef_critical_00/hit_00").GetComponent<ParticleSystem>();
					}
					// Play(true) also restarts the child particle systems.
					this.ps.Play(true);

					SetLabel( ref this.uiLabelCritical, this.critical, text );
				}
				break;
			case TYPE.HEAL:
				this.healing.SetActive(true);
				this.critical.SetActive(false);
				this.normal.SetActive(false);
				this.def.SetActive(false);
				SetLabel( ref this.uiLabelHealing, this.healing, text );
				break;
			case TYPE.NORMAL:
				this.normal.SetActive(true);
				this.critical.SetActive(false);
				this.healing.SetActive(false);
				this.def.SetActive(false);
				SetLabel( ref this.uiLabelNormal, this.normal, text );
				break;
			case TYPE.DEF:
				this.def.SetActive(true);
				this.critical.SetActive(false);
				this.normal.SetActive(false);
				this.healing.SetActive(false);
				SetLabel( ref this.uiLabelDef, this.def, text );
				break;

			}
			
			// Snaps onto the screen position of worldPos, then lifts 0.125 world units and zeroes
			// z so the text sits on the UI plane.
			NGUIMath.OverlayPosition( this.transform, worldPos, UnityEngine.Camera.main );
			Vector3 vec =  this.transform.position;
			vec.y += 0.125f;
			vec.z = 0;
			this.transform.position = vec;
			// Random.Range with floats includes both ends, so the tween target ends 0 to 0.25
			// units above the start; for example, rndY = 1 adds 0.125.
			float rndY = UnityEngine.Random.Range( 0f, 2f );
			vec.y += 0.125f * rndY;
			
			float duration = 1.0f;
			this.transform.localScale = Vector3.one;
			// Alpha fades to 0 over the second half of the duration. Position tweens in world
			// space, and scale shrinks from 1 to 0.65 across the full second.
			TweenAlpha.Begin( this.gameObject, duration * 0.5f, 0, duration * 0.5f );
			TweenPosition.Begin( this.gameObject, duration, vec, true );
			TweenScale.Begin( this.gameObject, duration, Vector3.one*0.65f );
			
			// Emits one Unit and completes after duration seconds; the empty body turns the timer
			// into an IObservable<Unit>.
			return Observable.ForEachAsync(
				Observable.Timer( TimeSpan.FromSeconds(duration)), 
				_ =>{
				}
			);
		}
		
		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update ()
		{
		}
	}
}

/*
 * Shows one scenario line in a dialog caption. SetDesc looks up the speaker name, text and voice
 * for a code in scenario_text, then a coroutine reveals the text one character per timegap while
 * the parent ControllerDialog's next button is hidden. Touches on the background collider first
 * complete a running reveal, and once the full text shows they resume the parent's paused
 * timeline. The isTouchable flag, set by a broadcast Msg, gates those touches, and
 * ControllerDialog.Pause reads it to switch the background collider.
 */
using Global;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using talnorio.Battle;
using talnorio.Global;
using talnorio.Global.Tutorial;
using UnityEngine.Playables;

public class ControllerDialogCaption : MonoBehaviour
{
	public class Msg
	{
		public bool isTouchable;
	}

	public enum State
	{
		READY,
		PLAYING,
		COMPLETE
	};

	/// <summary>
	/// Found among the parents in Awake; the reveal coroutine and every resume go through it.
	/// </summary>
	ControllerDialog controllerDialog;

	UILabel Label_name;
	UILabel Label_script;


	string code;
	Coroutine coHandle;

	/// <summary>
	/// The part of the text shown so far; once it equals originText the reveal is finished, which
	/// is how OnTouchTutorial chooses between completing the reveal and resuming.
	/// </summary>
	private string viewedText = string.Empty;
	private string originText = string.Empty;
	
	//터치 가능 여부
	public bool isTouchable = true;

	/// <summary>
	/// Seconds between characters; a 20-character line at 0.125 takes about 2.5 seconds.
	/// </summary>
	public float timegap = .125f;

	/// <summary>
	/// Set by a touch during a reveal; the reveal loop reads it at its next step, shows the whole
	/// text and clears it.
	/// </summary>
	bool isQuickScroll = false;

	float lastResume = 0f;

	void Awake()
	{
		controllerDialog = GetComponentInParent<ControllerDialog>();

		Label_name = transform.Find("Label_name").GetComponent<UILabel>();
		Label_name.text = string.Empty;
		Label_script = transform.Find("Label_script").GetComponent<UILabel>();

		ClearCaption();

		// The subscription ends when this object is destroyed, so later broadcasts do not reach
		// it.
		MessageBroker.Default.Receive<Msg>()
						.TakeUntilDestroy(this)
						.Subscribe(_x => {
							isTouchable = _x.isTouchable;
						});
	}

	void StopCoroutine()
	{

		if (coHandle != null)
		{
			StopCoroutine(coHandle);
			coHandle = null;
		}
	}
	void OnDestroy()
	{
		StopCoroutine();
	}
	/// <summary>
	/// Stopping the previous coroutine first keeps a single reveal writing to the label when
	/// SetDesc is called again before one finishes.
	/// </summary>
	void ProcPlay()
	{
		StopCoroutine();

		coHandle = StartCoroutine(CoPlayScriptEntryMain());
	}

	/// <summary>
	/// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. a'b becomes
	/// 'a''b'.
	/// </summary>
	static string EscapeQueryValue(string value)
	{
		return value == null ? value : value.Replace("'", "''");
	}

	public void ClearCaption()
	{
		Label_name.text = string.Empty;
		Label_script.text = string.Empty;
	}
	public void SetDesc(string _code)
	{
		code = _code;

		if (string.IsNullOrEmpty(_code))
		{
			ClearCaption();
			Label_script.text = string.Format("oh my god 코드가 없어요 넣어주세요!");
		}
		else
		{
			string _name = SelectQR.QRFirst_string("name", "scenario_text", string.Format("code='{0}'", EscapeQueryValue(_code)));
			string  _nameTable = SelectQR.QRFirst_string("name_table", "scenario_text", string.Format("code='{0}'", EscapeQueryValue(_code)));
			SetName(_name, _nameTable);

			ProcPlay();


			// An empty voice ends here; "0" and "null" also mean the line has no voice.
			string voice = SelectQR.QRFirst_string("voice", "scenario_text", string.Format("code='{0}'", EscapeQueryValue(_code)));

			if(voice == string.Empty)
			{
				return;
			}

			if (voice != "0" && voice != "null")
			{
				MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound() { fileName = voice });
			}
		}
	}

	/// <summary>
	/// keyIndex is a code into tableName, and the column named by the current language gives the
	/// shown name; empty, "0" and "undefined" clear the name.
	/// </summary>
	void SetName(string keyIndex,string  tableName)
	{
		if (string.IsNullOrEmpty(keyIndex))
		{
			Label_name.text = string.Empty;
		}
		else if (keyIndex == "0" || keyIndex == "undefined")
		{
			Label_name.text = string.Empty;
		}
		else
		{
			string s = SelectQR.QRFirst_string(Localization.language, tableName, string.Format("code='{0}'", EscapeQueryValue(keyIndex)));
			Label_name.text = s;
		}
	}
	IEnumerator CoPlayScriptEntryMain()
	{
		originText = string.Empty;
		if (string.IsNullOrEmpty(code) == false)
		{
			// With an empty code the reveal runs on an empty string and the next button comes back
			// at once.
			originText = SelectQR.QRFirst_string(Localization.language, "scenario_text", string.Format("code='{0}'", EscapeQueryValue(code)));
		}

		controllerDialog.HideNextBtn();
		
		yield return CoPlayScript(originText);

		controllerDialog.ShowNextBtn();

		// In auto mode the full line stays for one second before the timeline resumes on its own.
		if (controllerDialog.isAuto)
		{
			yield return new WaitForSeconds(1);
			controllerDialog.Resume();
		}

		yield return null;
	}

	IEnumerator CoPlayScript(string _script)
	{
		// i runs from 1 to Length so Substring(0, i) grows one character per step, e.g. "Hi" shows
		// "H", then "Hi".
		for (int i = 1; i < _script.Length + 1; i++)
		{
			if(isQuickScroll)
			{
				isQuickScroll = false;
				viewedText = _script;
				Label_script.text = viewedText;
				yield break;
			}
			else
			{
				viewedText = _script.Substring(0, i);
				Label_script.text = viewedText;
			}
			
			yield return new WaitForSeconds(this.timegap);
		}

		yield return null;
	}


	/// <summary>
	/// Resumes only a paused timeline; the PlayState getter throws when the director is missing,
	/// and the catch drops that.
	/// </summary>
	void SafeResume()
	{
		try
		{
			if (controllerDialog.PlayState == PlayState.Paused)
			{
				controllerDialog.Resume();
			}
		}
		catch (System.Exception)
		{
		}
	}


	void OnTouch3D()
	{
		SafeResume();
	}

	bool excludeLayer(string layerName)
	{
		string[] excludes = new string[] { "NGUI_Global", "Ignore Raycast","NGUI" };
		int mask = LayerMask.GetMask(excludes);

		var d = excludes.Where(_x => _x.Contains(layerName)).FirstOrDefault();
		if(!string.IsNullOrEmpty(d))
		{
			return true;
		}

		return false;
	}

	Collider PickObject(Camera cam, string layerName)
	{
		Collider collider = null;

		Vector3 hitPos = Vector3.zero;
		hitPos = Input.touches[0].position;

		Ray ray = cam.ScreenPointToRay(hitPos);
		RaycastHit hit;

		int layer = LayerMask.NameToLayer(layerName);
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << layer))
		{
			collider = hit.collider;
			return collider;
		}

		return collider;
	}
	
	/// <summary>
	/// The first touch during a reveal completes it; a touch with the full text showing resumes.
	/// </summary>
	void OnTouchTutorial()
	{
		
		if (false == isTouchable)
		{
			return;
		}

		if (!viewedText.Equals(originText))
		{
			isQuickScroll = true;
		}
		else
		{
			SafeResume();
		}
	}


	/// <summary>
	/// Resumes at most once every 10.5 seconds of Time.time.
	/// </summary>
	void DelayResume()
	{
		if (Time.time - lastResume > 10.5f)
		{
			SafeResume();
			lastResume = Time.time;
		}
	}

	/// <summary>
	/// Acts only when the object under the first NGUI touch has an active collider whose name is
	/// contained in a tag, here BG_Collider; the click time is recorded before handling.
	/// </summary>
	void OnTouchDown()
	{
		string[] tags = new string[] {"BG_Collider"  };

		GameObject go = UICamera.activeTouches[0].current;
		
		if(go != null)
		{
			if (Singleton<TutorialPlayer>.Instance.time_TutorialLog != 0)
			{
			}
			Collider col = go.GetComponent<Collider>();
			if (col != null && col.gameObject.activeSelf == true)
			{
				string path = NGUITools.GetHierarchy(col.gameObject);
				var findTag = tags.Where(_x =>_x.Contains( col.name)).FirstOrDefault();
				if (null != findTag)
                {
                    controllerDialog.BGClickTime = Time.time;
                    OnTouchTutorial();
				}
			}
		}
	}

	/// <summary>
	/// Only the start of the first touch is handled, so a held finger counts once.
	/// </summary>
	void Update()
	{
		if (Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				OnTouchDown();
			}
		}
	}
}

/*
 * Plays effect or voice clips through a pool of child objects under this manager, each carrying a
 * SoundTracer. InitObj registers the manager, reads pool sizes from the lobby SQL table, and
 * builds or reuses children named Audio_00, Audio_01 and so on. PlaySound drops requests whose
 * name or voice owner is already busy. Otherwise it takes an idle tracer or grows the pool, then
 * plays at the volume for the manager's type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace talnorio.Global
{
	public class BaseSoundManager : MonoBehaviour 
	{
		/// <summary>
		/// Every initialized manager, so ClearAllManagerSound can reset them all at once.
		/// </summary>
		private static List<BaseSoundManager> managerList;
		[SerializeField]
		public SoundType CurManagerType;
		protected Coroutine coPartialPlayEnd;
		/// <summary>
		/// These limits are static and shared by all managers; each InitObj overwrites them from
		/// the database before sizing its pool.
		/// </summary>
		public static int COUNT_MAX_POOL_EFFECT = 10;
		public static int COUNT_MAX_POOL_VOICE = 5;
		public static int COUNT_MAX_CHECK_SAME = 3;
		protected List<SoundTracer> listTracer = new List<SoundTracer>();

		private bool isInit= false;
		public static void AddSoundManager(BaseSoundManager manager) {
			if (managerList == null) {
				managerList = new List<BaseSoundManager>();
			}
			managerList.Add (manager);
		}
		public static void ClearAllManagerSound() {
			
			for (var i = 0; i < managerList.Count; i++) {
				var manager = managerList [i];
				if (manager == null) {
					continue;
				}

				manager.ClearAllSound ();
			}
		}

		public List<SoundTracer> ListTracer { get { return listTracer; } }

		void Awake() {
			InitObj ();
		}
		public void InitObj() {
			// The guard keeps Awake and any explicit call from registering the manager twice or
			// adding its children again.
			if (isInit) {
				return;
			}
			AddSoundManager (this);
			SetData_FromSql ();
			int maxCountPool = GetMaxCountPool ();
			for (int i = 0; i < maxCountPool; i++) {
				// Existing children are reused by name; for example, i = 3 looks for "Audio_03"
				// and creates it only if absent.
				Transform tfChild = transform.Find ("Audio_" + i.ToString ("D2"));
				if (tfChild == null) {
					GameObject newGo = new GameObject ("Audio_" + i.ToString ("D2"));
					newGo.transform.parent = transform;
					newGo.transform.localPosition = Vector3.zero;
					newGo.transform.localScale = Vector3.one;
					tfChild = newGo.transform;
				}
				var tracer = tfChild.GetOrAddComponent<SoundTracer> ();
				listTracer.Add (tracer);
			}
			isInit = true;
		}

		void SetData_FromSql() {
			//common_info
			COUNT_MAX_POOL_EFFECT = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title = 'count_max_pool_effect'");
			COUNT_MAX_POOL_VOICE = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title = 'count_max_pool_voice'");
			COUNT_MAX_CHECK_SAME = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title = 'count_max_check_same'");
		}

		SoundTracer GetAudioSourceReady() {
			// With an empty list, such as a pool of size 0 for a type other than Voice or Effect,
			// this returns null and PlaySound stops.
			if (listTracer.Count <= 0) {
				return null;
			}
			SoundTracer retTracer = null;
			for (var i = 0; i < listTracer.Count; i++) {
				SoundTracer tracer = listTracer [i];
				if( ! tracer.IsPlaying) {
					retTracer = tracer;
					break;
				}
			}

			// When every tracer is busy the pool grows by one; with 10 tracers the new child is
			// "Audio_10", and it is initialized before use.
			if (retTracer == null) {
				GameObject newGo = new GameObject ("Audio_" + listTracer.Count.ToString ("D2"));
				newGo.transform.parent = transform;
				newGo.transform.localPosition = Vector3.zero;
				newGo.transform.localScale = Vector3.one;
				var tracer = newGo.transform.GetOrAddComponent<SoundTracer> ();
				retTracer = tracer;
				listTracer.Add (tracer);

				retTracer.Init ();
			}
			return retTracer;
		}

		public void ClearAllSound() {
			for (var i = 0; i < listTracer.Count; i++) {
				var tracer = listTracer [i];
				if (tracer == null) {
					continue;
				}
				// Calls Init on each tracer but keeps it in the list, so the pool size is
				// unchanged.
				tracer.Init ();
			}
		}

		string GetFilePathFromSoundType() {
			switch (CurManagerType) {
			case SoundType.Voice:
				return "Sound/Speech/ja_jp/";
			case SoundType.Effect:
				return "Sound/Effect/";
			default :
			return string.Empty;
			}
		}
		float GetSoundVolumeByType() {
			switch (CurManagerType) {
			case SoundType.Voice:
				return Singleton<OptionManager>.Instance.Volume_Voice;
			case SoundType.Effect:
				return Singleton<OptionManager>.Instance.Volume_Efx;
			default :
				return 0.7f;
			}
		}
		int GetMaxCountPool() {
			switch (CurManagerType) {
			case SoundType.Voice:
				return COUNT_MAX_POOL_VOICE;
			case SoundType.Effect:
				return COUNT_MAX_POOL_EFFECT;
			default :
				return 0;
			}
		}
		//너무 같은 사운드가 많으면 플레이 조건으로 switch
		bool CheckPlayingSameSoundCount(string _filePath) {
			int nCount = 0;
			for (var i = 0; i < listTracer.Count; i++) {
				SoundTracer tracer = listTracer [i];
				if (tracer == null) {
					continue;
				}
				if (tracer.AudioName.Equals (_filePath)) {
					nCount++;
				}
			}
			// With a limit of 3, three matching tracers still allow a play; four block it.
			return ( nCount > COUNT_MAX_CHECK_SAME );
		}
		//같은 보이스 주인의 음성이 들어오면 플레이 조건으로 switch
		bool CheckPlayingVoiceOwner(string _filePath) {
			if (CurManagerType != SoundType.Voice) {
				return false;
			}
			// _filePath 는 'ns_133_battle_start' 형식 이므로 _ 기준으로 가장 앞 에 있는 string을 릴리즈 스트링으로 설정
			string[] arrVoice = _filePath.Split (new char[]{ '_' });
			string releasePathKey = arrVoice [0];
			for (var i = 0; i < listTracer.Count; i++) {
				SoundTracer tracer = listTracer [i];
				if (tracer == null) {
					continue;
				}
				// Matches by substring against every tracer in the list, so any AudioName
				// containing the prefix counts, not only names that start with it.
				if (tracer.AudioName.Contains(releasePathKey)) {
					return true;
				}
			}
			return false;
		}


		public void PlaySound(MsgSound _x) {
			if (Singleton<OptionManager>.Instance == null) {
				return;
			}

			string audioFileName = string.Empty;
			if (string.IsNullOrEmpty (_x.fileName)) {
				//fileName 대입 없을때
				if (_x.audioClip == null) {
					return;
				}
				audioFileName = _x.audioClip.name;
			} else {
				//fileName 대입 있을때
				if (_x.fileName.Contains("/")) {
					// Example: "battle/ns_133_battle_start" yields the name "ns_133_battle_start"
					// for the checks, while the full fileName is still used for loading below.
					string[] arrSoundName = _x.fileName.Split (new char[]{ '/' });
					// The last segment of the path is used as the name, however deep the path.
					if(arrSoundName.Length > 0) {
						audioFileName = arrSoundName [arrSoundName.Length - 1];
					}
				} else {
					// '음성파일명'
					audioFileName = _x.fileName;
				}
			}
			// 같은 음성명이 일정 갯수 이상이면 재생 하지 않음
			if (CheckPlayingSameSoundCount (audioFileName)) {
				return;
			}
			// 보이스 재생시 tracerList에 같은 인물이 있으면 재생 하지 않음
			if (CheckPlayingVoiceOwner (audioFileName)) {
				return;
			}
			string filePath = string.Empty;
			SoundTracer tracer = GetAudioSourceReady();
			if (tracer == null) {
				return;
			}

			AudioClip clip = null;
			if (_x.audioClip == null) {
				if (string.IsNullOrEmpty (_x.fileName)) {
					return;
				}
				// The type folder is prepended to the whole fileName; an Effect manager given
				// "ui/click" loads "Sound/Effect/ui/click". A supplied audioClip skips loading and
				// leaves filePath empty for the tracer.
				filePath = GetFilePathFromSoundType () + _x.fileName;
				clip = Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy (filePath, typeof(AudioClip)) as AudioClip;
			} else {
				clip = _x.audioClip;
			}

			tracer.PlaySound (clip, filePath, _x.atStartTime, _x.atEndTime);
			// Volume is set after play starts, taken from the options for Voice or Effect and 0.7
			// for any other type.
			tracer.SetVolume (GetSoundVolumeByType ());
		}



		/// <summary>
		/// Applies one volume to every tracer without changing the option values that PlaySound
		/// reads.
		/// </summary>
		public void ControllSoundVolume(float _volume) {
			for (var i = 0; i < listTracer.Count; i++) {
				var tracer = listTracer [i];
				if (tracer == null) {
					continue;
				}
				tracer.SetVolume (_volume);
			}
		}


	}
}

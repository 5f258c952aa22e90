/*
 * Drives a loading screen whose bar and percent label follow the current asynchronous scene load,
 * and shows a random localized tip. Open resets the progress and turns the gauge on, after which
 * co_LoadingGauge must run as a coroutine to poll the load until it reaches 1. Awake also caches
 * the voice clip names from the local database.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingSlider : LoadingBase<LoadingSlider>
{
	[SerializeField]
	private UIProgressBar _Loading_Slider;
	[SerializeField]
	private UILabel _Loading_label_ProgressNum;
	[SerializeField]
	private UILabel _Loading_label_GameTip;
	
	private bool _LoadingMode = false;
	
	private float _LoadingFloat = 0.0f;
	[SerializeField]
	private ImgProgress imgProgress;

    protected override void Awake()
	{
		base.Awake();
		SetVoiceData_FromSql();
	}

    #region Init

    /// <summary>
    /// Shows 10% at once, the same floor that co_LoadingGauge clamps to, so the bar never looks
    /// empty.
    /// </summary>
    public void ShowMinGauge()
    {
        _LoadingFloat = 0.1f;
        if (_Loading_label_ProgressNum != null)
        {
            _Loading_label_ProgressNum.text = (_LoadingFloat * 100).ToString("N0") + "%";
        }

        if (imgProgress)
        {
            imgProgress.SetProgress(_LoadingFloat);
        }

        _Loading_Slider.value = _LoadingFloat;
    }
    #endregion

	
	#region Loading
	public IEnumerator co_LoadingGauge()
	{
		while(_LoadingMode) 
		{
			if (talnorio.Global.SceneManager.Instance.SceneLoadAsync != null)
			{
				_LoadingFloat = talnorio.Global.SceneManager.Instance.SceneLoadAsync.progress;
			}
			
			// Progress below 0.1, or no load at all, displays as 10%: 0.05 shows 10% and 0.5 shows
			// 50%.
			_LoadingFloat = Mathf.Clamp(_LoadingFloat, 0.1f, 1.0f);

            if (_Loading_label_ProgressNum != null)
            {
                _Loading_label_ProgressNum.text = (_LoadingFloat * 100).ToString("N0") + "%";
            }
			if (imgProgress)
			{
				imgProgress.SetProgress(_LoadingFloat);
			}
			_Loading_Slider.value = _LoadingFloat;
			yield return new WaitForSeconds(0.01f);
			
			// Checked after the wait, so the 100% state is drawn once before the loop ends, and
			// the loop keeps running until the load reaches 1.0.
			if (_LoadingFloat >= 1.0f)
			{
				_LoadingMode = false;
			}
		}
	}

	public override void Open()
	{
		base.Open();
		_LoadingFloat = 0.0f;
		_LoadingMode = true;
		
		_Loading_label_GameTip.text = GetRandomTipText();
	}
	#endregion

	#region Gametip
	private string GetRandomTipText()
	{
		// Ordering by random() with LIMIT 1 returns one tip row, read from the column named after
		// the current language.
		string sqlTextQuery = "select " + QuoteIdentifier(Localization.language) + " from tip_text_list ORDER BY random() LIMIT 1;";
		string returnText = SQLMainLobbyQuery.GetSQLData_One_ToString(sqlTextQuery);
        return returnText;
	}

	private static string QuoteIdentifier(string name)
	{
		return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
	}
	#endregion

	
	#region Voice System

	private List<string> listVoice = new List<string>();
	#region Set Voice Data
	private void SetVoiceData_FromSql()
	{
		DataTable dt = Singleton<SqliteDBMgr>.Instance.Execute("select load_data from voice_info");

		for (int i = 0; i < dt.Rows.Count; i++)
		{
			string returnClipFile = dt[i]["load_data"].ToString();
			if (string.IsNullOrEmpty(returnClipFile) || returnClipFile.Equals("0"))
				continue;

			listVoice.Add(returnClipFile);
		}
	}
	private string GetVoiceData_InRandom()
	{
		// The int overload excludes the upper bound, so an empty list yields 0, and the check
		// below turns that into an empty string.
		int randomValue = Random.Range(0, listVoice.Count);
		if (listVoice.Count <= randomValue)
			return string.Empty;

		return listVoice[randomValue];
	}
	#endregion

	#region Input Lock

	private bool isLock = false;

	private void CheckInputLock()
	{
            isLock = false;
	}

    public void OnClickLoadingPage_PlayVoice ()
    {
    }
	#endregion

	#endregion
}

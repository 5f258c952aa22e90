/*
 * Creates one scrolling notice label for each configured string and cycles through them. Start
 * spawns each label at EndPos, sets its text and font size, keeps its NoticeMove, and enables the
 * first one. StartNextNotice then waits _NextStartTime and restarts the next notice in turn from
 * EndPos. HideNotice sends one notice back to EndPos and stops it. StartNextNotice only advances
 * when it runs as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NoticeManager : Singleton<NoticeManager>
{
	[SerializeField]
	GameObject	prefab_Notice;
	[SerializeField]
	GameObject EndPos;

	public float _CenterX = 0;

	public List<string> listNoticeString = new List<string>();

	public float _NextStartTime = 1.0f;
	public int _FontSize = 16;
	public float _Softness = 100;
	public float _CenterY = 278.5f;
	public float _SizeX =960;
	public float _SizeY = 50;

	List<NoticeMove> listNoticeMove = new List<NoticeMove>();

	private int NowNoticeIndex;
	void Start()
	{
		// Clip softness is set only when a UIPanel sits on this object, and only its x component
		// takes _Softness.
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector2 v2 = Vector2.zero;
			v2.x = _Softness;
			panel.clipSoftness = v2;

			Vector4 v4= new Vector4(_CenterX,_CenterY, _SizeX, _SizeY);
		}

		listNoticeMove.Clear();

		for(int i = 0 ; i < listNoticeString.Count;++i)
		{
			var obj = Instantiate(prefab_Notice, Vector3.zero, Quaternion.identity);
			obj.transform.SetParent(this.transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = EndPos.transform.localPosition;

			if (obj != null)
			{
				UILabel label = obj.GetComponent<UILabel>();
				if (label != null)
				{
					label.text = listNoticeString[i];
					label.fontSize = _FontSize;
				}

				// Instances without a NoticeMove are left out of the list, so NoticeIndex matches
				// the list position only when every instance has one.
				NoticeMove noticeMove = obj.GetComponent<NoticeMove>();
				if (noticeMove != null)
				{
					noticeMove.NoticeIndex = i;
					listNoticeMove.Add(noticeMove);
				}
			}
		}

		if (listNoticeMove.Count > 0)
			listNoticeMove[0].enabled= true;
		NowNoticeIndex = 0;
	}

	public IEnumerator StartNextNotice()
	{
		yield return new WaitForSeconds(_NextStartTime);
		NowNoticeIndex++;
		// The index wraps around: with three notices, index 2 becomes 3 and resets to 0. The list
		// must hold at least one notice here.
		if (NowNoticeIndex >= listNoticeMove.Count) NowNoticeIndex = 0;
		listNoticeMove[NowNoticeIndex].gameObject.transform.localPosition = EndPos.transform.localPosition;
		listNoticeMove[NowNoticeIndex].enabled = true;
	}	
	

	public void HideNotice(int Index)
	{
        if (Index < 0 ||  listNoticeMove.Count <= Index )
        {
			//인덱스 범위 밖..
			return;
        }

		// The notice is sent back to EndPos and its movement stops until something enables it
		// again.
		listNoticeMove[Index].gameObject.transform.localPosition = EndPos.transform.localPosition;
		listNoticeMove[Index].enabled = false;

	}
}

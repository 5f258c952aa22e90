/*
 * Lays out mail entries as a vertical list, reusing pooled slot ("Pos") and mail ("Mail") objects
 * found under the UIPage_Mail scene object and instantiating prefabs only when a pool is empty.
 * CreatePosNMail places one slot per call and fills it through CreateMail, with PosNum counting
 * the slots placed so far. To clear the list, BlankMail has to run before BlankPos, because
 * BlankMail walks listPosObj and BlankPos empties it. InitPos resets the scroll position and
 * clipping.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using TMPro;

using talnorio.Global.UI;

using System.Linq;

using Unity.Linq;

using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby
{
	public class MailListManager : MonoBehaviour
	{
		
		/// <summary>
		/// Slots free for reuse; listPosObj holds the slots currently in the grid, in the order
		/// they were placed.
		/// </summary>
		List<GameObject> listPosPoolUnit = new List<GameObject>();
		List<GameObject> listPosObj = new List<GameObject>();

		List<GameObject> listMailPoolUnit = new List<GameObject>();
		
		[SerializeField] GameObject prefabPos;
		[SerializeField] GameObject prefabMail;

		GameObject posPoolObj;
		int PosNum;
		
		GameObject mailPoolObj;

		GameObject GridObj;

		Transform tran;

		/// <summary>
		/// Vertical spacing between slots in local units; slot n sits at y = -n * posLength.
		/// </summary>
		[SerializeField] float posLength = 155f;


		void CreateMailPool()
		{
			listMailPoolUnit.Clear();
			var root = GameObject.Find("UIPage_Mail");
			mailPoolObj = root.Child("view/Layer_Depth_1/Middle/Mail_List/MailPool");
            foreach (var i in mailPoolObj.Descendants().Where(x => x.name.Equals("Mail")))
            {
                listMailPoolUnit.Add(i);
            }
		}

		void CreatePosPool()
		{
			listPosPoolUnit.Clear();
			var root = GameObject.Find("UIPage_Mail");
			posPoolObj = root.Child("view/Layer_Depth_1/Middle/Mail_List/PosPool");
			GridObj = root.Child("view/Layer_Depth_1/Middle/Mail_List/UIGrid");

            // Any descendant whose name starts with Pos counts as a pooled slot, matching the
            // "Pos" + number names given in CreatePosNMail.
            foreach (var i in posPoolObj.Descendants().Where(x => x.name.StartsWith("Pos")))
            {
                listPosPoolUnit.Add(i);
            }
		}		
		
		void Awake()
		{
			CreatePosPool();
			CreateMailPool();
			PosNum = 0;
			tran = this.gameObject.transform;
		}
		
		public void CreatePosNMail(Mailbox.Mail _Mail, int _MailIndex)
		{
			if(listPosPoolUnit.Count > 0)
			{
				Transform posTransform = listPosPoolUnit[0].transform;
				
				posTransform.parent = GridObj.transform;
				posTransform.name = "Pos" + PosNum.ToString();

    			var tempPos = Vector3.zero;
    			// Slots stack downward from the grid origin: with PosNum 3 and the default
    			// posLength 155, y is -465.
    			tempPos.y = -(PosNum * posLength);

				posTransform.localPosition = tempPos;
				posTransform.localScale = Vector3.one;

				// Moving the slot out of the pool and into listPosObj keeps it from being handed
				// out twice.
				listPosPoolUnit.RemoveAt(0);
				listPosObj.Add(posTransform.gameObject);
				
				CreateMail(PosNum, _Mail, _MailIndex);
			}
			else
			{
				GameObject posObj = GameObject.Instantiate(prefabPos) as GameObject;
				Transform posTransform = posObj.transform;
				
				posTransform.parent = GridObj.transform;
				posTransform.name = "Pos" + PosNum.ToString();
				
				var tempPos = Vector3.zero;
    			tempPos.y = -(PosNum * posLength);

				posTransform.localPosition = tempPos;
				posTransform.localScale = Vector3.one;

				listPosObj.Add(posTransform.gameObject);

				CreateMail(PosNum, _Mail, _MailIndex);
			}
			PosNum++;
		}
		
		void CreateMail(int _Index, Mailbox.Mail _Mail, int _MailIndex)
		{
			if(listMailPoolUnit.Count > 0)
			{
				Transform mailTransform = listMailPoolUnit[0].transform;
				
				// _Index is the caller's PosNum, which matches the position of the slot just
				// appended to listPosObj, since both start at zero and grow by one per
				// CreatePosNMail call.
				mailTransform.parent = listPosObj[_Index].transform;
				mailTransform.localPosition = Vector3.zero;
				mailTransform.localScale = Vector3.one;
				
				MailManager tempMailManager = listMailPoolUnit[0].GetComponent<MailManager>();
				tempMailManager.ShowMailInfo(_Mail, _MailIndex);
				
				listMailPoolUnit.RemoveAt(0);
			}
			else
			{

				GameObject mailObj = GameObject.Instantiate(prefabMail) as GameObject;
				// Named Mail so that BlankMail's Child lookup and CreateMailPool's name filter
				// both find it.
				mailObj.name = "Mail";
				mailObj.transform.parent = listPosObj[_Index].transform;
				mailObj.transform.localPosition = Vector3.zero;
				mailObj.transform.localScale = Vector3.one;
				
				MailManager tempMailManager = mailObj.GetComponent<MailManager>();
				tempMailManager.ShowMailInfo(_Mail, _MailIndex);
			}
		}
		
		public void SetScrollEnable(bool _Enable)
		{
			this.GetComponent<UIScrollView>().enabled = _Enable;
		}
		
		public void InitPos()
		{
			// An enabled SpringPanel keeps moving the panel toward its target, so it is turned off
			// before the position is set.
			SpringPanel tempSpringPanel = this.GetComponent<SpringPanel>();
			if(tempSpringPanel != null)
			{
				tempSpringPanel.enabled = false;
			}
			
			var tempPos = new Vector3(0f, 13f, 0f);
			tran.localPosition = tempPos;

			UIPanel panel = this.GetComponent<UIPanel>();
			panel.clipOffset = Vector2.zero;
		}
		
		
		public void BlankPos()
		{
			// Walks from the end so that RemoveAt does not shift the entries still to be visited.
			for(int i = listPosObj.Count - 1; i >= 0 ; i--)
			{
				
				Transform tempPos = listPosObj[i].transform;
				
				tempPos.parent = posPoolObj.transform;
				tempPos.localPosition = Vector3.zero;
				tempPos.localScale = Vector3.one;
				
				listPosPoolUnit.Add(listPosObj[i]);
				listPosObj.RemoveAt(i);
			}
			
			// Restarts slot naming and y offsets at zero for the next fill.
			PosNum = 0;
		}
		
		public void BlankMail()
		{
			for(int i = 0; i < listPosObj.Count; i++)
			{
				// Each placed slot holds a child named Mail, put there by CreateMail.
				GameObject tempMail = listPosObj[i].Child("Mail");
				MailManager tempMailManager = tempMail.GetComponent<MailManager>();
				// Reward icons are cleared before the mail goes back to the pool.
				tempMailManager.BlankSRewardList();
				
				Transform tempMailTransform = tempMail.transform;
				
				tempMailTransform.parent = mailPoolObj.transform;
				tempMailTransform.localPosition = Vector3.zero;
				tempMailTransform.localScale = Vector3.one;
				
				listMailPoolUnit.Add(tempMail);
			}
		}		
	}
}

/*
 * On trigger contact, a collider tagged as the end starts the next notice, and one tagged as the
 * start hides the notice whose index comes from the parent's NoticeMove.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NoticeColCheck : MonoBehaviour {

	protected void OnTriggerEnter (Collider other)
	{
		if(other.gameObject.CompareTag("NoticeManagerEnd"))
		{
			StartCoroutine(NoticeManager.Instance.StartNextNotice());
		}
		else if (other.gameObject.CompareTag("NoticeManagerStart"))
		{
			NoticeMove nm = this.transform.parent.GetComponent<NoticeMove>();
			if (nm != null)
			{
				NoticeManager.Instance.HideNotice(nm.NoticeIndex);
			}
		}
	}
}

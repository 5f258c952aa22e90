/*
 * Base behaviour for pooled mini-game objects. SetGoalPosTarget places and shows an object.
 * Crashing, returning to the pool or any other disable all end with the object inactive. OnDisable
 * cancels any pending ReturnToPoolManager invoke and stops iTween, so a reused object starts
 * clean.
 */
using UnityEngine;

public class MiniGame2_BaseObject : MonoBehaviour 
{
	protected bool isCrashed = false;
	protected float despawnRemainTime;

	public virtual void SetGoalPosTarget(float _duration, Vector3 _startTarget, Vector3 _goalTarget)
	{
		ClearInvoke_ReturnToPoolManager();

		this.transform.localPosition = _startTarget;
		// Forward stays on +z and the local y axis turns toward the goal; for example, start
		// (0,0,0) and goal (1,0,0) point local y along +x.
		this.transform.localRotation = Quaternion.LookRotation(Vector3.forward, _goalTarget - _startTarget);
		this.gameObject.SetActive(true);
	}

	private void OnDisable()
	{
		ClearInvoke_ReturnToPoolManager();
		iTween.Stop(gameObject);
	}

	protected void ClearInvoke_ReturnToPoolManager()
	{
		if (this.IsInvoking("ReturnToPoolManager"))
			this.CancelInvoke("ReturnToPoolManager");
	}
    
	protected virtual void CrashTarget()
	{
		iTween.Stop(gameObject);
		this.gameObject.SetActive(false);
	}
    
	protected virtual void ReturnToPoolManager()
	{
		if (this.gameObject.activeInHierarchy)
			this.gameObject.SetActive(false);
	}
}

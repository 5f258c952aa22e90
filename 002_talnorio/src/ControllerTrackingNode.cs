/*
 * Each frame moves this object to trackingNode's position plus offsetPosition in world axes, and
 * turns it to the node's rotation followed by the offsetEulerRotation rotation; with no node set
 * it stays put.
 */
using UnityEngine;

public class ControllerTrackingNode : MonoBehaviour
{
	[SerializeField]
	private Transform trackingNode;
	[SerializeField]
	private Vector3 offsetPosition = Vector3.zero;
	[SerializeField]
	private Vector3 offsetEulerRotation = Vector3.one;
	
	private void TrackingParentNode()
	{
		if (this.trackingNode != null)
		{
			base.transform.position = this.trackingNode.position + this.offsetPosition;
			Quaternion quaternion = Quaternion.Euler(this.offsetEulerRotation);
			base.transform.rotation = this.trackingNode.rotation * quaternion;
			return;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		this.TrackingParentNode();
	}
}

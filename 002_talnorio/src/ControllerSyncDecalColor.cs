/*
 * Sets the sibling ParticleSystem's start color once, in Start, from clr, which must be assigned
 * before Start runs; later changes to clr have no effect.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ControllerSyncDecalColor : MonoBehaviour
{
	private ParticleSystem ps;
	[HideInInspector]
	public Color clr;

	private void Awake()
	{
		this.ps = base.GetComponent<ParticleSystem>();
		if (this.ps == null)
		{
			throw new System.Exception("not found ParticleSystem");
		}
	}

	private void Start()
	{
		ParticleSystem.MinMaxGradient minMaxGradient = new ParticleSystem.MinMaxGradient(this.clr);
		ParticleSystem.MainModule main = this.ps.main;
		main.startColor = minMaxGradient;
	}

	private void Update()
	{
	}
}

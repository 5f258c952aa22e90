/*
 * Turns off looping on every particle system in this object's hierarchy so the effect can end.
 * Once the main system is no longer alive, it either calls a one-shot callback or destroys the
 * game object.
 */
using UnityEngine;
using System;


public class ParticleAutoDestroy : MonoBehaviour
{

	private ParticleSystem		ps;
	private Action<ParticleAutoDestroy>	OnDisposeCallback = null;

	public ParticleAutoDestroy()
	{
	}

	void	loopSwitchOff( Transform _tr )
	{
		ParticleSystem	pt = _tr.GetComponent<ParticleSystem>();
		
		if ( pt != null )
		{
			var main = pt.main;
			main.loop = false;
		}

		foreach ( Transform _trChild in _tr)
		{
			loopSwitchOff(_trChild);
		}
	}

	public void	Play( Action<ParticleAutoDestroy> _OnDisposeCallback )
	{
		OnDisposeCallback = _OnDisposeCallback;
		ps.Play(true);
	}

	void Start()
	{
	}

	void Awake()
	{
		ps = GetComponent<ParticleSystem>();
		// The system may sit on a child object instead of this one.
		if (ps == null)
		{
			ps = GetComponentInChildren<ParticleSystem>();
		}

		if(ps != null)
		{
			var main = ps.main;
			main.loop = false;
		}

		//부모와 자식에게 설정된 Loop값을 false로 바꿔주는 코드
		loopSwitchOff(this.transform);

	}

	void Update()
	{
		if (ps != null)
		{
			if (!ps.IsAlive(true))
			{
				if (OnDisposeCallback != null)
				{
					// The callback is cleared after one call so it never repeats. If this keeps
					// updating and the system stays dead, a later frame destroys the object.
					OnDisposeCallback(this);
					OnDisposeCallback = null;
				}
				else
				{

					Destroy(this.gameObject);
				}
			}
		}

	}

}

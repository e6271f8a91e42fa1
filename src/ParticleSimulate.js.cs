/*
 * On clients whose local player is not a spectator, each LateUpdate rewinds the particle emitter
 * by the frame's Time.deltaTime and then advances it by the game's own delta.
 */
using UnityEngine;
using System;

[Serializable]
public class ParticleSimulate : MonoBehaviour
{
	ParticleEmitter _emitter;

	public virtual void LateUpdate()
	{

		if (_emitter == null || GameManager.instance == null)
			return;

		if (Network.isClient && GameManager.instance.localPlayer != null && GameManager.instance.localPlayer.team != Team.Spec)
		{
			const float step = 0.01f;
			var now = Time.deltaTime;
			// Rewinds in steps of at most 0.01; for example, a 0.025 frame gives -0.01, -0.01 and
			// -0.005.
			for(var time = 0f; time < now; time += step)
				if(now-time >= step)
					_emitter.Simulate(-step);
				else
					_emitter.Simulate(-(now-time));

			_emitter.Simulate(GameManager.instance.delta);
		}

	}

	public virtual void Awake()
	{
		_emitter = GetComponent<ParticleEmitter>();
	}
}

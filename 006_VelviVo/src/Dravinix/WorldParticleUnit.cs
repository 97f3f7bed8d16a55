/*
 * A pooled world effect that plays all of its child ParticleSystems. Once played, it returns
 * itself to WorldParticleUnitMgr when they have all finished. The manager sets PoolKey and calls
 * Play, then Update polls IsPlaying each frame and calls Recycle when autoRecycle is on. Recycle
 * clears the played flag, so polling stops until the next Play.
 */
using UnityEngine;

namespace Dravinix
{
	public class WorldParticleUnit : MonoBehaviour
	{
		public string PoolKey { get; private set; }

		[Header("手动控制")]
		public bool manualCtrl = true;

		public void SetPoolKey(string key)
		{
			PoolKey = key;
		}
		
		/// <summary>
		/// 手动控制时只会播放一次（Play->Playing播放完->recoverAutoRecycle自动回收）
		/// 若要反复播放，请保持 manualCtrl为false
		/// </summary>
		public bool autoRecycle = true;
		
		[ShowInInspector]
		ParticleSystem[] Particles;

		void Awake()
		{
			// Cached once, so systems added to the hierarchy later are not controlled.
			this.Particles = this.GetComponentsInChildren<ParticleSystem>();
		}

		void OnEnable()
		{
			// With manualCtrl, enabling leaves the effect stopped; otherwise it plays on enable.
			if (this.manualCtrl)
			{
				Stop();
				return;
			}
			
			Play();
		}

		void OnDisable()
		{
			Stop();
		}

		private bool played = false;
		
		void Update()
		{
			if (!played)
			{
				return;
			}
			
			if (autoRecycle && !this.IsPlaying())
			{
				Recycle();
			}
		}

		public bool IsPlaying()
		{
			if (this.Particles != null && this.Particles.Length > 0)
			{
				foreach (var ps in this.Particles)
				{
					if (ps == null)
					{
						continue;
					}

					if (ps.isPlaying)
					{
						return true;
					}
				}
			}

			return false;
		}
		
		public void Play()
		{
			// Activating first triggers OnEnable, so with manualCtrl its Stop runs before the loop
			// below plays the systems.
			this.gameObject.SetActive(true);

			if (this.Particles != null && this.Particles.Length > 0)
			{
				// Set only when there is at least one system, so an empty unit is never
				// auto-recycled.
				played = true;
				
				foreach (var ps in this.Particles)
				{
					if (ps == null)
					{
						continue;
					}

					ps.Play();
				}
			}
		}
		
		
		public void Stop()
		{
			if (this.Particles != null && this.Particles.Length > 0)
			{
				foreach (var ps in this.Particles)
				{
					if (ps == null)
					{
						continue;
					}

					ps.Stop();
				}
			}
		}
		
		//因为循环特效从不播放状态设置stop时同样也会播一次特效，所以单独封装
		[InspectorButton(InspectorDiplayMode.InspectorModeInPlayShow)]
		public void StopAndRecycle()
		{
			if (this.Particles != null && this.Particles.Length > 0)
			{
				foreach (var ps in this.Particles)
				{
					if (ps == null)
					{
						continue;
					}

					// Each array entry is stopped itself, so children are excluded, and
					// StopEmittingAndClear removes particles that are already alive.
					ps.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
				}
			}
			
			Recycle();
		}

		private void Recycle()
		{
			played = false;
			
			// Without a manager, the unit is left in place and only stops being polled.
			if (MonoSingleton<WorldParticleUnitMgr>.Exist())
			{
				MonoSingleton<WorldParticleUnitMgr>.Inst.Recycle(this);
			}
		}
	}
}

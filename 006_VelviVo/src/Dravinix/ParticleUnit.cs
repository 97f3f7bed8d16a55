/*
 * Wraps the ParticleSystems under a GameObject as a named effect that can be played and stopped by
 * name. Each enabled instance registers itself in a static list. The static Play, Stop and Exist
 * calls search that list for an active unit with a matching unitName and subIndex. Playing starts
 * the first system in the list, plays a UI sound chosen by unitName, and stores an optional
 * callback that Update fires once no system is playing. ParticleDuration estimates how long a
 * one-shot effect lasts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Dravinix
{
	public class ParticleUnit : MonoBehaviour
	{
		public string unitName;//名字
		public int subIndex;//名字相同下的索引,默认为0

		/// <summary>
		/// Filled in Awake from this object and its children; null entries are pruned on play and
		/// stop.
		/// </summary>
		[InspectorReadOnly]
		public List<ParticleSystem> particles;

		#region Play利用BeginningParticle特效的持续时间异步结束事件
		/// <summary>
		/// Update invokes this once IsPlaying turns false and then clears it, so each callback
		/// fires at most once.
		/// </summary>
		System.Action CallBack;
		#endregion

		[Header("手动控制")]
		public bool manualCtrl = true;	//禁用或启用后是否需要调用Play和Stop

		[ContextMenu("播放特效")]
		public bool Play(System.Action CallBack = null)
		{
			particles.RemoveAll(efx => efx == null);//清空无效引用
			if (particles == null || particles.Count == 0)
			{
				return false;
			}
			// Restarts an effect that is already playing instead of layering a second play on top
			// of it.
			if (IsPlaying)
			{
				Stop();
			}
			// Unity's Play defaults to including child systems, so the whole hierarchy under the
			// first system starts.
			particles[0].Play();
			PlayAudio();

			// A null argument leaves any earlier pending callback in place.
			if (CallBack != null)
			{
				this.CallBack = CallBack;
			}
			return true;
		}

		public bool Stop()
		{
			if (particles != null)
			{
				particles.RemoveAll(efx => efx == null);//清空无效引用
			}
			if (particles == null || particles.Count == 0)
			{
				return false;
			}
			particles[0].Stop();
			return true;
		}
		
		//因为循环播放的粒子设置stop时同样也会播一次特效，所以单独封装
		public bool StopAndRemoveExistedParticles()
		{
			if (particles != null)
			{
				particles.RemoveAll(efx => efx == null);//清空无效引用
			}
			if (particles == null || particles.Count == 0)
			{
				return false;
			}

			// StopEmittingAndClear also removes particles that are already alive, unlike the plain
			// Stop above, which lets them finish.
			particles[0].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
			return true;
		}

		public void PlayAudio()
		{
			// Only these names make a sound; "Fighting" and every other name are silent.
			switch (unitName)
			{
				case "NewPlane":
					UnitsAudioHelper.PlayUIClip("NewPlane");
					break;
				case "Fighting":
					break;
				case "WinTeam":
					UnitsAudioHelper.PlayUIClip("WinTeam");
					break;
				case "DefenceWin":
					UnitsAudioHelper.PlayUIClip("DefenceWin");
					break;
				case "LoseTeam":
					UnitsAudioHelper.PlayUIClip("LoseTeam");
					break;
				case "AttackLose":
					UnitsAudioHelper.PlayUIClip("AttackLose");
					break;
				default:
					break;
			}
		}

		public bool IsPlaying
		{
			get
			{
				if (particles == null || particles.Count == 0)
				{
					return false;
				}
				// True while any listed system reports playing.
				return particles.Any(p => p.isPlaying);
			}
		}

		void Update()
		{
			if (CallBack != null && !IsPlaying)
			{
				CallBack();
				CallBack = null;
			}
		}

		/// <summary>
		/// Register and UnRegister run from OnEnable and OnDisable, so only enabled units can be
		/// found by the static lookups. The Contains check keeps each unit listed once.
		/// </summary>
		void Register()
		{
			list.RemoveAll(efx => efx == null);//清楚引用
			if (!list.Contains(this))
				list.Add(this);
		}

		void UnRegister()
		{
			list.RemoveAll(efx => efx == null);//清楚引用
			if (list.Contains(this))
				list.Remove(this);
		}

		//-----------------static api-begin-----------------
		static List<ParticleUnit> list = new List<ParticleUnit>();

		/// <summary>
		///播放特效：name名字，CallBack为持续特效播放结束的异步回调，一次性特效无该回调
		/// </summary>
		public static bool Play(string name, System.Action CallBack = null)
		{
			return Play(name, 0, CallBack);
		}

		public static bool Play(string name, int index, System.Action CallBack = null)
		{
			var efx = GetUnit(name, index);
			if (efx != null)
				efx.Play(CallBack);
			return efx != null;
		}

		/// <summary>
		/// 停止特效
		/// </summary>
		/// <param name="name"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public static bool Stop(string name, int index = 0)
		{
			ParticleUnit efx = GetUnit(name, index);
			if (efx)
			{
				efx.Stop();
			}
			return efx != null;
		}
		
		/// <summary>
		/// 因为循环播放的粒子设置stop时同样也会播一次特效，所以单独封装
		/// </summary>
		/// <param name="name"></param>
		/// <param name="index"></param>
		/// <returns></returns>
		public static bool StopAndRemoveExistedParticles(string name, int index = 0)
		{
			ParticleUnit efx = GetUnit(name, index);
			if (efx)
			{
				efx.StopAndRemoveExistedParticles();
			}
			return efx != null;
		}

		/// <summary>
		/// Returns the first listed unit whose name and subIndex match and whose GameObject is
		/// active in the hierarchy. If several match, the earliest registered one wins, and null is
		/// returned if none match.
		/// </summary>
		static ParticleUnit GetUnit(string name, int index = 0)
		{
			for (int i = 0, n = list.Count; i < n; i++)
			{
				if (list[i] == null)
					continue;
				if (list[i].unitName.Equals(name) && list[i].subIndex == index && list[i].gameObject.activeInHierarchy)
					return list[i];
			}
			return null;
		}

		public static bool Exist(string name, int index = 0)
		{
			return GetUnit(name, index) != null;
		}
		//-----------------static api-end-------------------

		//-----------------Edit UI begin--------------------
		[Header("特效大小")]
		[ScaleAttribute("SetParticleScale", 0.1f, 10f)]
		public float ParticleScale = 1f;
		private void SetParticleScale(float scale)
		{
			if (particles == null || particles.Count == 0)
			{
				GetComponentsInChildren<ParticleSystem>(particles);
			}
			ParticleScale = scale;
		}

		//-----------------Edit UI end----------------------
		//-----接BattleLoading添加时间检测-------Begin-----------
		public static float ParticleDuration(string name, int index = 0)
		{
			// An unknown name gives a null unit, which yields 0.
			return ParticleDuration(GetUnit(name, index));
		}

		//计算特效播放时长，无法统计时返回-1
		static float ParticleDuration(ParticleUnit particle)
		{
			// 0 means there is no unit, which is distinct from -1, meaning the duration cannot be
			// measured.
			if (particle == null)
				return 0f;
			//计算每个粒子系统的播放时间，返回时间最长的一个
			var sys = particle.GetComponentsInChildren<ParticleSystem>();
			float maxDuration = 0f;
			foreach (var item in sys)
			{
				//只统计开启发射的粒子系统
				if (item.emission.enabled)
				{
					var main = item.main;
					//判断循环
					if (main.loop || main.startLifetime.mode != ParticleSystemCurveMode.Constant)
					{//循环或非固定寿命，无法统计时长
						// A single looping or curve-lifetime system makes the whole effect
						// unmeasurable, even if other systems were already counted.
						return -1f;
					}
					float val = 0f;
					// Example: with delay 0.5, lifetime 2 and duration 3, a zero emission rate
					// gives 2.5, and a positive rate gives 0.5 + max(3, 2) = 3.5.
					if (item.emission.rateOverTimeMultiplier <= 0)
					{//单一，延迟时间+起始常量值
						val = main.startDelayMultiplier + main.startLifetime.constant;
					}
					else {//延迟时间+持续时间与起始寿命中的较大值
						val = main.startDelayMultiplier + Mathf.Max(main.duration, main.startLifetime.constant);
					}
					if (val > maxDuration)
					{
						maxDuration = val;
					}
				}
			}
			return maxDuration;
		}
		//-----接BattleLoading添加时间检测-------End-----------

		void Awake()
		{
			GetComponentsInChildren<ParticleSystem>(particles);
		}

		void OnEnable()
		{
			// With manualCtrl, enabling leaves the effect stopped until Play is called; without
			// it, the effect plays as soon as it is enabled.
			if (manualCtrl)
			{
				Stop();
			}
			else
			{
				Play();
			}
			Register();
		}

		void OnDisable()
		{
			// Removal from the static list makes static lookups skip this unit while it is
			// disabled.
			Stop();
			UnRegister();
		}


		void OnDestroy()
		{
		}
	}
}

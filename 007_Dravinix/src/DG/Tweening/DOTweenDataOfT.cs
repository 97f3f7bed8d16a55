// The project's tween presets (start, end, duration, curve) that its pages feed to DOTween; own code from the callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	[Serializable]
	public class DOTweenData<T>
	{
		public T StartValue;
		public T EndValue;
		public float Duration = 1f;
		/// <summary>Ease of the tween; linear unless set.</summary>
		public AnimationCurve AnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		/// <summary>Extra timings read by some callers: [0] a delay, [1] the return duration.</summary>
		public List<float> DurationList = new List<float>();
	}

	[Serializable]
	public class FloatDoTweenData : DOTweenData<float>
	{
		public FloatDoTweenData() { StartValue = 0f; EndValue = 1f; }
	}
}

/*
 * Serializable tween-data classes that bind the generic DOTweenData base to Vector3, Vector2 or
 * Color. Each constructor runs the base constructor first and then overwrites StartValue and
 * EndValue with its own defaults.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace DG.Tweening
{
	[Serializable]
	public class Vector3DOTweenData : DOTweenData<Vector3>
	{
		public Vector3DOTweenData():base()
		{
			this.StartValue = Vector3.zero;
			this.EndValue = Vector3.one;
		}
	}
	
	[Serializable]
	public class Vector2DOTweenData : DOTweenData<Vector2>
	{
		public Vector2DOTweenData():base()
		{
			this.StartValue = Vector2.zero;
			this.EndValue = Vector2.zero;
		}
	}
	[Serializable]
	public class ColorDOTweenData : DOTweenData<Color>
	{
		public ColorDOTweenData():base()
		{
			this.StartValue = Color.white;
			this.EndValue = Color.white;
		}
	}
}

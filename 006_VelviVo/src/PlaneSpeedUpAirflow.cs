/*
 * Fades a speed-up airflow mesh in and out by writing _Alpha to its shared material.
 * StartSpeedUpEffect activates the object and fades up to maxAlpha over 2 seconds.
 * StopSpeedUpEffect fades from the current alpha to zero over 1 second, then deactivates the
 * object. Both first stop any running fade, so only one fade runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Effect;
using UnityEngine;

public class PlaneSpeedUpAirflow : MonoBehaviour
{
	public MeshRenderer render;
	public float maxAlpha = 0.8f;

	private bool isSpeeding;
	public bool IsSpeeding
	{
		get
		{
			return isSpeeding;
		}
	}
	private float alpha;

	private void Start()
	{
		SetAlpha(0);
		SetActive(false);
	}

	private void SetAlpha(float alpha)
	{
		this.alpha = alpha;
		// Writes to sharedMaterial, so every renderer using that material changes too.
		render.sharedMaterial.SetFloat("_Alpha", alpha);
	}

	public void StartSpeedUpEffect()
	{
		SetActive(true);
		SetAlpha(0);
		StopAllCoroutines();
		StartCoroutine("Fadein");
	}

	public void StopSpeedUpEffect()
	{
		isSpeeding = false;
		StopAllCoroutines();
		StartCoroutine("Fadeout");
	}

	private void SetActive(bool active)
	{
		isSpeeding = active;
		gameObject.SetActive(active);
	}

	private IEnumerator Fadein()
	{
		float startTime = Time.time;
		float currentAlpha = alpha;
		while (currentAlpha < maxAlpha)
		{
			yield return Yielders.EndOfFrame;
			// Alpha is computed from elapsed time, not from the start value: with maxAlpha 0.8 it
			// is 0.4 after 1 s and reaches 0.8 at 2 s.
			currentAlpha = (Time.time - startTime) / 2f * maxAlpha;
			SetAlpha(currentAlpha);
		}
		currentAlpha = maxAlpha;
		SetAlpha(currentAlpha);
		yield return Yielders.EndOfFrame;
	}

	private IEnumerator Fadeout()
	{
		float startTime = Time.time;
		float startAlpha = alpha;
		while (alpha > 0)
		{
			yield return Yielders.EndOfFrame;
			float currentAlpha = (Time.time - startTime) / 1f;
			currentAlpha = Mathf.Clamp01(1 - currentAlpha);
			// Scales from the alpha at the moment of stopping: from 0.6, after 0.5 s alpha is 0.3,
			// and at 1 s it is 0.
			SetAlpha(startAlpha * currentAlpha);
		}
		yield return Yielders.EndOfFrame;
		SetActive(false);
	}
}

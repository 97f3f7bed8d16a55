/*
 * Plays queued achievement pop-ups. Refresh takes a queue of unlock entries from the page
 * parameters and, when Level2 or Level4 exists, runs PlayTweenInQueue. For each entry, that
 * coroutine sets the star count and name, then waits for PlayStarTween to slide the panel in,
 * animate the stars and slide it back. The page hides itself when the queue is empty, missing or
 * the scene check fails. OnDismiss stops the coroutines and clears the parameters and the queue.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UIBinding;
using Dravinix;
using System.Collections;
using System.Collections.Generic;

namespace VelviVo
{
	public partial class PopPage_Achieve : AbstractPage
	{
		/// <summary>
		/// Set before the stars start and cleared by the last star's completion callback;
		/// PlayStarTween polls it each frame.
		/// </summary>
		private bool isPlayingStarTween = false;
		public float moveDuration = 0.4f;

		[Header("进出动画")]
		public AnimationCurve bringCurve = new AnimationCurve();
		public AnimationCurve dismissCurve = new AnimationCurve();
		public RectTransform tweenTarget;
		public Animation[] starAnims;// [0,3]星代表升级几颗星
		public int starCount;
		private Queue<UnlockAchievementInfo> infoQueue = new Queue<UnlockAchievementInfo>();

		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			this.Refresh();
		}

		public override void OnDismiss(bool destroyed)
		{
			StopAllCoroutines();
			this.Param.Clear();
			if (infoQueue != null)
			{
				infoQueue.Clear();
			}
			base.OnDismiss(destroyed);
		}

		private void Refresh()
		{
			HideAllStar();
			infoQueue = this.Param.ContainsKey("info") ? (Queue<UnlockAchievementInfo>)this.Param["info"] : null;
			if (infoQueue == null || !IsCurrentSceneCanPopAchievements())
			{
				this.Hide(false);
				return;
			}
			this.transform.SetAsLastSibling();
			StartCoroutine(PlayTweenInQueue());
		}

		private void GetAchieveData(UnlockAchievementInfo info)
        {
			starCount = info.toStar;
			Achi = info.name;
		}

		private IEnumerator PlayTweenInQueue()
        {
			while (infoQueue.Count > 0)
			{
				var info = infoQueue.Dequeue();
				GetAchieveData(info);
				yield return StartCoroutine(PlayStarTween());
			}
			Hide(false);
		}

		private bool IsCurrentSceneCanPopAchievements()
		{
			if (MonoSingleton<Level2>.Exist() || MonoSingleton<Level4>.Exist())
			{
				return true;
			}
			return false;
		}

		private IEnumerator PlayStarTween()
		{
			if (starCount < 1)
				yield break;
			// Start delays per star in seconds: the first star starts at once, and each later one
			// starts 0.2 s after the previous.
			float[] startAnimWaitTime = new float[] {0, 0.2f, 0.2f};
			if (tweenTarget != null)
			{
				UnitsAudioHelper.PlayUIClip("Achievement");
				isPlayingStarTween = true;
				var anchorX = tweenTarget.anchoredPosition.x;
				// Slides the panel to the mirrored X position, and it slides back later.
				// SetUpdate(true) runs both moves on unscaled time, like the realtime waits, so
				// they play even with the time scale at zero.
				yield return tweenTarget.DOAnchorPosX(-anchorX, moveDuration).SetEase(bringCurve).SetUpdate(true).WaitForCompletion();
				for (int i = 0; i < starCount; i++)
				{
					yield return new WaitForSecondsRealtime(startAnimWaitTime[i]);
					var anim = starAnims[i];
					anim.transform.SetAsLastSibling();
					anim.GetComponent<Image>().enabled = true;
					// The loop variable is copied because a for loop's variable is shared by every
					// lambda; without the copy each callback would see i at its final value.
					var starIndex = i;
					StartCoroutine(anim.Play(anim.clip.name,false,()=> {
						if (starIndex >= starCount - 1)
						{
							isPlayingStarTween = false;
						}
					}));
					
				}

				while (isPlayingStarTween)
				{
					yield return null;
				}

				yield return new WaitForSecondsRealtime(0.2f);
				yield return tweenTarget.DOAnchorPosX(anchorX, moveDuration).SetEase(dismissCurve).SetDelay(1f).SetUpdate(true).WaitForCompletion();
				HideAllStar();
			}
		}

		private void HideAllStar()
        {
			for (var i = 0; i < starAnims.Length; i++)
            {
				starAnims[i].GetComponent<Image>().enabled = false;
            }
        }
	}
}

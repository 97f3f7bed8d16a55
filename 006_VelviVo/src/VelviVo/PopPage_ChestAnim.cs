/*
 * Plays a one-off chest reward animation and closes the page when it ends. OnBringIn reads the
 * chest id from the page parameters. After a 0.1 s delay, it finds start and end points on the
 * active MainPage or MapUIPage, places the icon and builds a DOTween sequence. The icon fades in,
 * grows and drifts up from the start point, then shrinks and fades as it flies to the chest
 * button.
 */
namespace VelviVo
{
	using DG.Tweening;
	using UIBinding;
	using UnityEngine;
	using UnityEngine.UI;
	using DravinixText = UnityEngine.UI.Text;
	using Dravinix;
	public partial class PopPage_ChestAnim : AbstractPage
	{
		public RectTransform tweenTarget;

		[Header("宝箱生成动画参数")]
		public float bornTime_Alpha = 1.0f;
		public AnimationCurve bornCurve_Alpha = AnimationCurve.Linear(0, 0, 1, 1);

		[Space]
		public float bornTime_Scale = 2.0f;
		public float bornStart_Scale = 0.3f;
		public float bornEnd_Scale = 1.5f;
		public AnimationCurve bornCurve_ScaleX = AnimationCurve.Linear(0, 0, 1, 1);
		public AnimationCurve bornCurve_ScaleY = AnimationCurve.Linear(0, 0, 1, 1);

		[Space] public float bornTime_Move = 1.5f;
		public Vector2 bornDistance_Move = new Vector2(0,200);
		public AnimationCurve bornCurve_Move = AnimationCurve.Linear(0, 0, 1, 1);

		[Header("飞入动画参数")]
		public float flyTime = 0.8f;
		public float flyDelayTime = 0.2f;
		[Space]
		public AnimationCurve flyCurve_Alpha = AnimationCurve.Linear(0, 0, 1, 1);
		[Space]
		public float flyEnd_Scale = 0.2f;
		public AnimationCurve flyCurve_Scale = AnimationCurve.Linear(0, 0, 1, 1);
		[Space]
		public AnimationCurve flyCurve_MoveX = AnimationCurve.Linear(0, 0, 1, 1);
		public AnimationCurve flyCurve_MoveY = AnimationCurve.Linear(0, 0, 1, 1);

		private Vector2 startAnchorPos;
		private Vector2 endAnchorPos;
		private RectTransform myRect;
		private int chestId;
		private float bornTime;
		private Vector2 stepAnchorPos;

		public override void OnCreate()
		{
			myRect = this.transform.GetComponent<RectTransform>();
		}

		public override void OnBringIn()
		{
			// If the chest id is missing or not positive, or tweenTarget is unset, the page closes
			// at once without animating.
			chestId = Param.TryPopGet("chestId", 0);

			if (chestId > 0 && tweenTarget != null)
			{
				Invoke("DoPlayTween", 0.1f);
			}
			else
			{
				Hide(false);
			}
		}

		/// <summary>
		/// Order matters: DoReadyForTween places the icon at the start position that this first
		/// step finds.
		/// </summary>
		void DoPlayTween()
		{
			GetStartAndEndAnchorPos();
			DoReadyForTween();
			PlayTween();
		}

		void GetStartAndEndAnchorPos()
		{
			// If neither page is active, both positions keep their previous values.
			if (PageMgr.IsPageActive("MainPage"))
			{
				var mainPage = PageMgr.GetExistedPage("MainPage").transform;
				var startWorldPos = mainPage.FindChildByPath("Bottom/Btns/BuyOrFight").position;
				var endWorldPos = mainPage.FindChildByPath("Right/Btns/Chest").position;

				startAnchorPos = PageHepler.GetUIAnchorPositionByWorldPosition(startWorldPos, myRect);
				endAnchorPos = PageHepler.GetUIAnchorPositionByWorldPosition(endWorldPos, myRect);
			}
			else if (PageMgr.IsPageActive("MapUIPage"))
			{
				// On the map, the start point is the world position registered for the posId
				// parameter.
				var posId = Param.TryPopGet("posId", string.Empty);

				Vector3 tmpVect3 = Vector3.zero;
				MapBuildingPosMgr.Inst.TryGetPos(posId, out tmpVect3);
				var startWorldPos = tmpVect3;

				var mapUIPage = PageMgr.GetExistedPage("MapUIPage").transform;
				var endWorldPos = mapUIPage.FindChildByPath("Right/Chest").position;

				startAnchorPos = PageHepler.GetUIAnchorPositionByWorldPosition(startWorldPos, myRect);
				endAnchorPos = PageHepler.GetUIAnchorPositionByWorldPosition(endWorldPos, myRect);
			}
		}

		void DoReadyForTween()
		{
			ChestIcon = UIDataUtils.GetChestIcon(this.chestId);
			tweenTarget.transform.localScale = Vector3.one * bornStart_Scale;
			IconAlpha = 0.0f;
			tweenTarget.anchoredPosition = startAnchorPos;

			// The birth phase lasts as long as its longest part: with the default 1, 2 and 1.5
			// seconds, bornTime is 2.
			bornTime = Mathf.Max(bornTime_Alpha, bornTime_Move, bornTime_Scale);
			stepAnchorPos = startAnchorPos + bornDistance_Move;
		}

		void PlayTween()
		{
			Sequence sq = DOTween.Sequence().OnComplete(() => { Hide(false); }).SetAutoKill(true);

			sq.Append(DOTween.To(() => 0f, x => IconAlpha = x, 1f, bornTime_Alpha).SetEase(bornCurve_Alpha));
			sq.Join(tweenTarget.transform.DOScaleX(bornEnd_Scale, bornTime_Scale).SetEase(bornCurve_ScaleX));
			sq.Join(tweenTarget.transform.DOScaleY(bornEnd_Scale, bornTime_Scale).SetEase(bornCurve_ScaleY));
			sq.Join(tweenTarget.DOAnchorPos(stepAnchorPos, bornTime_Move).SetEase(bornCurve_Move));

			// With the defaults, the pause before the fly phase is 2 - 1 + 0.2 = 1.2 seconds.
			sq.AppendInterval(bornTime - bornTime_Alpha + flyDelayTime);
			sq.Append(DOTween.To(() => 1f, x => IconAlpha = x, 0f, flyTime).SetEase(flyCurve_Alpha));
			sq.Join(tweenTarget.transform.DOScale(flyEnd_Scale, flyTime).SetEase(flyCurve_Scale));
			// X and Y move on separate curves, so the flight path can bend.
			sq.Join(tweenTarget.DOAnchorPosX(endAnchorPos.x, flyTime).SetEase(flyCurve_MoveX));
			sq.Join(tweenTarget.DOAnchorPosY(endAnchorPos.y, flyTime).SetEase(flyCurve_MoveY));
		}

	}
}

/*
 * Drives the show and hide animations of the guide dialog's figure and speech bubble, using iTween
 * for movement, scale and punch effects and DOTween for the fade. Callers first bring the figure
 * in and then show the dialog from the completion callback. To reverse this they call HideDialog
 * and then BringOutFigure. Every tween ignores the time scale, so the sequence also plays while
 * the game is paused. Each completion callback is kept in its own field and replaced by the next
 * call of the same kind, and the private On...Complete methods forward to these fields.
 */
using UnityEngine;
using DG.Tweening;

namespace VelviVo
{
	public class BattlefieldGuideDialogTweenCtl : MonoBehaviour 
	{
		/// <summary>
		/// Local position the figure starts from when brought in and returns to when brought out.
		/// </summary>
		public Vector3 figurePosFrom = new Vector3(400,400,0);
		public Vector3 figurePosTo = new Vector3(-236,400,0);
		public float punchDialogTime = 0.6f;
		public iTween.EaseType punchDialogEaseType = iTween.EaseType.linear;
        public float punchAmount = 40;
		public float fadeinTime = 0.2f;
        public GameObject dialog;
        public GameObject role;

        public bool IsActive
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

		System.Action onHideDialogCompleteHandle;
		System.Action onBringInFigureCompleteHandle;
		System.Action onBringOutFigureCompleteHandle;

        /// <summary>
        /// Toggles this controller's own object; passing true deactivates it, and IsActive then
        /// reports false.
        /// </summary>
        public void Hide(bool isHide)
        {
            gameObject.SetActive(!isHide);
        }

        void OnHideDialogComplete()
		{
			if( null != onHideDialogCompleteHandle )
			{
				onHideDialogCompleteHandle();
			}

		}

		void OnBringInFigureComplete()
		{
			if( null != onBringInFigureCompleteHandle )
			{
				onBringInFigureCompleteHandle();
			}
        }
        void OnBringOutFigureComplete()
        {
            if (null != onBringOutFigureCompleteHandle)
            {
                onBringOutFigureCompleteHandle();
            }
        }

        public void BringInFigure(System.Action onBringInFigureCompleteHandle)
		{
            this.onBringInFigureCompleteHandle = onBringInFigureCompleteHandle;
            dialog.SetActive(false);
			role.transform.localPosition = figurePosFrom;

			// The figure slides for 0.2s while a 15-degree punch on z starts at 0.1s and lasts
			// 0.4s. Both end at 0.5s, which is when the completion timer below fires.
			iTween.MoveTo( role, iTween.Hash( "position", figurePosTo, "easetype", iTween.EaseType.linear, "time", 0.2f, "ignoretimescale", true,"islocal", true ) );
			iTween.PunchRotation( role, iTween.Hash( "amount", new Vector3(0,0,15f), "easetype", iTween.EaseType.linear , "time", 0.4f, "ignoretimescale", true ,"delay", 0.1f, "space",Space.World));

			RealTimeInvoker.InvokeDelay(OnBringInFigureComplete, 0.5f);
        }

        public void BringOutFigure(System.Action onBringOutFigureCompleteHandle)
        {
            this.onBringOutFigureCompleteHandle = onBringOutFigureCompleteHandle;

            // The completion is found by method name on this object, so renaming
            // OnBringOutFigureComplete silently stops the callback.
            iTween.MoveTo(role, iTween.Hash("position", figurePosFrom, "easetype", iTween.EaseType.linear, "time", 0.1f, "ignoretimescale", true, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "OnBringOutFigureComplete"));
        }

        public void ShowDialog()
        {
            Dravinix.UnitsAudioHelper.PlayUIClip("Dialog_ShowDialog", false);

            dialog.SetActive(true);
            // Scale starts at zero so the bubble grows to full size over 0.4s.
            dialog.transform.localScale = new Vector3(0,0,0);
            iTween.ScaleTo(dialog, iTween.Hash("scale", new Vector3(1, 1, 1), "easetype", iTween.EaseType.linear, "time", 0.4f, "ignoretimescale", true,"space",Space.World));
            iTween.PunchRotation(dialog, iTween.Hash("amount", new Vector3(0, 0, punchAmount), "easetype", punchDialogEaseType, "time", punchDialogTime, "ignoretimescale", true, "delay", 0f, "space",Space.World));

			var canvasGroup = dialog.GetComponent<CanvasGroup>();
			if (canvasGroup != null)
			{
				canvasGroup.alpha = 0;
				// SetUpdate(true) runs the fade on unscaled time, matching the iTween calls; a
				// dialog without a CanvasGroup gets no fade.
				DG.Tweening.DOTween.To(()=> canvasGroup.alpha, x=> canvasGroup.alpha = x, 1, fadeinTime).SetUpdate(true);
			}
		}

		public void HideDialog(System.Action onCompleteHandle)
		{
			onHideDialogCompleteHandle = onCompleteHandle;
            // Shrinks the bubble to zero in 0.1s; as in BringOutFigure, the callback is reached by
            // its method name.
            iTween.ScaleTo(dialog, iTween.Hash("scale", new Vector3(0, 0, 0), "easetype", iTween.EaseType.linear, "time", 0.1f, "ignoretimescale", true,"space",Space.World,"oncompletetarget",gameObject,"oncomplete","OnHideDialogComplete"));
        }
    }
}

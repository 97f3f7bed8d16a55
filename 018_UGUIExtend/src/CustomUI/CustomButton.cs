/*
 * Extends the uGUI Button with a press animation, a highlight image and a click sound. Awake reads
 * durations, curves and the down scale from CfgDataCollection's animation config, picking the
 * scale and release curve by m_ButtonType. OnPointerDown shrinks tweenTarget and shows tweenImage;
 * OnPointerUp grows the target back and fades the image out; OnPointerClick plays the sound before
 * the base click. Both tweens animate a factor that UpdateScale multiplies into the scale captured
 * on the first press, so the target's own scale is kept. The isPointerDown and isPointerUp flags
 * make down and up alternate, dropping repeated events of either kind.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dravinix;

namespace CustomUI
{
    public class CustomButton : Button
    {
        public bool hasTween = true; //按钮是否有动画

        public Transform tweenTarget; //动画作用对象，默认为当前transform

        public Image tweenImage; //Image类，勾此能附赠button特殊效果

        #region button动效参数

        /// <summary>
        /// Set on the first press, so later presses reuse that scale instead of reading one that a
        /// tween has already changed.
        /// </summary>
        private bool originalScaleGot = false; //原始scale是否已经获得

        protected virtual void PlaySound()
        {
            // Only the Default setting plays the clip; any other m_sound value is silent here.
            if (m_sound == CustomButtonClickSound.Default)
                Dravinix.UnitsAudioHelper.PlayUIClip("BtnClip01");
        }

        /// <summary>
        /// Called only from Awake, so the config is read once per Awake and later config changes
        /// are not picked up.
        /// </summary>
        private void GetTweenParams()
        {
            downEase = CfgDataCollection.GetAnimationCfgData().ButtonDownCurve;
            upEase = GetScaleEase();

            targetScale = GetTargetScale();

            downDuration = CfgDataCollection.GetAnimationCfgData().ButtonDownDuration;
            upDuration = CfgDataCollection.GetAnimationCfgData().ButtonUpDuration;
        }

        /// <summary>
        /// Base for UpdateScale: tween values multiply it component by component, so a factor of
        /// one restores it.
        /// </summary>
        private Vector3 originalScale = Vector3.one; //原始scale
        private Vector3 targetScale; //tween目标值
        private float downDuration; //缩小的时间
        private float upDuration; //放大的时间

        private Tweener downTweener; //缩小tween
        private Tweener upTweener; //放大tween

        private bool isPointerDown = false; //按下状态
        private bool isPointerUp = false; //抬起状态

        private Vector2 _rectSize;
        private bool _rectSizeGot = false;
        private AnimationCurve downEase;
        private AnimationCurve upEase;

        /// <summary>
        /// When true, every press and release builds a new tweener instead of restarting the stored
        /// one.
        /// </summary>
        private bool isIgnoreSelfScale = false;

        #endregion

        /// <summary>
        /// Makes this transform the tween target and takes its present scale as the base; after
        /// this call each press and release creates a new tween.
        /// </summary>
        public void RefreshOriginalScaleAgain()
        {
            tweenTarget = transform;
            originalScale = tweenTarget.localScale;
            isIgnoreSelfScale = true;
        }

        private Vector3 GetTargetScale()
        {
            // Normal and any unlisted type use ButtonDownScale; Big and Huge each have their own
            // value.
            switch (m_ButtonType)
            {
                case ButtonType.Normal:
                default:
                    return CfgDataCollection.GetAnimationCfgData().ButtonDownScale;
                case ButtonType.Big:
                    return CfgDataCollection.GetAnimationCfgData().ButtonDownScale_Big;
                case ButtonType.Huge:
                    return CfgDataCollection.GetAnimationCfgData().ButtonDownScale_Huge;
            }
        }

        private AnimationCurve GetScaleEase()
        {
            // Big and Huge share the Big release curve; every other type uses the normal one.
            switch (m_ButtonType)
            {
                case ButtonType.Big:
                case ButtonType.Huge:
                    return CfgDataCollection.GetAnimationCfgData().ButtonUpCurve_Big;
                default:
                    return CfgDataCollection.GetAnimationCfgData().ButtonUpCurve;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (tweenTarget == null)
                tweenTarget = transform;
            if (tweenImage) tweenImage.enabled = false; //初始化image
            // In edit mode and in scenes whose active name contains Level0, GetTweenParams is
            // skipped, so durations stay zero and targetScale stays Vector3.zero; Level0 also
            // clears hasTween, so only the image highlight runs there.
            if (Application.isPlaying)
            {
                if (SceneManager.GetActiveScene().name.Contains("Level0"))
                {
                    hasTween = false; //关卡选择界面默认不允许缩放
                    return;
                }

                GetTweenParams();
            }
        }

        /// <summary>
        /// 鼠标下移效果
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerDown(PointerEventData eventData)
        {
            // A second down without an up in between is ignored, as is any down on a
            // non-interactable button.
            if (!interactable || isPointerDown) return;

            base.OnPointerDown(eventData);

            // The base scale is captured once, on the first press, not in Awake.
            if (!originalScaleGot)
            {
                originalScale = tweenTarget.localScale;
                originalScaleGot = true;
            }

            //设置直接选中目标
            EventSystem.current.SetSelectedGameObject(gameObject);

            isPointerDown = true;
            isPointerUp = false;

            //设置image
            if (tweenImage)
            {
                // Alpha goes back to 1 because the previous release faded it to 0.
                var col = tweenImage.color;
                col.a = 1;
                tweenImage.color = col;
                tweenImage.enabled = true;
            }

            if (!hasTween) return; //如果不允许tween直接退出
            // A stored tweener is replayed: a running one is completed first, then Restart plays
            // it again from factor one to targetScale. SetAutoKill(false) keeps it alive for this
            // reuse, and SetUpdate(true) lets it run while Time.timeScale is zero.
            if (downTweener != null && !isIgnoreSelfScale)
            {
                if (downTweener.IsPlaying()) downTweener.Complete();
                downTweener.Restart();
            }
            else
            {
                downTweener = DOTween.To(() => Vector3.one, UpdateScale, targetScale, downDuration)
                    .SetEase(downEase).SetUpdate(true).SetAutoKill(false);
            }
        }

        /// <summary>
        /// 鼠标抬起效果
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerUp(PointerEventData eventData)
        {
            // Only an up that follows an accepted down passes, so each press gets one release;
            // unlike down, interactable is not checked here.
            if (!isPointerDown || isPointerUp) return;

            base.OnPointerUp(eventData);

            isPointerDown = false;
            isPointerUp = true;

            //设置image
            if (tweenImage)
                tweenImage.DOFade(0, upDuration).OnComplete(() => { tweenImage.enabled = false; });

            if (!hasTween) return; //如果不允许tween直接退出
            if (upTweener != null && !isIgnoreSelfScale)
            {
                if (upTweener.IsPlaying()) upTweener.Complete();
                upTweener.Restart();
            }
            else
            {
                // The release always starts from targetScale and returns to factor one, whatever
                // point the down tween had reached.
                upTweener = DOTween.To(() => targetScale, UpdateScale, Vector3.one, upDuration)
                    .SetEase(upEase).SetUpdate(true).SetAutoKill(false);
            }
        }

        /// <summary>
        /// 鼠标点击效果
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerClick(PointerEventData eventData)
        {
            // The sound plays before the base click handler runs.
            PlaySound();
            base.OnPointerClick(eventData);
        }

        /// <summary>
        /// tween方法
        /// </summary>
        /// <param name="newScale"></param>
        private void UpdateScale(Vector3 newScale)
        {
            // Example: original scale (2, 2, 2) and tween value (0.9, 0.9, 1) give (1.8, 1.8, 2).
            if (tweenTarget != null)
                tweenTarget.localScale = Vector3.Scale(originalScale, newScale);
        }
        
        [SerializeField] private ButtonType m_ButtonType = ButtonType.Normal;
        [SerializeField] public CustomButtonClickSound m_sound;
    }
}

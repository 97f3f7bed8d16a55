/*
 * Button subclass that tracks each press and release with two flags, so repeated pointer-down or
 * pointer-up events reach the base Button only once per press. It also makes the button the
 * EventSystem's selected object when pressed. Awake points tweenTarget at the button's own
 * transform when none is set. TweenTargetRect, IsBigButton and the width and height helpers
 * measure that target, and UpdateScale writes a scale onto it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Rendering;

namespace Builtin.UI
{
    internal class BuiltinCustomButton : Button
    {
        [SerializeField]
        public Transform tweenTarget;

        RectTransform m_TweenTargetRect;

        /// <summary>
        /// Fetched on first use and cached. Unity's object truth test means a destroyed
        /// RectTransform is looked up again.
        /// </summary>
        RectTransform TweenTargetRect
        {
            get
            {
                if (!m_TweenTargetRect && tweenTarget)
                {
                    m_TweenTargetRect = tweenTarget.GetComponent<RectTransform>();
                }
                return m_TweenTargetRect;
            }
        }

        /// <summary>
        /// 是否已经获取到初始的Scale
        /// </summary>
        bool originalScaleGot;

        /// <summary>
        /// 按下的目标Scale
        /// </summary>
        Vector3 targetScale;

        /// <summary>
        /// 按下的动画持续时间
        /// </summary>
        float downDuration;

        /// <summary>
        /// 松开的动画持续时间
        /// </summary>
        float upDuration;

        /// <summary>
        /// 按钮按下的Tweener
        /// </summary>
        Tweener downTweener;

        /// <summary>
        /// 按钮松开的Tweener
        /// </summary>
        Tweener upTweener;

        /// <summary>
        /// 是否按下状态，防止在按下状态再次响应按下事件（例如鼠标微动时）
        /// </summary>
        bool isPointerDown;

        /// <summary>
        /// 是否松开状态，防止在松开状态再次响应松开事件（例如鼠标微动时）
        /// </summary>
        bool isPointerUp;

        /// <summary>
        /// 按下动画的开始Scale和初始Scale
        /// </summary>
        Vector3 startScale, originalScale = Vector3.one;

        /// <summary>
        /// 缓存按钮的rect大小
        /// </summary>
        Vector2 _rectSize;

        /// <summary>
        /// 是否已获取rect大小
        /// </summary>
        bool _rectSizeGot;

        /// <summary>
        /// 自定义按下或松开的Easing
        /// </summary>
        AnimationCurve downEase, upEase;

        /// <summary>
        /// 是否忽略自身的Scale，以及大按钮状态的缓存
        /// </summary>
        bool isIgnoreSelfScale, tmpIsBigButton;

        bool IsBigButton
        {
            get
            {
                // A target counts as big when either side exceeds 300 units; for example, 320 by
                // 80 is big and 300 by 300 is not.
                return TweenTargetRect && (GetRectTransformWidth(TweenTargetRect) > 300 || GetRectTransformHeight(TweenTargetRect) > 300);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (tweenTarget == null)
            {
                tweenTarget = transform;
            }
        }


        public override void OnPointerDown(PointerEventData eventData)
        {
            // Ignores presses while the button is not interactable or is already down, so small
            // pointer moves cannot fire a second press.
            if (!interactable || isPointerDown)
            {
                return;
            }
            base.OnPointerDown(eventData);

            // Makes this button the selected object, so selection-based transitions and navigation
            // start from it.
            EventSystem.current.SetSelectedGameObject(gameObject);

            isPointerDown = true;
            isPointerUp = false;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            // A release without a matching press, or a repeated release, is dropped.
            if (!isPointerDown || isPointerUp)
            {
                return;
            }
            base.OnPointerUp(eventData);

            isPointerDown = false;
            isPointerUp = true;
        }

        /// <summary>
        /// 忽略自身的Scale，使用外部的setting，父容器可以统一修改Scale
        /// </summary>
        public void RefreshOriginalScaleAgain()
        {
            // Resets the target to this transform, replacing any serialized target, and records
            // its current localScale as the original.
            tweenTarget = transform;
            originalScale = tweenTarget.localScale;
            isIgnoreSelfScale = true;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
        }

        
        private void UpdateScale(Vector3 newScale)
        {
            if (tweenTarget != null)
                tweenTarget.localScale = newScale;
        }
        

        /// <summary>
        /// With stretched anchors sizeDelta is an offset from the anchor area, so rect.width is
        /// used; with equal anchors sizeDelta is the size itself. For example, anchors from 0 to 1
        /// in a 400-wide parent with sizeDelta.x of -20 give a width of 380.
        /// </summary>
        float GetRectTransformWidth(RectTransform rect)
        {
            if (!Mathf.Approximately(rect.anchorMin.x, rect.anchorMax.x))
            {
                return rect.rect.width;
            }
            else
            {
                return rect.sizeDelta.x;
            }
        }

        float GetRectTransformHeight(RectTransform rect)
        {
            if (!Mathf.Approximately(rect.anchorMin.y, rect.anchorMax.y))
            {
                return rect.rect.height;
            }
            else
            {
                return rect.sizeDelta.y;
            }
        }
    }
}

/*
 * Places a bubble page, made of an optional arrow and a body, around the point where the page's
 * own transform was put. On bring-in it reads the requested direction from Param and hooks a size
 * listener on the body. Each time the body resizes, PlaceBody re-pivots and offsets the body and
 * pushes it back inside the bubble parent area, and CorrectArrowPos then slides the arrow along
 * the body edge so the two stay joined. The static BubbleParentRectSize, shared by every bubble,
 * sets how far the body may reach. BlockHideOnClickSelf lets a caller keep the bubble open when a
 * tap lands on the body.
 */
using UGUIExtend;
using UnityEngine;

namespace VelviVo
{
    public class AbstractBubble : AbstractPage
    {
        /// <summary>
        /// Optional: PlaceBody treats a missing arrow as zero size, and PlaceArrow and
        /// CorrectArrowPos skip it.
        /// </summary>
        public RectTransform arrowRect;
        /// <summary>
        /// BlockHideOnClickSelf and CorrectArrowPos read this without a null check, so they need it
        /// assigned.
        /// </summary>
        public RectTransform bodyRect;
        
        /// <summary>
        /// BlockHideOnClickSelf can return true only while this is set; otherwise taps on the body
        /// count like taps anywhere else.
        /// </summary>
        public bool NotBlockHideOnClickSelf;

        /// <summary>
        /// Side of the caller the bubble opens toward. It is read on bring-in and refresh, and
        /// every placement step switches on it.
        /// </summary>
        protected BubbleDirection _direction;
        /// <summary>
        /// Listener on the body's RectTransform. It is subscribed in OnBringIn and unsubscribed in
        /// OnDismiss, so each showing adds one handler and removes it again.
        /// </summary>
        protected RectTransformListener rectSizeListener;
        
        /// <summary>
        /// Set back to true on every bring-in. BubbleManager skips its finger-up hide while this is
        /// false.
        /// </summary>
        public bool AutoHide { get; set; } = true;

        private RectTransform _rectTransform;

        /// <summary>
        /// Last "extraOffset" read from Param. OnDismiss clears it so it cannot carry over into the
        /// next showing.
        /// </summary>
        private Vector2 _extraOffset = Vector2.zero;

        /// <summary>
        /// Looked up lazily and cached on first use.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                if (!_rectTransform)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }

                return _rectTransform;
            }
        }
        
        public override void OnCreate()
        {

        }

        /// <summary>
        /// The direction defaults to Auto when the params carry none; PlaceArrow and PlaceBody then
        /// leave pivots and rotation untouched.
        /// </summary>
        public override void OnBringIn()
        {
            AutoHide = true;
            
            _direction = Param.TryPopGet("direction", BubbleDirection.Auto);

            if (bodyRect)
            {
                rectSizeListener = bodyRect.gameObject.GetOrAddComponent<RectTransformListener>();
            }
            else
            {
                // Reset so a listener from an earlier body is not unsubscribed or reused.
                rectSizeListener = null;
            }
            
            if (rectSizeListener)
            {
                rectSizeListener.rectSizeChanged += OnBodySizeChanged;
            }
        }

        public override void OnRefresh()
        {
            // A refresh keeps the current direction unless the new params carry one.
            _direction = Param.TryPopGet("direction", _direction);
            base.OnRefresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            if (rectSizeListener)
            {
                rectSizeListener.rectSizeChanged -= OnBodySizeChanged;
            }
            
            _extraOffset = Vector2.zero;
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Runs on every body resize: the body moves first, then the arrow is re-clamped against
        /// the body's new bounds.
        /// </summary>
        protected void OnBodySizeChanged()
        {
            PlaceBody();
            CorrectArrowPos();
        }

        /// <summary>
        /// Called after the page itself has been positioned, because PlaceBody measures against the
        /// page's anchoredPosition.
        /// </summary>
        public virtual void PlaceArrowAndBody()
        {
            PlaceArrow();
            PlaceBody();
        }

        /// <summary>
        /// Rotates the arrow for the direction and parks it on the page origin. Auto leaves pivot
        /// and rotation as they were but still zeroes the position.
        /// </summary>
        protected virtual void PlaceArrow()
        {
            if(arrowRect!=null)
            {
                switch(_direction)
                {
                    case BubbleDirection.Bottom:
                        arrowRect.pivot = new Vector2(0.5f,0.5f);
                        arrowRect.localEulerAngles = new Vector3(0,0,-90);
                        break;
                    // Left and Right pivot on the arrow's edge, so the 180 and 0 degree turns make
                    // it extend away from the origin; Top and Bottom use a centred pivot.
                    case BubbleDirection.Left:
                        arrowRect.pivot = new Vector2(0f,0.5f);
                        arrowRect.localEulerAngles = new Vector3(0,0,180);
                        break;
                    case BubbleDirection.Top:
                        arrowRect.pivot = new Vector2(0.5f,0.5f);
                        arrowRect.localEulerAngles = new Vector3(0,0,90);
                        break;
                    case BubbleDirection.Right:
                        arrowRect.pivot = new Vector2(0f, 0.5f);
                        arrowRect.localEulerAngles = Vector3.zero;
                        break;
                }

                arrowRect.anchoredPosition = Vector2.zero;
            }
        }
        
        protected virtual void PlaceBody()
        {
            if(bodyRect != null)
            {
                Vector2 bubbleBodySize = bodyRect.rect.size;
                // Only Left and Right get a sideways shift of half the arrow width; Top and Bottom
                // rely on the pivot alone.
                Vector2 bubbleBodyOffseth = Vector2.zero;
                //保护arrowRect有可能为null(像血量这个界面，就没有arrowRect)
                Vector2 arrowSizeDelime2 = arrowRect ? arrowRect.rect.size * 0.5f : Vector2.zero;
                // The pivot is put on the body edge facing the caller. For example, Bottom uses
                // (0.5, 1), so the body hangs below the origin.
                switch(_direction)
                {
                    case BubbleDirection.Bottom:
                        bodyRect.pivot = new Vector2(0.5f,1f);
                        break;
                    case BubbleDirection.Top:
                        bodyRect.pivot = new Vector2(0.5f,0f);
                        break;
                    case BubbleDirection.Left:
                        bodyRect.pivot = new Vector2(1f,0.5f);
                        // Example: an arrow 20 by 30 gives arrowSizeDelime2 = (10, 15), so a Left
                        // body with pivot (1, 0.5) ends 10 units left of the origin.
                        bubbleBodyOffseth.x = -arrowSizeDelime2.x;
                        break;
                    case BubbleDirection.Right:
                        bodyRect.pivot = new Vector2(0f,0.5f);
                        bubbleBodyOffseth.x = arrowSizeDelime2.x;
                        break;
                }
                // "extraOffset" is popped and kept, so later resize re-placements reuse it until
                // the bubble is dismissed.
                _extraOffset = Param.TryPopGet("extraOffset", _extraOffset);
                var extraOffset = _extraOffset;
                var bodyAnchorPos = bubbleBodyOffseth + extraOffset;
                // The page's own anchoredPosition tells which half of the parent it sits in; the
                // correction keeps the body on screen.
                var fixOffset = CalcBodyAdjustScreenOffset(bodyAnchorPos, rectTransform.anchoredPosition, bubbleBodySize, bodyRect.pivot);
                bodyRect.anchoredPosition = bodyAnchorPos + fixOffset;
            }
        }

        //箭头需要与气泡保持一定位置很关视觉效果，而气泡是会自动修正位置的，所以重置箭头的位置来保证
        private void CorrectArrowPos()
        {
            // Converts the arrow's world position into body space and clamps it along the edge
            // facing the caller, at least one arrow size in from either end, then converts back.
            // Example: a Bottom body 200 wide with a 20-wide arrow limits local x to [-80, 80].
            if (arrowRect)
            {
                var arrowPosInBody = bodyRect.InverseTransformPoint(arrowRect.position);
                var arrowSize = arrowRect.rect.size;
                var bubbleBodySize = bodyRect.rect.size;
                // Only the height is checked for the first-frame zero size.
                if (bubbleBodySize.y == 0) return; //解决第一次进来宽高全是0的问题

                switch (_direction)
                {
                    // Top and Bottom clamp along x, and Left and Right along y. Auto moves
                    // nothing, apart from the round trip through body space.
                    case BubbleDirection.Bottom:
                        arrowPosInBody.x = Mathf.Clamp(arrowPosInBody.x, -bubbleBodySize.x * 0.5f + arrowSize.x, bubbleBodySize.x * 0.5f - arrowSize.x);
                        break;
                    case BubbleDirection.Top:
                        arrowPosInBody.x = Mathf.Clamp(arrowPosInBody.x, -bubbleBodySize.x * 0.5f + arrowSize.x, bubbleBodySize.x * 0.5f - arrowSize.x);
                        break;
                    case BubbleDirection.Right:
                        arrowPosInBody.y = Mathf.Clamp(arrowPosInBody.y, -bubbleBodySize.y * 0.5f + arrowSize.y, bubbleBodySize.y * 0.5f - arrowSize.y);
                        break;
                    case BubbleDirection.Left:
                        arrowPosInBody.y = Mathf.Clamp(arrowPosInBody.y, -bubbleBodySize.y * 0.5f + arrowSize.y, bubbleBodySize.y * 0.5f - arrowSize.y);
                        break;
                }

                arrowRect.position = bodyRect.TransformPoint(arrowPosInBody);
            }
        }

        /// <summary>
        /// Builds a screen box from the body's screen point and its sizeDelta, shifted per axis by
        /// the body pivot. Example: pivot (0.5, 1), screen point (300, 500) and sizeDelta (200,
        /// 100) give x 200..400 and y 400..500.
        /// </summary>
        public bool BlockHideOnClickSelf(Vector2 fingerPointVct, Camera cam)
        {
            Vector2 vctXV = bodyRect.sizeDelta;
          
            Vector2 bodyTransformScreenPoint = RectTransformUtility.WorldToScreenPoint(cam, bodyRect.position);
            float minHX = 0;
            float minHY = 0;
            float maxHX = 0;
            float maxHY = 0;
            if (bodyRect.pivot.x == 0)
            {
                minHX = bodyTransformScreenPoint.x;
                maxHX = bodyTransformScreenPoint.x + vctXV.x;
            }
            else if (bodyRect.pivot.x == 0.5)
            {
                minHX  = bodyTransformScreenPoint.x - vctXV.x/2;
                maxHX = bodyTransformScreenPoint.x + vctXV.x/2;
            }
            else if (bodyRect.pivot.x == 1)
            {
                minHX  = bodyTransformScreenPoint.x - vctXV.x;
                maxHX = bodyTransformScreenPoint.x;
            }
            else
            {
                // Any pivot other than 0, 0.5 or 1 falls back to a box centred on the body's
                // screen point.
                minHX  = bodyTransformScreenPoint.x - vctXV.x/2;
                maxHX = bodyTransformScreenPoint.x + vctXV.x/2;
            }
            if (bodyRect.pivot.y == 0)
            {
                minHY = bodyTransformScreenPoint.y;
                maxHY = bodyTransformScreenPoint.y + vctXV.y;
            }
            else if (bodyRect.pivot.y == 0.5)
            {
                minHY  = bodyTransformScreenPoint.y - vctXV.y/2;
                maxHY = bodyTransformScreenPoint.y + vctXV.y/2;
            }
            else if (bodyRect.pivot.y == 1)
            {
                minHY  = bodyTransformScreenPoint.y - vctXV.y;
                maxHY = bodyTransformScreenPoint.y;
            }
            else
            {
                minHY  = bodyTransformScreenPoint.y - vctXV.y/2;
                maxHY = bodyTransformScreenPoint.y + vctXV.y/2;
            }
            if (fingerPointVct.x >= minHX && fingerPointVct.x <= maxHX && fingerPointVct.y >= minHY && fingerPointVct.y <= maxHY && NotBlockHideOnClickSelf)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        //横向偏移范围，修正 之后的 气泡位置
        protected static Vector2 CalcBodyAdjustScreenOffset(Vector2 bodyAnchorPos, Vector2 bubbleAnchorPos, Vector2 bodySize, Vector2 bodyPivot)
        {
            // Each axis is corrected on its own, so a body near a corner can move on both x and y.
            return new Vector2(
                CalcAxisOffset(0, bodyAnchorPos, bubbleAnchorPos, bodySize, bodyPivot),
                CalcAxisOffset(1, bodyAnchorPos, bubbleAnchorPos, bodySize, bodyPivot));
        }

        /// <summary>
        /// Treats the parent as a box centred on zero, widened by 20. Only the edge on the page's
        /// side is tested: a positive anchored position tests the far edge, and zero or negative
        /// tests the near edge. If that edge is past the half size, the result pulls the body back
        /// with a 10 unit margin; otherwise it is 0.
        /// </summary>
        private static float CalcAxisOffset(int axis, Vector2 bodyAnchorPos, Vector2 bubbleAnchorPos, Vector2 bodySize, Vector2 bodyPivot)
        {
            // Keeps any axis argument inside 0..1 so the Vector2 indexer never throws.
            axis = Mathf.Clamp(axis, 0, 1);
            var offsetRange = BubbleParentRectSize[axis] + 20;//保证一定范围内不会超出
            if (bubbleAnchorPos[axis] > 0f)
            {
                // Example: parent 1000 wide gives a half range of 510. Page x 400, body x 10,
                // pivot 0 and width 200 give 400 + 10 + 200 - 510 = 100, so the result is -110 and
                // the right edge ends 10 inside.
                float tailValue = bubbleAnchorPos[axis] + bodyAnchorPos[axis] + (1 - bodyPivot[axis]) * bodySize[axis] - offsetRange / 2;
                if (tailValue > 0)
                {
                    return -(tailValue + 10);
                }
            }
            else
            {
                // Mirror of the positive side: the body's near edge is measured from its pivot and
                // must stay above minus half the range.
                float tailValue = bubbleAnchorPos[axis] + bodyAnchorPos[axis] - bodyPivot[axis] * bodySize[axis] + offsetRange / 2;
                if (tailValue < 0)
                {
                    return -(tailValue - 10);
                }
            }

            return 0;
        }

        /// <summary>
        /// Written by BubbleManager.Construct from the bubble root's rect size. While it is zero,
        /// the allowed range is only 20 units.
        /// </summary>
        public static Vector2 BubbleParentRectSize;
    }
}

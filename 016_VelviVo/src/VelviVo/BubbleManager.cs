/*
 * A singleton that opens bubble pages next to the currently selected UI element and closes them on
 * outside taps or finger drags. Show takes the EventSystem's selected object as the caller. A
 * second Show from the same caller closes the open bubble. Otherwise CalcDirection picks a side,
 * the page is placed on that edge of the caller, and AbstractBubble then places its arrow and
 * body. LateUpdate watches the first touch: a drag past the threshold hides the bubble, and on
 * release the bubble hides unless it blocks that, has AutoHide off, or the selected object is
 * still the caller. lastClickGo, bubbleShown and CurrentBubble carry this state between calls.
 */
using Dravinix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelviVo
{
    //统一管理气泡的调用与关闭（点击空白与滑动屏幕）
    //CAUTION: 由于arrowRect与bodyRect分别挂载在Arrow与Body上，不太容易去制作成一个prefab，并挂载一个组成脚本，再去读取盒体大小修正箭头偏差值；
    //          如果真的要修正的话，那么需要获取body的宽高，并修正arrow的方向(anchor的修正)，才能保证箭头一直与body保持靠边（背离箭头）
    public class BubbleManager : MonoSingletonAC<BubbleManager>
    {
        /// <summary>
        /// The caller of the shown bubble; a release on it does not close the bubble.
        /// </summary>
        private GameObject lastClickGo;
        private bool bubbleShown;  

        public AbstractBubble CurrentBubble { get; set; }
        /// <summary>
        /// In canvas units; OnFingerMove multiplies it by the canvas scale factor to get pixels.
        /// </summary>
        public float fingerMoveThreshold = 10f;

        private Camera Cam;
        private RectTransform BubbleParentRect;
        private static BubbleDirection defaultDirection = BubbleDirection.Bottom;

        /// <summary>
        /// Passes the bubble root's size to AbstractBubble and reads the canvas scale factor.
        /// </summary>
        protected override void Construct()
        {
            Cam = PageMgr.UICam;
            BubbleParentRect = PageMgr.GetPageRootParent(PageType.BubblePage) as RectTransform;
            AbstractBubble.BubbleParentRectSize = BubbleParentRect.rect.size;
            pixelPerUnit = BubbleParentRect.GetComponentInParent<Canvas>().scaleFactor;
            gameObject.name = GetType().ToString();
        }
        protected override void Release()
        {
           
        }
        public T Show<T>(BubbleDirection direction = BubbleDirection.Auto, PageParam pageParams = null) where T : AbstractBubble
        {
            return Show(typeof(T).Name, direction, pageParams) as T;
        }

       /// <summary>
       /// Returns null without showing anything when nothing is selected, when the selected object
       /// has no RectTransform, or when the call toggles an open bubble off.
       /// </summary>
       public AbstractPage Show(string bubbleName, BubbleDirection direction = BubbleDirection.Auto,
                                         PageParam pageParams = null)
        {
            GameObject currentGo = EventSystem.current.currentSelectedGameObject;
            if (!currentGo)
            {
                return null;
            }

            if (bubbleShown && currentGo == lastClickGo)
            {
                HideCurrentBubble();
                return null;
            }

            RectTransform currentGoRect = currentGo.transform.GetComponent<RectTransform>();
            if (!currentGoRect)
            {
                return null;
            }

            return DoShow(bubbleName, CalcDirection(currentGoRect, direction), pageParams, currentGoRect);
        }

        /// <summary>
        /// An open bubble with another name is closed first. A page with this name that is already
        /// active is hidden, so it comes back freshly positioned.
        /// </summary>
        private AbstractPage DoShow(string bubbleName, BubbleDirection direction, PageParam pageParams, RectTransform currentGoRect)
        {
            if (CurrentBubble && CurrentBubble.PageName != bubbleName)
            {
                HideCurrentBubble();
            }

            if (PageMgr.IsPageActive(bubbleName))
            {
                lastClickGo = null;
                PageMgr.Hide(bubbleName);
            }

            if (pageParams == null)
            {
                pageParams = new PageParam();
            }

            //需要去停止scroll,因为如果原先scroll正在内惯性滑动，那么动态计算的话，位置会发生偏移。
            ScrollRect scrollRect = currentGoRect.GetComponentInParent<ScrollRect>();
            // Stopping an inertial scroll keeps the caller from moving after its position has been
            // read.
            if (scrollRect)
            {
                scrollRect.StopMovement();
            }

            Vector3 bubbleCallerWorldPos;
            // "posOffset" is a point in the caller's local space; without it, the caller's edge
            // facing the chosen side is used.
            if (pageParams.ContainsKey("posOffset"))//容错处理
            {
                Vector2 bodyPos = pageParams.TryPopGet("posOffset", new Vector2());

                bubbleCallerWorldPos = CalcWorldPos(currentGoRect, bodyPos, ref direction);
            }
            else
            {
                bubbleCallerWorldPos = CalcWorldPos(currentGoRect, ref direction);
            }

            // Direction is no longer Auto here, because CalcDirection or CalcWorldPos has resolved
            // it.
            pageParams.Add("direction", direction);
            AbstractPage page = PageMgr.ShowBubblePage(bubbleName, pageParams);
            // Moved to the caller before placement, because PlaceBody measures from this position.
            page.transform.position = bubbleCallerWorldPos;

            //为气泡页参数赋值
            if (page is AbstractBubble)
            {
                // The anchored z is zeroed so the bubble lies on its parent's plane.
                CurrentBubble = page as AbstractBubble;

                Vector3 anchorPos = CurrentBubble.rectTransform.anchoredPosition3D;
                anchorPos.z = 0;

                CurrentBubble.rectTransform.anchoredPosition3D = anchorPos;
                CurrentBubble.PlaceArrowAndBody();
            }

            lastClickGo = currentGoRect.gameObject;
            bubbleShown = true;
            return page;
        }

        //可以绕过点击与滚屏的条件，关闭页面
        public void HideCurrentBubble()
        {
            // Hides immediately and clears the caller, so the next Show from any object opens a
            // bubble.
            if (CurrentBubble)
            {
                CurrentBubble.Hide();
                CurrentBubble = null;
            }

            lastClickGo = null;
            bubbleShown = false; 
        }

        //松开手指时关闭页面
        public bool DisableCheckEveryFrame;
        /// <summary>
        /// Cleared by the next LateUpdate, so it suppresses the checks for one frame;
        /// DisableCheckEveryFrame keeps them off until reset.
        /// </summary>
        public bool DisableCheckThisFrame;

       void LateUpdate()
        {
            if (DisableCheckEveryFrame || !bubbleShown || DisableCheckThisFrame)
            {
                DisableCheckThisFrame = false;
                return;
            }

            // Only touch input is watched. Without touch support, bubbles close only through Show
            // toggling or HideCurrentBubble.
            if (Input.touchSupported && Input.touchCount > 0)
            {
                var touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Began)
                {
                    OnFingerDown();
                }

                if (touch.phase == TouchPhase.Moved)
                {
                    OnFingerMove();
                }

                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    GameObject currentGo = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
                    OnFingerUp(currentGo);
                }
            }
        }

        private Vector2 fingerDownPos;
        private float pixelPerUnit = 1;

        private void OnFingerDown()
        {
            // The press position is what BlockHideOnClickSelf tests on release, not the release
            // position.
            fingerDownPos = Input.mousePosition;
        }

        private void OnFingerMove()
        {
            // Example: a threshold of 10 with scaleFactor 2 hides the bubble once the finger has
            // moved more than 20 pixels.
            if (Vector3.Distance(Input.mousePosition, fingerDownPos) >
                fingerMoveThreshold * pixelPerUnit) //1渲染单元==scaleFactor个像素
            {
                HideCurrentBubble();
            }
        }
        
        void OnFingerUp(GameObject currentGo)
        {
            // Checked first, so a release on the body keeps the bubble even while AutoHide is on.
            if (CurrentBubble.BlockHideOnClickSelf(fingerDownPos, Cam))
            {
                return;
            }

            if (!CurrentBubble.AutoHide)
            {
                return;
            }

            // A release with nothing selected, or with another object selected, closes the bubble.
            if (!currentGo || currentGo != lastClickGo)
            {
                HideCurrentBubble();
            }
        }

        //获取按钮与手机屏幕中心的Vector2位置方向，进而判断在按钮上下左右哪个方向更适合出现BubblePage
        private BubbleDirection CalcDirection(RectTransform bubbleCallerRect, BubbleDirection originDirection)
        {
            // Converts the caller into the bubble root's local space and opens toward the centre
            // along the longer axis. Example: local (300, 100) is upper right with 300 > 100, so
            // the result is Left. Any direction other than Auto is returned unchanged.
            if (originDirection == BubbleDirection.Auto)
            {
                Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Cam, bubbleCallerRect.position);

                Vector2 localPoint;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(BubbleParentRect, screenPos, Cam, out localPoint);

                if (localPoint.x > 0)//点击图标在屏幕右侧
                {
                    if (localPoint.y > 0)//点击图标在屏幕右上角
                    {
                        return localPoint.x > localPoint.y ? BubbleDirection.Left : BubbleDirection.Bottom;
                    }

                    else//点击图标在屏幕右下角
                    {
                        return localPoint.x > Mathf.Abs(localPoint.y) ? BubbleDirection.Left : BubbleDirection.Top;
                    }
                }
                else//点击图标在屏幕左侧
                {
                    if (localPoint.y > 0)//点击图标在屏幕左上角
                    {
                        return Mathf.Abs(localPoint.x) > localPoint.y ? BubbleDirection.Right : BubbleDirection.Bottom;
                    }
                    else//点击图标在屏幕左下角
                    {
                        return Mathf.Abs(localPoint.x) > Mathf.Abs(localPoint.y) ? BubbleDirection.Right : BubbleDirection.Top;
                    }
                }
            }
            return originDirection;
        }

        /// <summary>
        /// Only resolves Auto to the default direction; the offset alone sets the position.
        /// </summary>
        public static Vector3 CalcWorldPos(RectTransform rt, Vector2 anchorPos, ref BubbleDirection direction)
        {
            if (direction == BubbleDirection.Auto)
            {
                direction = defaultDirection;
            }

            return rt.TransformPoint(anchorPos);
        }

        /// <summary>
        /// Keeps the caller's pivot position and moves one coordinate onto the edge facing the
        /// direction. GetWorldCorners lists bottom-left first and top-right third, so index 0 gives
        /// the left or bottom edge and index 2 the right or top edge.
        /// </summary>
        public static Vector3 CalcWorldPos(RectTransform rt, ref BubbleDirection direction)
        {
            if (direction == BubbleDirection.Auto)
            {
                direction = defaultDirection;
            }

            Vector3 worldPos = rt.position;

            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners); 

            switch (direction)
            {
                case BubbleDirection.Bottom:
                    worldPos.y = corners[0].y;
                    break;
                case BubbleDirection.Left:
                    worldPos.x = corners[0].x;
                    break;
                case BubbleDirection.Right:
                    worldPos.x = corners[2].x;
                    break;
                case BubbleDirection.Top:
                    worldPos.y = corners[2].y;
                    break;
            }

            return worldPos;
        }
    }
}

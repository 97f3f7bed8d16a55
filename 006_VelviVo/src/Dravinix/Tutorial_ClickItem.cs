/*
 * Positions a tutorial hand and hot area over a target UI element and reports when the target
 * button is clicked. RefreshHotArea resolves the target by path and reparents this object under
 * either the hot-area mask page or the target itself. It then sizes the hot area to the target,
 * sets the hand offset and angle, and hooks OnClick onto the target's button or a separate click
 * path. On click, OnClick hides this object and passes the stored step to completeStep, while
 * HideClickItem clears the callback and unhooks the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using Object = UnityEngine.Object;

namespace Dravinix
{
    public class Tutorial_ClickItem : MonoBehaviour
    {
        public RectTransform hotArea;
        public RectTransform targetRectTf;
        public RectTransform anchorRectTf;

        /// <summary>
        /// Filled in Awake; ExecuteOrNot reparents and positions it.
        /// </summary>
        public RectTransform mRect;
        private Button _targetButton;
        /// <summary>
        /// Step handed to completeStep on click; only updated when a button is found.
        /// </summary>
        private TutorialStep _state;

        private PopPage_HotAreaMask _hotAreaPage;

        public PopPage_HotAreaMask HotAreaPage
        {
            get
            {
                // Fetched lazily and cached; a destroyed page compares equal to null under Unity's
                // == rules, so it is fetched again.
                if (_hotAreaPage == null)
                {
                    _hotAreaPage = PageMgr.GetPage("PopPage_HotAreaMask") as PopPage_HotAreaMask;
                }
                return _hotAreaPage;
            }
        }

        private void Awake()
        {
            mRect = GetComponent<RectTransform>();
        }
        
        public RectTransform RefreshHotArea(string targetUIPath, int angle, TutorialStep state, bool isHang, string clickPath)
        {
            // Returns null without touching the hot area when hotArea is unset, the path is empty
            // or the target cannot be found.
            if (!ExecuteOrNot(targetUIPath, isHang, out RectTransform targetUITf, out Vector2 handOffset))
            {
                return null;
            }

            // The hot area is hidden and zeroed first and shown again only after its size, offset
            // and angle are set.
            ResetHotArea();

            // A null clickPath means the target itself is the button to listen on.
            SetClickCallBack(clickPath == null ? targetUIPath : clickPath, state);

            //热区取目标大小
            hotArea.sizeDelta = targetUITf.rect.size;

            targetRectTf.localPosition = handOffset;
            //引导指向角度
            anchorRectTf.localEulerAngles = new Vector3(0, 0, angle);

            //热区显示
            hotArea.gameObject.SetActive(true);

            return targetUITf;
        }

        //是否制定相应规则
        private bool ExecuteOrNot(string targetPath, bool isHang, out RectTransform targetRectTf, out Vector2 handOffset)
        {
            targetRectTf = null;
            handOffset = Vector2.zero;

            //依赖对象是否准备ok
            if (hotArea == null || string.IsNullOrEmpty(targetPath)) return false;

            targetRectTf = GetUiRectTransform(targetPath);
            if (targetRectTf == null)
            {
                return false;
            }

            handOffset = GetPosOffset(targetPath);

            //热区层级与层级挂点
            var handParent = isHang ? HotAreaPage.transform as RectTransform : targetRectTf;
            mRect.SetParent(handParent);
            mRect.localScale = Vector3.one;
            mRect.localPosition = Vector3.zero;
            if (isHang)
            {
                // Paths under MapUI/ are converted against the map canvas, all others against
                // PageMgr.UIParent.
                mRect.anchoredPosition = WorldToUGUIPosition(targetPath.StartsWith("MapUI/") ? MonoSingleton<Level2>.Inst.MapCanvas : PageMgr.UIParent, targetRectTf.position);
            }
            else
            {
                mRect.anchoredPosition = Vector2.zero;
            }
            return true;
        }
        
        public static RectTransform GetUiRectTransform(string path)
        {
            // Three lookup modes: paths starting with Canvas use GameObject.Find, MapUI/ paths are
            // searched under the map canvas with the 6-character prefix removed, and all others
            // under PageMgr.UIParent.
            if (path.StartsWith("Canvas"))
            {
                var found = GameObject.Find(path);
                return found != null ? (RectTransform)found.transform : null;
            }
            if (!path.StartsWith("MapUI/"))
            {
                return PageMgr.UIParent.FindChildByPath(path) as RectTransform;
            }
            return MonoSingleton<Level2>.Inst.MapCanvas.FindChildByPath(path.Substring(6)) as RectTransform;
        }

        private void ResetHotArea()
        {
            hotArea.gameObject.SetActive(false);
            hotArea.sizeDelta = Vector2.zero;
        }

        private Vector2 GetPosOffset(string targetUIPath)
        {
            // One fixed back-button path gets its own offset; otherwise the Airbase_FirstFind_01
            // step inside Level2 lifts the hand by 165.
            if (targetUIPath.Equals("BaseParent/PopPage_Alteration/FullScreenTop/BackButton"))
            {
                return new Vector2(153, -75.5f);
            }
            if (MonoSingleton<Level2>.Exist() && HangarGuider.Inst.Step == TutorialStep.Airbase_FirstFind_01)
            {
                return new Vector2(0, 165);
            }
            return Vector2.zero;
        }

        public void SetClickCallBack(string path, TutorialStep state)
        {
            if (path != null)
            {
                // Each call moves the listener to the new button; HideClickItem also removes it.
                if (_targetButton)
                {
                    _targetButton.onClick.RemoveListener(OnClick);
                }
                var clickTf = GetUiRectTransform(path);
                _targetButton = clickTf != null ? clickTf.GetComponent<Button>() : null;
                // If the path has no Button, _state keeps its old value and no listener is added.
                if (_targetButton != null)
                {
                    _state = state;
                    _targetButton.onClick.AddListener(OnClick);
                }
            }
        }

        public Vector2 WorldToUGUIPosition(Transform rect, Vector3 targetPos)
        {
            Vector2 pos = Vector2.zero;
            // The world position is projected to the screen through the UI camera, then mapped
            // into rect's local space, so the result is relative to rect's pivot.
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(PageMgr.UICam, targetPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect as RectTransform, screenPos, PageMgr.UICam, out pos);
            return pos;
        }
        
        private void OnClick()
        {
            // Without a callback the click is ignored and the hand stays visible.
            if (completeStep == null) return;
            gameObject.SetActive(false);
            completeStep(_state);
        }

        public System.Action<TutorialStep> completeStep;

        public void HideClickItem()
        {
            // Clearing the callback first turns any later OnClick into a no-op.
            completeStep = null;
            
            // Unity's bool conversion skips a GameObject that has already been destroyed.
            if (gameObject)
            {
                gameObject.SetActive(false);
            }
            
            _state = TutorialStep.None;

            if (_targetButton)
            {
                _targetButton.onClick.RemoveListener(OnClick);
            }
        }
    }
}

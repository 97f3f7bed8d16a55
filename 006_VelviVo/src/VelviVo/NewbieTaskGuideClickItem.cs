/*
 * Drives a tutorial highlight that finds a target UI element by path, moves itself onto or over
 * it, sizes a hot area to the element and waits for a click on a button. RefreshHotArea first
 * calls ExecuteOrNot to resolve and place the target, then clears the hot area, moves the click
 * listener with SetClickCallBack and sizes and shows the hot area. The button held in
 * _targetButton is shared by SetClickCallBack, OnClick and HideClickItem, and each of them removes
 * the listener so it never stays on an old button. A click hides this object, runs completeStep
 * and closes the mask page.
 */
using UnityEngine;
using Dravinix;
using UnityEngine.UI;
using System;

namespace VelviVo
{
public class NewbieTaskGuideClickItem : MonoBehaviour
{
    public RectTransform hotArea;
    public RectTransform targetRectTf;
    public RectTransform anchorRectTf;
    public RectTransform mRect;

    Button _targetButton;
    PopPage_HotAreaMask _hotAreaPage;
    public Action completeStep;
    /// <summary>
    /// Fetched from PageMgr on first use and cached afterwards.
    /// </summary>
    public PopPage_HotAreaMask HotAreaPage
    {
        get
        {
            if (_hotAreaPage == null)
            {
                _hotAreaPage = PageMgr.GetPage("PopPage_HotAreaMask", PageType.PopPage, true) as PopPage_HotAreaMask;
            }
            return _hotAreaPage;
        }
    }

    private void Awake()
    {
        mRect = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Returns null and changes nothing when hotArea is unset, the path is empty or no element
    /// matches it. clickPath lets the listened button differ from the highlighted element. angle
    /// rotates anchorRectTf about z.
    /// </summary>
    public RectTransform RefreshHotArea(string targetUIPath, int angle = 0, bool isHang = true, string clickPath = null)
    {
        Vector2 handOffset;
        RectTransform targetRectTf;

        if (!ExecuteOrNot(targetUIPath, isHang, out targetRectTf, out handOffset))
        {
            return null;
        }

        ResetHotArea();
        SetClickCallBack(clickPath == null ? targetUIPath : clickPath);
        hotArea.sizeDelta = targetRectTf.rect.size;
        // This is the field, which the local targetRectTf of the same name shadows. The hand
        // offset goes to the field, not to the target.
        this.targetRectTf.localPosition = handOffset;
        anchorRectTf.localEulerAngles = new Vector3(0, 0, angle);
        hotArea.gameObject.SetActive(true);

        return targetRectTf;
    }

    bool ExecuteOrNot(string targetPath, bool isHang, out RectTransform targetRectTf, out Vector2 handOffset)
    {
        targetRectTf = null;
        handOffset = Vector2.zero;
        if (hotArea == null || string.IsNullOrEmpty(targetPath))
        {
            return false;
        }
        targetRectTf = GetUiRectTransform(targetPath);
        if (targetRectTf == null)
        {
            return false;
        }

        handOffset = GetPosOffset(targetPath);

        // With isHang set, this object is parented under the mask page and placed over the target.
        // Otherwise it becomes a child of the target at its anchored origin.
        RectTransform rectTransform = isHang ? HotAreaPage.transform as RectTransform : targetRectTf;
        mRect.SetParent(rectTransform);
        mRect.localScale = Vector3.one;
        mRect.localPosition = Vector3.zero;

        if (isHang)
        {
            // Subtracting the pivot term moves from the pivot to the centre. For example, width
            // 200 and pivot.x 0 subtract 200 * -0.5 = -100, which shifts the point 100 units right
            // from the left edge to the centre.
            mRect.anchoredPosition = WorldToUGUIPosition(PageMgr.UIParent, targetRectTf.position) -
                new Vector2(targetRectTf.rect.width * (targetRectTf.pivot.x - 0.5f), targetRectTf.rect.height * (targetRectTf.pivot.y - 0.5f));
        }
        else
        {
            mRect.anchoredPosition = Vector2.zero;
        }

        return true;
    }

    /// <summary>
    /// Paths starting with "Canvas" are searched across the whole scene. "MapUI/" paths drop those
    /// six characters and are searched under the map canvas. Any other path is searched under the
    /// UI parent.
    /// </summary>
    public static RectTransform GetUiRectTransform(string path)
    {
        if (path.StartsWith("Canvas"))
        {
            // Returns null when GameObject.Find finds nothing.
            var found = GameObject.Find(path);
            return found != null ? found.transform as RectTransform : null;
        }
        else if (path.StartsWith("MapUI/"))
        {
            return MonoSingleton<Level2>.Inst.MapCanvas.FindChildByPath(path.Substring(6)) as RectTransform;
        }
        else
        {
            return PageMgr.UIParent.FindChildByPath(path) as RectTransform;
        }
    }

    void ResetHotArea()
    {
        hotArea.gameObject.SetActive(false);
        hotArea.sizeDelta = Vector2.zero;
    }

    Vector2 GetPosOffset(string targetUIPath)
    {
        // Only this one path gets a fixed hand offset. Every other path gets zero.
        if (targetUIPath.Equals("BaseParent/PopPage_Alteration/FullScreenTop/BackButton"))
        {
            return new Vector2(153f, -75.5f);
        }

        return Vector2.zero;
    }

    public void SetClickCallBack(string path)
    {
        if (path != null)
        {
            // Each call moves the listener to the new button; it is also removed in OnClick or HideClickItem.
            if (_targetButton)
            {
                _targetButton.onClick.RemoveListener(OnClick);
            }
            var clickTf = GetUiRectTransform(path);
            _targetButton = clickTf != null ? clickTf.GetComponent<Button>() : null;
            if (_targetButton != null)
            {
                _targetButton.onClick.AddListener(OnClick);
            }
        }
    }

    /// <summary>
    /// Projects the world point to a screen point with the UI camera, then converts that point into
    /// the local space of rect.
    /// </summary>
    public Vector2 WorldToUGUIPosition(Transform rect, Vector3 targetPos)
    {
        Vector2 vector = Vector2.zero;

        Vector2 temp = RectTransformUtility.WorldToScreenPoint(PageMgr.UICam, targetPos);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect as RectTransform, temp, PageMgr.UICam, out vector);

        return vector;
    }

    void OnClick()
    {
        gameObject.SetActive(false);

        if (completeStep != null)
        {
            completeStep();
        }

        // The mask page is hidden only after completeStep has run.
        PageMgr.Hide("PopPage_HotAreaMask", true, false);

        if (_targetButton)
        {
            _targetButton.onClick.RemoveListener(OnClick);
        }
    }

    /// <summary>
    /// Unlike OnClick, this neither runs completeStep nor hides the mask page.
    /// </summary>
    public void HideClickItem()
    {
        if (gameObject)
        {
            gameObject.SetActive(false);
        }

        if (_targetButton)
        {
            _targetButton.onClick.RemoveListener(OnClick);
        }
    }

}
}

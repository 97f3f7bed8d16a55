/*
 * Shifts a RectTransform's anchored position by an offset picked from the screen aspect ratio,
 * scaled by a UIOffsetScaleAdapter on the same object when present. Each Refresh adds to the
 * current position, so repeated calls accumulate.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIOffsetPosAdapter : MonoBehaviour
{
    [Header("宽高比区间")]
    public List<float> splitAspects = new List<float>();
    [Header("偏移区间,数量比宽高比区间多1")]
    public List<Vector2> offsets = new List<Vector2>();

    private RectTransform rect;
    private UIOffsetScaleAdapter _offsetScaleAdapter;

    private void Start()
    {
        rect = transform.GetComponent<RectTransform>();
        _offsetScaleAdapter = rect.GetComponent<UIOffsetScaleAdapter>();
        Refresh();
    }

    public void Refresh()
    {
        if (rect != null)
        {
            Vector2 vector2 = GetOffset();
            Vector2 origin = rect.anchoredPosition;
            rect.anchoredPosition = origin + vector2 * GetScale();
        }
    }



    private Vector2 GetOffset()
    {
        // offsets needs exactly one more entry than splitAspects, otherwise there is no shift. The
        // first threshold above the aspect wins: with splits 1.5 and 2.0, a 1920×1080 screen
        // (1.78) gets offsets[1], and an aspect of 2.2 gets offsets[2].
        if(splitAspects.Count == 0 || splitAspects.Count != offsets.Count - 1)
        {
            return Vector2.zero;
        }
        int cnt = splitAspects.Count;
        float screenAspect = (float)Screen.width / Screen.height;
        for(int i = 0; i < cnt; ++i)
        {
            if(screenAspect < splitAspects[i])
            {
                return offsets[i];
            }
        }
        return offsets[cnt];
    }

    private float GetScale()
    {
        if(_offsetScaleAdapter != null)
        {
            return _offsetScaleAdapter.GetScale();
        }
        return 1f;
    }
}

/*
 * Multiplies the object's localScale by a factor chosen from the screen aspect ratio with the same
 * threshold rule as UIOffsetPosAdapter, which also reads GetScale for its offsets.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIOffsetScaleAdapter : MonoBehaviour
{
    [Header("宽高比区间")]
    public List<float> splitAspects = new List<float>();
    [Header("缩放比区间")]
    public List<float> scales = new List<float>();

    private void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        float factor = GetScale();
        // Multiplying rather than assigning means each extra Refresh compounds the factor.
        transform.localScale *= factor;
    }

    public float GetScale()
    {
        if (splitAspects.Count == 0 || splitAspects.Count != scales.Count - 1)
        {
            return 1f;
        }
        int cnt = splitAspects.Count;
        float screenAspect = (float)Screen.width / Screen.height;
        for (int i = 0; i < cnt; ++i)
        {
            if (screenAspect < splitAspects[i])
            {
                return scales[i];
            }
        }
        return scales[cnt];
    }
}

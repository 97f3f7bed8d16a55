/*
 * Applies position and scale adjustments once at Start, based on the screen's width-to-height
 * ratio. The conditions are checked in array order and each one is compared against the same
 * ratio, so several matching conditions stack their changes.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ScreenAspectAdapterCondition {
    public enum CheckType {
        EQUAL_TO_REFERENCE,
        GREATER_THAN_REFERENCE,
        LESS_THAN_REFERENCE
    }

    public float reference;
    public Vector3 position = Vector3.one;
    public Vector3 scale = Vector3.one;
    public CheckType checkType;
    public bool isRelativePosition;
    public bool isRelativeScale;

    /// <summary>
    /// Classifies the ratio against reference as equal, greater or less, and applies the change
    /// only if that class is the configured checkType. Example: a ratio of 2.0 with a reference of
    /// 1.78 is greater, so only GREATER_THAN_REFERENCE conditions apply.
    /// </summary>
    public void Adapt(float screenAspectRatio, Transform transform) {
        var type = CheckType.EQUAL_TO_REFERENCE;
        if (screenAspectRatio > reference) {
            type = CheckType.GREATER_THAN_REFERENCE;
        } else if (screenAspectRatio < reference) {
            type = CheckType.LESS_THAN_REFERENCE;
        } else {
            type = CheckType.EQUAL_TO_REFERENCE;
        }

        if (checkType == type) {
            Do(transform);
        }
    }

    /// <summary>
    /// Position is either multiplied per axis (relative) or shifted by the position vector. Scale
    /// is either multiplied per axis (relative) or replaced outright by the scale vector.
    /// </summary>
    public void Do(Transform transform) {
        Vector3 pos = transform.localPosition;
        Vector3 scl = pos;
        if (isRelativePosition) {
            scl.x = pos.x * position.x;
            scl.y = pos.y * position.y;
            scl.z = pos.z * position.z;
        } else {
            scl.x = pos.x + position.x;
            scl.y = pos.y + position.y;
            scl.z = pos.z + position.z;
        }

        transform.localPosition = scl;

        Vector3 lsl = transform.localScale;
        Vector3 lcl = lsl;
        if (isRelativeScale) {
            lcl.x = lsl.x * scale.x;
            lcl.y = lsl.y * scale.y;
            lcl.z = lsl.z * scale.z;
        } else {
            lcl.x = scale.x;
            lcl.y = scale.y;
            lcl.z = scale.z;
        }

        transform.localScale = lcl;
    }
}

public class ScreenAspectAdapter : MonoBehaviour {
    public ScreenAspectAdapterCondition[] conditions;
    private float curAspect;

    public float Aspect {
        get { return (float) Screen.width / Screen.height; }
    }

    public void Start() {
        CheckCondition();
    }

    /// <summary>
    /// Also exposed in the inspector context menu. Running it again applies matching conditions a
    /// second time on top of the current transform.
    /// </summary>
    [ContextMenu("CheckCondition")]
    private void CheckCondition() {
        curAspect = Aspect;
        for (int i = 0; i < conditions.Length; i++) {
            conditions[i].Adapt(curAspect, transform);
        }
    }
}

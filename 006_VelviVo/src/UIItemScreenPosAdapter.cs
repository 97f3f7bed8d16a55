/*
 * Keeps a bookkeeping flag so the offset is applied only once and removed only if it was applied.
 * The check runs in Start and again on every screen size change event while the component is
 * enabled.
 */
using UnityEngine;

/// <summary>
/// Adds adaptOffset once while the aspect condition holds, and removes it when the condition
/// stops holding.
/// </summary>
public class UIItemScreenPosAdapter : MonoBehaviour {
    public enum CHECK_TYPE {
        None,
        EQUAL_TO_REFERENCE,
        GREATER_THAN_REFERENCE,
        LESS_THAN_REFERENCE,
        BETWEEN
    }

    public CHECK_TYPE checkType = CHECK_TYPE.EQUAL_TO_REFERENCE;
    public Vector3 adaptOffset = Vector3.zero;

    public float condA;

    [Header("只有 BETWEEN 条件的时候有效")]
    public float condB;

    /// <summary>
    /// True while adaptOffset is part of the local position; Start and OnScreenSizeChanged check it
    /// so the offset is never added twice.
    /// </summary>
    private bool adapted = false;

    void OnEnable() {
        AppSettings.OnScreenSizeChanged += OnScreenSizeChanged;
    }

    void OnDisable() {
        AppSettings.OnScreenSizeChanged -= OnScreenSizeChanged;
    }

    /// <summary>
    /// The aspect ratio is recomputed on each change. Entering the condition adds the offset, and
    /// leaving it subtracts the same offset.
    /// </summary>
    void OnScreenSizeChanged() {
        var curAspect = (float) Screen.width / Screen.height;
        bool inCond = IsInCondition(curAspect);
        if (inCond && !adapted) {
            AdaptPosition();
        } else if (!inCond && adapted) {
            transform.localPosition -= adaptOffset;
            adapted = false;
        }
    }

    void Start() {
        var curAspect = (float) Screen.width / Screen.height;
        if (IsInCondition(curAspect) && !adapted) {
            AdaptPosition();
        }
    }

    void AdaptPosition() {
        transform.localPosition += adaptOffset;
        adapted = true;
    }

    /// <summary>
    /// Compares the width-to-height ratio with condA using the selected test. None or any unknown
    /// value never matches.
    /// </summary>
    bool IsInCondition(float val) {
        bool ret = false;
        switch (checkType) {
            case CHECK_TYPE.EQUAL_TO_REFERENCE:
                if (val == condA) {
                    ret = true;
                }

                break;

            case CHECK_TYPE.GREATER_THAN_REFERENCE:
                if (val > condA) {
                    ret = true;
                }

                break;

            case CHECK_TYPE.LESS_THAN_REFERENCE:
                if (val < condA) {
                    ret = true;
                }

                break;

            case CHECK_TYPE.BETWEEN:
                // Both bounds are exclusive. Example: with condA 1.5 and condB 2.0, a ratio of
                // 1.78 matches, but exactly 2.0 does not.
                if (val > condA && val < condB) {
                    ret = true;
                }

                break;

            default:
                ret = false;
                break;
        }

        return ret;
    }
}

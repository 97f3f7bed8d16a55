/*
 * Toggles the "Enable" bool on the object's Animator to play or stop a sprite animation. Calls on
 * an inactive object are ignored, and a missing Animator is logged with the object's hierarchy
 * path.
 */
using UnityEngine;

public class SpriteAnimationControl : MonoBehaviour {

    Animator mAnimator;

    const string state_enable = "Enable";

    void Awake() {
        mAnimator = GetComponent<Animator>();
    }

    public void Play() {
        PlayAnim(true);
    }

    public void Stop() {
        PlayAnim(false);
    }

    void PlayAnim(bool play) {
        if (this.gameObject.activeInHierarchy == false)    return;   

        if (mAnimator == null) {
            Debug.LogError(GetHirarchyPath(transform) +" 数据错误,请检查");
            return;
        }

        // Play sets the bool true and Stop sets it false; the Animator's transitions on that
        // parameter decide what plays.
        mAnimator.SetBool(state_enable, play);
    }

    /// <summary>
    /// Builds the path from the root down, for example "Root/Panel/Icon"; a null transform gives an
    /// empty string.
    /// </summary>
    static string GetHirarchyPath(Transform trans) {
        string path = string.Empty;

        if (trans == null) {
            return path;
        }

        path = trans.gameObject.name;
        
        for (Transform curTrans = trans.parent; curTrans != null; curTrans = curTrans.parent) {
            path = curTrans.gameObject.name + "/" + path;
        }
        return path;
    }
}

/*
 * Plays bullet-hole images on the UI. Each ShowBulletHole call claims the first free slot and
 * starts a coroutine. The coroutine shows the hole with a random rotation and scale, raises its
 * alpha from 0 toward 1 over HolePlayTime seconds, then hides it and frees the slot. _holeIsShow
 * runs parallel to Holes and marks busy slots; when every slot is busy, the call does nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class BulletHoleControl : MonoBehaviour
{
    /// <summary>
    /// Lifetime of one hole in seconds; it also divides passTime to get the alpha.
    /// </summary>
    private const float HolePlayTime = 1f;

    /// <summary>
    /// One flag per Holes entry, with the same length, allocated in Awake.
    /// </summary>
    private bool[] _holeIsShow;
    [FormerlySerializedAs("holes_UGUI")]
    public Image[] Holes;

    private void Awake()
    {
        _holeIsShow = new bool[Holes.Length];
        SetToInvisiable();
    }

    /// <summary>
    /// Disabling stops all coroutines and clears the show flags of slots stopped mid-play.
    /// </summary>
    private void OnDisable()
    {
        SetToInvisiable();
    }

    /// <summary>
    /// 游戏里播放弹孔，多个显示第一个
    /// </summary>
    public void ShowBulletHole()
    {
        // StartCoroutine cannot run on an inactive GameObject, so the call is dropped instead.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        
        // 寻找没有播放过的有效弹孔
        for (int i = 0; i < _holeIsShow.Length; i++)
        {
            if (!_holeIsShow[i])
            {
                StartCoroutine(ShowHoleReal(i));
                // Only one hole starts per call.
                break;
            }
        }
    }

    private void SetToInvisiable()
    {
        // Stopped coroutines never reach their own cleanup lines, so all flags are cleared here
        // explicitly.
        StopAllCoroutines();
        System.Array.Clear(_holeIsShow, 0, _holeIsShow.Length);
        foreach (var sprite in Holes)
        {
            SetSpriteEnable(sprite, false);
        }
    }

    private IEnumerator ShowHoleReal(int index)
    {
        Dravinix.UnitsAudioHelper.PlayUIClip("Cannon_exp");
        _holeIsShow[index] = true;
        var sprite = Holes[index];
        SetSpriteEnable(sprite, true);
        SetSpriteAplha(sprite, 1);
        // Random rotation from 0–360° and random scale from 0.5–1.5 make repeated holes look
        // different.
        sprite.transform.localEulerAngles = new Vector3(0, 0, Random.value * 360);
        sprite.transform.localScale = Vector3.one * Random.Range(0.5f, 1.5f);
        for (float passTime = 0; passTime < HolePlayTime; passTime += Time.deltaTime)
        {
            // Example: at passTime 0.5 the alpha is 0.5. The first pass overrides the alpha of 1
            // set above with 0.
            var alpha = passTime / HolePlayTime;
            SetSpriteAplha(sprite, alpha);
            yield return null;
        }
        SetSpriteEnable(sprite, false);
        _holeIsShow[index] = false;
    }

    /// <summary>
    /// Typed as Behaviour, so any Image can be passed. Null array entries are skipped.
    /// </summary>
    private static void SetSpriteEnable(Behaviour sprite, bool enabled)
    {
        if (sprite != null)
        {
            sprite.enabled = enabled;
        }
    }

    private static void SetSpriteAplha(Graphic image, float alpha)
    {
        if (image != null)
        {
            var color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }
}

/*
 * Spins a loading indicator by stepping an Image through twelve sprites loaded via
 * Loader.SpriteLoader, one step every LoopOnceTime / 12 seconds, starting from index 6 on each
 * enable and wrapping after 11.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class WaitingAnim : MonoBehaviour {

    private string spritePrefix = "tx_00";
    private int spriteCnt = 12;

    private int startIndex = 6;
    /// <summary>
    /// 目前转一圈1s
    /// </summary>
    [FormerlySerializedAs("loopOnceTime")] public float LoopOnceTime = 1;

    private Dictionary<int, string> ids = new Dictionary<int, string>();

    private int currentIndex;
    private int CurrentIndex
    {
        get
        {
            return currentIndex;
        }
        set
        {
            currentIndex = value;
            // Any value outside 0–11 becomes 0, so incrementing past 11 wraps the cycle.
            if (currentIndex >= spriteCnt || currentIndex < 0)
            {
                currentIndex = 0;
            }
        }
    }

    private Image img;
    private float interval;
    private float lastSetImageTime;
    [FormerlySerializedAs("ignoreTimeScale")] public bool IgnoreTimeScale;
    private void OnEnable()
    {
        if (img == null)
        {
            img = GetComponent<Image>();
        }
        interval = LoopOnceTime / spriteCnt;
        // Zero lets the first Update show a frame as soon as the clock passes one interval, about
        // 0.083 s with the default 1 s loop.
        lastSetImageTime = 0;
        CurrentIndex = startIndex;
    }
    void Update()
    {
        float t = IgnoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        if (t - lastSetImageTime > interval)
        {
            SetImage(CurrentIndex);
            lastSetImageTime = t;
            CurrentIndex ++;
        }
    }

    private string GetSpriteName(int index)
    {
        if (!ids.ContainsKey(index))
        {
            string ordinal = index.ToString();
            // Names are cached per index; index 6 gives "tx_00" + "06".
            string file = spritePrefix + ordinal.PadLeft(2,'0');
            ids.Add(index, file);
        }
        return ids[index];
    }

    private void SetImage(int index)
    {
        Sprite sprite = Loader.SpriteLoader(GetSpriteName(index));
        // A missing sprite leaves the previous frame showing.
        if (img != null && sprite != null)
        {
            img.sprite = sprite;
        }
    }
}

/*
 * Shows short text tips and reward pop-ups on a tips layer. All text tips share one lazily created
 * TextTipData, so each new tip restarts the animation and replaces the tip on screen. Direct
 * Create calls also empty the wait queue, while Update releases AddToQueue entries one at a time
 * once the current tip has stopped or waited long enough. Reward tips are separate instances built
 * from a loaded prefab after an optional delay. UIPrefabLoader, and SpriteLoader for reward icons,
 * must be assigned before such tips are created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Dravinix;

namespace VelviVo
{
public class TipsMgr : MonoSingletonAC<TipsMgr>
{
    private class QueueItem
    {
        public string txt;
        public Color color;
        public float maxWaitTime;
    }

    public string PrefabPath = "TipsPrefab";
    private TextTipData _tipPrefab;
    private TextTipData _tipData;

    /// <summary>
    /// Loads the prefab through UIPrefabLoader once, then clones it under TipParent with identity
    /// rotation, unit scale and zero local position. If the clone is destroyed, a new one is made
    /// on the next access.
    /// </summary>
    private TextTipData TipData
    {
        get
        {
            if (_tipData == null)
            {
                if (_tipPrefab == null)
                {
                    _tipPrefab = UIPrefabLoader(PrefabPath).GetComponent<TextTipData>();
                }
                _tipData = Instantiate(_tipPrefab, TipParent);
                var tr = _tipData.transform;
                tr.rotation = Quaternion.identity;
                tr.localScale = Vector3.one;
                tr.localPosition = Vector3.zero;
            }

            return _tipData;
        }
    }

    public static Func<string, GameObject> UIPrefabLoader;
    public static Func<string, Sprite> SpriteLoader;

    private Transform _tipParent;
    private Transform TipParent
    {
        get
        {
            if (_tipParent == null)
            {
                var go = GameObject.Find("TipsParent");
                if (go == null)
                {
                    go = gameObject;
                }
                // Falls back to this manager's own object when "TipsParent" is not in the scene.
                _tipParent = go.transform;
            }

            return _tipParent;
        }
    }

    protected override void Release()
    {
    }

    protected override void Construct()
    {
        gameObject.name = GetType().ToString();
    }

    /// <summary>
    /// 创建提示文本, 使用语言表
    /// </summary>
    public void Create(string txt, Color color, params object[] param)
    {
        // The key is resolved here with the format arguments. The result then passes through
        // LanguageManager.GetValue again in InternalCreate.
        var valueString = LanguageManager.GetValue(txt, param);
        this.Create(valueString, color);
    }

    /// <summary>
    /// default(Color) is passed through, and Create below maps it to white.
    /// </summary>
    public void Create(string txt, params object[] param) => Create(txt, default(Color), param);

    public void Create(string txt, Color color)
    {
        // Any direct tip drops all queued tips that have not been shown yet.
        StopTipQueue();
        // default(Color) is transparent black (0,0,0,0) and is treated as no color given. Plain
        // Color.red is replaced by MiscData.RED_TXT_COLOR.
        if (color == default)
        {
            color = Color.white;
        }

        if (color == Color.red)
        {
            color = Dravinix.MiscData.RED_TXT_COLOR;
        }

        if (color == default)
        {
            color = Dravinix.MiscData.WHITE_TXT_COLOR;
        }

        InternalCreate(txt, color);
    }

    private float _lastPlayStartTime;
    
    private void InternalCreate(string txt, Color color)
    {
        // This start time feeds the maxWaitTime check in Update.
        _lastPlayStartTime = Time.time;
        TipData.Restart(LanguageManager.GetValue(txt), color);
    }

    /// <summary>
    /// 使用默认色值
    /// </summary>
    public void Create(string txt)
    {
        // new Color() equals default(Color), so this overload shows the tip in white.
        this.Create(txt, new Color());
    }

    private void Update()
    {
        if (_waitTipQueue.Count <= 0)
        {
            return;
        }

        var peek = _waitTipQueue.Peek();

        // A queued tip is shown once the previous one has run longer than the item's maxWaitTime
        // or has stopped playing. For example, with maxWaitTime 2 and the last tip started at 10
        // s, the item waits until just after 12 s unless the animation ends first. The time test
        // runs first, so TipData is only touched, and possibly created, when that test fails.
        var needDequeue = Time.time - _lastPlayStartTime > peek.maxWaitTime ||
                          !TipData.IsPlaying;

        if (needDequeue)
        {
            // At most one queued tip is released per frame. Its color is used as given, without
            // the white or red mapping that Create applies.
            _waitTipQueue.Dequeue();
            this.InternalCreate(peek.txt, peek.color);
        }
    }

    Queue<QueueItem> _waitTipQueue = new Queue<QueueItem>();

    /// <summary>
    /// Neither clears nor interrupts anything; the item waits its turn for Update.
    /// </summary>
    public void AddToQueue(string txt, Color color, float maxWaitTime = 2f)
    {
        QueueItem item = new QueueItem();
        item.txt = txt;
        item.color = color;
        item.maxWaitTime = maxWaitTime;
        _waitTipQueue.Enqueue(item);
    }

    private void StopTipQueue()
    {
        _waitTipQueue.Clear();
    }

    public void CreateRewardTip(string icon, string txt, Vector3 startPos, float delay = 0, Action onComplete = null)
    {
        // Negative delays are clamped to 0.
        if (delay < 0)
        {
            delay = 0;
        }

        StartCoroutine(DoCreate(icon, txt, startPos, delay, onComplete));
    }

    private IEnumerator DoCreate(string icon, string txt, Vector3 startPos, float delay,
        Action onComplete = null)
    {
        yield return Yielders.GetWaitForSeconds(delay);
        // Four arguments ending in an Action bind to the private overload, because an Action
        // cannot fill the float delay parameter.
        this.CreateRewardTip(icon, txt, startPos, onComplete);
    }

    private void CreateRewardTip(string icon, string txt, Vector3 startPos, Action onComplete = null)
    {
        // Every reward tip is a new instance of the RewardAnim prefab, unlike text tips, which
        // reuse one object.
        GameObject obj = Instantiate(UIPrefabLoader("RewardAnim"));
        if (obj != null)
        {
            var t = obj.transform;
            t.name = "RewardAnim";
            // SetParent keeps the world placement, and position is then set in world space to
            // startPos.
            t.SetParent(TipParent);
            t.localScale = Vector3.one;
            t.rotation = Quaternion.identity;
            t.position = startPos;

            // The first Image and Text found on the object or its children receive the icon from
            // SpriteLoader and the text as given, with no language lookup.
            var image = t.GetComponentInChildren<UnityEngine.UI.Image>();
            if (image != null)
            {
                image.sprite = SpriteLoader(icon);
            }

            var tx = t.GetComponentInChildren<UnityEngine.UI.Text>();
            if (tx != null)
            {
                tx.text = txt;
            }

            var multi = t.GetComponent<MultiTweenManager>();
            if (onComplete != null)
            {
                // onComplete is handed to MultiTweenManager before Play starts it.
                multi.OnComplete = onComplete;
            }

            if (multi != null) multi.Play();
        }
    }
}
}

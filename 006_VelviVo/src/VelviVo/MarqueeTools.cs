/*
 * Scrolls upcoming territory battle lines through an ImageText. Show collects lines for the
 * earliest bid time still ahead on today's local date, replaces the queue and starts a DOTween
 * sequence that slides a line in, holds it and slides it out. The sequence is not auto-killed, and
 * Update restarts it whenever it stops playing. Its last callback advances _curIndex, so on the
 * next run FillImageText loads the following line. A queue of exactly one line is placed at the
 * origin with no tween. curMarqueeTm stores the bid time on display, so Show does nothing until
 * the server clock passes it.
 */
using System;
using System.Collections.Generic;
using CustomUI;
using DG.Tweening;
using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using Dravinix;

namespace VelviVo
{
public class MarqueeTools : MonoBehaviour
{
    public float moveDuration = 0.5f;
    public float stayDuration = 5f;
    
    public ImageText imageText;
    List<string> _scrollQueue = new List<string>();

    /// <summary>
    /// These are Y offsets for the slide: a line enters at -90, rests at 10 and leaves at 110, with
    /// x held at 0.
    /// </summary>
    Vector2 _stayPos = new Vector2(0, 10);
    Vector2 _startPos = new Vector2(0, -90);
    Vector2 _endPos = new Vector2(0, 110);
    public double curMarqueeTm = 0;
    int _curIndex = 0;
    
    Sequence _sequence;
    private RectTransform _mRectTf;
    private readonly string _vsCode = $"<sprite name=Join_War_VS scale=0.88 />";
    private StringBuilder _stringBuilder = new StringBuilder(100);

    public bool ResetRectSizeDelta = false;

    void Awake()
    {
        _mRectTf = transform.GetComponent<RectTransform>();
    }

    void ReStart()
    {
        gameObject.SetActive(true);
        // A single line has nothing to rotate through, so it is filled once and shown without a
        // sequence.
        if (_scrollQueue.Count == 1)
        {
            FillImageText();
            imageText.transform.localPosition = new Vector2(0, 0);
            return;
        }
        _sequence = DOTween.Sequence();
        _sequence.AppendCallback(FillImageText);
        // DOTween.To drives a rate from 0 to 1 over moveDuration, and the setter lerps the text's
        // local position between the two points.
        _sequence.Append(DOTween.To(() => { return 0f; }, (float rate) => { imageText.transform.localPosition = Vector2.Lerp(_startPos, _stayPos, rate); }, 1f, moveDuration));
        _sequence.AppendInterval(stayDuration);
        _sequence.Append(DOTween.To(() => { return 0f; }, (float rate) => { imageText.transform.localPosition = Vector2.Lerp(_stayPos, _endPos, rate); }, 1f, moveDuration));
        _sequence.AppendCallback(() =>
        {
            ++_curIndex;
        });
        // Keeping the finished sequence alive is what lets Update restart it for the next line
        // instead of building a new one.
        _sequence.SetAutoKill(false);
    }

    void Stop()
    {
        Reset();
        gameObject.SetActive(false);
    }
    
    void Reset()
    {
        _curIndex = 0;
        _scrollQueue.Clear();
        // Kill(true) completes the sequence before killing it, so it cannot advance the index
        // after the queue is cleared.
        _sequence.Kill(true);
    }

    void FillImageText()
    {
        int scrollQueueCount = _scrollQueue.Count;

        if (scrollQueueCount <= 0)
        {
            return;
        }

        // Wraps the index that the sequence keeps incrementing: with 3 lines, index 3 becomes 0.
        _curIndex = _curIndex % scrollQueueCount;
        imageText.text = _scrollQueue[_curIndex];
        // The container is made 100 units wider than the text's preferred width.
        _mRectTf.sizeDelta = new Vector2(imageText.preferredWidth + 100, _mRectTf.sizeDelta.y);
        if (ResetRectSizeDelta)
        {
            imageText.rectTransform.sizeDelta = new Vector2(imageText.preferredWidth, imageText.preferredHeight);
        }
    }


    void Update()
    {
        // A completed but unkilled sequence is active and not playing, so restarting it replays
        // the cycle with the advanced index.
        if (_sequence != null && _sequence.IsActive() && !_sequence.IsPlaying())
        {
            _sequence.Restart();
        }
    }

    List<string> GetMarquee()
    {
        var oldest = double.MaxValue;
        var marqueeLines = new List<string>();
        var allTerritoryIds = CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();
        double serTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
        DateTime localDateTime = DateTime.Now;
        // 按照时间顺序获取最旧的一个争夺战的所有竞拍战榜
        foreach (var regionId in allTerritoryIds)
        {
            var regionRecord = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(regionId);
            if (regionRecord == null)
            {
                continue;
            }
            var bidTime = regionRecord.bTime;
            // Skips bids later than the best one found so far and bids at or before server time.
            // Equal times pass, so every region sharing the earliest time is collected.
            if (bidTime > oldest || serTime >= bidTime)
            {
                continue;
            }
            // 判断本地是否同一天
            var offset = bidTime - serTime;
            // offset is the number of seconds until the bid; adding it to local now checks that
            // the bid falls on today's local date.
            var isSameDay = TimeUtil.IsSameDay(localDateTime, localDateTime.AddSeconds(offset));
            if (!isSameDay)
            {
                continue;
            }
            
            // A strictly earlier time discards the lines gathered for the later one, so only the
            // earliest time's battles remain.
            bool isEarlier = bidTime < oldest;
            if (isEarlier)
            {
                marqueeLines.Clear();
                oldest = bidTime;
            }
            var level = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId).level;
            _stringBuilder.Length = 0;
            _stringBuilder.Append(localDateTime.AddSeconds(offset).ToString("HH:mm"));
            _stringBuilder.Append(" ");
            var regionName = LocalizeUtils.GetTerritoryLevAndName(regionId, level);
            this.name = regionName;
            _stringBuilder.Append(UIDataUtils.FormatRegionDeepClr(level, global::LanguageManager.GetValue(regionName)));
            _stringBuilder.Append(" ");
            // When owner is 0, the defender name comes from the NPC team name for the server
            // region and the record id.
            if (regionRecord.owner == 0)
            {
                _stringBuilder.Append(TerritoryUtils.GetNpcTeamName(ProfileUtils.GetServerRegion(), regionRecord.id));
            }
            else
            {
                _stringBuilder.Append(regionRecord.TeamName);
            }
            _stringBuilder.Append(_vsCode);
            _stringBuilder.Append(regionRecord.BidderTeamName);
            marqueeLines.Add(_stringBuilder.ToString());
        }
        // double.MaxValue means no region qualified; it is stored as 0 so that the next Show is
        // not blocked by the time check.
        curMarqueeTm = oldest == double.MaxValue ? 0 : oldest;

        return marqueeLines;
    }

    public void Show()
    {
        if (MonoSingleton<TimeManager>.Inst.ServerTimestamp <= curMarqueeTm)
        {
            return;
        }
        var marqueeLines = GetMarquee();
        if (marqueeLines.Count <= 0)
        {
            Stop();
            return;
        }
        Reset();
        _scrollQueue = marqueeLines;
        ReStart();
    }
}
}

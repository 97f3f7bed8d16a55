/*
 * Persistent singleton that runs callbacks from its Update. Run repeats an action after a delay at
 * a fixed interval, RunOnce fires an action once after a delay, and RunUpdate calls an action
 * every frame. All entries share one list. Pause, Resume, Unschedule and IsHaveAction find entries
 * by delegate equality and act only on the first match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

public class Scheduler : MonoSingleton<Scheduler>
{
    [Serializable]
    class SchedulerInfo
    {
        /// <summary>
        /// Per-entry state: isActivity is the pause switch, countDown holds the seconds left before
        /// the next call, intervalTime is what countDown resets to after a repeating call, and
        /// isIgnoreTimeScale selects unscaled time.
        /// </summary>
        public Action action;
        public bool isActivity;
        public bool isOnce;
        public bool isUpdate;
        public float intervalTime;
        public float countDown;
        public bool isIgnoreTimeScale;
    }

    [ShowInInspector] List<SchedulerInfo> _actions = new List<SchedulerInfo>();

    /// <summary>
    /// Holds the entry Update is currently processing, reused across iterations.
    /// </summary>
    SchedulerInfo tmpInfo;


    /// <summary>
    /// 间隔rate时间循环执行action事件
    /// </summary>
    /// <param name="action"></param>
    /// <param name="time"></param>
    public void Run(Action action, float time, float rate, bool isIgnoreTimeScale = false)
    {
        var info = new SchedulerInfo();
        info.action = action;
        // The first call comes after time and later ones every rate, so Run(a, 1, 0.5) fires near
        // 1 s, 1.5 s and 2 s.
        info.countDown = time;
        info.intervalTime = rate;
        info.isActivity = true;
        info.isOnce = false;
        info.isUpdate = false;
        info.isIgnoreTimeScale = isIgnoreTimeScale;

        _actions.Add(info);
    }

    /// <summary>
    /// 执行一次
    /// </summary>
    /// <param name="action"></param>
    public void RunOnce(Action action, float time, bool isIgnoreTimeScale = false)
    {
        if (action == null) return;
        var info = new SchedulerInfo();
        info.action = action;
        info.countDown = time;
        info.isActivity = true;
        info.isOnce = true;
        info.isUpdate = false;
        info.isIgnoreTimeScale = isIgnoreTimeScale;

        _actions.Add(info);
    }

    /// <summary>
    /// 每帧执行
    /// </summary>
    /// <param name="action"></param>
    public void RunUpdate(Action action)
    {
        if (action == null) return;
        var info = new SchedulerInfo();
        info.action = action;
        info.isActivity = true;
        // Per-frame entries bypass the countdown and time scale.
        info.isUpdate = true;

        _actions.Add(info);
    }

    /// <summary>
    /// 暂停action事件
    /// </summary>
    /// <param name="action"></param>
    public void Pause(Action action)
    {
        if (action == null) return;
        // Delegate equality compares target and method, so a new delegate for the same method
        // matches; only the first matching entry is paused.
        var info = _actions.Find(p => p.action.Equals(action));
        if (info != null)
        {
            info.isActivity = false;
        }
    }

    /// <summary>
    /// 暂停器身所有action事件
    /// </summary>
    public void PauseAll()
    {
        for (int i = 0; i < _actions.Count; i++)
        {
            _actions[i].isActivity = false;
        }
    }
    
    /// <summary>
    /// 器身是否含有某Action事件
    /// </summary>
    public bool IsHaveAction(Action action)
    {
        if (action == null) return false;
        var info = _actions.Find(p => p.action.Equals(action));
        if (info != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 恢复action事件
    /// </summary>
    /// <param name="action"></param>
    public void Resume(Action action)
    {
        if (action == null) return;
        var info = _actions.Find(p => p.action.Equals(action));
        if (info != null)
        {
            info.isActivity = true;
        }
    }

    /// <summary>
    /// 恢复全部action事件
    /// </summary>
    public void ResumeAll()
    {
        for (int i = 0; i < _actions.Count; i++)
        {
            _actions[i].isActivity = true;
        }
    }

    /// <summary>
    /// 取消调度某个action事件   
    /// </summary>
    /// <param name="action"></param>
    public void Unschedule(Action action)
    {
        if (action == null) return;
        var info = _actions.Find(p => p.action.Equals(action));
        if (info != null)
        {
            _actions.Remove(info);
        }
    }

    /// <summary>
    /// 取消调度全部action事件    
    /// </summary>
    public void UnscheduleAll()
    {
        _actions.Clear();
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (_actions.Count == 0)
        {
            return;
        }

        // Walking backwards lets the current entry be removed without skipping unvisited ones;
        // entries a callback appends wait until the next frame.
        for (int i = _actions.Count - 1; i >= 0; i--)
        {
            tmpInfo = _actions[i];
            if (tmpInfo.isActivity)
            {
                if (tmpInfo.isUpdate)
                {
                    tmpInfo.action.Invoke();
                }
                else
                {
                    tmpInfo.countDown -= tmpInfo.isIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                    if (tmpInfo.isOnce)
                    {
                        if (tmpInfo.countDown <= 0)
                        {
                            // The entry is removed and deactivated before its action runs, so the
                            // action can schedule itself again.
                            _actions.Remove(tmpInfo);
                            tmpInfo.isActivity = false;
                            tmpInfo.action.Invoke();
                        }
                    }
                    else
                    {
                        if (tmpInfo.countDown <= 0)
                        {
                            tmpInfo.action.Invoke();
                            // Resetting instead of adding the interval drops any overshoot. With
                            // 0.3 s frames, a countdown of 1 reaches -0.2 and fires at 1.2 s, then
                            // restarts at 0.5. At most one call happens per frame.
                            tmpInfo.countDown = tmpInfo.intervalTime;
                        }
                    }
                }
            }
        }
    }

    protected override void Construct()
    {
        // Names the object after the class and keeps it across scene loads, as Start also does.
        name = GetType().ToString();
        DontDestroyOnLoad(gameObject);
    }

    protected override void Release()
    {
    }
}

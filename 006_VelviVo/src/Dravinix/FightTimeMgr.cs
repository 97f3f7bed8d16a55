/*
 * Tracks battle time in a MonoBehaviour singleton driven by coroutines. Timing and ReTiming run
 * Timing_Ienum, which adds one to _gameTime about once a second while _timing is set and no enter
 * animation is playing, then recomputes the display. The display shows remaining time when a limit
 * is set and elapsed time otherwise. PvP instead uses SetPvpBeginTime, which starts PvpTiming to
 * count _displayTime down from a server-given round length in real time. Time from earlier rounds
 * is added through StorePassedFightTime and is included in TotalFightTime.
 */
using System.Collections;
using UnityEngine;

namespace Dravinix
{
    public class FightTimeMgr : MonoSingletonAC<FightTimeMgr>
    {
        private float _gameTime = 0;                        //本小局已进行时间
        /// <summary>
        /// -1 until the first SetPvpBeginTime call, then that call's realtimeSinceStartup; nothing
        /// in this class resets it afterwards.
        /// </summary>
        private float _pvpBeginGameTime = -1;

        private float _limitTime = 0;                       //本小局限制时间 <=0 则表示不限时
        private float _displayTime = 0;                     //界面显示时间;

        private bool _timing = false;                       //计时进行中

        private int _roundTime = 0;                     //本轮次倒计时时间

        private float _storedTime = 0;                      //已储存消耗时间(不包含本轮)

        private int _overtimeIndex = 0;                 //进入加时赛的索引值,0表示不属于加时赛阶段

        public float TotalFightTime
        {
            // PvpTiming does not advance _gameTime, so PvP rounds add here only through stored
            // time.
            get { return _gameTime + _storedTime; }
        }

        public float LimitTime
        {
            get { return _limitTime; }
        }

        public float DisplayTime
        {
            get { return _displayTime < 0 ? 0 : _displayTime; }
        }

        public bool IsCountDown
        {
            // The parameterless Timing passes -1, so unlimited timing is never a countdown.
            get { return _limitTime > 0; }
        }

        public int OvertimeIndex => _overtimeIndex;

        /// <summary>
        /// 计时，无限制
        /// </summary>
        public void Timing()
        {
            Timing(-1f);
        }

        /// <summary>
        /// 计时，有限制
        /// </summary>
        public void Timing(float limitTime)
        {
            _overtimeIndex = 0;         //重置为0
            _timing = true;
            _limitTime = limitTime;
            // Restarts the round at 0 but leaves _storedTime alone.
            _gameTime = 0;
            CalcDisplayTime();

            // Unity stops by name only coroutines started with the same string; stopping first
            // keeps a single loop, since two loops would count two seconds per second.
            StopCoroutine("Timing_Ienum");
            StartCoroutine("Timing_Ienum");
        }

        /// <summary>
        /// 重新计时，可指定限制时间
        /// </summary>
        /// <param name="limitTime"></param>
        public void ReTiming(float limitTime)
        {
            if (_timing)
            {
                // The new limit is measured from the current elapsed time. For example, after 50
                // counted seconds, ReTiming(30) sets the limit to 80 and the display to 30.
                // Nothing changes while timing is paused.
                _limitTime = _gameTime + limitTime;
                CalcDisplayTime();
                StopCoroutine("Timing_Ienum");
                StartCoroutine("Timing_Ienum");
            }
        }

        /// <summary>
        /// 开始加时赛
        /// </summary>
        /// <param name="extraTime"></param>
        public void Overtime(float extraTime)
        {
            // The index rises even when timing is paused, although ReTiming then changes nothing.
            _overtimeIndex++;
            ReTiming(extraTime);
        }

        /// <summary>
        /// PVP对战目前使用此方法，在收到photonTime和gameTime以后，能知道一轮的倒计时
        /// 应该在[photonTime + gameTime - curPhotonTime]这么长的时间会倒计时
        /// 但是photonTime是server给出的绝对时间，跟本地的时间差会有所偏差 10秒~几百毫秒，中间的差值等于两次时间之间的通信时延
        /// 修正方法为：人物静置1~2秒，在下一帧到达之前，会显示一个偏多或者偏少10几毫秒的倒计时，因为不是集中显示相差十几毫秒意大部分情况玩家不会感觉到
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="photonTime">沙盘启动时Photon服务器的时间</param>
        /// <param name="needRestartTiming">Client是否重新启动计时，理论上只要启动过一次计时即可，之后的计时时间使用的都是从服务器下发的时间，例外情况是，玩家棒子要重新计时，在这里传入true</param>
        public void SetPvpBeginTime(double photonTime, int gameTime, bool needRestartTiming = true)
        {
            Debug.Log($"SetPvpBeginTime {photonTime}");
            if (_pvpBeginGameTime > 0)
            {
                // On later calls the round length drops by the real seconds since the first call
                // minus the previous round length, with a minimum of 1. For example, a first call
                // at 100 s, a previous round of 60 and now 175 s with gameTime 30 give 30 - 15 =
                // 15.
                gameTime = Mathf.Clamp(gameTime - (int)(Time.realtimeSinceStartup- _pvpBeginGameTime -_roundTime), 1, gameTime); //如果计时未归0,需要扣除当前已计时的时间，min设为1; 除非玩家棒子再重置此值
            }
            else
            {
                _pvpBeginGameTime = Time.realtimeSinceStartup;
            }
            
            if (needRestartTiming)
            {
                // The previous PvpTiming coroutine is stopped first, so only one counts the display
                // down.
                StopCoroutine("PvpTiming");
                StartCoroutine("PvpTiming", gameTime);
            }
            else
            {
                // Without a restart only the round length and the display change; a PvpTiming
                // already running goes on counting down from the new display value.
                _roundTime = gameTime;           //设置本轮倒计时时间
                _displayTime = gameTime;
            }
        }

        /// <summary>
        /// 暂停计时
        /// </summary>
        public void StopTiming()
        {
            _timing = false;
        }

        //恢复计时
        public void ResumeTiming()
        {
            _timing = true;
            StopCoroutine("Timing_Ienum");
            StartCoroutine("Timing_Ienum");
        }

        /// <summary>
        /// 是否时间已到限制时间
        /// </summary>
        /// <returns></returns>
        public bool IsTimeOut()
        {
            // A limit of 0 or less never times out.
            if (_limitTime > 0 && _gameTime >= _limitTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 存储当前消耗的战斗时间
        /// </summary>
        public void StorePassedFightTime(float passedTime)
        {
            _storedTime += passedTime;
        }

        /// <summary>
        /// 存储服务器设置的本回合消耗战斗时间
        /// </summary>
        public void StorePassedFightTimeThisRound()
        {
            StorePassedFightTime(_roundTime);
        }

        private IEnumerator Timing_Ienum()
        {
            while (_timing)
            {
                // Seconds that pass while the enter animation plays are not counted, but the
                // display is still refreshed.
                if (!EnterAnimMgr.Inst.IsPlaying)
                {
                    _gameTime++;
                }
                CalcDisplayTime();
                yield return Yielders.GetWaitForSeconds(1);
            }
        }

        /// <summary>
        /// Sets the round length and display, then counts the display down once a second. The loop
        /// exits after _displayTime reaches 0.
        /// </summary>
        private IEnumerator PvpTiming(int gameTime)
        {
            var time = Time.realtimeSinceStartup;
            _roundTime = gameTime;           //设置本轮倒计时时间
            _displayTime = gameTime;
            while (true)
            {
                // Polls every frame and subtracts one once at least a real second has passed, so
                // the time scale does not affect it. The reference time resets at each tick, so a
                // 2.5 s frame still removes only 1.
                if (Time.realtimeSinceStartup - time < 1f)
                {
                    yield return null;
                    continue;
                }

                time = Time.realtimeSinceStartup;
                _displayTime--;
                if (_displayTime <= 0)
                {
                    break;
                }

                yield return null;
            }
        }

        private void CalcDisplayTime()
        {
            if (_limitTime > 0)
            {
                // Remaining time for a limited round, clamped to 0 below.
                _displayTime = _limitTime - _gameTime;
            }
            else
            {
                _displayTime = _gameTime;
            }

            if (_displayTime < 0)
            {
                _displayTime = 0;
            }
        }

        protected override void Construct()
        {
            gameObject.name = GetType().ToString();

        }

        protected override void Release()
        {
        }
    }
}

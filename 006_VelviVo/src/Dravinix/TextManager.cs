/*
 * Drives the in-battle text labels held in fixed fields: mode, info, damage buffs, autopilot,
 * warnings, countdown, capture flag queue, reward gold, auto repair and small tips. Most Show
 * methods only animate a label whose GameObject is already active. Fade and sustain times come
 * either from the app config on each call or from constants. Capture flag messages are queued and
 * shown one at a time from Update, and personal state messages are forwarded to KillInfoMgr.
 */
using System.Collections.Generic;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class TextManager : MonoSingleton<TextManager>
    {
        /// <summary>
        /// Pending capture flag messages, shown by Update in the order they arrived.
        /// </summary>
        public Queue<string> flagQueueMsg = new Queue<string>();

        /// <summary>
        /// Each TIME_ property reads CfgDataCollection on every access, so a config change applies
        /// to the next message shown.
        /// </summary>
        private static float TIME_INFO_FADEIN
        {
            get { return CfgDataCollection.GetAppCfgData().TimeInfoFadein; }
        }

        private static float TIME_INFO_FADEOUT
        {
            get { return CfgDataCollection.GetAppCfgData().TimeInfoFadeout; }
        }

        private static float TIME_INFO_SUSTAIN
        {
            get { return CfgDataCollection.GetAppCfgData().TimeInfoSustain; }
        }

        private static float TIME_REWARD_FADEIN
        {
            get { return CfgDataCollection.GetAppCfgData().TimeRewardFadein; }
        }

        private static float TIME_REWARD_FADEOUT
        {
            get { return CfgDataCollection.GetAppCfgData().TimeRewardFadeout; }
        }

        private static float TIME_REWARD_SUSTAIN
        {
            get { return CfgDataCollection.GetAppCfgData().TimeRewardSustain; }
        }


        public InGameLabelItem gameModeItem;
        public InGameLabelItem gameInfoItem;
        public InGameLabelItem x2damageItem;
        public InGameLabelItem autoPilotItem;
        public InGameLabelItem reduceDamageItem;
        public InGameLabelItem newEnemyComing;
        public InGameLabelItem warnningTips;
        public InGameLabelItem countTime;
        public InGameLabelItem flagQueueItem;
        public InGameRewardGoldItem rewardGoldItem;
        public InGameAutoRepairItem autoRepairItem;
        public InGameLabelItem smallTipItem;

        /// <summary>
        /// After this, the Show methods that check activeSelf do nothing until a label is activated
        /// again. ShowSmallTip is the exception because it activates its own label.
        /// </summary>
        public void HideAll()
        {
            gameModeItem.gameObject.SetActive(false);
            gameInfoItem.gameObject.SetActive(false);
            x2damageItem.gameObject.SetActive(false);
            autoPilotItem.gameObject.SetActive(false);
            reduceDamageItem.gameObject.SetActive(false);
            newEnemyComing.gameObject.SetActive(false);
            warnningTips.gameObject.SetActive(false);
            countTime.gameObject.SetActive(false);
            rewardGoldItem.gameObject.SetActive(false);
            flagQueueItem.gameObject.SetActive(false);
            autoRepairItem.gameObject.SetActive(false);
            smallTipItem.gameObject.SetActive(false);
        }

        public void ShowGameMode(string majorMsg, string subMsg)
        {
            // The activeSelf check only gates the call: an inactive label is not switched on, and
            // the message is dropped.
            if (gameModeItem.gameObject.activeSelf)
                gameModeItem.ShowText(TIME_INFO_FADEIN, TIME_INFO_FADEOUT, TIME_INFO_SUSTAIN, majorMsg, subMsg);
        }

        public void ShowGameInfo(string val)
        {
            if (gameInfoItem.gameObject.activeSelf)
                gameInfoItem.ShowText(TIME_INFO_FADEIN, TIME_INFO_FADEOUT, TIME_INFO_SUSTAIN, val, "");
        }

        public void ShowWarnningTime(string val, float duration = 2.0f)
        {
            // Uses the countTime label with the configured fades and a sustain chosen by the
            // caller, 2 seconds by default.
            if (countTime.gameObject.activeSelf)
                countTime.ShowText(TIME_INFO_FADEIN, TIME_INFO_FADEOUT, duration, val, "");
        }

        public void ShowCountTime(string val, float duration = 1f)
        {
            if (countTime.gameObject.activeSelf)
                countTime.ShowText(0.01f, 0.01f, duration, val, "");
        }

        public void ShowWarnningTips(string val, float duration = 2.0f)
        {
            if (warnningTips.gameObject.activeSelf)
                warnningTips.ShowText(TIME_INFO_FADEIN, TIME_INFO_FADEOUT, duration, val, "");
        }

        public void ShowNewEnemyComing()
        {
            if (newEnemyComing.gameObject.activeSelf)
            {
                string msg = LanguageManager.GetValue("NewEnemyComing");
                newEnemyComing.ShowText(TIME_INFO_FADEIN, TIME_INFO_FADEOUT, TIME_INFO_SUSTAIN, msg, "");
            }
        }
        public void ShowNewEnemyComing(string msg)
        {
            if (newEnemyComing.gameObject.activeSelf)
            {
                newEnemyComing.ShowText(TIME_INFO_FADEIN, TIME_INFO_FADEOUT, TIME_INFO_SUSTAIN, msg, "");
            }
        }

        public void ShowSmallTip(string msg, float sustain = 0f)
        {
            // The label is activated first, so a small tip shows even after HideAll. A sustain of
            // 0 means the configured info sustain is used.
            smallTipItem.gameObject.SetActive(true);
            if (sustain == 0)
            {
                sustain = TIME_INFO_SUSTAIN;
            }
            smallTipItem.ShowText(TIME_INFO_FADEIN, TIME_INFO_FADEOUT, sustain, msg, "");

        }
        public void HideSmallTip()
        {
            smallTipItem.gameObject.SetActive(false);
        }

        public void ShowRewardGold(int gold)
        {
            if (rewardGoldItem.gameObject.activeSelf)
            {
                // Example: a gold value of 50 gives "+50 " followed by the localized "Gold" word.
                string msg = "+" + gold.ToString() + " " + LanguageManager.GetValue("Gold");
                rewardGoldItem.ShowRewardGold(msg);
            }
        }

        public void ShowX2damange(string val)
        {
            if (x2damageItem.gameObject.activeSelf)
                x2damageItem.ShowText(0.25f, 0.25f, 2.0f, val, "");
        }

        public void ShowAutoPilotInfo(string val)
        {
            if (autoPilotItem.gameObject.activeSelf)
                autoPilotItem.ShowText(0.25f, 0.25f, 10.0f, val, "");
        }

        //战斗过程中的个人状态信息展示接口
        public void ShowFieldPlayerStateInfo(bool isMate, string val)
        {
            // Nothing is shown when KillInfoMgr does not exist. isMate becomes the left flag, so
            // teammate messages use the left kill panel.
            if (KillInfoMgr.Exist())
                KillInfoMgr.Inst.ShowKillInfo(isMate, val);
        }

        //战斗过程中的个人状态信息展示接口
        public void ShowFieldPlayerStateInfo(bool isMate, string val, UnityEngine.Color32 color32)
        {
            if (KillInfoMgr.Exist())
                KillInfoMgr.Inst.ShowKillInfo(isMate, val, color32);
        }

        public void DismissAutoPilotInfo()
        {
            if (autoPilotItem.gameObject.activeSelf)
                autoPilotItem.DismissText();
        }

        public void ShowReduceDamge(string val)
        {
            if (reduceDamageItem.gameObject.activeSelf)
                reduceDamageItem.ShowText(0.25f, 0.25f, 2.0f, val, "");
        }

        public void ShowAutoRepairInfo(AutoRepairState state)
        {
            // Both none and complete hide the repair item; every other state is passed to it to
            // display.
            if (state == AutoRepairState.none || state == AutoRepairState.complete)
            {
                autoRepairItem.Hide();
            }
            else
            {
                autoRepairItem.Show(state);
            }
        }

        public void ShowCaptureFlag(string val)
        {
            // Only queues the message; it appears from Update once the flag label is free.
            flagQueueMsg.Enqueue(val);            
        }
        public void ShowInfiniteBattleGameOverMsg(string val)
        {
            // Drops any queued capture flag messages and shows the result at once, with no
            // activeSelf or animation check.
            flagQueueMsg.Clear();
            flagQueueItem.ShowText(TIME_INFO_FADEIN, TIME_INFO_FADEOUT, TIME_INFO_SUSTAIN, val, "");
        }

        void Update()
        {
            // While the game is closed or over, the queue is not drained and autoRepairItem gets
            // no OnUpdate.
            if (BattleContext.IsGameClosed || BattleManager.IsGameOver)
            {
                return;
            }

            // At most one message is dequeued per frame, and only when flagQueueItem.BeAniIng()
            // returns false.
            if (flagQueueMsg.Count > 0 && !flagQueueItem.BeAniIng() )
            {
                flagQueueItem.ShowText(TIME_INFO_FADEIN, TIME_INFO_FADEOUT, TIME_INFO_SUSTAIN, flagQueueMsg.Dequeue(), "");
            }
            autoRepairItem.OnUpdate();
        }

        #region Unity Methods

        protected override void Construct()
        {
        }


        protected override void Release()
        {
        }

        #endregion
    }
}

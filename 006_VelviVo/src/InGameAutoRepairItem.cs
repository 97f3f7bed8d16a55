/*
 * Shows an auto-repair status panel with a whole-second countdown while self-repair runs. Show
 * reacts only to state changes: SelfRepairing fixes an end time and fades the panel in,
 * StartRepair hides the countdown, and EndRepair hides the panel. OnUpdate is public and is not a
 * Unity message, so it must be driven from outside to tick the countdown. Hide fades out and
 * forgets the last state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dravinix.Base.EF5;
using Dravinix;
using Photon;
using static Dravinix.BattleFlag;

public class InGameAutoRepairItem : MonoBehaviour
{
    public CanvasGroup rootCg;
    public Text countdownText;
    public Text stateText;

    AutoRepairState curState;
    int preserveEndTimeMs;
    bool needCountdown = false;   // 是否需要倒计时，对应的状态：秘舱修复中
    bool shown = false;
    bool hasState = false;
    int repairSec;
    int lastCountdownSec;

    void Start()
    {
        rootCg.alpha = 0;
        repairSec = CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData().AutoRepairNeedTime;
    }

    public void OnUpdate()
    {
        if (needCountdown)
        {
            int timeMs = preserveEndTimeMs - BattlefieldMgr.Inst.GameTime;
            // Once the end time has passed, the text keeps its last value.
            if (timeMs <= 0)
                return;

            // Remaining whole seconds, rounded up and capped at repairSec; e.g. 3200 ms left gives
            // ceil(3.2) = 4.
            int timeSec = Mathf.Min(repairSec, Mathf.CeilToInt(timeMs / 1000f));
            // Only a lower number is written, so the text changes once per second and never counts
            // back up.
            if (lastCountdownSec > timeSec)
            {
                countdownText.text = "" + timeSec;

                lastCountdownSec = timeSec;
            }
        }
    }

    public void Show(AutoRepairState state)
    {
        // A repeated state is ignored, so the countdown end time is not reset by duplicate calls.
        if (hasState && curState == state)
            return;
        curState = state;
        hasState = true;
        
        int curTime = BattlefieldMgr.Inst.GameTime;
        if (state == AutoRepairState.SelfRepairing)
        {
            int end = repairSec * 1000;
            // End time is fixed when SelfRepairing is entered; e.g. repairSec 8 at GameTime 5000
            // gives 13000.
            preserveEndTimeMs = curTime + end;
            stateText.text = LanguageManager.GetValue("MaintenanceInProgressTip");

            lastCountdownSec = repairSec;
            countdownText.text = "" + repairSec;
            needCountdown = true;
            countdownText.enabled = true;
            
            if (!shown)
            {
                rootCg.DOFade(1, 0.25f);
                shown = true;
            }
        }
        else if (state == AutoRepairState.StartRepair)
        {
            needCountdown = false;
            stateText.text = LanguageManager.GetValue("StopMaintenanceTip");
            countdownText.enabled = false;
        }
        else if(state == AutoRepairState.EndRepair)
        {
            needCountdown = false;
            countdownText.enabled = false;
            stateText.text = LanguageManager.GetValue("MaintenanceCompleted");
            Hide();
        }
    }

    public void Hide()
    {
        if (shown)
            rootCg.DOFade(0, 0.25f).SetDelay(0.5f);
        shown = false;
        // A state shown after a hide is shown again, even if it repeats the last one.
        hasState = false;
    }
}

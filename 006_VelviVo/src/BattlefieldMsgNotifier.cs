/*
 * Forwards battle HUD updates and timed on-screen messages to the scene's HUDPage and to
 * TextManager. Each HUD call first checks that HUDPage is set and otherwise does nothing, so
 * callers need not know whether the HUD exists yet. Timed messages pack their arguments into a
 * Hashtable, start a coroutine by name and wait out a delay before displaying. Two of those
 * coroutines drop their text if BattleManager reports the battle finished by then. The static
 * timing properties read the app config on every access, so config changes show up without
 * caching.
 */
using System.Collections;
using System.Collections.Generic;
using Dravinix;
using Dravinix.Base.EF5;

public class BattlefieldMsgNotifier : MonoSingletonAC<BattlefieldMsgNotifier> {

    public HUDPage HUDPage;

    public static float FirstWaveWaitTime { get { return CfgDataCollection.GetAppCfgData().FirstWaveWaitTime; } }

    public static float WaveFixedWaitTime { get { return CfgDataCollection.GetAppCfgData().WaveFixedWaitTime; } }

    /// <summary>
    /// Total on-screen life of an info message, the sum of its fade-in, sustain and fade-out times;
    /// with 0.5, 2 and 0.5 it is 3 seconds.
    /// </summary>
    public static float InfoTotalTime { get { return CfgDataCollection.GetAppCfgData().TimeInfoFadein + CfgDataCollection.GetAppCfgData().TimeInfoFadeout + CfgDataCollection.GetAppCfgData().TimeInfoSustain; } }

    public static float XpTotalTime { get { return CfgDataCollection.GetAppCfgData().TimeRewardFadein + CfgDataCollection.GetAppCfgData().TimeRewardFadeout + CfgDataCollection.GetAppCfgData().TimeRewardSustain; } }

    public static float WaveStartDelayTime { get { return CfgDataCollection.GetAppCfgData().WaveStartDelayTime; } }

    /// <summary>
    /// Calls UpdateShowTime by its name string, first after 0.1 s and then every second; renaming
    /// that method silently stops the clock. Unity adds a new repetition on each call, so calling
    /// this twice refreshes twice per second.
    /// </summary>
    public void RepeatUpdateDisplayTime() {
        InvokeRepeating("UpdateShowTime", 0.1f, 1f);
    }

    public void UpdateShowTime() {
        if (HUDPage != null) {
            HUDPage.UpdateTime(FightTimeMgr.Inst.DisplayTime);
        }
    }

    public void UpdateTime(float time) {
        if (HUDPage != null) {
            HUDPage.UpdateTime(time);
        }
    }

    public void InitFightStatus(string icon, string txt) {
        if (HUDPage != null) {
            HUDPage.InitFightStatus(0, icon, txt);
        }
    }
    /// <summary>
    /// Fills status slot 0 with the first icon and text and slot 1 with the second.
    /// </summary>
    public void InitFightStatus(string icon1, string txt1, string icon2, string txt2) {
        if (HUDPage != null) {
            HUDPage.InitFightStatus(0, icon1, txt1);
            HUDPage.InitFightStatus(1, icon2, txt2);
        }
    }

    public void InitFightStatus(int statusIdx, string icon, string txt) {
        if (HUDPage != null) {
            HUDPage.InitFightStatus(statusIdx, icon, txt);
        }
    }

    /// <summary>
    /// Text-only variant; the icon is passed as an empty string.
    /// </summary>
    public void InitFightStatus(int statusIdx, string txt) {
        if (HUDPage != null) {
            HUDPage.InitFightStatus(statusIdx, "", txt);
        }
    }

    public void InitRoundStatus (string icon ,int roundIdx, string roundScore, string totalScore) {
        if (HUDPage != null) {
            HUDPage.InitRoundStatus(icon ,roundIdx, roundScore, totalScore);
        }
    }

    public void UpdateRoundStatus(int roundInfo, string roundScore, string totalScore) {
        if (HUDPage != null) {
            HUDPage.UpdateRoundStatus(roundInfo, roundScore, totalScore);
        }
    }

    /// <summary>
    /// Makes the fight-status panel visible before pushing the score, so the first score update
    /// also reveals it.
    /// </summary>
    public void UpdateInfiniteBattleScore (int clientClamp, int score) {
        if (HUDPage != null) {
            HUDPage.ShowFightStatus = true;
            HUDPage.UpdateInfiniteBattleScore(clientClamp, score);
        }
    }

    public void UpdateInfiniteBattleFirstRankCamp (int clientClamp) {
        if (HUDPage != null) {
            HUDPage.CampScoreTweenAni = clientClamp;
        }
    }

    public void UpdateAirBaseDefenderInfo(string nickName,float hp) {
        if (HUDPage != null) {
            HUDPage.UpdateAirBaseDefenderInfo(nickName,hp);
        }
    }

    public void UpdateFightStatus(string status) {
        if (HUDPage != null) {
            HUDPage.UpdateFightStatus(status);
        }
    }

    public void UpdateFightStatus(string status1, string status2) {
        if (HUDPage != null) {
            HUDPage.UpdateFightStatus(status1, status2);
        }
    }

    public void UpdateFightStatus(int statusIdx, string status) {
        if (HUDPage != null) {
            HUDPage.UpdateFightStatus(statusIdx, status);
        }
    }

    public void OnCampCaptureFlag(int clientCamp) {
        if (HUDPage != null) {
            HUDPage.OnCampCaptureFlag(clientCamp);
        }
    }

    public void OnScoreChanged(int addScore, bool isUs) {
        if (HUDPage) {
            HUDPage.OnScoreChanged(addScore, isUs);
        }
    }
    /// <summary>
    /// Normal, Destroy and Sinked all leave the repair display; Repair enters it and Finish shows
    /// completion. Any other state value changes nothing.
    /// </summary>
    public void OnAutoRepairStateChange(AutoRepairState state) {
        if (!HUDPage) return;
        switch (state) {
            case AutoRepairState.Normal:
            case AutoRepairState.Destroy:
            case AutoRepairState.Sinked:
                HUDPage.OnExitAutoRepair();
                break;
            case AutoRepairState.Repair:
                HUDPage.OnEnterAutoRepair();
                break;
            case AutoRepairState.Finish:
                HUDPage.OnAutoRepairComplete();
                break;
        }
    }
    public void ShowWaveInfo(int currentWave, float delay = 0) {

        // Wave 3 gives the localized "Wave" text, a space and "3".
        string waveShow = LanguageManager.GetValue("Wave") + " " + currentWave;
        ShowGameInfo(waveShow, delay);
        
    }

    public void ShowGameInfo(string text, float delay = 0) {

        // StartCoroutine by name accepts one argument, so the text and delay travel together in a
        // Hashtable keyed "text" and "delay".
        Hashtable table = new Hashtable();
        table.Add("text", text);
        table.Add("delay", delay);

        // Stopping the pending one first means only the latest call is shown when calls overlap;
        // stopping by name only reaches coroutines that were started by name, as here.
        StopCoroutine("ShowGameInfo_Delay");
        StartCoroutine("ShowGameInfo_Delay", table);

    }

    public void DelayShowGameMode(string modeTxt,string infoTxt) {

        ShowGameInfoUseGameModeRes(modeTxt, infoTxt, CfgDataCollection.GetAppCfgData().ShowGameModeDelay);
    }
    public void ShowAirBaseShieldState(string infoTxt,bool state) {
        TextManager.Inst.ShowWarnningTips(infoTxt, 2);
    }
    /// <summary>
    /// 显示游戏刚开始时的 模式介绍和信息说明
    /// </summary>
    public void ShowGameInfoUseGameModeRes (string info, string subInfo, float delay = 0f) {

        Hashtable table = new Hashtable();
        table.Add("delay", delay);
        table.Add("modeTxt", info);
        table.Add("infoTxt", subInfo);

        // No earlier coroutine is stopped here, so overlapping calls each show their text after
        // their own delay, and no battle-finished check is made.
        StartCoroutine("ShowGameMode", table);
    }

    private IEnumerator ShowGameMode(Hashtable valTable) {
        string modeTxt = (string)valTable["modeTxt"];
        string infoTxt = (string)valTable["infoTxt"];
        float delay = (float)valTable["delay"];

        yield return Yielders.GetWaitForSeconds(delay);
        TextManager.Inst.ShowGameMode(modeTxt, infoTxt);
        // Other listeners learn that the mode text has gone up only after the delay has passed.
        Messenger.Broadcast("ShowGameModeMsg");
    }

    public void ShowWaveCompeleteInfo (int currentWave, float delay = 0) {

        string waveCompleteTxt = LanguageManager.GetValue("WaveComplete", currentWave.ToString());
        Hashtable table = new Hashtable();
        table.Add("text", waveCompleteTxt);
        table.Add("delay", delay);

        StopCoroutine("ShowWaveCompleteInfo_Delay");
        StartCoroutine("ShowWaveCompleteInfo_Delay", table);
    }

    /// <summary>
    /// Reads back the Hashtable built by ShowGameInfo; the keys and casts must match what was
    /// added.
    /// </summary>
    IEnumerator ShowGameInfo_Delay(Hashtable valTable) {

        string text = (string)valTable["text"];
        float delay = (float)valTable["delay"];
        yield return Yielders.GetWaitForSeconds(delay);

        // The battle can end during the wait, so the text is dropped rather than shown over the
        // result.
        if (BattleManager.Inst.IsFinished) {
            yield break;
        }
        TextManager.Inst.ShowGameInfo(text);
    }

    IEnumerator ShowWaveCompleteInfo_Delay(Hashtable valTable) {

        string text = (string)valTable["text"];
        float delay = (float)valTable["delay"];
        yield return Yielders.GetWaitForSeconds(delay);

        if (BattleManager.Inst.IsFinished) {
            yield break;
        }
        TextManager.Inst.ShowGameInfo(text);
    }

    public void DisplayRewardGold(int addValue) {
        // Gold rewards are skipped once the battle is finished.
        if (!BattleManager.Inst.IsFinished) {
            TextManager.Inst.ShowRewardGold(addValue);
        }
    }
    public void UpdateBombPos (UnityEngine.Vector3 scale) {
        if (!HUDPage.ShowBtnBomb) {
            return;
        }
        // The input is a fraction of the parent rect: its x and y are multiplied by the parent's
        // width and height, and z is dropped. For example, (0.5, 0.25) in an 800×600 parent gives
        // (400, 150).
        HUDPage.BombViewPos.anchoredPosition = scale * HUDPage.BombViewPos.transform.parent.GetComponent<UnityEngine.RectTransform> ().rect.size;
    }

    protected override void Construct() {
    }

    protected override void Release() {
    }


}

/*
 * Shows a missile-incoming warning. The label fades in, holds until a deadline, then fades out,
 * while a twinkling background plays for the given duration. Update steps a four-state machine on
 * RealTime. ShowWarning restarts it at Fadein and can only move the deadline later. The background
 * takes the camp's missile colour in the camp-flag infinite battle mode and the image's original
 * colour otherwise. No warning is shown unless the player unit exists and is alive and no entry
 * animation is playing.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Photon;
using Dravinix.Base.EF5;
using GameController;


public class MissileWarning : MonoBehaviour
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private TwinkleCanvasGroup twinkleCanvasGroup;

    /// <summary>
    /// 在此时间前正在警告
    /// </summary>
    private float timeToFadeout;
    /// <summary>
    /// Starts at Wait, the enum default, so Update does nothing until ShowWarning.
    /// </summary>
    private WarningState mainState;
    enum WarningState
    {
        Wait,
        Fadein,
        Sustain,
        Fadeout,
    }
    private Color mainColor, bgBaseColor;

    void Awake()
    {
        mainColor = label_color;

        // Original background colour, used whenever no camp tint applies.
        bgBaseColor = twinkleCanvasGroup.transform.GetComponent<Image>().color;

        this.Hide();
    }
    void Update()
    {
        if (mainState == WarningState.Fadein)
        {
            if (mainColor.a < 1f)
            {
                // Alpha rises by one per second, so fade-in takes about one second; fade-out below
                // runs twice as fast.
                mainColor.a += RealTime.deltaTime;
                label_color = mainColor;
            }
            else
            {
                mainColor.a = 1f;
                label_color = mainColor;
                mainState = WarningState.Sustain;
            }
        }
        else if (mainState == WarningState.Sustain)
        {
            if (timeToFadeout < RealTime.time)
            {
                mainState = WarningState.Fadeout;
            }
        }
        else if (mainState == WarningState.Fadeout)
        {
            if (0f < mainColor.a)
            {
                mainColor.a -= RealTime.deltaTime * 2f;
                label_color = mainColor;
            }
            else
            {
                mainColor.a = 0f;
                label_color = mainColor;
                mainState = WarningState.Wait;
                this.twinkleEffect.AudoHide();
            }
        }
    }
    /// <summary>
    /// 展示飞弹来袭通知
    /// </summary>
    /// <param name="sustain"></param>
    public void ShowWarning(float sustain, int infinteBattleCamp)
    {
        // When suppressed, only the label is hidden; the state and the twinkle are not touched.
        if (!this.NeedDisplay())
        {
            this.Hide();
        }
        else
        {
            // 警示颜色为阵营颜色
            InfiniteBattleCampFlagController controller = null;
            if (BattleContext.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG)
            {
                controller = BattlefieldMgr.Inst.GameController as InfiniteBattleCampFlagController;
            }
            // Camp values above 100 take the base-colour branch.
            if (controller != null && infinteBattleCamp <= 100)
            {
                int clientCamp = controller.GetClientCamp(infinteBattleCamp);
                Color32 realCampColor = controller.GetMissileComingColor(clientCamp);
                // Client camp 1 keeps the base colour instead of the controller's colour.
                if (clientCamp == 1)
                {
                    realCampColor = bgBaseColor;
                }
                this.twinkleCanvasGroup.transform.GetComponent<Image>().color = realCampColor;
            }
            else
            {
                this.twinkleCanvasGroup.transform.GetComponent<Image>().color = bgBaseColor;
            }

            this.twinkleEffect.Twinkle(sustain);

            // Sustain under one second is raised to 1 for the label hold; Twinkle above has
            // already received the raw value.
            if(sustain < 1)
            {
                sustain = 1;
            }
            float time = RealTime.time + sustain;

            // Keeps the later deadline; e.g. a deadline of 20 and a call at time 15 with sustain 3
            // (giving 18) keeps 20.
            if(time > timeToFadeout)
            {
                timeToFadeout = time;
            }

            // If the label is already fully opaque, the next Update moves straight to Sustain.
            this.mainState = WarningState.Fadein;
        }
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    private void Hide()
    {
        mainColor.a = 0;
        label_color = mainColor;
    }

    private Color label_color
    {
        get
        {
            // Reads as white and ignores writes when no Text is assigned.
            return (text != null) ? text.color : Color.white;
        }
        set
        {
            if (text != null)
            {
                text.color = value;
            }
        }
    }

    private ITwinkleEffect twinkleEffect
    {
        get
        {
            return (twinkleCanvasGroup != null) ? twinkleCanvasGroup : null;
        }
    }


    /// <summary>
    /// 飞弹来临警告的检测
    /// 1. 战场上要有可以收到飞弹的玩家
    /// </summary>
    private bool NeedDisplay()
    {
        bool need = false;
        if (BattlefieldUnitsMgr.Exist() &&
            BattlefieldUnitsMgr.Inst.PlayerUnitManager != null &&
            BattlefieldUnitsMgr.Inst.PlayerUnitManager.Action.IsAlive)
        {
            if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
            {
                need = false; 
            }
            else
            {
                need = true;
            }
        }

        return need;
    }
}

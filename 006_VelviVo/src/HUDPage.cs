/*
 * Runs the in-battle HUD. The Property objects behind the public properties hold what the page
 * shows: speed, height, HP, energy, weapon counts, timer, scores, ping and watch-mode data. Button
 * and swipe handlers turn input into calls on the player's plane. Awake and OnDestroy add and
 * remove the listeners that last as long as the page, while OnBringIn and OnDismiss handle those
 * tied to each showing. Each frame, Update finds the plane through InitPlaneAction, copies its
 * state into the properties, polls ping, drives the cannon sound and, in fight-defend mode, checks
 * buffs.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon;
using Photon.WatchFight;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dravinix;
using CustomUI;
using Photon.Pun;
using UGUIBinding;
using UIBinding;
using GameController;
using Dravinix.Base.EF5;
using VelviVo;

/// <summary>
/// Other battle systems push data in through the public methods (UpdateTime, InitFightStatus,
/// OnScoreChanged, the auto-repair callbacks). The inspector-wired fields (panel parts, effects,
/// control button transforms) must be assigned for the related features to work.
/// </summary>
public class HUDPage : AbstractPage
{
    /// <summary>
    /// Holds at most one entry, at index 0, which ShowBuff fills for the laser debuff and HideBuff
    /// removes.
    /// </summary>
    public Collection<HudPlaneCharItem> BuffList
    {
        get
        {
            return _privateBuffList;
        }
    }

    private readonly Collection<HudPlaneCharItem> _privateBuffList = new Collection<HudPlaneCharItem>();

    /// <summary>
    /// Each public property below only forwards to one of these objects' GetValue and SetValue.
    /// _privateShowControlPadProperty also exposes an OnChange event, which OnBringIn hooks to drop
    /// any held speed-up or speed-down when the control pad is toggled.
    /// </summary>
    private readonly FloatProperty _privateCannonHeatBarValProperty = new FloatProperty();
    private readonly ColorProperty _privateMissileIconColorProperty = new ColorProperty();
    private readonly FloatProperty _privateHPProgressProperty = new FloatProperty();
    private readonly FloatProperty _privateFakeHPProgressProperty = new FloatProperty();
    private readonly FloatProperty _privateEnergyProgressProperty = new FloatProperty();
    private readonly ColorProperty _privateEnergyBarColorProperty = new ColorProperty();
    private readonly IntProperty _privateSpeedProperty = new IntProperty();
    private readonly IntProperty _privateHeightProperty = new IntProperty();
    private readonly Property<string> _privateFightStatus1Property = new Property<string>();
    private readonly Property<string> _privateFightStatus2Property = new Property<string>();
    private readonly Property<string> _privateMissileLeftAmountProperty = new Property<string>();
    private readonly Property<string> _privateCannonLeftAmountProperty = new Property<string>();
    private readonly Property<string> _privateBombLeftAmountProperty = new Property<string>();
    private readonly BoolProperty _privateIsInOvertimeProperty = new BoolProperty();
    private readonly Property<string> _privateLabelTopMiddleProperty = new Property<string>();
    private readonly ColorProperty _privateColorLabelTopMiddleProperty = new ColorProperty();
    private readonly BoolProperty _privateIsLifeIconVisibleProperty = new BoolProperty(true);
    private readonly BoolProperty _privateInSpeedUpProperty = new BoolProperty();
    private readonly BoolProperty _privateInSpeedDownProperty = new BoolProperty();
    private readonly BoolProperty _privateShowLabelTopMiddleBgProperty = new BoolProperty();
    private readonly BoolProperty _privateShowFightStatusProperty = new BoolProperty();
    private readonly BoolProperty _privateDisplayFightStatus1Property = new BoolProperty();
    private readonly BoolProperty _privateDisplayFightStatus2Property = new BoolProperty();
    private readonly Property<string> _privateFightStatusIcon1Property = new Property<string>();
    private readonly Property<string> _privateFightStatusIcon2Property = new Property<string>();
    private readonly BoolProperty _privateDisplayRoundStatusProperty = new BoolProperty();
    private readonly Property<string> _privateRoundInfoProperty = new Property<string>();
    private readonly Property<string> _privateRoundIconProperty = new Property<string>();
    private readonly Property<string> _privateRoundScoreProperty = new Property<string>();
    private readonly Property<string> _privateTotalScoreProperty = new Property<string>();
    private readonly BoolProperty _privateIsMissileReadyProperty = new BoolProperty();
    private readonly Property<bool> _privateIsBombReadyProperty = new Property<bool>();
    private readonly Property<bool> _privateDisplayRankInfoProperty = new Property<bool>();
    private readonly Property<string> _privateRankProperty = new Property<string>();
    private readonly BoolProperty _privateShowBtnBombProperty = new BoolProperty();
    private readonly Property<bool> _privateCanLunchBombProperty = new Property<bool>();
    private readonly BoolProperty _privateShowControlPadProperty = new BoolProperty();
    private readonly BoolProperty _privateShowLeftSpeedBtnProperty = new BoolProperty();
    private readonly BoolProperty _privateShowRightSpeedBtnProperty = new BoolProperty();
    private readonly IntProperty _privateNetworkStateProperty = new IntProperty();
    private readonly Property<string> _privatePingProperty = new Property<string>();
    private readonly Property<string> _privateWifiIconProperty = new Property<string>();
    private readonly BoolProperty _privateIsOnlineModeProperty = new BoolProperty();
    private readonly Property<int> _privateTotalLifeCntProperty = new Property<int>();
    private readonly Property<bool> _privateDisplayInfiniteBattleRoundInfoProperty = new Property<bool>();
    private readonly Property<int> _privateClientClamp01ScoreProperty = new Property<int>();
    private readonly Property<int> _privateClientClamp02ScoreProperty = new Property<int>();
    private readonly Property<int> _privateClientClamp03ScoreProperty = new Property<int>();
    private readonly Property<int> _privateCampScoreTweenAniProperty = new Property<int>();
    private readonly BoolProperty _privateWeaponForbiddenProperty = new BoolProperty();
    private readonly FloatProperty _privateWeaponForbiddenProgressProperty = new FloatProperty();
    private readonly Property<bool> _privateDispAirBaseDefenderInfoProperty = new Property<bool>();
    private readonly Property<string> _privateDefenderNickNameProperty = new Property<string>();
    private readonly Property<string> _privateAirBaseHPProperty = new Property<string>();
    private readonly Property<string> _privateAgileDamageTipsProperty = new Property<string>();
    private readonly IntProperty _privateInWatchModeProperty = new IntProperty();
    private readonly Property<string> _privateSwitchWatchTipProperty = new Property<string>();
    private readonly Property<bool> _privateIsSpectatorProperty = new Property<bool>();
    private readonly Collection<HudPlaneCharItem> _privatePlaneCharList = new Collection<HudPlaneCharItem>();

    /// <summary>
    /// Handle returned by UnitsAudioHelper.PlayClip for the weapon-forbidden loop; 0 once the clip
    /// has been stopped.
    /// </summary>
    private int _weaponForbiddenBuffSoundId;
    /// <summary>
    /// End time of the newest weapon-forbidden buff already reacted to. A buff whose end time is
    /// greater counts as a fresh hit, which replays the sound and the electro-gun reaction.
    /// </summary>
    private int _weaponForbiddenEndTick;

    /// <summary>
    /// Called each frame through CheckPlaneBuff. It compares the previous WeaponForbidden value
    /// with the buff state now, so the stop-sound branch runs once, on the frame the buff ends.
    /// </summary>
    private void CheckWeaponForbidden(PlayerAgent player)
    {
        var preStatus = WeaponForbidden;

        DisplayBuffData buffData;
        float progress;
        int leftTime;
        // IsBuffActive also fills buffData, leftTime and progress through out parameters; only
        // buffData and progress are used here.
        WeaponForbidden = player.IsBuffActive(DisplayBuffType.WeaponForbidden, out buffData, out leftTime, out progress);

        // 武器禁用buff结束
        if (preStatus && !WeaponForbidden)
        {
            UnitsAudioHelper.StopClip(_weaponForbiddenBuffSoundId);
            _weaponForbiddenBuffSoundId = 0;
        }

        if (WeaponForbidden)
        {
            // 武器禁用buff, 重新开始
            if (buffData.BuffEndTime > _weaponForbiddenEndTick)
            {
                // Any clip still playing is stopped before the new one starts, so overlapping
                // buffs leave only one looping sound. Example: the stored end is 500 and a buff
                // arrives ending at 800, so the sound restarts and 800 is stored; a later frame
                // still reporting 800 does nothing.
                UnitsAudioHelper.StopClip(_weaponForbiddenBuffSoundId);
                _weaponForbiddenBuffSoundId = UnitsAudioHelper.PlayClip("WeaponForbiddenBuff", player.transform);

                _weaponForbiddenEndTick = buffData.BuffEndTime;
                _planeAction.OnAttackedByElectroGun();
            }

            // Updated every active frame, unlike the sound, so the bar keeps moving while the same
            // buff runs.
            WeaponForbiddenProgress = progress;
        }
    }

    /// <summary>
    /// End time of the last laser debuff already reacted to, used like _weaponForbiddenEndTick to
    /// spot a fresh hit.
    /// </summary>
    private float _laserDeBuffEndTick = 0f;
    /// <summary>
    /// Debuff state from the previous call, so OnLaserDeBuffEnd fires only on the
    /// active-to-inactive transition.
    /// </summary>
    private bool _preLaserDeBuff = false;

    /// <summary>
    /// Mirrors the debuff into the BuffList icon and forwards start and end transitions to the
    /// plane action.
    /// </summary>
    private void CheckLaserDeBuff(PlayerAgent player)
    {
        DisplayBuffData buffData;
        float progress;
        int leftTime;

        var nextStatus = player.IsBuffActive(DisplayBuffType.LaserDeBuff, out buffData, out leftTime, out progress);
        // 被控状态消失
        if (_preLaserDeBuff && !nextStatus)
        {
            _planeAction.OnLaserDeBuffEnd();
        }

        _preLaserDeBuff = nextStatus;

        if (nextStatus)
        {
            // 是否又触发了新的减速buff
            if (buffData.BuffEndTime > _laserDeBuffEndTick)
            {
                // A greater end time means the debuff was applied again or extended, so the plane
                // reacts again.
                _laserDeBuffEndTick = buffData.BuffEndTime;
                _planeAction.OnAttackedByLaser();
            }

            // The icon mask is 1 - progress. With progress 0.25 the mask is 0.75. When progress
            // reaches 0, the mask value is 1 and ShowBuff hides the icon instead.
            ShowBuff(1 - progress);
        }
        else
        {
            HideBuff();
        }
    }

    /// <summary>
    /// Last in-range result, so OnHurtByCloudBomb is called only when the plane enters or leaves a
    /// cloud bomb's damage area.
    /// </summary>
    private bool _isHurtByCloudBomb = false;

    private void CheckCloudBombDamageEffect()
    {
        // The pool may not exist in a given level; without it there is nothing to test.
        if (!MonoSingletonAC<CloudBombPool>.Exist())
        {
            return;
        }

        var isInCloudBomb = MonoSingletonAC<CloudBombPool>.Inst.IsInAnyCloudBombDamageRange(_planeAction.transform.position);

        if (_isHurtByCloudBomb != isInCloudBomb)
        {
            _planeAction.OnHurtByCloudBomb(isInCloudBomb);
            _isHurtByCloudBomb = isInCloudBomb;
        }
    }

    /// <summary>
    /// Creates or reuses item 0 of BuffList for the laser debuff. A progress of 1 or more removes
    /// it instead.
    /// </summary>
    private void ShowBuff(float progress)
    {
        if (progress >= 1)
        {
            HideBuff();
            return;
        }
        
        // GetItem with index 0 returns the existing item when there is one, so repeated calls
        // update a single icon instead of adding more.
        HudPlaneCharItem item = UIBindingHelper.GetItem<HudPlaneCharItem>(0, BuffList);
        item.MeetCnt = 0;
        item.Icon = "Icon_GM_debuff_01";
        item.Active = true;
        item.Affected = true;
        item.MaskValue = progress;
    }

    private void HideBuff()
    {
        // Removes every item from index 0 on, which leaves BuffList empty.
        PageHepler.RemoveMoreoutItem(0, BuffList);
    }

    /// <summary>
    /// Opens a bubble describing the laser debuff. The bubble gets GetLaserDeBuffLeftSecond as a
    /// delegate so it can poll the remaining seconds itself.
    /// </summary>
    private void OnTapBuff(ItemContext item)
    {
        var name = LanguageManager.GetValue("swpPro_ReduceManeuver");
        var msg = LanguageManager.GetValue("LaserAttackDebuff_Desc");
        MonoSingletonAC<BubbleManager>.Inst.Show("PlaneBuffInGameBubble", BubbleDirection.DIRECT, PageParam.Hash("title", name, "msg", msg, "countDownFunc", new Func<int>(GetLaserDeBuffLeftSecond)));
        // Selection is cleared after handling, so the list keeps no selected item once the bubble
        // is shown.
        BuffList.SelectedItem = null;
    }

    private int GetLaserDeBuffLeftSecond()
    {
        int leftSecond = 0;
        DisplayBuffData buffData;
        float progress;
        // When there is no current player, the null-conditional skips the call and leftSecond
        // stays 0.
        MonoSingleton<BattlefieldMgr>.Inst.Player?.IsBuffActive(DisplayBuffType.LaserDeBuff, out buffData, out leftSecond, out progress);
        return leftSecond;
    }

    public float CannonHeatBarVal
    {
        get
        {
            return _privateCannonHeatBarValProperty.GetValue();
        }
        set
        {
            _privateCannonHeatBarValProperty.SetValue(value);
        }
    }

    public Color MissileIconColor
    {
        get
        {
            return _privateMissileIconColorProperty.GetValue();
        }
        set
        {
            _privateMissileIconColorProperty.SetValue(value);
        }
    }

    public float HPProgress
    {
        get
        {
            return _privateHPProgressProperty.GetValue();
        }
        set
        {
            _privateHPProgressProperty.SetValue(value);
        }
    }

    public float FakeHPProgress
    {
        get
        {
            return _privateFakeHPProgressProperty.GetValue();
        }
        set
        {
            _privateFakeHPProgressProperty.SetValue(value);
        }
    }

    public float EnergyProgress
    {
        get
        {
            return _privateEnergyProgressProperty.GetValue();
        }
        set
        {
            _privateEnergyProgressProperty.SetValue(value);
        }
    }

    public Color EnergyBarColor
    {
        get
        {
            return _privateEnergyBarColorProperty.GetValue();
        }
        set
        {
            _privateEnergyBarColorProperty.SetValue(value);
        }
    }

    /// <summary>
    /// Energy bar tint used when Update finds enough energy for the cheapest special move.
    /// </summary>
    private Color _normalEnergyBarColor = Color.white;

    /// <summary>
    /// Orange-red tint used when the cheapest special move cannot be afforded.
    /// </summary>
    private Color _shortageEnergyBarColor = new Color32(202, 63, 0, 255);

    public int Speed
    {
        get
        {
            return _privateSpeedProperty.GetValue();
        }
        set
        {
            _privateSpeedProperty.SetValue(value);
        }
    }

    public int Height
    {
        get
        {
            return _privateHeightProperty.GetValue();
        }
        set
        {
            _privateHeightProperty.SetValue(value);
        }
    }

    public string FightStatus1
    {
        get
        {
            return _privateFightStatus1Property.GetValue();
        }
        set
        {
            _privateFightStatus1Property.SetValue(value);
        }
    }

    public string FightStatus2
    {
        get
        {
            return _privateFightStatus2Property.GetValue();
        }
        set
        {
            _privateFightStatus2Property.SetValue(value);
        }
    }

    public string MissileLeftAmount
    {
        get
        {
            return _privateMissileLeftAmountProperty.GetValue();
        }
        set
        {
            _privateMissileLeftAmountProperty.SetValue(value);
        }
    }

    public string CannonLeftAmount
    {
        get
        {
            return _privateCannonLeftAmountProperty.GetValue();
        }
        set
        {
            _privateCannonLeftAmountProperty.SetValue(value);
        }
    }

    public string BombLeftAmount
    {
        get
        {
            return _privateBombLeftAmountProperty.GetValue();
        }
        set
        {
            _privateBombLeftAmountProperty.SetValue(value);
        }
    }

    public bool IsInOvertime
    {
        get
        {
            return _privateIsInOvertimeProperty.GetValue();
        }
        set
        {
            _privateIsInOvertimeProperty.SetValue(value);
        }
    }

    public string LabelTopMiddle
    {
        get
        {
            return _privateLabelTopMiddleProperty.GetValue();
        }
        set
        {
            _privateLabelTopMiddleProperty.SetValue(value);
        }
    }

    public Color ColorLabelTopMiddle
    {
        get
        {
            return _privateColorLabelTopMiddleProperty.GetValue();
        }
        set
        {
            _privateColorLabelTopMiddleProperty.SetValue(value);
        }
    }

    public bool IsLifeIconVisible
    {
        get
        {
            return _privateIsLifeIconVisibleProperty.GetValue();
        }
        set
        {
            _privateIsLifeIconVisibleProperty.SetValue(value);
        }
    }

    /// <summary>
    /// Shown in the inspector for debugging. Update overwrites it each frame from the plane's speed
    /// control whenever a plane action exists.
    /// </summary>
    [ShowInInspectorAttribute("", AttributeColor.Yellow, false)]
    public bool InSpeedUp
    {
        get
        {
            return _privateInSpeedUpProperty.GetValue();
        }
        set
        {
            _privateInSpeedUpProperty.SetValue(value);
        }
    }

    [ShowInInspectorAttribute("", AttributeColor.Yellow, false)]
    public bool InSpeedDown
    {
        get
        {
            return _privateInSpeedDownProperty.GetValue();
        }
        set
        {
            _privateInSpeedDownProperty.SetValue(value);
        }
    }

    public bool ShowLabelTopMiddleBg
    {
        get
        {
            return _privateShowLabelTopMiddleBgProperty.GetValue();
        }
        set
        {
            _privateShowLabelTopMiddleBgProperty.SetValue(value);
        }
    }

    public bool ShowFightStatus
    {
        get
        {
            return _privateShowFightStatusProperty.GetValue();
        }
        set
        {
            _privateShowFightStatusProperty.SetValue(value);
        }
    }

    public bool DisplayFightStatus1
    {
        get
        {
            return _privateDisplayFightStatus1Property.GetValue();
        }
        set
        {
            _privateDisplayFightStatus1Property.SetValue(value);
        }
    }

    public bool DisplayFightStatus2
    {
        get
        {
            return _privateDisplayFightStatus2Property.GetValue();
        }
        set
        {
            _privateDisplayFightStatus2Property.SetValue(value);
        }
    }

    public string FightStatusIcon1
    {
        get
        {
            return _privateFightStatusIcon1Property.GetValue();
        }
        set
        {
            _privateFightStatusIcon1Property.SetValue(value);
        }
    }

    public string FightStatusIcon2
    {
        get
        {
            return _privateFightStatusIcon2Property.GetValue();
        }
        set
        {
            _privateFightStatusIcon2Property.SetValue(value);
        }
    }

    public bool DisplayRoundStatus
    {
        get
        {
            return _privateDisplayRoundStatusProperty.GetValue();
        }
        set
        {
            _privateDisplayRoundStatusProperty.SetValue(value);
        }
    }

    public string RoundInfo
    {
        get
        {
            return _privateRoundInfoProperty.GetValue();
        }
        set
        {
            _privateRoundInfoProperty.SetValue(value);
        }
    }

    public string RoundIcon
    {
        get
        {
            return _privateRoundIconProperty.GetValue();
        }
        set
        {
            _privateRoundIconProperty.SetValue(value);
        }
    }

    public string RoundScore
    {
        get
        {
            return _privateRoundScoreProperty.GetValue();
        }
        set
        {
            _privateRoundScoreProperty.SetValue(value);
        }
    }

    public string TotalScore
    {
        get
        {
            return _privateTotalScoreProperty.GetValue();
        }
        set
        {
            _privateTotalScoreProperty.SetValue(value);
        }
    }

    /// <summary>
    /// 导弹按钮是否就绪
    /// </summary>
    public bool IsMissileReady
    {
        get
        {
            return _privateIsMissileReadyProperty.GetValue();
        }
        set
        {
            _privateIsMissileReadyProperty.SetValue(value);
        }
    }

    public bool IsBombReady
    {
        get
        {
            return _privateIsBombReadyProperty.GetValue();
        }
        set
        {
            _privateIsBombReadyProperty.SetValue(value);
        }
    }

    public bool DisplayRankInfo
    {
        get
        {
            return _privateDisplayRankInfoProperty.GetValue();
        }
        set
        {
            _privateDisplayRankInfoProperty.SetValue(value);
        }
    }

    public string Rank
    {
        get
        {
            return _privateRankProperty.GetValue();
        }
        set
        {
            _privateRankProperty.SetValue(value);
        }
    }

    /// <summary>
    /// Filled by RefreshSwitchWatchTip with one item per watch target.
    /// </summary>
    public Collection<HUDPlayerItem> PlayerList
    {
        get;
    } = new Collection<HUDPlayerItem>();

    public bool ShowBtnBomb
    {
        get
        {
            return _privateShowBtnBombProperty.GetValue();
        }
        set
        {
            _privateShowBtnBombProperty.SetValue(value);
        }
    }

    public bool CanLunchBomb
    {
        get
        {
            return _privateCanLunchBombProperty.GetValue();
        }
        set
        {
            _privateCanLunchBombProperty.SetValue(value);
        }
    }

    /// <summary>
    /// Write-only switch for the control layout. With the pad on, the right speed buttons are shown
    /// (outside the tutorial) and the left ones hidden. With it off, the left ones are shown and
    /// the right ones hidden, except in the tutorial, where the right ones keep whatever value they
    /// had.
    /// </summary>
    private bool IsControlPad
    {
        set
        {
            ShowControlPad = value;
            // In the tutorial OnBringIn hides the right speed buttons, and this guard keeps them
            // hidden when the pad is enabled.
            if (!IsInTutorial)
            {
                ShowRightSpeedBtn = value;
            }

            ShowLeftSpeedBtn = !value;
        }
    }

    public bool ShowControlPad
    {
        get
        {
            return _privateShowControlPadProperty.GetValue();
        }
        set
        {
            _privateShowControlPadProperty.SetValue(value);
        }
    }

    public bool ShowLeftSpeedBtn
    {
        get
        {
            return _privateShowLeftSpeedBtnProperty.GetValue();
        }
        set
        {
            _privateShowLeftSpeedBtnProperty.SetValue(value);
        }
    }

    public bool ShowRightSpeedBtn
    {
        get
        {
            return _privateShowRightSpeedBtnProperty.GetValue();
        }
        set
        {
            _privateShowRightSpeedBtnProperty.SetValue(value);
        }
    }

    /// <summary>
    /// 网络延时状态
    /// 0 优秀2秒内
    /// 1 较差5秒内
    /// 2 最差5秒外
    /// 3 无网络
    /// </summary>
    public int NetworkState
    {
        get
        {
            return _privateNetworkStateProperty.GetValue();
        }
        set
        {
            _privateNetworkStateProperty.SetValue(value);
        }
    }

    public string Ping
    {
        get
        {
            return _privatePingProperty.GetValue();
        }
        set
        {
            _privatePingProperty.SetValue(value);
        }
    }

    public string WifiIcon
    {
        get
        {
            return _privateWifiIconProperty.GetValue();
        }
        set
        {
            _privateWifiIconProperty.SetValue(value);
        }
    }

    public bool IsOnlineMode
    {
        get
        {
            return _privateIsOnlineModeProperty.GetValue();
        }
        set
        {
            _privateIsOnlineModeProperty.SetValue(value);
        }
    }

    public int TotalLifeCnt
    {
        get
        {
            return _privateTotalLifeCntProperty.GetValue();
        }
        set
        {
            _privateTotalLifeCntProperty.SetValue(value);
        }
    }

    public bool DisplayInfiniteBattleRoundInfo
    {
        get
        {
            return _privateDisplayInfiniteBattleRoundInfoProperty.GetValue();
        }
        set
        {
            _privateDisplayInfiniteBattleRoundInfoProperty.SetValue(value);
        }
    }

    public int ClientClamp01Score
    {
        get
        {
            return _privateClientClamp01ScoreProperty.GetValue();
        }
        set
        {
            _privateClientClamp01ScoreProperty.SetValue(value);
        }
    }

    public int ClientClamp02Score
    {
        get
        {
            return _privateClientClamp02ScoreProperty.GetValue();
        }
        set
        {
            _privateClientClamp02ScoreProperty.SetValue(value);
        }
    }

    public int ClientClamp03Score
    {
        get
        {
            return _privateClientClamp03ScoreProperty.GetValue();
        }
        set
        {
            _privateClientClamp03ScoreProperty.SetValue(value);
        }
    }

    public int CampScoreTweenAni
    {
        get
        {
            return _privateCampScoreTweenAniProperty.GetValue();
        }
        set
        {
            _privateCampScoreTweenAniProperty.SetValue(value);
        }
    }

    public bool WeaponForbidden
    {
        get
        {
            return _privateWeaponForbiddenProperty.GetValue();
        }
        set
        {
            _privateWeaponForbiddenProperty.SetValue(value);
        }
    }

    public float WeaponForbiddenProgress
    {
        get
        {
            return _privateWeaponForbiddenProgressProperty.GetValue();
        }
        set
        {
            _privateWeaponForbiddenProgressProperty.SetValue(value);
        }
    }

    public bool DispAirBaseDefenderInfo
    {
        get
        {
            return _privateDispAirBaseDefenderInfoProperty.GetValue();
        }
        set
        {
            _privateDispAirBaseDefenderInfoProperty.SetValue(value);
        }
    }

    public string DefenderNickName
    {
        get
        {
            return _privateDefenderNickNameProperty.GetValue();
        }
        set
        {
            _privateDefenderNickNameProperty.SetValue(value);
        }
    }

    public string AirBaseHP
    {
        get
        {
            return _privateAirBaseHPProperty.GetValue();
        }
        set
        {
            _privateAirBaseHPProperty.SetValue(value);
        }
    }

    public string AgileDamageTips
    {
        get
        {
            return _privateAgileDamageTipsProperty.GetValue();
        }
        set
        {
            _privateAgileDamageTipsProperty.SetValue(value);
        }
    }

    /// <summary>
    /// 0 means not watching. The InWatching setter writes 2 for true, and SetInWatchMode may write
    /// other values such as 3.
    /// </summary>
    public int InWatchMode
    {
        get
        {
            return _privateInWatchModeProperty.GetValue();
        }
        set
        {
            _privateInWatchModeProperty.SetValue(value);
        }
    }

    public string SwitchWatchTip
    {
        get
        {
            return _privateSwitchWatchTipProperty.GetValue();
        }
        set
        {
            _privateSwitchWatchTipProperty.SetValue(value);
        }
    }

    public bool IsSpectator
    {
        get
        {
            return _privateIsSpectatorProperty.GetValue();
        }
        set
        {
            _privateIsSpectatorProperty.SetValue(value);
        }
    }

    /// <summary>
    /// 技能图标
    /// </summary>
    public Collection<HudPlaneCharItem> PlaneCharList
    {
        get
        {
            return _privatePlaneCharList;
        }
    }

    /// <summary>
    /// Reused raycast result buffer and pointer data, so a swipe check allocates no new objects.
    /// eventData is created in Awake.
    /// </summary>
    private List<RaycastResult> list = new List<RaycastResult>();
    private PointerEventData eventData;
    private GraphicRaycaster _graphicRaycaster;

    /// <summary>
    /// Set at the end of the first OnBringIn; combined with _isFinishFirstUpdate in IsReady.
    /// </summary>
    private bool _isInit = false;

    /// <summary>
    /// True only after OnBringIn has run and one Update has pushed plane data into the properties.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return _isInit && _isFinishFirstUpdate;
        }
    }

    public SpectatorContext SpectatorContext { get; set; }

    /// <summary>
    /// Any non-zero InWatchMode counts as watching; setting true always stores 2, and setting false
    /// stores 0.
    /// </summary>
    public bool InWatching
    {
        get { return InWatchMode != 0; }
        set { InWatchMode = value ? 2 : 0; }
    }

    private AppCfgData _appCfgData;
    private EtcParamCfgData _etcParamCfgData;

    /// <summary>
    /// Inspector reference. Its RestrictRect is used to ignore swipes that begin on the joystick
    /// area while the control pad is shown.
    /// </summary>
    public TouchJoyStick TouchJoyStick;

    /// <summary>
    /// Reads the game mode once and sets the mode-dependent flags. IsInTutorial, IsMultiLife and
    /// the button handlers all rely on gameMode stored here.
    /// </summary>
    public override void OnCreate()
    {
        //屏蔽炸弹指示图片
        BombViewPos.anchoredPosition = new Vector2(5000, 5000);

        gameMode = GameRoomMgr.Inst.GameMode;
        ShowBtnBomb = GameModeHelper.CanUseBomb(gameMode);
        // The life icon starts visible only in modes where IsMultiLife is true. PlayerInit and
        // Update adjust it later.
        IsLifeIconVisible = IsMultiLife();
        DisplayInfiniteBattleRoundInfo = gameMode == GameMode.EF5_INFINITE_MODE;
        DispAirBaseDefenderInfo = gameMode == GameMode.EF5_FIGHT_DEFEND;

        IsOnlineMode = BattleContext.IsOnlineGame();
        _graphicRaycaster = GetComponentInParent<GraphicRaycaster>();

        Messenger<PlaneCharProperty>.AddListener("MSG_RefreshPlaneChars", RefreshPlaneChars);

        SpectatorContext = GetComponentInChildren<SpectatorContext>();
    }

    /// <summary>
    /// A tap that leaves nothing selected in the EventSystem closes the open bubble. The fire
    /// buttons select this page's object, so tapping them keeps the bubble open.
    /// </summary>
    private void OnTapEvt(TapGesture gesture)
    {
        // 尝试触发buff信息详情弹板, 但是点击界面其他UI, 则需自动取消掉弹板 
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
        }
    }

    /// <summary>
    /// Subscribes the listeners that live as long as the page object. OnDestroy removes each one.
    /// Config data is cached here because the swipe handler and Update read it every time.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _appCfgData = CfgDataCollection.GetAppCfgData();
        _etcParamCfgData = CfgDataCollection.GetEtcParamCfgData();

        Messenger<BroadcastDamageData>.AddListener("UnitDecreaseHP", UnitDecreaseHP);
        Messenger<UnitManager>.AddListener("PlayerInit", PlayerInit);
        Messenger.AddListener("MyselfPlayerAgentInit", PlayerAgentInit);
        Messenger<bool>.AddListener("ToggleHUD", ToggleHUD);
        Messenger<bool>.AddListener("MSG_TakeOffAndLandControl", OnPlaneTakeOffAndLandControl);
        ExtFingerGestures.OnPresentSwipeEvt += OnPresentSwipeEvt;
        ExtFingerGestures.OnTapEvt += OnTapEvt;

        // Created once and reused by OnPresentSwipeEvt for its UI raycasts.
        eventData = new PointerEventData(EventSystem.current);
    }

    /// <summary>
    /// Undoes every subscription made in Awake, plus MSG_RefreshPlaneChars, which OnCreate adds.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        Messenger<BroadcastDamageData>.RemoveListener("UnitDecreaseHP", UnitDecreaseHP);
        Messenger<UnitManager>.RemoveListener("PlayerInit", PlayerInit);
        Messenger.RemoveListener("MyselfPlayerAgentInit", PlayerAgentInit);
        Messenger<bool>.RemoveListener("ToggleHUD", ToggleHUD);
        Messenger<PlaneCharProperty>.RemoveListener("MSG_RefreshPlaneChars", RefreshPlaneChars);
        Messenger<bool>.RemoveListener("MSG_TakeOffAndLandControl", OnPlaneTakeOffAndLandControl);
        ExtFingerGestures.OnPresentSwipeEvt -= OnPresentSwipeEvt;
        ExtFingerGestures.OnTapEvt -= OnTapEvt;
    }

    /// <summary>
    /// Handles a damage broadcast from both sides. If the local player dealt it, a crit text is
    /// shown. If the local player took it, hit effects, camera shake and the agility-loss tip
    /// follow.
    /// </summary>
    private void UnitDecreaseHP(BroadcastDamageData content)
    {
        var attacker = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetUnitManager(content.AttackHashCode);
        if (attacker != null && BattleContext.IsLocaPlayer(attacker.HashCode))
        {
            // Only multipliers above 1 count as crits. A multiplier of 2 shows the localized
            // Damage text followed by X2.
            float critMulti = content.CritMultiplier;
            if (critMulti > 1)
            {
                MonoSingleton<TextManager>.Inst.ShowX2damange(LanguageManager.GetValue("Damage") + "X" + critMulti);
                Singleton<BattleEventsCollector>.Inst.CritHit();
            }
        }

        var underAttack = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetUnitManager(content.HashCode);
        if (underAttack != null && BattleContext.IsLocaPlayer(underAttack.HashCode))
        {
            // Only missile and bullet damage have hit effects here; other sources only reach the
            // agility check below.
            var damageSource = (DamageSource)content.DamageSource;
            if (damageSource == DamageSource.MISSILE)
            {
                MissileDamageEffect.Enable();
                Messenger<ShakeType>.Broadcast("ShakeCameraBegin", ShakeType.ShootByMissile);
            }
            else if (damageSource == DamageSource.BULLET)
            {
                CannonDamageEffect.ShowBulletHole();
                Messenger<ShakeType>.Broadcast("ShakeCameraBegin", ShakeType.ShootByCannon);
            }
            if (content.AgileDamage > 0f)
            {
                // Cancelling first restarts the 9.5 second timer, so repeated hits keep the tip up
                // until 9.5 seconds after the last one.
                this.CancelInvoke("DelayCloseAgileDamageTips");
                this.AgileDamageTips = $"{LanguageManager.GetValue("techPara_Agility")}-{content.AgileDamage}";
                this.Invoke("DelayCloseAgileDamageTips", 9.5f);
            }
        }
    }

    /// <summary>
    /// Invoked by name through Invoke and CancelInvoke, so renaming it means changing those strings
    /// too.
    /// </summary>
    [InspectorButton()]
    public void DelayCloseAgileDamageTips()
    {
        this.AgileDamageTips = "";
    }

    /// <summary>
    /// Inspector-only test that shows a fixed tip through the same 9.5 second timer.
    /// </summary>
    [InspectorButton()]
    public void TestAgileDamageTips()
    {
        this.CancelInvoke("DelayCloseAgileDamageTips");
        this.AgileDamageTips = "敏捷-4";
        this.Invoke("DelayCloseAgileDamageTips", 9.5f);
    }

    private void PlayerAgentInit()
    {
        IsSpectator = BattleContext.IsSpectator;
    }

    /// <summary>
    /// Listener for PlayerInit. In multi-life modes it copies the plane's life count; otherwise it
    /// hides the life icon if it is still shown.
    /// </summary>
    private void PlayerInit(UnitManager unitManager)
    {
        if (IsMultiLife())
        {
            TotalLifeCnt = unitManager.Action.LifeCount;
        }
        else
        {
            if (IsLifeIconVisible)
            {
                IsLifeIconVisible = false;
            }
        }
    }

    /// <summary>
    /// Returns 3 in the air base mode and 1 in every other mode.
    /// </summary>
    private int GetOfflineTotalLifeCnt()
    {
        if (BattleContext.GameMode == GameMode.EF5_AIR_BASE)
        {
            return 3;
        }

        return 1;
    }

    /// <summary>
    /// Set at the end of every Update; IsReady only needs its first true value.
    /// </summary>
    private bool _isFinishFirstUpdate = false;

    /// <summary>
    /// Outside the tutorial, the argument shows or hides the page. In the tutorial the page is only
    /// shown, whatever the argument.
    /// </summary>
    private void ToggleHUD(bool show)
    {
        if (!IsInTutorial)
        {
            if (show)
            {
                if (!Shown)
                {
                    PageMgr.ShowBasePage("HUDPage");
                }
            }
            else
            {
                PageMgr.Hide("HUDPage", true, false);
            }
        }
        else if (IsInTutorial)
        {
            // Only shows the page if it is not already shown, so repeated calls do not reopen it.
            if (!Shown)
            {
                PageMgr.ShowBasePage("HUDPage");
            }
        }
    }

    /// <summary>
    /// Cached in OnCreate from GameRoomMgr. IsInTutorial and IsMultiLife depend on it.
    /// </summary>
    private GameMode gameMode;

    private bool IsInTutorial
    {
        get { return gameMode == GameMode.EF5_TUTORIAL; }
    }

    /// <summary>
    /// True for PVP-only, practice, air base, infinite battle, champions league and fight-defend
    /// modes; these show the life icon and TotalLifeCnt.
    /// </summary>
    private bool IsMultiLife()
    {
        return GameModeHelper.IsOnlyPVPMode(gameMode) || gameMode == GameMode.EF5_PRACTICE || gameMode == GameMode.EF5_AIR_BASE || GameModeHelper.IsInfiniteBattleMode(gameMode)
            || GameModeHelper.IsChampionsLeagueMode(gameMode) || gameMode == GameMode.EF5_FIGHT_DEFEND;
    }

    /// <summary>
    /// Takes a direction vector and returns true when its angle lies strictly between 90 and 270
    /// degrees. (-1, 0) gives 180 and true; (0, 1) gives exactly 90 and false; (0, -1) gives -90,
    /// normalized to 270, and false.
    /// </summary>
    public static bool IsHorizontalLeft(float x, float y)
    {
        float angle = NormalizeAngle360(Mathf.Rad2Deg * Mathf.Atan2(y, x));

        if (angle > 90 && angle < 270)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Maps any angle into the range 0 to 360. Example: -90 % 360 is -90, plus 360 gives 270; 725 %
    /// 360 gives 5.
    /// </summary>
    public static float NormalizeAngle360(float angleInDegrees)
    {
        angleInDegrees %= 360;
        if (angleInDegrees < 0) angleInDegrees += 360;

        return angleInDegrees;
    }

    /// <summary>
    /// Turns a swipe into an aerobatic move. The checks before the switch reject swipes during game
    /// over, pause, the entry animation, death, an aerobatic or autopilot already running, a start
    /// on a UI element or on the joystick area, and take-off or landing control.
    /// </summary>
    void OnPresentSwipeEvt(PresentSwipeGesture gesture)
    {
        if (BattleManager.IsGameOver)
            return;

        if (TimeEx.IsPaused)
            return;

        if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
            return;

        // _planeAction is null for spectators (see InitPlaneAction), so spectators can never
        // trigger a move here.
        if (_planeAction == null || !_planeAction.IsAlive)
            return;

        if (_planeAction.IsAerobatic() || _planeAction.IsAutoPiloting())
            return;

        // 选中物体
        if (_graphicRaycaster != null)
        {
            // Raycasts the UI from where the swipe started. Any graphic hit means the finger began
            // on a UI element, and the swipe is left to that element.
            eventData.pressPosition = gesture.InitPosition;
            eventData.position = gesture.InitPosition;
            list.Clear();
            _graphicRaycaster.Raycast(eventData, list);

            if (list.Count > 0)
            {
                return;
            }
        }

        // The joystick rect only blocks swipes while the pad is shown; in the other layout the
        // whole area accepts swipes.
        if (ShowControlPad)
        {
            if (TouchJoyStick.RestrictRect.Contains(gesture.InitPosition))
            {
                return;
            }
        }

        // While take-off or landing control is active, swipes are ignored.
        TakeOffAndLandControl takeOffControl = _planeAction.ExeOrder.playerControl.takeOffControl;
        if (takeOffControl != null && takeOffControl.InControlling)
        {
            return;
        }

        // Four branches follow: up climbs out, down flips back, and any left or right direction,
        // diagonals included, rolls that way. Any other direction value falls through and does
        // nothing.
        var speedDir = gesture.Direction;
        switch (speedDir)
        {
            case FingerGestures.SwipeDirection.Up:
            {
                // Each move first checks whether the tutorial has opened it. The BanCobra and
                // BanBackflip settings are honoured only when no TutorialController exists.
                if (!FightOperateController.IsAerobaticOpenInTutorial(AerobaticType.CLIMBOUT))
                {
                    return;
                }

                if (ProfileMgr.LocalSettings.BanCobra && !MonoSingleton<TutorialController>.Exist())
                {
                    return;
                }

                // The base cost is reduced by the all-stunt scale and by the move-specific scale.
                // Example: cost 30, all-stunt 0.1 and pitch 0.2 give 30 * ((1 - 0.1) - 0.2) = 21.
                float energyConsume = _appCfgData.ClimboutConsumption;
                if (_planeAction != null)
                {
                    // 从后端属性更改拷贝而来， 这里判断扣除能量值时也需要做相应处理
                    energyConsume *= (1 - ((float) _planeAction.PlaneProperty.AllStuntEnergySubScale)) -
                                     ((float) _planeAction.PlaneProperty.PitchStuntEnergySubScale);
                }

                // If the plane cannot pay the cost, the player gets the energy warning instead of
                // the move.
                if (_planeAction.CanDoSpecialMove(energyConsume))
                {
                    // Passes whether the swipe's horizontal part pointed left, which sets the side
                    // of the climb.
                    FightOperateController.Inst.Climbout(gesture.SubHorizDirection ==
                                                         FingerGestures.SwipeDirection.Left);
                }
                else
                {
                    WarnEnergyNotEnough();
                }

                break;
            }
            case FingerGestures.SwipeDirection.Down:
            {
                if (!FightOperateController.IsAerobaticOpenInTutorial(AerobaticType.FLIP_FLOP))
                {
                    return;
                }

                if (ProfileMgr.LocalSettings.BanBackflip && !MonoSingleton<TutorialController>.Exist())
                {
                    return;
                }

                float energyConsume = _appCfgData.FlipFlopConsumption;
                if (_planeAction != null)
                {
                    energyConsume *= (1 - ((float) _planeAction.PlaneProperty.AllStuntEnergySubScale)) -
                                     ((float) _planeAction.PlaneProperty.BackflipStuntEnergySubScale);
                }

                if (_planeAction.CanDoSpecialMove(energyConsume))
                {
                    // Called with true every time; no other value is passed from here.
                    FightOperateController.Inst.BackRoll(true);
                }
                else
                {
                    WarnEnergyNotEnough();
                }

                break;
            }

            // Both diagonals are grouped with the pure horizontal swipe, so a slanted swipe rolls
            // rather than climbing or flipping.
            case FingerGestures.SwipeDirection.Left:
            case FingerGestures.SwipeDirection.UpperLeftDiagonal:
            case FingerGestures.SwipeDirection.LowerLeftDiagonal:
            {
                if (!FightOperateController.IsAerobaticOpenInTutorial(AerobaticType.LEFT_HORI_ROLL))
                {
                    return;
                }

                float energyConsume = _appCfgData.HoriRollConsumption;
                if (_planeAction != null)
                {
                    energyConsume *= (1 - ((float) _planeAction.PlaneProperty.AllStuntEnergySubScale)) -
                                     ((float) _planeAction.PlaneProperty.RollStuntEnergySubScale);
                }

                if (_planeAction.CanDoSpecialMove(energyConsume))
                {
                    FightOperateController.Inst.HoriRollLeft();
                }
                else
                {
                    WarnEnergyNotEnough();
                }

                break;
            }

            case FingerGestures.SwipeDirection.Right:
            case FingerGestures.SwipeDirection.UpperRightDiagonal:
            case FingerGestures.SwipeDirection.LowerRightDiagonal:
            {
                if (!FightOperateController.IsAerobaticOpenInTutorial(AerobaticType.RIGHT_HORI_ROLL))
                {
                    return;
                }

                float energyConsume = _appCfgData.HoriRollConsumption;
                if (_planeAction != null)
                {
                    energyConsume *= (1 - ((float) _planeAction.PlaneProperty.AllStuntEnergySubScale)) -
                                     ((float) _planeAction.PlaneProperty.RollStuntEnergySubScale);
                }

                if (_planeAction.CanDoSpecialMove(energyConsume))
                {
                    FightOperateController.Inst.HoriRollRight();
                }
                else
                {
                    WarnEnergyNotEnough();
                }

                break;
            }
        }
    }

    /// <summary>
    /// 能量不足提示
    /// </summary>
    private void WarnEnergyNotEnough()
    {
        // While the warning animation is playing, new warnings are dropped, so rapid swipes do not
        // stack text and sound.
        if (this.OutEnergyAnimation.IsPlaying())
        {
            return;
        }

        TipMsgMgr.PopTxtMsg(LanguageManager.GetValue("OutOfEnergy"), UIDataUtils.Hash("sustain", 2, "fadeout", 2, "color", Color.red));
        UnitsAudioHelper.PlayUIClip("SpecialMoveBlock");
        OutEnergyAnimation.Play();
    }

    public OutEnergyAnimation OutEnergyAnimation;
    public MissileDamageEffect MissileDamageEffect;
    public BulletHoleControl CannonDamageEffect;

    /// <summary>
    /// Runs each time the page is shown. It adds the listeners and the repeating refresh that
    /// OnDismiss removes, then repositions buttons, starts the bomb indicator and marks the page
    /// initialised.
    /// </summary>
    public override void OnBringIn()
    {
        _isFleetStrikeMode = GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode);
        // The panel entry tweens run only on the first showing.
        if (!alreadyEnterPage)
        {
            foreach (TweenHUDPanelPart part in PanelParts)
            {
                part.BringIn();
            }

            alreadyEnterPage = true;
        }

        if (IsInTutorial)
        {
            ShowControlPad = false;
            ShowLeftSpeedBtn = false;
            ShowRightSpeedBtn = false;

            // Hiding runs 0.02 seconds later through Invoke rather than at once.
            Invoke("HideElementsInTutorial", 0.02f);
        }

        // When the control pad is switched, any held speed-up or speed-down is released on the
        // plane and both flags are cleared, so a press does not stay active across the layout
        // switch.
        _privateShowControlPadProperty.OnChange += (bool a) =>
        {
            if (_planeAction != null)
            {
                if (InSpeedUp)
                {
                    _planeAction.speedControl.SpeedUpAction(false);
                }

                if (InSpeedDown)
                {
                    _planeAction.speedControl.SpeedDownAction(false);
                }
            }

            InSpeedUp = false;
            InSpeedDown = false;
        };

        PlaneCharList.OnItemSelect += OnTapPlaneChar;
        BuffList.OnItemSelect += OnTapBuff;
        // Refreshes plane characteristic timers every second, starting one second from now;
        // RefershPlaneCharLeftTime can cancel this itself while watching.
        InvokeRepeating("RefershPlaneCharLeftTime", 1, 1);

        Messenger.AddListener("SelectControlMode", RefreshBtnPos);

        Messenger<bool>.AddListener("MSG_SwitchOperationMode", OnSwitchOperationMode);

        Messenger.AddListener("ShowGameModeMsg", OnShowGameModeMsg);

        AgileDamageTips = "";

        // Disables the bubble manager's per-frame check while the HUD is up; OnDismiss turns it
        // back on.
        MonoSingletonAC<BubbleManager>.Inst.DisableCheckEveryFrame = true;

        RefreshBtnPos();
        BombIndicatorMgr.Init();

        // SpectatorContext becomes visible only on the first showing; OnShowGameModeMsg hides it.
        if (!_isInit)
            SpectatorContext.SpectatorVisible = true;
        _isInit = true;
    }

    private void OnShowGameModeMsg()
    {
        SpectatorContext.SpectatorVisible = false;
    }

    /// <summary>
    /// Listener for MSG_SwitchOperationMode. It applies the pad or button layout through the
    /// IsControlPad setter.
    /// </summary>
    private void OnSwitchOperationMode(bool isControlPad)
    {
        IsControlPad = isControlPad;
    }

    /// <summary>
    /// 隐藏技术引导不需要的元素
    /// </summary>
    private void HideElementsInTutorial()
    {
        // Runs through Invoke from OnBringIn in the tutorial. The paths are relative to this
        // page's transform and must match the prefab hierarchy.
        UnityUtils.SetGameOjectActive("Right/PosAdapter/Container/FireBtns/CannonBtn", false, transform);
        UnityUtils.SetGameOjectActive("Right/PosAdapter/Container/FireBtns/MissileBtn", false, transform);
        UnityUtils.SetGameOjectActive("Right/PosAdapter/Container/FireBtns/BombBtn", false, transform);
        UnityUtils.SetGameOjectActive("Top", false, transform);
        UnityUtils.SetGameOjectActive("TopRight/PosAdapter/Container/PauseBtn", false, transform);
    }

    /// <summary>
    /// Releases everything input-related before the page goes away: speed flags, the cannon loop
    /// and the cannon press, then the subscriptions added in OnBringIn. The bubble manager is
    /// checked with Exist because it may already be gone.
    /// </summary>
    public override void OnDismiss(bool destroyed)
    {
        InSpeedUp = InSpeedDown = false;

        if (_cannonAudioSource != null && _cannonAudioSource.isPlaying)
        {
            _cannonAudioSource.Stop();
            _cannonAudioSource.loop = false;
        }

        if (_planeAction != null)
        {
            _planeAction.CannonPress(false);
        }

        PlaneCharList.OnItemSelect -= OnTapPlaneChar;
        BuffList.OnItemSelect -= OnTapBuff;
        CancelInvoke("RefershPlaneCharLeftTime");

        Messenger.RemoveListener("SelectControlMode", RefreshBtnPos);

        Messenger<bool>.RemoveListener("MSG_SwitchOperationMode", OnSwitchOperationMode);

        Messenger.RemoveListener("ShowGameModeMsg", OnShowGameModeMsg);
        if (MonoSingletonAC<BubbleManager>.Exist())
        {
            MonoSingletonAC<BubbleManager>.Inst.DisableCheckEveryFrame = false;
            MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
        }

        // Schedules the agility tip to clear 9.5 seconds from now even though the page is
        // dismissed.
        this.Invoke("DelayCloseAgileDamageTips", 9.5f);
    }

    /// <summary>
    /// Pitch applied to the cannon AudioSource on every Update while the plane is alive.
    /// </summary>
    public float CannonAudioPitch = 1.6f;

    /// <summary>
    /// The local player's plane. It stays null for spectators, who only get _planeActionBase.
    /// </summary>
    private PlayerPlaneAction _planeAction;
    private PlaneActionBase _planeActionBase;

    private AudioSource _cannonAudioSource;
    private int _lastFireCannonId;

    /// <summary>
    /// Ping from the previous CheckPing call. 0 means none yet, which suppresses the Wi-Fi
    /// animation on the first reading.
    /// </summary>
    private int _lastPing;
    /// <summary>
    /// Real time of the last ping check, used to poll at most every 0.5 seconds in fleet strike
    /// mode.
    /// </summary>
    private float _lastPingTime;

    public TweenPlaneDestroyIcon[] TweenPlaneDestroyIcons;

    private bool _isFleetStrikeMode;

    /// <summary>
    /// Per-frame sync from the plane into the display properties. The locals start as display
    /// defaults (full HP and energy, empty heat, weapons ready, counts at int.MaxValue) and are
    /// kept when there is no plane action to read.
    /// </summary>
    private void Update()
    {
        // Keeps looking for the plane every frame until one is found; spectators get the current
        // watch target.
        if (_planeActionBase == null)
        {
            InitPlaneAction();
        }

        // When the plane action is missing, notEnoughEnergyForSpecialMove stays true, which picks
        // the normal energy colour.
        var speed = 0;
        var height = 0;
        var healthProgress = 1f;
        var energyBarProgress = 1f;
        var weaponBarProgress = 0f;
        var missileReady = true;
        var bombIsReady = true;
        var missileLeftAmount = int.MaxValue;
        var cannonLeftAmount = int.MaxValue;
        var bombLeftAmount = int.MaxValue;
        var notEnoughEnergyForSpecialMove = true;
        string missileWeaponName = string.Empty, cannonWeaponName = string.Empty, bombWeaponName = string.Empty;
        var canLunchBomb = false;
        if (_planeActionBase != null)
        {
            healthProgress = _planeActionBase.GetHpProgress();
            energyBarProgress = _planeActionBase.GetEnergyProgress();
        }

        if (_planeAction != null)
        {
            if (_planeAction.IsAlive)
            {
                // During the entry animation the display shows the plane's normal speed rather
                // than its live speed.
                if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
                {
                    speed = (int) (_planeAction.PlaneProperty.NormalSpeed *
                                   _etcParamCfgData.planeSpeedDisplayScale);
                }
                else
                {
                    speed = (int) (_planeAction.GetSpeed() * _etcParamCfgData.planeSpeedDisplayScale);
                }

                // Rounds the displayed speed to the nearest ten. 347 becomes 34.7, then 35, then
                // 350. Mathf.Round sends exact halves to the even integer, so 345 shows 340 and
                // 355 shows 360.
                speed = (int) Mathf.Round(speed / 10f) * 10;

                // Rounds the model's world Y to a multiple of ten. 1234.6 rounds to 1235,
                // remainder 5, so 1230. A negative value has a negative remainder and takes the
                // else branch: -17 has remainder -7 and gives -17 + 7 + 10 = 0.
                var tempHeight = _planeAction.UnitManager.Keeper.Model.position.y;
                var roundY = Mathf.RoundToInt(tempHeight) % 10; //对Height取余
                if (roundY >= 0 && roundY <= 9) //如果能被整除的话 ， 不进行进一位的处理
                {
                    height = Mathf.RoundToInt(tempHeight) - roundY; //保留Height的整数部分 ， 功能类似于下行代码
                }
                else //不能被整除的话 ， 先把Height的余数去掉 ， 然后再+10
                {
                    height = Mathf.RoundToInt(tempHeight) - roundY + 10;
                }

                weaponBarProgress = _planeAction.GetCannonProgress();
                missileReady = _planeAction.IsMissileReady;
                // A bomb is never shown as ready in modes without the bomb button.
                bombIsReady = ShowBtnBomb && _planeAction.IsBombReady;
            }
            else
            {
                //重置AgileDamageTips
                this.AgileDamageTips = "";
                // A dead plane clears the agility tip, cancels its pending clear, and drops both
                // speed flags.
                CancelInvoke("DelayCloseAgileDamageTips");
                InSpeedUp = InSpeedDown = false;
            }

            // Ammo counts and weapon names are read even while dead, so the counters keep showing
            // the last values.
            missileLeftAmount = _planeAction.MissileProperty.Count;
            cannonLeftAmount = _planeAction.CannonProperty.Count;
            bombLeftAmount = _planeAction.BombProperty?.Count ?? 0;

            missileWeaponName = _planeAction.MissileProperty.WeaponName;
            cannonWeaponName = _planeAction.CannonProperty.WeaponName;
            bombWeaponName = _planeAction.BombProperty?.WeaponName ?? "";

            // Passes the cheapest of the roll, climb-out and flip-flop costs. The result is true
            // when the plane can afford that move; despite the variable's name, true selects the
            // normal colour in the line setting EnergyBarColor.
            notEnoughEnergyForSpecialMove =
                _planeAction.IsEnoughEnergyForSpecialMove(
                    Mathf.Min(_appCfgData.HoriRollConsumption, Mathf.Min(_appCfgData.ClimboutConsumption,
                        _appCfgData.FlipFlopConsumption)));
        }
        else
        {
            //重置AgileDamageTips
            this.AgileDamageTips = "";
            CancelInvoke("DelayCloseAgileDamageTips");
        }

        // 教学关卡阻止速度显示
        if (MonoSingleton<TutorialController>.Exist() &&
            MonoSingleton<TutorialController>.Inst.ForbidControl())
        {
            // While the tutorial forbids control, speed shows 0 and height shows 1500, whatever
            // the plane reports.
            speed = 0;
            height = 1500;
        }

        EnergyBarColor = notEnoughEnergyForSpecialMove ? _normalEnergyBarColor : _shortageEnergyBarColor;

        Speed = speed;

        if (_planeAction != null)
        {
            // Online, the plane's current speed and energy are also pushed into its PlayerAgent
            // each frame.
            if (IsOnlineMode)
            {
                // 更新PlayerAgent的速度和能量值
                MonoSingleton<BattlefieldMgr>.Inst
                    .GetPlayerAgent(_planeAction.HashCode)
                    .UpdateData((int) _planeAction.speedControl.GetSpeed(),
                        _planeAction.NowEnergy, _planeAction.TotalRecoverEnergy);
            }

            // 更新能否发射炸弹
            canLunchBomb = ShowBtnBomb && _planeAction.CanLunchBomb();
        }

        Height = height;
        // During auto repair, HPProgress is left as is and CheckAutoPairTween animates
        // FakeHPProgress instead.
        if (_isAutoRepairing)
        {
            CheckAutoPairTween();
        }
        else
        {
            HPProgress = healthProgress;
        }

        EnergyProgress = energyBarProgress;
        CannonHeatBarVal = weaponBarProgress;
        IsMissileReady = missileReady;
        IsBombReady = bombIsReady;

        CanLunchBomb = canLunchBomb;

        // The tutorial shows infinity for all three weapons and skips the layout sync in the else
        // branch.
        if (IsInTutorial)
        {
            // 在教学关卡中，设置为无限数量
            CannonLeftAmount = LocalizeUtils.GetInfinity();
            MissileLeftAmount = LocalizeUtils.GetInfinity();
            BombLeftAmount = LocalizeUtils.GetInfinity();
        }
        else
        {
            CannonLeftAmount = LocalizeUtils.DisplayWeaponAmount(cannonWeaponName, cannonLeftAmount);
            MissileLeftAmount = LocalizeUtils.DisplayWeaponAmount(missileWeaponName, missileLeftAmount);
            BombLeftAmount = LocalizeUtils.DisplayWeaponAmount(bombWeaponName, bombLeftAmount);

            // The layout is re-read from the profile every frame, so a settings change applies
            // without any message.
            IsControlPad = ProfileMgr.LocalUserProfile.GetBattleRealControlPad(gameMode);
        }

        if (_planeAction != null)
        {
            // InSpeedUp follows the speed control's real state; InSpeedDown is only changed by the
            // buttons and resets.
            InSpeedUp = _planeAction.speedControl.isSpeedUp;
        }

        IsInOvertime = MonoSingleton<BattlefieldMgr>.Inst.InOvertime;

        if (IsOnlineMode)
        {
            // Spectators keep the value set through SetInWatchMode; only a playing local player
            // takes the manager's watch flag.
            if (MonoSingleton<BattlefieldMgr>.Inst.Player != null && !MonoSingleton<BattlefieldMgr>.Inst.Player.IsSpectator)
            {
                InWatching = MonoSingleton<BattlefieldMgr>.Inst.IsInWatching;
            }

            // The life icon is hidden while watching and restored afterwards, but only in modes
            // where IsMultiLife allows it.
            if (InWatching && IsLifeIconVisible)
            {
                IsLifeIconVisible = false;
            }
            else if (!InWatching && !IsLifeIconVisible)
            {
                IsLifeIconVisible = IsMultiLife();
            }

            // Outside a room the page reports state 3 with the Wiff_03 icon and skips the ping.
            if (!PhotonNetwork.InRoom)
            {
                NetworkState = 3;
                WifiIcon = "Wiff_03";
            }
            else if (_isFleetStrikeMode)
            {
                // Fleet strike mode polls ping at most every 0.5 seconds of real time; other modes
                // poll every frame.
                float curTime = Time.realtimeSinceStartup;
                if (curTime > _lastPingTime + 0.5f)
                {
                    CheckPing();
                    _lastPingTime = curTime;
                }
            }
            else
            {
                CheckPing();
            }
        }

        PlayCannonFireSound();

        CheckPlaneBuff();

        // Marks that properties now hold real data, so IsReady can turn true.
        _isFinishFirstUpdate = true;
    }

    /// <summary>
    /// Turns Photon's ping into the display text, the Wi-Fi icon and NetworkState. Levels 0, 1 and
    /// 2 come from the WorsePing and WorstPing thresholds; level 3 is set by Update when not in a
    /// room.
    /// </summary>
    private void CheckPing()
    {
        int ping = PhotonNetwork.GetPing();
        // Pings above MaxShowPing are shown as MaxShowPingStr instead of the number.
        Ping = ping > NetworkDisplayParams.MaxShowPing ? NetworkDisplayParams.MaxShowPingStr : ping.ToString();
        if (!_isWifiAnimationPlaying)
        {
            // The animation starts only on a jump: there must be a previous reading, the ping must
            // be above the base threshold, and it must exceed the previous value by more than the
            // diff threshold. While it plays, the icon is left to the coroutine.
            if (_lastPing != 0 && ping > NetworkDisplayParams.PlayAnimationBasePing &&
                ping - _lastPing > NetworkDisplayParams.PlayAnimationDiffPing)
            {
                StartCoroutine(PlayWifiAnimation());
            }
            else
            {
                WifiIcon = "Wiff_03";
            }
        }

        _lastPing = ping;

        // Up to WorsePing is 0, up to WorstPing is 1, and anything higher is 2.
        if (ping <= NetworkDisplayParams.WorsePing)
        {
            NetworkState = 0;
        }
        else if (ping <= NetworkDisplayParams.WorstPing)
        {
            NetworkState = 1;
        }
        else
        {
            NetworkState = 2;
        }
    }

    #region 客户端自动修复特效

    /// <summary>
    /// Real time at which the pulse next flips direction.
    /// </summary>
    private float _nextAutoRepairTweenTime = 0;
    /// <summary>
    /// Current pulse target, either 0 or 1; it flips each half second.
    /// </summary>
    private float _nextAutoRepairTweenTarget = 0;
    /// <summary>
    /// Set by OnEnterAutoRepair and cleared by OnExitAutoRepair. While true, Update stops writing
    /// HPProgress.
    /// </summary>
    private bool _isAutoRepairing = false;

    /// <summary>
    /// Pulses FakeHPProgress between 0 and 1 with a half-second swing. Right after a flip to target
    /// 1, progress runs from 1 down to 0 over 0.5 seconds, so the value moves from 1 to 0. After
    /// the next flip, it moves from 0 back to 1.
    /// </summary>
    private void CheckAutoPairTween()
    {
        if (!_isAutoRepairing)
        {
            return;
        }

        float curTime = Time.realtimeSinceStartup;
        if (curTime > _nextAutoRepairTweenTime)
        {
            // On the frame of the flip, no value is written; the next frame starts the new swing.
            _nextAutoRepairTweenTarget = 1 - _nextAutoRepairTweenTarget;
            _nextAutoRepairTweenTime = curTime + 0.5f;
        }
        else
        {
            // Example: target 1 and 0.1 seconds into the swing give progress 0.8 and a value of
            // Lerp(0, 1, 0.8) = 0.8.
            float progress = Mathf.Clamp01((_nextAutoRepairTweenTime - curTime) / 0.5f);
            FakeHPProgress = Mathf.Lerp(1 - _nextAutoRepairTweenTarget, _nextAutoRepairTweenTarget, progress);
        }
    }

    public void OnEnterAutoRepair()
    {
        _isAutoRepairing = true;
    }

    /// <summary>
    /// Stops the pulse, clears the fake bar, and writes the plane's real HP at once. It needs
    /// _planeAction to be set.
    /// </summary>
    public void OnExitAutoRepair()
    {
        _isAutoRepairing = false;
        FakeHPProgress = 0;
        HPProgress = _planeAction.GetHpProgress();
    }

    /// <summary>
    /// Tweens the fake bar to the plane's real HP over 0.5 seconds, then leaves auto-repair mode
    /// through OnExitAutoRepair.
    /// </summary>
    public void OnAutoRepairComplete()
    {
        float target = _planeAction.GetHpProgress();
        DOTween.To(() => { return FakeHPProgress; }, x => FakeHPProgress = x, target, 0.5f)
            .OnComplete(() => OnExitAutoRepair());
    }

    #endregion

    /// <summary>
    /// Guards against starting a second animation and stops CheckPing from overwriting the icon
    /// while one runs.
    /// </summary>
    private bool _isWifiAnimationPlaying = false;

    /// <summary>
    /// Steps through three icons, one second each, then clears the flag. A new jump can start the
    /// animation again about three seconds after the last start.
    /// </summary>
    private IEnumerator PlayWifiAnimation()
    {
        _isWifiAnimationPlaying = true;
        WifiIcon = "Wiff_01";
        yield return Yielders.GetWaitForSeconds(1f);
        WifiIcon = "Wiff_02";
        yield return Yielders.GetWaitForSeconds(1f);
        WifiIcon = "Wiff_03";
        yield return Yielders.GetWaitForSeconds(1f);
        _isWifiAnimationPlaying = false;
    }

    /// <summary>
    /// Keeps one looping AudioSource in step with the plane's cannon fire. When fire stops, only
    /// looping is switched off, so the current clip plays to its end.
    /// </summary>
    private void PlayCannonFireSound()
    {
        if (!LocalSettings.SoundOn)
        {
            return;
        }

        if (!BattleManager.IsGameOver && !GameRoomMgr.Inst.GameClosed
            && _planeAction != null && _planeAction.IsAlive)
        {
            // The AudioSource lives on its own GameObject, created on first use and reused
            // afterwards.
            if (_cannonAudioSource == null)
            {
                _cannonAudioSource = new GameObject("CannonAudioSource").AddComponent<AudioSource>();
                _cannonAudioSource.playOnAwake = false;
            }

            _cannonAudioSource.pitch = CannonAudioPitch;

            if (_planeAction.IsCannonFiring)
            {
                // When the cannon weapon changes, the old loop is stopped and the clip and volume
                // for the new weapon's name are loaded. The 0 check skips stopping on first use.
                if (_lastFireCannonId != _planeAction.CannonProperty.WeaponId)
                {
                    if (_lastFireCannonId != 0)
                    {
                        _cannonAudioSource.loop = false;
                        _cannonAudioSource.Stop();
                    }

                    var clip = UnitsAudioHelper.GetAudioClip("Cannon_fire_" + _planeAction.CannonProperty.WeaponName);
                    var volume = UnitsAudioHelper.GetAudioVolume("Cannon_fire_" + _planeAction.CannonProperty.WeaponName);

                    _cannonAudioSource.clip = clip;
                    _cannonAudioSource.volume = volume;
                    _cannonAudioSource.loop = true;
                    _lastFireCannonId = _planeAction.CannonProperty.WeaponId;
                }

                // Starts playback when nothing is playing; a clip that is already looping carries
                // on untouched.
                if (!_cannonAudioSource.isPlaying)
                {
                    _cannonAudioSource.loop = true;
                    _cannonAudioSource.Play();
                }
            }
            else
            {
                _cannonAudioSource.loop = false;
            }
        }
        else if (_cannonAudioSource != null && _cannonAudioSource.isPlaying)
        {
            // Game over, a closed game or a dead plane stops the sound at once rather than letting
            // it finish.
            _cannonAudioSource.Stop();
            _cannonAudioSource.loop = false;
        }
    }

    /// <summary>
    /// Set when the 30-seconds-left warning has been shown; cleared whenever more than 30 seconds
    /// remain.
    /// </summary>
    private bool _showed30SecLeft;
    /// <summary>
    /// Set when the game-ends-soon warning has been shown; cleared whenever more than 12 seconds
    /// remain.
    /// </summary>
    private bool _warnedGameEndIn;
    /// <summary>
    /// Remembers which 30-second marks already announced the leader. A mark that UpdateTime reaches
    /// several times announces only once.
    /// </summary>
    private Dictionary<int, string> firstRankBordCastTimeDict = new Dictionary<int, string>();

    /// <summary>
    /// Writes the remaining time to the top label and triggers the time warnings. Versus mode adds
    /// leader announcements, a flashing red label with a background in the last 30 seconds, and the
    /// 30-second warning. Other modes just turn red in the last 30 seconds.
    /// </summary>
    public void UpdateTime(float time)
    {
        string timeInfo = TimeFormatter.SecondToMinSecFormate(time);

        ColorLabelTopMiddle = Color.white;
        // Every colon in the formatted time becomes a line break, which stacks the parts on
        // separate lines.
        LabelTopMiddle = timeInfo.Replace(":", "\n");

        // pvp复刻
        if (gameMode == GameMode.EF5_PVP_REVIEW)
        {
            return;
        }

        // Warnings use whole seconds, rounded down. A time of 12.7 counts as 12 and triggers the
        // 12-second warning.
        int intTime = Mathf.FloorToInt(time);
        if (BattleContext.IsVersusMode)
        {
            if (intTime > 30)
            {
                _showed30SecLeft = false;
                ColorLabelTopMiddle = Color.white;
                ShowLabelTopMiddleBg = false;
                // At each multiple of 30 seconds, the top player's nickname is announced when the
                // controller is a single-scuffle one and the name is not empty.
                if ((intTime % 30) == 0)
                {
                    var scuffle = MonoSingleton<BattlefieldMgr>.Inst.GameController as InfiniteBattleSingleScuffleController;
                    if (scuffle != null && !string.IsNullOrEmpty(scuffle.No1PlayerNick) && !firstRankBordCastTimeDict.ContainsKey(intTime))
                    {
                        firstRankBordCastTimeDict.Add(intTime, scuffle.No1PlayerNick);
                        MonoSingleton<TextManager>.Inst.ShowNewEnemyComing(LanguageManager.GetValue("BattleNo1", scuffle.No1PlayerNick));
                    }
                }
            }
            else
            {
                if (!_showed30SecLeft)
                {
                    _showed30SecLeft = true;
                    WarningTime30Sec();
                }

                // The label flashes red on even seconds and white on odd ones. At 29, 28 and 27 it
                // shows white, red, white.
                ColorLabelTopMiddle = intTime % 2 == 0 ? Color.red : Color.white;
                ShowLabelTopMiddleBg = true;
                // Clearing the flag above 12 seconds lets the warning fire again if time goes back
                // above 12.
                if (intTime > 12)
                {
                    _warnedGameEndIn = false;
                }

                if (intTime <= 12 && !_warnedGameEndIn)
                {
                    _warnedGameEndIn = true;
                    WarningTimePvpEndIn();
                }

                // The countdown shows at every call where the whole seconds are from 10 down to 1.
                if (intTime <= 10 && intTime >= 1)
                {
                    WarningCountTime(intTime);
                }
            }
        }
        else
        {
            if (intTime <= 30)
            {
                ColorLabelTopMiddle = Color.red;
                if (intTime > 12)
                {
                    _warnedGameEndIn = false;
                }

                if (intTime <= 12 && !_warnedGameEndIn)
                {
                    _warnedGameEndIn = true;
                    WarningGameEndsIn();
                }


                if (intTime <= 10 && intTime >= 1)
                {
                    WarningCountTime(intTime);
                }
            }
            else
            {
                ColorLabelTopMiddle = Color.white;
            }
        }
    }

    private static void WarningGameEndsIn()
    {
        var str = LanguageManager.GetValue("LeftIn");
        MonoSingleton<TextManager>.Inst.ShowWarnningTime(str, 1.55f);
    }

    private static void WarningTime30Sec()
    {
        var str = LanguageManager.GetValue("PVP30SecLeft");
        MonoSingleton<TextManager>.Inst.ShowWarnningTime(str, 1.8f);
    }

    private static void WarningCountTime(int tmpTime)
    {
        MonoSingleton<TextManager>.Inst.ShowCountTime(tmpTime.ToString(), 1f);
    }

    private static void WarningTimePvpEndIn()
    {
        var str = LanguageManager.GetValue("PVPEndIn");
        MonoSingleton<TextManager>.Inst.ShowWarnningTime(str, 1.55f);
    }

    #region 按钮事件

    /// <summary>
    /// Every button handler returns early until the entry animation has played once.
    /// </summary>
    public void SpeedUpPress()
    {
        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        // Speed-up needs more than 1 percent energy.
        if (_planeAction != null && _planeAction.IsAlive && _planeAction.GetEnergyProgress() > 0.01f)
        {
            _planeAction.speedControl.SpeedUpAction(true);
        }
    }

    /// <summary>
    /// Release only needs a plane reference, so a press can still be cancelled after the plane
    /// dies.
    /// </summary>
    public void SpeedUpRelease()
    {
        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        if (_planeAction != null)
        {
            _planeAction.speedControl.SpeedUpAction(false);
        }
    }


    public void SpeedDownPress()
    {
        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        if (_planeAction != null && _planeAction.IsAlive)
        {
            _planeAction.speedControl.SpeedDownAction(true);
        }
    }

    public void SpeedDownRelease()
    {
        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        if (_planeAction != null)
        {
            _planeAction.speedControl.SpeedDownAction(false);
        }
    }

    /// <summary>
    /// While weapons are forbidden, the tip is WeaponRecoveryTip in fight-defend mode and
    /// LaunchAfterTakeOff elsewhere. WeaponForbidden is also set by take-off and landing control.
    /// </summary>
    public void CannonPress()
    {
        if (WeaponForbidden)
        {
            //被武器禁用buff影响
            MonoSingleton<TextManager>.Inst.ShowSmallTip(
                LanguageManager.GetValue(DispAirBaseDefenderInfo ? "WeaponRecoveryTip" : "LaunchAfterTakeOff"));
            return;
        }

        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        if (_planeAction != null && _planeAction.IsAlive)
        {
            // Selecting this page's object keeps OnTapEvt from closing the open bubble on this
            // tap.
            EventSystem.current.SetSelectedGameObject(gameObject);
            // Fires only while the heat progress is below 1. At 1 or more, a reload sound plays
            // instead.
            if (_planeAction.GetCannonProgress() < 1.0f)
            {
                _planeAction.CannonPress(true);
            }
            else
            {
                UnitsAudioHelper.PlayUIClip("Cannon_reload");
            }
        }
    }

    public void CannonRelease()
    {
        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        if (_planeAction != null)
        {
            _planeAction.CannonPress(false);
        }
    }

    /// <summary>
    /// Toggle for the speed-up button. It always cancels speed-down first. If already speeding up
    /// it stops; otherwise it starts when energy is above 1 percent. InSpeedDown is cleared on
    /// every path that reaches the live-plane branch.
    /// </summary>
    public void ClickSpeedUp()
    {
        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        if (_planeAction != null && _planeAction.IsAlive)
        {
            _planeAction.speedControl.SpeedDownAction(false);
            if (InSpeedUp)
            {
                _planeAction.speedControl.SpeedUpAction(false);
            }
            else if (_planeAction.GetEnergyProgress() > 0.01f)
            {
                _planeAction.speedControl.SpeedUpAction(true);
            }
            else
            {
                InSpeedDown = false;
                return;
            }

            InSpeedDown = false;
        }
    }

    /// <summary>
    /// Toggle for the speed-down button. It cancels speed-up, then flips speed-down on or off and
    /// stores the new state in InSpeedDown.
    /// </summary>
    public void ClickSpeedDown()
    {
        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        if (_planeAction != null && _planeAction.IsAlive)
        {
            _planeAction.speedControl.SpeedUpAction(false);
            _planeAction.speedControl.SpeedDownAction(!InSpeedDown);
            InSpeedDown = !InSpeedDown;
        }
    }

    /// <summary>
    /// Same gating as CannonPress. A missile that is not ready plays a reload sound instead of
    /// firing.
    /// </summary>
    public void ClickMissileFire()
    {
        if (WeaponForbidden)
        {
            //被武器禁用buff影响
            MonoSingleton<TextManager>.Inst.ShowSmallTip(
                LanguageManager.GetValue(DispAirBaseDefenderInfo ? "WeaponRecoveryTip" : "LaunchAfterTakeOff"));
            return;
        }

        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        if (_planeAction != null && _planeAction.IsAlive)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
            if (_planeAction.IsMissileReady)
            {
                _planeAction.MissileFire();
            }
            else
            {
                UnitsAudioHelper.PlayUIClip("Missile_reload");
            }
        }
    }

    public void ReleaseMissileFire()
    {
    }

    /// <summary>
    /// Drops a bomb when either side is reloaded. When the plane is alive, not reloaded and
    /// CanLunchBomb is true, a loading sound plays instead. TraceBomb is scheduled 0.4 seconds
    /// later, and ReleaseBomb cancels it, so the camera follows the bomb only on a press held that
    /// long.
    /// </summary>
    public void ClickBomb()
    {
        if (WeaponForbidden)
        {
            //被武器禁用buff影响
            MonoSingleton<TextManager>.Inst.ShowSmallTip(
                LanguageManager.GetValue(DispAirBaseDefenderInfo ? "WeaponRecoveryTip" : "LaunchAfterTakeOff"));
            return;
        }

        if (!MonoSingleton<EnterAnimMgr>.Inst.WasPlayedOnce)
        {
            return;
        }

        // CanLunchBomb is refreshed each Update; when false, the player gets a tip and nothing is
        // scheduled.
        if (!CanLunchBomb)
        {
            MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("UnableDropBombTip"));
            return;
        }

        if (_planeAction != null && _planeAction.IsAlive)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
            if (_planeAction.LeftBombReloaded || _planeAction.RightBombReloaded)
            {
                _planeAction.BombFire();
            }
            else
            {
                UnitsAudioHelper.PlayUIClip("BombLoading");
            }
        }

        // Scheduled even when the plane is dead or no bomb was reloaded; ReleaseBomb still cancels
        // it.
        Invoke("TraceBomb", 0.4f);
    }

    /// <summary>
    /// Called when the bomb button is released. It stops any bomb trace already started and cancels
    /// one still pending.
    /// </summary>
    public void ReleaseBomb()
    {
        if (MonoSingletonAC<BombCameraUtil>.Exist())
        {
            MonoSingletonAC<BombCameraUtil>.Inst.CancelTrace();
        }

        CancelInvoke("TraceBomb");
    }

    /// <summary>
    /// 点击后追踪炸弹
    /// </summary>
    private void TraceBomb()
    {
        if (MonoSingletonAC<BombCameraUtil>.Exist())
        {
            MonoSingletonAC<BombCameraUtil>.Inst.TraceBomb();
        }
    }

    /// <summary>
    /// Does nothing once the battle has finished. In the tutorial, the pause page is never shown;
    /// the calibrate popup opens unless the tutorial is already in its calibrate step.
    /// </summary>
    public void ClickPause()
    {
        if (MonoSingleton<BattleManager>.Inst.IsFinished)
        {
            return;
        }

        bool showPausePage = false;
        if (IsInTutorial)
        {
            if (MonoSingleton<TutorialController>.Exist() &&
                TutorialController.CurFTState != FightTutorialState.c02_Calibrate)
            {
                PageMgr.ShowPopPage("PopPage_CalibratePage");
            }
        }
        else
        {
            showPausePage = true;
        }

        if (showPausePage)
        {
            PageMgr.ShowPopPage("PopPage_PausePage");
        }
    }

    /// <summary>
    /// Index 0 fills the first slot, 2 switches to the rank display and hides both slots, and any
    /// other index fills the second slot. Every call shows the fight status area and hides the
    /// round status.
    /// </summary>
    public void InitFightStatus(int statusIdx, string icon, string txt)
    {
        ShowFightStatus = true;
        if (statusIdx == 0)
        {
            DisplayFightStatus1 = true;
            FightStatusIcon1 = icon;
            FightStatus1 = txt;
        }
        else if (statusIdx == 2)
        {
            DisplayFightStatus1 = DisplayFightStatus2 = false;
            DisplayRankInfo = true;
            Rank = txt;
        }
        else
        {
            DisplayFightStatus2 = true;
            FightStatusIcon2 = icon;
            FightStatus2 = txt;
        }

        DisplayRoundStatus = false;
    }

    /// <summary>
    /// Switches the status area to round display, hiding both fight status slots. UpdateRoundStatus
    /// later changes only the texts.
    /// </summary>
    public void InitRoundStatus(string icon, int roundIdx, string roundScore, string totalScore)
    {
        ShowFightStatus = true;
        DisplayFightStatus1 = DisplayFightStatus2 = false;
        DisplayRoundStatus = true;

        RoundIcon = icon;
        RoundInfo = LanguageManager.GetValue("Round", roundIdx);
        RoundScore = roundScore;
        TotalScore = LanguageManager.GetValue("TotalScore", totalScore);
    }

    public void UpdateRoundStatus(int roundIdx, string roundScore, string totalScore)
    {
        RoundInfo = LanguageManager.GetValue("Round", roundIdx);
        RoundScore = roundScore;
        TotalScore = LanguageManager.GetValue("TotalScore", totalScore);
    }

    /// <summary>
    /// 更新状态，如分数
    /// </summary>
    /// <param name="status">状态，如分数</param>
    public void UpdateFightStatus(string status)
    {
        UpdateFightStatus(0, status);
    }

    /// <summary>
    /// 区域攻占战的显示
    /// </summary>
    /// <param name="status1"></param>
    /// <param name="status2"></param>
    public void UpdateFightStatus(string status1, string status2)
    {
        UpdateFightStatus(0, status1);
        UpdateFightStatus(1, status2);
    }

    /// <summary>
    /// Index 0 writes the first slot; any other index writes the second.
    /// </summary>
    public void UpdateFightStatus(int statusIdx, string status)
    {
        if (statusIdx == 0)
        {
            FightStatus1 = status;
        }
        else
        {
            FightStatus2 = status;
        }
    }

    public CustomText usScoreChangeTweenTexts;
    public CustomText oppositeScoreChangeTweenTexts;
    private Sequence usScoreSequence;
    private Sequence oppositeScoreSequence;

    /// <summary>
    /// Pending score gains for each side. They are played one at a time, each about 1.5 seconds:
    /// 0.25 fade in, 1 hold, 0.25 fade out.
    /// </summary>
    private Queue<int> addScoreUsQueue = new Queue<int>();
    private Queue<int> addScoreOppositeQueue = new Queue<int>();

    /// <summary>
    /// 检查我方动效队列
    /// </summary>
    private void CheckUsScoreTween()
    {
        // Runs on start and again from the sequence's OnComplete. Each call takes the next gain;
        // an empty queue ends the chain.
        if (addScoreUsQueue.Count > 0)
        {
            int addScore = addScoreUsQueue.Dequeue();

            // Alpha is reset to 0 before the text is shown, so the fade-in starts from invisible.
            SetAlpha(usScoreChangeTweenTexts, 0);
            usScoreChangeTweenTexts.text = string.Format("+{0}", addScore);
            usScoreChangeTweenTexts.gameObject.SetActive(true);

            // The sequence is built once per run of the queue and restarted for later entries,
            // with OnComplete looping back here.
            if (usScoreSequence == null)
            {
                usScoreSequence = DOTween.Sequence().OnComplete(CheckUsScoreTween);
                usScoreSequence.Append(usScoreChangeTweenTexts.DOFade(1, 0.25f));
                usScoreSequence.AppendInterval(1f);
                usScoreSequence.Append(usScoreChangeTweenTexts.DOFade(0, 0.25f));
            }
            else
            {
                usScoreSequence.Restart();
            }
        }
        else
        {
            // Clearing the reference lets OnScoreChanged start a fresh chain next time.
            usScoreSequence = null;
            usScoreChangeTweenTexts.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Changes only the alpha channel of the graphic's colour, leaving its RGB as it was.
    /// </summary>
    private void SetAlpha(Graphic graphic, float a)
    {
        var tempColor = graphic.color;
        tempColor.a = a;
        graphic.color = tempColor;
    }

    /// <summary>
    /// 检查对方动效队列
    /// </summary>
    private void CheckOppositeScoreTween()
    {
        if (addScoreOppositeQueue.Count > 0)
        {
            //抓取一个数据
            int addScore = addScoreOppositeQueue.Dequeue();

            SetAlpha(oppositeScoreChangeTweenTexts, 0);
            oppositeScoreChangeTweenTexts.text = string.Format("+{0}", addScore);
            oppositeScoreChangeTweenTexts.gameObject.SetActive(true);

            if (oppositeScoreSequence == null)
            {
                oppositeScoreSequence = DOTween.Sequence().OnComplete(CheckOppositeScoreTween);
                oppositeScoreSequence.Append(oppositeScoreChangeTweenTexts.DOFade(1, 0.25f));
                oppositeScoreSequence.AppendInterval(1f);
                oppositeScoreSequence.Append(oppositeScoreChangeTweenTexts.DOFade(0, 0.25f));
            }
            else
            {
                oppositeScoreSequence.Restart();
            }
        }
        else
        {
            oppositeScoreSequence = null;
            oppositeScoreChangeTweenTexts.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 双方商品数量变化
    /// </summary>
    /// <param name="addScore"></param>
    /// <param name="isUs"></param>
    public void OnScoreChanged(int addScore, bool isUs)
    {
        // Queues the gain and starts the chain only when no sequence exists or it is not playing.
        // A running chain picks the gain up when its current entry completes. Example: gains 3 and
        // 5 in quick succession show +3, then +5.
        if (isUs)
        {
            addScoreUsQueue.Enqueue(addScore);
            if (usScoreSequence == null || !usScoreSequence.IsPlaying())
            {
                CheckUsScoreTween();
            }
        }
        else
        {
            addScoreOppositeQueue.Enqueue(addScore);
            if (oppositeScoreSequence == null || !oppositeScoreSequence.IsPlaying())
            {
                CheckOppositeScoreTween();
            }
        }
    }

    public List<CustomUI.CustomText> AddOneCaptureFlagText;

    /// <summary>
    /// Running scale and fade tweens per camp, killed before a new +1 starts so repeated captures
    /// restart the effect.
    /// </summary>
    private Dictionary<int, Tweener> _scaleTweener = new Dictionary<int, Tweener>();
    private Dictionary<int, Tweener> _fadeTweener = new Dictionary<int, Tweener>();

    public void OnCampCaptureFlag(int clientCamp)
    {
        if (_scaleTweener.ContainsKey(clientCamp))
            _scaleTweener[clientCamp].Kill(false);

        if (_fadeTweener.ContainsKey(clientCamp))
            _fadeTweener[clientCamp].Kill(false);


        // Camps are 1-based: camp 1 uses AddOneCaptureFlagText[0], so the list needs at least as
        // many entries as the highest camp number.
        var item = AddOneCaptureFlagText[clientCamp - 1];
        item.gameObject.SetActive(true);
        item.text = "+1";
        item.transform.localScale = Vector3.one * 1.2f;
        item.color = new Color(item.color.r,item.color.g,item.color.b,0);
        _scaleTweener[clientCamp] = item.transform.DOScale(Vector3.one,0.25f);
        // Fades in over 0.25 seconds, holds for 1 second, fades out over 0.25 seconds, then
        // deactivates the text.
        _fadeTweener[clientCamp] = item.DOFade(1,0.25f).OnComplete((() =>
        {
            item.DOFade(0, 0.25f).SetDelay(1).OnComplete((() =>
            {
                item.gameObject.SetActive(false);
            }));
        }));
        
    }

    /// <summary>
    /// In versus modes this opens the infinite-battle or normal score popup; elsewhere it only
    /// clears the EventSystem selection.
    /// </summary>
    public void ClickFightStatus()
    {
        if (BattleContext.IsVersusMode)
        {
            if (GameModeHelper.IsInfiniteBattleMode(gameMode))
            {
                PageMgr.ShowPopPage("PopPage_InfiniteBattleScore");
            }
            else
            {
                PageMgr.ShowPopPage("PopPage_ScorePage");
            }
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    #endregion

    #region 进入动画

    /// <summary>
    /// Inspector button that replays every panel part's entry tween, the same one OnBringIn runs on
    /// the first showing.
    /// </summary>
    [InspectorButton]
    void BringIn()
    {
        for (int i = 0; i < PanelParts.Length; i++)
        {
            PanelParts[i].BringIn();
        }
    }

    [InspectorButton]
    void BringOut()
    {
        for (int i = 0; i < PanelParts.Length; i++)
        {
            PanelParts[i].BringOut();
        }
    }

    public TweenHUDPanelPart[] PanelParts = null;

    /// <summary>
    /// Makes sure the entry tweens run only on the first OnBringIn.
    /// </summary>
    private bool alreadyEnterPage = false;

    #endregion

    void Reset()
    {
        OnValidate();
    }

    /// <summary>
    /// In the editor, refills the destroy icons and panel parts from the children whenever the
    /// component is reset or validated.
    /// </summary>
    void OnValidate()
    {
        TweenPlaneDestroyIcons = GetComponentsInChildren<TweenPlaneDestroyIcon>();
        PanelParts = GetComponentsInChildren<TweenHUDPanelPart>();
    }

    private void RefreshBtnPos()
    {
        var btnPosBinding = transform.GetComponent<Dravinix.BattleUI.CustomKeyPositionBinding>();
        if (btnPosBinding != null)
        {
            btnPosBinding.Setup();
        }
    }

    /// <summary>
    /// Only camps 1, 2 and 3 are stored; any other value is ignored.
    /// </summary>
    public void UpdateInfiniteBattleScore(int clientClamp, int score)
    {
        if (1 == clientClamp)
            this.ClientClamp01Score = score;
        else if (2 == clientClamp)
            this.ClientClamp02Score = score;
        else if (3 == clientClamp)
            this.ClientClamp03Score = score;
    }

    public void UpdateAirBaseDefenderInfo(string nickName,float hp)
    {
        ShowFightStatus = true;
        this.DefenderNickName = nickName;
        // The "P0" format gives a whole percentage. 0.756 shows as 76 with a percent sign placed
        // by the current culture.
        this.AirBaseHP = hp.ToString("P0");
    }

    /// <summary>
    /// The plane characteristic bubble last opened by OnTapPlaneChar, kept so refreshes can update
    /// or close it.
    /// </summary>
    private HudPlaneCharBubble hudPlaneCharBubble;

    /// <summary>
    /// Rebuilds PlaneCharList from the message. Items are reused by index and the leftovers removed
    /// after the loop. An open bubble whose characteristic is no longer matched is closed.
    /// </summary>
    private void RefreshPlaneChars(PlaneCharProperty PlaneCharProperty)
    {
        if (IsInTutorial)
        {
            return;
        }

        Debugger.Log("HUD 界面准备显示 飞行特性信息 " + Dravinix.MiniJSON.Json.Serialize(PlaneCharProperty.ActivatePlaneChars));
        int index = 0;
        var bubbleCharFullTypeId = "";
        bool bubbleCharFullTypeShowing = false;
        // Starts by assuming the open bubble should close; a matching cell below clears the flag.
        if (hudPlaneCharBubble != null && hudPlaneCharBubble.Shown)
        {
            bubbleCharFullTypeId = hudPlaneCharBubble.CharFullTypeId;
            bubbleCharFullTypeShowing = true;
        }

        // Ensures _planeAction is set before sorting, since this message can come before the first
        // Update.
        InitPlaneAction();
        if (_planeAction != null)
        {
            PlaneCharProperty.Sort(_planeAction.PlaneCode, _planeAction.HashCode);
        }

        foreach (var item in PlaneCharProperty.ActivatePlaneChars)
        {
            var cell = UIBindingHelper.GetItem<HudPlaneCharItem>(index, PlaneCharList);
            cell.Icon = UIDataUtils.GetPlaneCharIconInGame(CfgDataCollection.GetPlaneCharacterCfgData().GetTypeIdByFullTypeId(item.CharFullTypeId));
            cell.MeetCnt = item.MeetCnt;
            cell.PlaneCharPropertyItem = item;
            cell.PlaneCharacter = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneCharacterByFullTypeId(cell.PlaneCharPropertyItem.CharFullTypeId);
            // Replaceable characteristics count as affected even when inactive or disabled.
            cell.Affected = (item.Active && !item.Disabled) || cell.PlaneCharacter.PlaneCharDispType == PlaneCharDispType.Replaceble;
            cell.Active = true;
            // Time-free or unaffected items show no mask; others show their remaining-time
            // progress.
            if (item.IgnoreTime || !cell.Affected)
            {
                cell.MaskValue = 0;
            }
            else
            {
                cell.MaskValue = item.GetLeftTimeProgress();
            }

            if (item.CharFullTypeId == bubbleCharFullTypeId)
            {
                // The bubble is kept only if it and the item both belong to the local player, or
                // both belong to someone else.
                if (BattleContext.IsLocaPlayer(hudPlaneCharBubble.PlaneHashCode) && BattleContext.IsLocaPlayer(item.PlaneHashCode))
                {
                    bubbleCharFullTypeShowing = false;
                    hudPlaneCharBubble.Refersh(cell);
                }
                else if (!BattleContext.IsLocaPlayer(hudPlaneCharBubble.PlaneHashCode) && !BattleContext.IsLocaPlayer(item.PlaneHashCode))
                {
                    bubbleCharFullTypeShowing = false;
                    hudPlaneCharBubble.Refersh(cell);
                }
            }

            index++;
        }

        if (bubbleCharFullTypeShowing)
        {
            MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
        }

        // Removes items past the last one filled, so a shorter list leaves no stale icons.
        PageHepler.RemoveMoreoutItem(index, PlaneCharList);
    }

    /// <summary>
    /// Runs every second from InvokeRepeating. It updates masks and bubble texts from each
    /// characteristic's remaining time, and handles expiry.
    /// </summary>
    private void RefershPlaneCharLeftTime()
    {
        // While watching, the list is cleared and the repeating call cancels itself. It starts
        // again only from the next OnBringIn.
        if (InWatching)
        {
            PageHepler.RemoveMoreoutItem(0, PlaneCharList);
            CancelInvoke("RefershPlaneCharLeftTime");
            return;
        }

        var maxIndex = PlaneCharList.Count;
        for (int i = 0; i < maxIndex; ++i)
        {
            var item = PlaneCharList.GetItem(i);
            // For counted characteristics, the open bubble is refreshed when both the id and the
            // plane match.
            if (item.PlaneCharPropertyItem.MeetCnt > 0 && hudPlaneCharBubble != null && hudPlaneCharBubble.Shown && hudPlaneCharBubble.CharFullTypeId == item.PlaneCharPropertyItem.CharFullTypeId
                && hudPlaneCharBubble.PlaneHashCode == item.PlaneCharPropertyItem.PlaneHashCode)
            {
                hudPlaneCharBubble.Refersh(item);
            }

            if (!item.PlaneCharPropertyItem.IgnoreTime)
            {
                // Offline and paused, the timers are not refreshed; online they always are.
                if (!BattleContext.IsOfflineMode || !TimeEx.IsPaused)
                {
                    if (item.PlaneCharPropertyItem.LeftTime <= 0)
                    {
                        // Expired characteristics stay active only for the local player; others
                        // turn inactive. The bubble follows: it refreshes for an active item and
                        // closes otherwise.
                        item.Active = BattleContext.IsLocaPlayer(item.PlaneCharPropertyItem.PlaneHashCode);
                        item.MaskValue = 0;
                        if (hudPlaneCharBubble != null && hudPlaneCharBubble.Shown && hudPlaneCharBubble.CharFullTypeId == item.PlaneCharacter.CharFullTypeId)
                        {
                            if (item.Active)
                            {
                                hudPlaneCharBubble.Refersh(item);
                            }
                            else
                            {
                                MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
                            }
                        }
                    }
                    else
                    {
                        item.Active = true;

                        item.MaskValue = item.PlaneCharPropertyItem.GetLeftTimeProgress();
                        if (hudPlaneCharBubble != null && hudPlaneCharBubble.Shown && hudPlaneCharBubble.CharFullTypeId == item.PlaneCharPropertyItem.CharFullTypeId)
                        {
                            hudPlaneCharBubble.LeftTime = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTime(item.PlaneCharPropertyItem.LeftTime);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the characteristic bubble above the tapped icon and keeps it in hudPlaneCharBubble for
    /// the refresh methods.
    /// </summary>
    private void OnTapPlaneChar(ItemContext item)
    {
        var model = item as HudPlaneCharItem;

        hudPlaneCharBubble =
            MonoSingletonAC<BubbleManager>.Inst.Show("HudPlaneCharBubble", BubbleDirection.TOP,
                    PageParam.Hash("model", model)) as
                HudPlaneCharBubble;
        PlaneCharList.SelectedItem = null;
    }

    #region 战斗内飞机状态更新

    [Header("战斗内控制按钮")]
    public Transform Joysticks;
    public Transform LeftSpeedBtns;
    public Transform RightSpeedBtns;
    public Transform FireBtns;

    /// <summary>
    /// Slides the control groups to fixed local positions over 0.5 seconds: left groups to x = -600
    /// and right groups to x = 600. ControlBtnInScreen slides them all back to the origin.
    /// </summary>
    public void ControlBtnOutScreen()
    {
        TransTween(Joysticks, new Vector3(-600, 0, 0), 0.5f);
        TransTween(LeftSpeedBtns, new Vector3(-600, 0, 0), 0.5f);
        TransTween(RightSpeedBtns, new Vector3(600, 0, 0), 0.5f);
        TransTween(FireBtns, new Vector3(600, 0, 0), 0.5f);
    }
    
    public void ControlBtnInScreen()
    {
        TransTween(Joysticks, new Vector3(0, 0, 0), 0.5f);
        TransTween(LeftSpeedBtns, new Vector3(0, 0, 0), 0.5f);
        TransTween(RightSpeedBtns, new Vector3(0, 0, 0), 0.5f);
        TransTween(FireBtns, new Vector3(0, 0, 0), 0.5f);
    }

    public void FireControlBtnInScreen(System.Action onComplete = null)
    {
        TransTween(FireBtns, new Vector3(0, 0, 0), 0.5f, onComplete);
    }
    
    /// <summary>
    /// Tweens localPosition to an absolute target, not an offset. The callback runs on completion
    /// when one was given.
    /// </summary>
    private void TransTween(Transform trs,Vector3 pos,float time,System.Action onComplete = null)
    {
        DOTween.To(() => 
            {
                    return trs.localPosition;
            },
                x => trs.localPosition = x, 
            pos,time).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }

    /// <summary>
    /// Take-off and landing control reuses the weapon-forbidden flag, so the fire handlers block
    /// and show their tips during it.
    /// </summary>
    private void OnPlaneTakeOffAndLandControl(bool inControl)
    {
        WeaponForbidden = inControl;
    }

    #endregion

    #region 战斗内地面指示箭头

    [Header("炸弹指示图片的父节点")]
    public RectTransform BombViewPos;

    #endregion

    #region 近距离buff等检测

    /// <summary>
    /// Buff checks run only in fight-defend mode and need a current player in BattlefieldMgr.
    /// </summary>
    private void CheckPlaneBuff()
    {
        if (!DispAirBaseDefenderInfo)
        {
            return;
        }

        if (!MonoSingleton<BattlefieldMgr>.Exist() || MonoSingleton<BattlefieldMgr>.Inst.Player == null)
        {
            return;
        }

        CheckWeaponForbidden(MonoSingleton<BattlefieldMgr>.Inst.Player);
        CheckLaserDeBuff(MonoSingleton<BattlefieldMgr>.Inst.Player);
        CheckCloudBombDamageEffect();
    }

    #endregion

    #region 观战

    /// <summary>
    /// Switches to the next watch target, rebuilds the tip and player list, then re-reads the plane
    /// action for the new target.
    /// </summary>
    public void OnTapSwitchWatch()
    {
        MonoSingleton<WatchFightMgr>.Inst.OnSwitchWatchTarget();
        RefreshSwitchWatchTip();
        InitPlaneAction();
    }

    /// <summary>
    /// Asks for confirmation before leaving watch mode. The text depends on whether the user is a
    /// spectator or a player watching after death.
    /// </summary>
    public void OnTapExitWatchMode()
    {
        string msg;
        if (BattleContext.IsSpectator)
        {
            msg = "ExitSpectatorModeMsg";
        }
        else
        {
            msg = "ExitWatchingModeMsg";
        }

        DialogPage.Show("ExitWatchingMode", msg, string.Empty, "Cancel", null, "Ok", () =>
        {
            // Disconnect monitoring is switched off before leaving, so the processor is not
            // monitoring when the disconnect happens.
            var processor = FindObjectOfType<DisconnectProcessor>();
            if (processor)
            {
                processor.NeedMonitorDisconnect = false;
            }

            PhotonHelper.ClearLastPhotonRoom();
            if (PhotonNetwork.IsConnected)
            {
                PhotonNetwork.Disconnect();
            }

            LevelManager.DelayBackToLevel2(0.2f);
        }, true, pageParam: null, leftBtnImage: "H_BTN_Red_S");
    }

    /// <summary>
    /// Value 3 also refreshes the switch tip and player list.
    /// </summary>
    public void SetInWatchMode(int val)
    {
        InWatchMode = val;
        if (val == 3)
        {
            RefreshSwitchWatchTip();
        }
    }

    /// <summary>
    /// Fills PlayerList with the alias and avatar of each watch target, reusing items by index and
    /// removing any left over.
    /// </summary>
    public void RefreshSwitchWatchTip()
    {
        SwitchWatchTip = MonoSingleton<WatchFightMgr>.Inst.GetSwitchLb();

        var watchingTargets = MonoSingleton<WatchFightMgr>.Inst.WatchingTargets;
        int index = 0;
        foreach (var target in watchingTargets)
        {
            var unitManager = target.entity;
            var item = UIBindingHelper.GetItem<HUDPlayerItem>(index++, PlayerList);
            item.Alias = unitManager.Action.UnitAlias;
            item.Avatar = UIDataUtils.GetAvatarSprite(unitManager.Action.UserAvatar);
        }

        PageHepler.RemoveMoreoutItem(index, PlayerList);
    }

    /// <summary>
    /// Spectators always follow the current watch target and get only a base action, with
    /// _planeAction left null. So HP and energy still show, but weapons, speed control and swipes
    /// are skipped.
    /// </summary>
    private void InitPlaneAction()
    {
        if (BattleContext.IsSpectator)
        {
            var target = MonoSingleton<WatchFightMgr>.Inst.CurrentWatchTarget;
            _planeActionBase = target?.entity.Action as PlaneActionBase;
            _planeAction = null;
            return;
        }

        // Unity's bool check treats a destroyed object as missing, so a destroyed plane triggers a
        // new search.
        if (!_planeAction)
            _planeActionBase = _planeAction = FindObjectOfType<PlayerPlaneAction>();
    }
    #endregion
}

/*
 * Shows one region's marker on the war map: a capital sprite, the region name, a team flag made of
 * back and front sprites, a guild arrow and particle effects. Awake resets the shared scale tables
 * and fixes sorting orders. InitRegionUI sets the sprite, name and position, then SetElementLayout
 * places the name and arrow from the capital height. SetTeamAvatar then stacks the flag above the
 * capital and records the flag's rest, upper and lower positions. PlayTerritoryStatus later tweens
 * the new flag between those positions while the previous owner's flag slides out. Effects are
 * loaded lazily and played by name together with regionId.
 */
using Dravinix;
using UnityEngine;
using UnityEngine.Serialization;
using DG.Tweening;
using System;
using System.Collections;

namespace Dravinix
{
public class MapMountPointUI : MonoBehaviour
{
    /// <summary>
    /// Distance in local units above and below the flag's rest position from which an
    /// ownership-change tween starts.
    /// </summary>
    readonly float _aniIntervalDis = 50;
    [Header("额外增加的旗帜倍数")]public const float appendScale = 1;

    // 底下区块
    public SpriteRenderer capital;
    // 阵营图标
    public SpriteRenderer teamB;
    public SpriteRenderer teamF;
    public SpriteRenderer guildArrow;
    // 区块名称
    public TextMesh ctryName;

    [Range(1, 5)]public int regionLev;
    public int regionId;
    public string teamAvatar;

    public Transform TeamBTrans { get { return teamB.transform; } }

    /// <summary>
    /// Both tables are indexed by regionLev - 1, so regionLev must be 1..5, and they are static, so
    /// every marker shares them.
    /// </summary>
    static float[] BaseGap = new float[] { 0.02f, 0.02f, 0.02f, 0.1f, 0.1f };
    static float[] BaseScale = new float[] { 0.30f, 0.30f, 0.30f, 0.35f, 0.35f };
    /// <summary>
    /// With rate 0, gapF is 2, giving scales 0.6 for levels 1–3, 0.7 for levels 4–5, and gaps of
    /// 0.02. With rate 1, they are 0.3, 0.35 and 0.01.
    /// </summary>
    public static void TeamAvatarScaleSet(float rate = 0)
    {
        float gapF          = Mathf.Lerp(2f, 1f, rate);
        for (int i = 0; i < 5; i++)
        {
            BaseScale[i]    = (i < 3 ? 0.3f : 0.35f) * gapF;
            BaseGap[i]      = 0.010f * gapF;
        }
    }

    float _capitalHigh;
    Vector3 _initFlagPos;
    Vector3 _upperFlagPos;
    Vector3 _lowerFlagPos;

    const float FadeIn = 0.5f;
    const float FadeOut = 0.3f;
    const float DelayTm = 0.2f;
    Sequence _sequence;

    // 强攻，强守光效
    public UIParticleLoader fightingLoader;
    public UIParticleLoader atkWinLoader;
    public UIParticleLoader atkLoseLoader;
    public UIParticleLoader defLoseLoader;
    public UIParticleLoader defWinLoader;

#region 外部接口

    void Awake()
    {
        // Called with the default rate, so every Awake puts the shared tables back to the rate-0
        // values for all markers.
        TeamAvatarScaleSet();
        this.transform.localScale = Vector3.one;
        // Layers are the capital at 28, the name at 31, the flag at 32/33 and the arrow at 36; the
        // outgoing flag clone uses 30/31 and effects use 37–39.
        capital.sortingOrder  = 28;
        teamB.sortingOrder    = 32;
        teamF.sortingOrder    = 33;
        guildArrow.sortingOrder = 36;
        ctryName.GetComponent<Renderer>().sortingOrder = 31;
    }

    public void InitRegionUI(int regionId, int lev, MPData data) {
        this.regionId = regionId;
        regionLev = lev;
        capital.sprite = MonoSingleton<MapMgr>.Inst.capitalSprite[regionLev - 1];
        ctryName.text = LocalizeUtils.GetTerritoryRegionName(regionId);
        // Map data coordinates are scaled by the map's width and height factors into this marker's
        // local position.
        transform.localPosition = new Vector2(data.unity2DLocation.x * MonoSingleton<MapMgr>.Inst.WidthScale, data.unity2DLocation.y * MonoSingleton<MapMgr>.Inst.HeightScale);
        SetElementLayout();
    }

    [InspectorButton("设置位置")]
    public void SetElementLayout() {
        _capitalHigh = capital.bounds.size.y;
        // Puts the name 0.1 below the capital's bottom edge and the arrow holder DelayTm (0.2)
        // above its top edge.
        ctryName.transform.localPosition = -new Vector3(0, _capitalHigh / 2 + 0.1f, 0);
        guildArrow.transform.parent.localPosition = new Vector3(0, _capitalHigh / 2 + DelayTm, 0);

        SetTeamAvatar();
    }
    // 根据当前旗帜满足计算出suitScale
    public void SetTeamAvatar()
    {
        // The flag is scaled first so its bounds reflect the level's scale; dividing by the root's
        // Y scale converts that world height to local units.
        TeamBTrans.localScale        = Vector3.one * BaseScale[regionLev - 1];
        float height            = teamB.bounds.size.y / transform.localScale.y;
        Vector3 dir             = Vector3.zero;
        // Centres the flag gap + half capital + half flag above the origin. For example, capital
        // 1.0, flag 0.6 and gap 0.02 give y = 0.82.
        dir[1]                  = BaseGap[regionLev - 1] + (_capitalHigh + height) / 2;
        TeamBTrans.localPosition     = dir;

        // Must rerun after every layout change so the tween endpoints follow the flag's new rest
        // position.
        ResetEffectStartPos();
    }

    public void SetMountPointUiScale(Vector3 scale)
    {
        SetTeamAvatar();
        this.transform.localScale = scale;
    }

    public void InitRegionInfo(string legionAvatar = null, bool fighting = false)
    {
        this.teamAvatar = legionAvatar;
        RegionAvatar(legionAvatar, teamB, teamF);
        PlayFighting(fighting);
    }


    protected bool RegionAvatar(string newValue, SpriteRenderer Team_B, SpriteRenderer Team_F) {

        // An empty value or "0" means no owner, and the flag is hidden.
        bool hasAvatar = !string.IsNullOrEmpty(newValue) && !newValue.Equals("0");

        if (hasAvatar) {
            int fIdx, bIdx;
            // The index returned in fIdx picks the Team_B_ sprite and bIdx picks the Team_F_
            // sprite. Sprites change only when both load; otherwise the previous sprites stay but
            // the flag is still shown.
            VelviVo.UGUITeamAvatarBinding.ParseAvatar(newValue, out bIdx, out fIdx);
            Sprite flim = Loader.SpriteLoader("Team_B_" + fIdx.ToString());
            Sprite bsprite = Loader.SpriteLoader("Team_F_" + bIdx.ToString());
            if (flim != null && bsprite != null) {
                Team_B.sprite = flim;
                Team_F.sprite = bsprite;
            }
        }

        Team_B.gameObject.SetActive(hasAvatar); 

        return hasAvatar;
    }

    void ResetEffectStartPos() {
        _initFlagPos = this.TeamBTrans.localPosition;
        _upperFlagPos = _initFlagPos + Vector3.up * _aniIntervalDis;
        _lowerFlagPos = _initFlagPos - Vector3.up * _aniIntervalDis;
    }

    public void SetGuideArrowVisible(bool visible) {
        guildArrow.enabled = visible;
    }

    public void PlayFighting(bool fighting) {
        // The fighting effect is created once per region, then started or stopped on each call.
        if (!ParticleUnit.Exist("Fighting", regionId)) {
            LoadEffect(0);
        }
        if (fighting) {
            PlayParticleUnit("Fighting", regionId);
        }
        else {
            ParticleUnit.Stop("Fighting", regionId);
        }
    }

    public void PlayTerritoryStatus(int status, string obsoTeam) {
        string lv = LocalizeUtils.GetTerritoryRegionLev(regionLev);
        string region = LocalizeUtils.GetTerritoryRegionName(regionId);
        // The tip key swaps statuses 1 and 2 (1 uses suffix 2, 2 uses suffix 1); other statuses
        // are used as they are.
        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create(LanguageManager.GetValue("EmpireWarResultTip_" + (status == 1 ? 2 : status == 2 ? 1 : status), lv, region));
        // Status 2 only plays the attack-lost effect and keeps the flag. Statuses 1 and 3 flash
        // the region, and 3 then plays the defence-win effect and stops. Status 1 and any other
        // value go on to the flag swap.
        if (status == 2) {
            LoadEffect(2);
            PlayParticleUnit("AttackLose", regionId);
            return;
        }
        else if (status == 3 || status==1) {
            MonoSingleton<TwinkleRegionMgr>.Inst.PlayTwinkle(new int[] { regionId });
        }
        if (status == 3)
        {
            if (!ParticleUnit.Exist("DefenceWin", regionId)) {
                LoadEffect(3);
            }
            PlayParticleUnit("DefenceWin", regionId);
            return;
        }

        GameObject obsTeam = null;
        SpriteRenderer[] obsoleteCmps = null;
        // The previous owner's flag is a clone of the flag object, which needs at least two
        // SpriteRenderers in its hierarchy. The clone is drawn at 30/31, under the new flag,
        // starting from the rest position.
        if (!string.IsNullOrEmpty(obsoTeam)) {
            obsTeam = Instantiate(teamB.gameObject, TeamBTrans.parent);
            obsoleteCmps = obsTeam.GetComponentsInChildren<SpriteRenderer>();
            RegionAvatar(obsoTeam, obsoleteCmps[0], obsoleteCmps[1]);
            obsoleteCmps[0].sortingOrder = 30;
            obsoleteCmps[1].sortingOrder = 31;
            obsTeam.transform.localPosition = _initFlagPos;
        }

        // For status 1 the new flag drops in from above and the old one leaves downward; for other
        // statuses the directions are reversed.
        TeamBTrans.localPosition = status == 1 ? _upperFlagPos : _lowerFlagPos;
        var origPosY = status == 1 ? _lowerFlagPos.y : _upperFlagPos.y;

        // Stops a running sequence so two tweens do not drive the same flag at once.
        if (_sequence != null && _sequence.IsPlaying()) {
            _sequence.Kill();
        }
        _sequence = DOTween.Sequence();
        // The move and the fade-in both last FadeIn (0.5s). When the fade ends, it plays WinTeam
        // for status 1 and LoseTeam otherwise, loading LoadEffect(status) first if needed.
        _sequence.Append(TeamBTrans.DOLocalMoveY(_initFlagPos.y, FadeIn).SetEase(Ease.Linear))
            .Join(DOTween.To(() => { return 0f; }, (a) => { teamF.color = teamB.color = new Color(1, 1, 1, a); }, 1f, FadeIn).SetEase(Ease.OutExpo)
            .OnComplete(() => {
                if (status == 1)
                {
                    if (!ParticleUnit.Exist("WinTeam", regionId))
                    {
                        LoadEffect(status);
                    }
                    PlayParticleUnit("WinTeam", regionId);
                }
                else
                {
                    if (!ParticleUnit.Exist("LoseTeam", regionId)) {
                        LoadEffect(status);
                    }
                    PlayParticleUnit("LoseTeam", regionId);
                    
                }
                Debug.Log("status:" + status);
            }));
        if (obsTeam != null) {
            // The old flag starts moving and fading at DelayTm (0.2s) and runs for FadeOut (0.3s),
            // so it finishes at 0.5s, together with the fade-in.
            _sequence.Insert(DelayTm, obsoleteCmps[0].transform.DOLocalMoveY(origPosY, FadeOut))
                .Insert(DelayTm, DOTween.To(() => { return 1f; }, (a) => { obsoleteCmps[0].color = obsoleteCmps[1].color = new Color(1, 1, 1, a); }, 0f, FadeOut).SetEase(Ease.OutExpo));
            _sequence.OnComplete(() => {
                DestroyImmediate(obsTeam);
            });
        }
    }

    /// <summary>
    /// idx 0 is fighting, 1 attack win, 2 attack lose, 3 defence win and 4 defence lose. Indexes
    /// 1–4 are placed at the flag's rest position, so SetTeamAvatar must have run first. Other
    /// values load nothing.
    /// </summary>
    public void LoadEffect(int idx = 0)
    {
        int sortindex = 0;
        GameObject effect = null;
        switch (idx)
        {
            case 0:
                effect = fightingLoader.LoadPrefab();
                sortindex = 37;
                break;
            case 1:
                effect = atkWinLoader.LoadPrefab();
                sortindex = 38;
                effect.transform.localPosition = _initFlagPos;
                break;
            case 2:
                effect = atkLoseLoader.LoadPrefab();
                sortindex = 38;
                effect.transform.localPosition = _initFlagPos;
                break;
            case 3:
                effect = defWinLoader.LoadPrefab();
                sortindex = 39;
                effect.transform.localPosition = _initFlagPos;
                break;
            case 4:
                effect = defLoseLoader.LoadPrefab();
                sortindex = 39;
                effect.transform.localPosition = _initFlagPos;
                break;
            default:
                break;
        }
        if (effect == null)
        {
            return;
        }
        ParticleUnit pUnit = effect.GetComponent<ParticleUnit>();
        // Tagging with regionId is what lets ParticleUnit.Exist, Play and Stop find this region's
        // copy by name.
        pUnit.subIndex = regionId;
        //初始化
        foreach (ParticleSystem p in pUnit.particles)
        {
            // Effects start stopped and are shown only through a later ParticleUnit.Play.
            p.Stop(true);
            p.GetComponent<Renderer>().sortingOrder = sortindex;
        }
    }

    private void PlayParticleUnit(string particleName, int regionId)
    {
        ParticleUnit.Play(particleName, regionId);
    }


    private IEnumerator PlaySoundDelay(string particleName, float delay)
    {
        yield return Yielders.GetWaitForSeconds(delay);

    }


    #endregion
}
}

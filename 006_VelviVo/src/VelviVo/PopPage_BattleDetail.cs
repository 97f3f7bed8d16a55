/*
 * Result popup for a finished battle. OnRefresh parses the JSON string from the "data" parameter
 * and builds one BattleDetailData per "ps" entry, keeping only PlayerType 0. It splits players
 * into red and blue by camp, finds the viewer's camp, and fills one BattleDetailItem per index
 * with the viewer's side on the left. It then sets the score from the viewer's perspective, a mode
 * subtitle, and the result text and color from "w" or an overriding "win" parameter. The raw JSON,
 * ids and _battleDetails are kept for the share and battle-info tap handlers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

namespace VelviVo
{
public class PopPage_BattleDetail : AbstractPage
{
    /// <summary>
    /// Raw JSON is kept so OnTapShare can parse it again and add the mode id.
    /// </summary>
    private string _data;
    private string _createVersion;
    private int _gameModeId;
    private int _playerId;
    private int _teamId;

    readonly UIBinding.Collection<BattleDetailItem> _privatePVPItems = new UIBinding.Collection<BattleDetailItem>();

    public UIBinding.Collection<BattleDetailItem> PVPItems
    {
        get { return _privatePVPItems; }
    }

    readonly UIBinding.Property<bool> _privateShareVisibleProperty = new UIBinding.Property<bool>();
    public bool ShareVisible { get { return _privateShareVisibleProperty.GetValue(); } set { _privateShareVisibleProperty.SetValue(value, false); } }
    protected readonly UIBinding.BoolProperty _privateVictoryVisibleProperty = new UIBinding.BoolProperty();
    public bool VictoryVisible { get { return _privateVictoryVisibleProperty.GetValue(); } set { _privateVictoryVisibleProperty.SetValue(value, false); } }
    protected readonly UIBinding.Property<string> _privateResultProperty = new UIBinding.Property<string>();
    public string Result { get { return _privateResultProperty.GetValue(); } set { _privateResultProperty.SetValue(value, false); } }
    protected readonly UIBinding.ColorProperty _privateResultColorProperty = new UIBinding.ColorProperty();
    public Color ResultColor { get { return _privateResultColorProperty.GetValue(); } set { _privateResultColorProperty.SetValue(value, false); } }
    protected readonly UIBinding.Property<string> _privateSubTitleProperty = new UIBinding.Property<string>();

    public UIBinding.Property<string> SubTitleProperty
    {
        get { return _privateSubTitleProperty; }
    }

    public string SubTitle { get { return SubTitleProperty.GetValue();} set { SubTitleProperty.SetValue(value, false); } }
    protected readonly UIBinding.Property<string> _privateMenuBtnTxtProperty = new UIBinding.Property<string>();
    public string MenuBtnTxt { get { return _privateMenuBtnTxtProperty.GetValue(); } set { _privateMenuBtnTxtProperty.SetValue(value, false); } }
    protected readonly UIBinding.Property<string> _privateScoreProperty = new UIBinding.Property<string>();
    public string Score { get { return _privateScoreProperty.GetValue(); } set { _privateScoreProperty.SetValue(value, false); } }

    readonly UIBinding.Property<bool> _privateChampionsModeProperty = new UIBinding.Property<bool>();
    public bool ChampionsMode { get { return _privateChampionsModeProperty.GetValue(); } set { _privateChampionsModeProperty.SetValue(value, false); } }
    private readonly UIBinding.BoolProperty _privateDispBattleInfoProperty = new UIBinding.BoolProperty();
    public bool DispBattleInfo { get { return _privateDispBattleInfoProperty.GetValue(); } set { _privateDispBattleInfoProperty.SetValue(value, false); } }
    private readonly UIBinding.IntProperty _privateBattleInfoStateProperty = new UIBinding.IntProperty();
    public int BattleInfoState { get { return _privateBattleInfoStateProperty.GetValue(); } set { _privateBattleInfoStateProperty.SetValue(value, false); } }

    private List<BattleDetailData> _battleDetails = new List<BattleDetailData>();

    public override void OnCreate()
    {
        DispBattleInfo = true;
    }

    public override void OnBringIn()
    {
        // The share button needs both the page parameter and the config flag NewChatFeatureOpen
        // equal to 1.
        ShareVisible = Param.Get("shareVisible", false) && CfgDataCollection.GetMiscCfgData().NewChatFeatureOpen == 1;
        MenuBtnTxt = LanguageManager.GetValue("Return");
        // 1 means the personal-data tab is collapsed; OnTapBattleInfo toggles the state between 1
        // and 2.
        BattleInfoState = 1;
        OnRefresh();
    }

    public override void OnRefresh()
    {
        _data = Param.Get("data", (string)null);
        _gameModeId = Param.Get("gameModeId", 0);
        Dictionary<string, object> battleDetail = Json.Deserialize<Dictionary<string, object>>(_data);
        List<object> rayList = battleDetail.TryGetList("ps");
        // In territory mode with nobody on one side, "ps" is empty and the caller passes "win". In
        // that case a fixed placeholder page is shown. If "ps" is empty and there is no "win", the
        // code falls through with an empty list.
        if(rayList == null || rayList?.Count == 0){
            if(Param.ContainsKey("win")){//领地模式，无人
                TerritoryNoBody();
                return;
            }
            // Ensures the foreach below gets a list; with no entries, both teams stay empty.
            rayList = rayList ?? new List<object>();
        }
        _createVersion = battleDetail.TryGetString("ver");
        int victory = battleDetail.TryGetInt("w");
        bool isFreeBattle = battleDetail.TryGetInt("fb") == 1;
        // The JSON "id" and "tid" take priority, falling back to the current user's player and
        // team ids, so a stored record is shown from the perspective of whoever it names.
        _playerId = battleDetail.Get("id",Singleton<UserProfile>.Inst.PlayerId);
        _teamId = battleDetail.Get("tid",ProfileMgr.TeamProfile.TeamId);
        List<BattleDetailData> redTeams = new List<BattleDetailData>();
        List<BattleDetailData> blueTeams = new List<BattleDetailData>();
        // Stays 0 when no entry matches. Because 0 is not Red, the blue team then goes on the left
        // and the score is shown blue-first.
        int myCamp = 0;
        _battleDetails.Clear();
        foreach (var obj in rayList)
        {
            BattleDetailData data = new BattleDetailData(obj);
            // Entries with a PlayerType other than 0 are skipped entirely: they are not shown and
            // not passed to the battle-info tab.
            if (data.PlayerType == 0)
            {
                // Every camp value other than Red, including 0, is put in the blue list.
                if (data.Camp == (int)Camp.Red)
                {
                    redTeams.Add(data);
                }
                else
                {
                    blueTeams.Add(data);
                }
                _battleDetails.Add(data);
                // In Empire_War the viewer's camp is found by comparing with the current profile's
                // team id, not _teamId; other modes compare player ids. If several entries match,
                // the last one wins.
                if (_gameModeId == (int)GameMode.Empire_War)
                {
                    if (data.TeamId == ProfileMgr.TeamProfile.TeamId)
                    {
                        myCamp = data.Camp;
                    }
                }
                else
                {
                    if (data.PlayerId == _playerId)
                    {
                        myCamp = data.Camp;
                    }
                }
            }
        }

        ChampionsMode = GameModeHelper.IsChampionsLeagueMode((GameMode)_gameModeId);
        // Team hp is stored on the first entry of each team, which is the player shown in row 0.
        if (ChampionsMode && battleDetail.ContainsKey("rhp") && battleDetail.ContainsKey("bhp"))
        {
            float rHp = battleDetail.TryGetFloat("rhp");
            float bHp = battleDetail.TryGetFloat("bhp");
            redTeams[0].Hp = rHp;
            blueTeams[0].Hp = bHp;
        }

        int red = battleDetail.TryGetInt("_s1");
        int blue = battleDetail.TryGetInt("_s2");
        
        // Example: red 3, blue 1 and a blue viewer gives "1:3"; the viewer's score always comes
        // first.
        if (myCamp == (int)Camp.Red)
        {
            Score = string.Format("{0}:{1}", red, blue);
        }
        else
        {
            Score = string.Format("{0}:{1}", blue, red);
        }
        bool isEmpire = _gameModeId == (int)GameMode.Empire_War;
        bool victoryValue = victory == 1;
        // A "win" parameter takes precedence over the "w" field for the victory flag.
        if (Param.ContainsKey("win"))
        {
            victoryValue = Param.TryPopGet("win", 0) == 1;
        }
        VictoryVisible = victoryValue;
        SetDispBattleInfo(true);
        // There is one row per index up to the larger team size. With red 3 and blue 2 there are
        // three rows, and the third has no right player, so NoRight is true there. With no
        // players, two rows are still built.
        int count = Mathf.Max(redTeams.Count, blueTeams.Count);
        List<BattleDetailData> leftDatas = myCamp == (int)Camp.Red ? redTeams : blueTeams;
        List<BattleDetailData> rightDatas = myCamp == (int)Camp.Red ? blueTeams : redTeams;
        if(count == 0){
            count = 2;
        }

        bool allDispThreeItems = false;

        for (int i = 0; i < count; i++)
        {
            BattleDetailItem item = PVPItems.GetOrAddItem(i);
            
            // Only in Empire_War, and only for row 0, does a missing side show a tip instead of an
            // empty slot.
            item.Init((GameMode)_gameModeId, i < leftDatas.Count ? leftDatas[i] : null, i < rightDatas.Count ? rightDatas[i] : null, _playerId, isEmpire && i == 0);
            // The battle-info button is offered if at least one row has players on both sides and
            // no tips; SetDispBattleInfo still applies the version check.
            if (!item.LeftNeedTip && !item.RightNeedTip && !item.NoLeft && !item.NoRight)
            {
                allDispThreeItems = true;
            }
        }
        SetDispBattleInfo(allDispThreeItems);
        // Removes rows left over from a previous refresh that had more players.
        PageHepler.RemoveMoreoutItem(count, PVPItems);
        if (_gameModeId == (int)GameMode.Empire_War)
        {
            SubTitle = LanguageManager.GetValue("EmpireWar");
        }
        else if (GameModeHelper.IsChampionsLeagueMode((GameMode)_gameModeId))
        {
            SubTitle = LanguageManager.GetValue("ChampionsCup");
        }
        else if (_gameModeId > 999)
        {
            // Ids above 999 are activity modes, with 1000 subtracted to get the ActMode. Example:
            // 1000 plus the first 2v2 tier's value selects "BATitle_C_2v2". An unmatched ActMode
            // leaves SubTitle unchanged.
            switch ((ActMode) (_gameModeId - 1000))
            {
                case ActMode.Act_FreeforAll_30v30_TwoVersusTwo:
                    SubTitle = LanguageManager.GetValue("BATitle_C_2v2");
                    break;
                case ActMode.Act_FreeforAll_30v30_TwoVersusTwo_1:
                    SubTitle = LanguageManager.GetValue("BATitle_B_2v2");
                    break;
                case ActMode.Act_FreeforAll_30v30_TwoVersusTwo_2:
                    SubTitle = LanguageManager.GetValue("BATitle_A_2v2");
                    break;
                case ActMode.Act_FreeforAll_30v30_TwoVersusTwo_3:
                    SubTitle = LanguageManager.GetValue("BATitle_S_2v2");
                    break;
            }
        }
        else
        {
            if (isFreeBattle)
            {
                SubTitle = LanguageManager.GetValue("TeamBattleTitle");
            }
            else
            {
                SubTitle = LanguageManager.GetValue("Versus");
            }
        }

        if (victoryValue)
        {
            Result = LanguageManager.GetValue("Result_MapComplete");

        }
        else
        {
            // When not won, "w" equal to 0 gives "Result_Planish" outside Empire_War, and any
            // other "w" gives "Result_MapFailed". The same failed text appears when "w" is 1 but
            // the "win" parameter is 0.
            Result = LanguageManager.GetValue(victory == 0 ? (isEmpire ? "Result_MapFailed" : "Result_Planish") : "Result_MapFailed");
        }

        // Green tint for a victory, orange-red for everything else.
        ResultColor = victoryValue ? new Color32(193, 239, 114, 255) : new Color32(255, 136, 105, 255);
    }

    /// <summary>
    /// Placeholder page for a territory battle where one side had nobody. It shows a single row
    /// with both sides empty and tip flags set, and a score of 0:0. The outcome comes only from the
    /// "win" parameter.
    /// </summary>
    private void TerritoryNoBody() //领地模式中，有一方没人
    {
        Score = "0:0";
        VictoryVisible = false;
        // Passing false always hides the battle-info button, whatever the record version.
        SetDispBattleInfo(false);

        for (int i = 0; i < 1; i++)
        {
            BattleDetailItem item = PVPItems.GetOrAddItem(i);
            item.Init(GameMode.Empire_War, null, null, 0, true);
        }
        PageHepler.RemoveMoreoutItem(1, PVPItems);
        SubTitle = LanguageManager.GetValue("EmpireWar");

        int win = Param.Get("win", 0);
        Result = LanguageManager.GetValue(win == 1 ? "Result_MapComplete" : "Result_MapFailed");
        VictoryVisible = win == 1;
        ResultColor = win == 1 ? new Color32(193, 239, 114, 255) : new Color32(255, 136, 105, 255);
    }

    private void OnTapShare()
    {
        // The stored JSON is parsed again and "md" is added so the shared payload carries the
        // mode. OnTapMenu is passed as the callback so this page can close after sharing.
        Dictionary<string, object> data = Json.Deserialize<Dictionary<string, object>>(_data);
        data["md"] = _gameModeId;
        string txt = Json.Serialize(data);

        PageMgr.ShowPopPage("PopPage_ShareToSocial",
                            PageParam.Hash("type", SocialShareType.BattleDetail,
                                           "cb", (System.Action) OnTapMenu,
                                           "data", txt,
                                           "gameModeId",_gameModeId
                                           ));
    }

    private void OnTapMenu()
    {
        Hide(true);
        // Parameters are cleared so a later bring-in does not reuse this battle's data.
        Param.Clear();
    }

    private void OnTapBattleInfo()
    {
        if (BattleInfoState == 1) //弹出个人数据
        {
            BattleInfoState = 2;
            // The tab receives the same _battleDetails list object that OnRefresh clears and
            // refills, so a later refresh changes what it holds.
            ShowTabPage("BattleDetailDataPage",
                        PageParam.Hash("playerId", _playerId,
                                       "teamId", _teamId,
                                       "battleDetails", _battleDetails, 
                                       "gameMode", (GameMode)_gameModeId)
                        );
        }
        else //收起个人数据
        {
            BattleInfoState = 1;
            // The null-conditional skips hiding when no tab page is currently shown; the state
            // returns to 1 either way.
            CurrentShownTabPage?.Hide(false);
        }
    }

    private void SetDispBattleInfo(bool disp)
    {
        // A record with no version never shows battle info. Otherwise System.Version compares
        // numerically, so "3.1.9" is hidden and "3.10.0" is shown. A string that System.Version
        // cannot parse throws.
        if (string.IsNullOrEmpty(_createVersion))
        {
            disp = false;
        }
        else
        {
            disp = disp && new System.Version(_createVersion) >= new System.Version("3.2.0");
        }

        DispBattleInfo = disp;
    }

}
}

/*
 * Medal summary page that shows the general medal count, the best medal count and the icon for the
 * league rank of that best count. When a "profile" parameter is given, the values come from that
 * player profile. Otherwise they come from the local user's medal profile. OnDismiss clears the
 * parameters, so a later showing without "profile" falls back to the local user. The info button
 * opens a popup with localized text.
 */
using Dravinix;

using UnityEngine;
using VelviVo;
using UIBinding;

public class Person_Medal : AbstractPage
{
    private readonly IntProperty _privateGeneralMedalProperty = new IntProperty();
    public int GeneralMedal
    {
        get
        {
            return _privateGeneralMedalProperty.GetValue();
        }
        set
        {
            _privateGeneralMedalProperty.SetValue(value, false);
        }
    }

    private readonly IntProperty _privateBestMedalProperty = new IntProperty();
    public int BestMedal
    {
        get
        {
            return _privateBestMedalProperty.GetValue();
        }
        set
        {
            _privateBestMedalProperty.SetValue(value, false);
        }
    }

    private readonly Property<string> _privateBestLeagueIconProperty = new Property<string>();
    public string BestLeagueIcon
    {
        get
        {
            return _privateBestLeagueIconProperty.GetValue();
        }
        set
        {
            _privateBestLeagueIconProperty.SetValue(value, false);
        }
    }

    private PlayerProfile playerPro;

    public override void OnCreate()
    {
    }

    public override void OnBringIn()
    {
        if (Param.ContainsKey("profile"))
        {
            playerPro = (PlayerProfile)Param["profile"];
            ShowUserMedal();
        }
        else
        {
            // Viewing one's own medals resets the local GeneralMedalOpen flag.
            if (ProfileMgr.LocalUserProfile.GeneralMedalOpen)
            {
                ProfileMgr.LocalUserProfile.GeneralMedalOpen = false;
            }
            ShowPlayerMedal();
        }
    }

    public override void OnDismiss(bool destroyed)
    {
        // Clears the parameters before the base dismiss. Without this, a stale "profile" would
        // make the next showing display the other player again.
        Param.Clear();
        base.OnDismiss(destroyed);
    }

    private void ShowUserMedal()
    {
        // With a null profile, the bound values keep whatever they showed last.
        if (playerPro != null)
        {
            GeneralMedal = playerPro.GeneralMedal;
            // The best count is the larger of the best-season and history-max values, so 1200 and
            // 1500 give 1500.
            BestMedal = Mathf.Max(playerPro.BestSeasonMedal, playerPro.HistoryMaxMedal);
            // The medal count is mapped to a rank through the rank config, and that rank picks the
            // sprite name.
            BestLeagueIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(BestMedal));
        }
    }

    private void ShowPlayerMedal()
    {
        GeneralMedal = ProfileMgr.MedalProfile.GetGeneralMedal();
        BestMedal = ProfileMgr.MedalProfile.GetMaxMedalInHistory();
        BestLeagueIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(BestMedal));
    }

    public void OnTapInfo()
    {
        string title = LanguageManager.GetValue("GeneralMedal");
        string content = LanguageManager.GetValue("SeasonInfo");
        // Opens the long-info popup with the localized "GeneralMedal" title and "SeasonInfo" text.
        PageMgr.ShowPopPage("PopPage_LongInfo", PageParam.Hash("title", title, "content", content));
    }
}

/*
 * One scoreboard row that pairs a player from the viewer's side (left) with a player from the
 * opposing side (right). Init copies each present side's stats and labels into bound properties
 * inherited from PVPScoreItem. It fills that side's buff icon collections through the two icon
 * helpers, whose returned counts decide the Has* flags. A missing side either marks the row as
 * empty on that side or, when needTip is set, shows a tip there instead.
 */
using System.Collections.Generic;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
public class BattleDetailItem : PVPScoreItem
{
    readonly UIBinding.Property<bool> _privateIsSelfProperty = new UIBinding.Property<bool>();
    public bool IsSelf { get { return _privateIsSelfProperty.GetValue(); } set { _privateIsSelfProperty.SetValue(value, false); } }
    readonly UIBinding.Property<bool> _privateLeftNeedTipProperty = new UIBinding.Property<bool>();
    public bool LeftNeedTip { get { return _privateLeftNeedTipProperty.GetValue(); } set { _privateLeftNeedTipProperty.SetValue(value, false); } }
    readonly UIBinding.Property<bool> _privateRightNeedTipProperty = new UIBinding.Property<bool>();
    public bool RightNeedTip { get { return _privateRightNeedTipProperty.GetValue(); } set { _privateRightNeedTipProperty.SetValue(value, false); } }

    /// <summary>
    /// needTip only matters for a side whose player is null. Example: leftPlayer null with needTip
    /// true gives NoLeft false and LeftNeedTip true. With needTip false it gives NoLeft true and
    /// LeftNeedTip false. A present player always forces that side's NeedTip to false.
    /// </summary>
    public void Init(GameMode gameMode, BattleDetailData leftPlayer, BattleDetailData rightPlayer, int playerId, bool needTip = false)
    {
        _gameMode = gameMode;
        ScoreSprite = "Icon_Star2";
        IsChampionsMode = GameModeHelper.IsChampionsLeagueMode(_gameMode);
        NoLeft = leftPlayer == null && !needTip;
        if (leftPlayer != null)
        {
            LeftName = leftPlayer.NickName;
            PlayerTag_L = "#" + Dravinix.TagUtils.Encode(leftPlayer.PlayerId, 9);
            LeftTeamName = leftPlayer.TeamName;
            LeftLevel = leftPlayer.Level;
            LeftTeamAvatar = leftPlayer.TeamAvatar;
            int prototypeCount = SetPremiumIcons(leftPlayer.Premiums, LeftPrototypes, true);
            HasLeftPrototypes = prototypeCount > 0;
            int mysteryCount = SetEquipIcons(leftPlayer.Equips, LeftMysteries, true);
            HasLeftMysteries = mysteryCount > 0;
            LeftTakeDamage = leftPlayer.TotalDamageReceived;
            LeftDamage = leftPlayer.TotalDamage;
            LeftDeath = leftPlayer.DeadCount;
            LeftScore = leftPlayer.KillCount;
            // Only the left player is compared with playerId; the right side never sets IsSelf.
            IsSelf = leftPlayer.PlayerId == playerId;
            PlayerTagVisible_L = false;
            // "P1" formats Hp as a percentage with one decimal, so 0.756f shows as 75.6 with the
            // percent sign placed by the current culture.
            LeftHp = leftPlayer.Hp.ToString("P1");
            LeftNeedTip = false;
        }
        else
        {
            LeftNeedTip = needTip;
        }
        NoRight = rightPlayer == null && !needTip;
        if (rightPlayer != null)
        {
            RightName = rightPlayer.NickName;
            PlayerTag_R = "#" + Dravinix.TagUtils.Encode(rightPlayer.PlayerId, 9);
            RightLevel = rightPlayer.Level;
            RightTeamName = rightPlayer.TeamName;
            RightTeamAvatar = rightPlayer.TeamAvatar;
            // The false flag tells the icon helpers that these sprites are for the right side.
            int prototypeCount = SetPremiumIcons(rightPlayer.Premiums, RightPrototypes, false);
            HasRightPrototypes = prototypeCount > 0;
            int mysteryCount = SetEquipIcons(rightPlayer.Equips, RightMysteries, false);
            HasRightMysteries = mysteryCount > 0;
            RightTakeDamage = rightPlayer.TotalDamageReceived;
            RightDamage = rightPlayer.TotalDamage;
            RightDeath = rightPlayer.DeadCount;
            RightScore = rightPlayer.KillCount;
            PlayerTagVisible_R = false;
            RightHp = rightPlayer.Hp.ToString("P1");
            RightNeedTip = false;
        }
        else
        {
            RightNeedTip = needTip;
        }
    }

    /// <summary>
    /// A null list clears the collection and returns 0. Otherwise slot i is fetched or created for
    /// each name and gets that equipment's in-battle icon for the given side. cnt is then passed to
    /// RemoveMoreoutItem so slots left over from an earlier, longer fill of this reused row go
    /// away. The returned count drives HasLeftMysteries and HasRightMysteries.
    /// </summary>
    private int SetEquipIcons(IList<string> buffs, UIBinding.Collection<BuffItem> collection, bool left)
    {
       if (buffs == null)
       {
           collection.Clear();
           return 0;
       }
       int cnt = buffs.Count;
       for (int i = 0; i < cnt; ++i)
       {
           UIBinding.UIBindingHelper.GetItem<BuffItem>(i, collection).Sprite = buffs[i].GetEquipmentBuffIconInBattle(left);
       }
       PageHepler.RemoveMoreoutItem(cnt, collection);
       
       return cnt;
    }

    private int SetPremiumIcons(IList<int> buffs, UIBinding.Collection<BuffItem> collection, bool left)
    {
        if (buffs == null)
        {
            collection.Clear();
            return 0;
        }
        int cnt = buffs.Count;
        for (int i = 0; i < cnt; ++i)
        {
            // Each stored int is cast to PremiumType before its icon is looked up; the cast itself
            // accepts values the enum does not name.
            UIBinding.UIBindingHelper.GetItem<BuffItem>(i, collection).Sprite = ((PremiumType)buffs[i]).GetBuffIconInBattle(left);
        }
        PageHepler.RemoveMoreoutItem(cnt, collection);
       
        return cnt;
    }
}
}

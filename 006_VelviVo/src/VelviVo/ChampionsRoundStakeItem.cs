/*
 * Holds the display state for one betting row of a tournament round, which pairs an attacker with
 * a defender, and turns taps into a profile bubble or a gold stake. The owner assigns Group and
 * then calls the Set methods. SetStakeCnt and SetStakeCoin read stake data for the group's battle,
 * and SetWinInfoAndCanStake works out the result, empty and give-up flags and CanStake from the
 * group states. A stake tap opens a gold-amount picker whose callback runs a purchase step and
 * then a confirmation dialog, and the stake is sent only on confirm. Each public property wraps a
 * readonly Property<T> field, so reads and writes go through GetValue and SetValue.
 */
using VelviVo;
using UIBinding;
using UnityEngine.Serialization;
using Dravinix.Realtime;
using UnityEngine;
using Dravinix;
using Image = UnityEngine.UI.Image;

namespace VelviVo
{
    public class ChampionsRoundStakeItem : ItemContext
    {
        private readonly Property<string> _privateAttackerAvatarProperty = new Property<string>();
        public string AttackerAvatar
        {
            get { return _privateAttackerAvatarProperty.GetValue(); }
            set { _privateAttackerAvatarProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateAttackerNameProperty = new Property<string>();
        public string AttackerName
        {
            get { return _privateAttackerNameProperty.GetValue(); }
            set { _privateAttackerNameProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Count returned by GetChampionsLeagueStakeCnt for the attacker in this battle, filled by
        /// SetStakeCnt.
        /// </summary>
        private readonly Property<int> _privateAttackerStakeCntProperty = new Property<int>();
        public int AttackerStakeCnt
        {
            get { return _privateAttackerStakeCntProperty.GetValue(); }
            set { _privateAttackerStakeCntProperty.SetValue(value, false); }
        }

        /// <summary>
        /// 是否可以压注
        /// </summary>
        private readonly Property<bool> _privateCanStakeProperty = new Property<bool>();
        public bool CanStake
        {
            get { return _privateCanStakeProperty.GetValue(); }
            set { _privateCanStakeProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Gold of the stake on the attacker, set by SetStakeCoin; it is zero when the stake backs
        /// the other side or there is no stake.
        /// </summary>
        private readonly Property<int> _privateAttackerStakeCoinProperty = new Property<int>();
        public int AttackerStakeCoin
        {
            get { return _privateAttackerStakeCoinProperty.GetValue(); }
            set { _privateAttackerStakeCoinProperty.SetValue(value, false); }
        }

        /// <summary>
        /// True only after the match has finished with a nonzero winner and a stake exists whose
        /// player is not that winner.
        /// </summary>
        private readonly Property<bool> _privateStakeLosedProperty = new Property<bool>();
        public bool StakeLosed
        {
            get { return _privateStakeLosedProperty.GetValue(); }
            set { _privateStakeLosedProperty.SetValue(value, false); }
        }

        private readonly Property<bool> _privateAttackerWinProperty = new Property<bool>();
        public bool AttackerWin
        {
            get { return _privateAttackerWinProperty.GetValue(); }
            set { _privateAttackerWinProperty.SetValue(value, false); }
        }

        private readonly Property<bool> _privateAttackerLosedProperty = new Property<bool>();
        public bool AttackerLosed
        {
            get { return _privateAttackerLosedProperty.GetValue(); }
            set { _privateAttackerLosedProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateDefenderAvatarProperty = new Property<string>();
        public string DefenderAvatar
        {
            get { return _privateDefenderAvatarProperty.GetValue(); }
            set { _privateDefenderAvatarProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateDefenderNameProperty = new Property<string>();
        public string DefenderName
        {
            get { return _privateDefenderNameProperty.GetValue(); }
            set { _privateDefenderNameProperty.SetValue(value, false); }
        }

        private readonly Property<int> _privateDefenderStakeCntProperty = new Property<int>();
        public int DefenderStakeCnt
        {
            get { return _privateDefenderStakeCntProperty.GetValue(); }
            set { _privateDefenderStakeCntProperty.SetValue(value, false); }
        }

        private readonly Property<int> _privateDefenderStakeCoinProperty = new Property<int>();
        public int DefenderStakeCoin
        {
            get { return _privateDefenderStakeCoinProperty.GetValue(); }
            set { _privateDefenderStakeCoinProperty.SetValue(value, false); }
        }

        private readonly Property<bool> _privateDefenderWinProperty = new Property<bool>();
        public bool DefenderWin
        {
            get { return _privateDefenderWinProperty.GetValue(); }
            set { _privateDefenderWinProperty.SetValue(value, false); }
        }

        private readonly Property<bool> _privateDefenderLosedProperty = new Property<bool>();
        public bool DefenderLosed
        {
            get { return _privateDefenderLosedProperty.GetValue(); }
            set { _privateDefenderLosedProperty.SetValue(value, false); }
        }

        /// <summary>
        /// True when the attacker id is 0 while the group is Waiting or finished.
        /// </summary>
        private readonly Property<bool> _privateAttackerEmptyProperty = new Property<bool>();
        public bool AttackerEmpty
        {
            get { return _privateAttackerEmptyProperty.GetValue(); }
            set { _privateAttackerEmptyProperty.SetValue(value, false); }
        }
        
        
        /// <summary>
        /// Copied from IsAttackerGiveUpAllGroup only once the match is finished, and reset to false
        /// in the other two branches.
        /// </summary>
        private readonly Property<bool> _privateAttackerGiveUpProperty = new Property<bool>();
        public bool AttackerGiveUp
        {
            get { return _privateAttackerGiveUpProperty.GetValue(); }
            set { _privateAttackerGiveUpProperty.SetValue(value, false); }
        }

        private readonly Property<bool> _privateDefenderEmptyProperty = new Property<bool>();
        public bool DefenderEmpty
        {
            get { return _privateDefenderEmptyProperty.GetValue(); }
            set { _privateDefenderEmptyProperty.SetValue(value, false); }
        }
        
        private readonly Property<bool> _privateDefenderGiveUpProperty = new Property<bool>();
        public bool DefenderGiveUp
        {
            get { return _privateDefenderGiveUpProperty.GetValue(); }
            set { _privateDefenderGiveUpProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Match record for this row. The Set methods dereference it without a null check, so it
        /// must be assigned before they run, while the tap handlers return early when it is null.
        /// </summary>
        public CLGroup Group;
        /// <summary>
        /// Payout multiplier from config, used only in the confirmation text; for example, 100 gold
        /// at scale 1.5 shows 150.
        /// </summary>
        float StakeScale => ChampionsLeagueCfgData.RoundStakeScale;
        

        /// <summary>
        /// Stakes on the attacker of Group's battle; the defender handler differs only in the
        /// player id and the name it passes.
        /// </summary>
        public void OnTapStakeAttacker()
        {
            if (Group == null)
            {
                return;
            }

            int championsId = Group.BattleId;
            int uid = Group.Attacker;
            string name = Group.AttackerName;
            Stake(championsId, uid, name);
        }

        public void OnTapStakeDefender()
        {
            if (Group == null)
            {
                return;
            }

            int championsId = Group.BattleId;
            int uid = Group.Defender;
            string name = Group.DefenderName;
            Stake(championsId, uid, name);
        }

        /// <summary>
        /// Opens the rank bubble for the attacker, but skips an empty slot (id 0) and the local
        /// player's own id.
        /// </summary>
        public void OnTapAttacker()
        {
            if (Group == null)
            {
                return;
            }

            if (Group.Attacker == 0)
            {
                return;
            }

            if (Group.Attacker == Singleton<UserProfile>.Inst.PlayerId)
            {
                return;
            }
            // Bubble parameters carry the name and team id looked up from CLGroupMgr, plus the
            // player id and a zero offset.
            MonoSingletonAC<BubbleManager>.Inst.Show("ChampionsRankBubble", BubbleDirection.右上, 
                PageParam.Hash("alias",MonoSingleton<CLGroupMgr>.Inst.GetPlayerName(Group.Attacker),
                "playerId",Group.Attacker,
                "teamId",MonoSingleton<CLGroupMgr>.Inst.GetPlayerTeamId(Group.Attacker),
                
                "posOffset", Vector2.zero
                ));
        }

        public void OnTapDefender()
        {
            if (Group == null)
            {
                return;
            }
            if (Group.Defender == 0)
            {
                return;
            }

            if (Group.Defender == Singleton<UserProfile>.Inst.PlayerId)
            {
                return;
            }
            MonoSingletonAC<BubbleManager>.Inst.Show("ChampionsRankBubble", BubbleDirection.右上, 
                PageParam.Hash("alias",MonoSingleton<CLGroupMgr>.Inst.GetPlayerName(Group.Defender),
                    "playerId",Group.Defender,
                    "teamId",MonoSingleton<CLGroupMgr>.Inst.GetPlayerTeamId(Group.Defender),
                    "posOffset", Vector2.zero
                ));
        }
        /// <summary>
        /// Nothing is staked here: the picker must return goldNum, StartPurchase must complete its
        /// callback for that much gold, and the user must confirm the dialog.
        /// </summary>
        void Stake(int battleId, int stakeId, string name)
        {
            PageParam param = new PageParam();
            // The picker calls this with the chosen gold amount, and battleId, stakeId and name
            // are captured from the tap.
            param["callBack"] = new System.Action<int>((int goldNum) =>
            {
                Singleton<PurchaseWorkflow>.Inst.StartPurchase(new ResCost("gold", goldNum), () =>
                {
                    // The message gets the gold, the backed player's name and the scaled reward;
                    // for example, 200 gold at scale 2 gives 400.
                    var content = LanguageManager.GetValue("VictoryGuessConfirmMsg", goldNum.ToString(), name, (goldNum * StakeScale).ToString());
                    DialogPage.Show(LanguageManager.GetValue("GuessByGold"), content, LanguageManager.GetValue("GuessCorrectRewardTip"),
                         LanguageManager.GetValue("Ok"),
                        () =>
                        {
                            // stakeId is the backed player's id, sent with the gold stake type and
                            // the chosen amount.
                            ProfileMgr.ChampionsLeagueProfile.StakeGroup(battleId, stakeId, ChampionsLeagueStakeType.Gold, goldNum);
                            return;
                    },true);
                });
            });
            param["tips"] = LanguageManager.GetValue("VictoryGuessMaxTip");
           PageMgr.ShowPopPage("PopPage_SelectStakeGlod", param);
        
        }

        /// <summary>
        /// Reads the counts for both players of Group.BattleId from the tournament profile.
        /// </summary>
        public void SetStakeCnt()
        {
            AttackerStakeCnt = ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStakeCnt(Group.BattleId, Group.Attacker);
            DefenderStakeCnt = ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStakeCnt(Group.BattleId, Group.Defender);
        }

        /// <summary>
        /// Shows the single stake's gold under the side it backed and zero on the other side. A
        /// null stake zeroes both sides, and any StakePlayerId other than the attacker's, even one
        /// matching neither player, lands on the defender side.
        /// </summary>
        public void SetStakeCoin(ChampionsLeagueStake championsLeagueStake)
        {
            if (championsLeagueStake == null)
            {
                AttackerStakeCoin = 0;
                DefenderStakeCoin = 0;
                return;
            }

            if (championsLeagueStake.StakePlayerId == Group.Attacker)
            {
                AttackerStakeCoin = championsLeagueStake.StakeGold;
                DefenderStakeCoin = 0;
                return;
            }

            DefenderStakeCoin = championsLeagueStake.StakeGold;
            AttackerStakeCoin = 0;
        }

        /// <summary>
        /// Works out the result flags and whether betting is allowed. There are three states: the
        /// match is finished; this match or either of the two given groups is in battle; or
        /// neither, which is the pre-battle state. firstBattleGroup or secondGroup is null while
        /// its record is not yet available: it counts as not in battle, and opens no stake.
        /// </summary>
        public void SetWinInfoAndCanStake(ChampionsLeagueStake championsLeagueStake, CLGroup firstBattleGroup, CLGroup secondGroup)
        {
            // Having no stake for this match is required for CanStake in the pre-battle branch.
            bool isNotStake = championsLeagueStake == null;
            // With null-conditional access a missing group yields null, which never equals
            // InBattle, so that term is false.
            bool inBattle =firstBattleGroup?.GroupState == ChampionsLeague_GroupState.InBattle
                                                              ||secondGroup?.GroupState == ChampionsLeague_GroupState.InBattle
                                                              ||Group.GroupState == ChampionsLeague_GroupState.InBattle;
            bool isFinishBattle = Group.IsBattleFinished;
            // A zero id is flagged as empty only in Waiting or finished states, so in other states
            // it is not shown as empty.
            AttackerEmpty = (Group.GroupState == ChampionsLeague_GroupState.Waiting || isFinishBattle) && Group.Attacker == 0;
            DefenderEmpty = (Group.GroupState == ChampionsLeague_GroupState.Waiting || isFinishBattle) && Group.Defender == 0;


            // The finished branch is tested first, so it wins even while a neighbouring group is
            // in battle.
            if (isFinishBattle)
            {
                // A Winner of 0 makes both Win flags false, and each Losed flag is true unless
                // that side's id is also 0; for example, Winner 0, Attacker 5 and Defender 0 give
                // AttackerLosed true and DefenderLosed false.
                AttackerWin = Group.Winner > 0 && Group.Winner == Group.Attacker;
                AttackerLosed = Group.Winner != Group.Attacker;
                DefenderLosed = Group.Winner != Group.Defender;
                DefenderWin = Group.Winner > 0 && Group.Winner == Group.Defender;
                CanStake = false;
                // StakeLosed stays false when there is no stake or no winner.
                StakeLosed = Group.Winner > 0 && championsLeagueStake != null && Group.Winner != championsLeagueStake.StakePlayerId;
                
                AttackerGiveUp = Group.IsAttackerGiveUpAllGroup();
                DefenderGiveUp = Group.IsDefenderGiveUpAllGroup();
            }
            else if(inBattle)
            {
                // While any of the three groups is in battle, no result is set and betting is
                // closed; StakeLosed keeps its previous value in this branch.
                CanStake = false;
                AttackerWin = false;
                DefenderWin = false;
                AttackerLosed =  false;
                DefenderLosed = false;
                AttackerGiveUp = false;
                DefenderGiveUp = false;
            }
            else
            {
                // Betting needs both player ids positive, this group in Indeterminacy, the first
                // battle group in Waiting and no prior stake; secondGroup matters only through the
                // in-battle check above.
                CanStake = Group.Attacker > 0
                           && Group.Defender > 0
                           && Group.GroupState == ChampionsLeague_GroupState.Indeterminacy
                           && firstBattleGroup?.GroupState == ChampionsLeague_GroupState.Waiting
                           && isNotStake;
                AttackerWin = false;
                DefenderWin = false;
                StakeLosed = false;
                AttackerLosed = false;
                DefenderLosed = false;
                AttackerGiveUp = false;
                DefenderGiveUp = false;
            }
        }
    }
}

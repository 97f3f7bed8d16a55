/*
 * Unpacks one JSON packet of activity data and hands each named section to its profile in
 * ProfileMgr, in the fixed order below. Each section is fetched by key through DataUtil and passed
 * to that profile's LoadProfile. Bulletin is read as a list and every other section as a
 * dictionary. What a profile does with a missing section is up to that profile;
 * NewFundationProfile, NewPlaneLotteryProfile and NewbieTaskProfile keep their previous state when
 * given null.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class OAProfile : JsonProfile, IProfile
    {
        protected override void Load(string content)
        {
            // If any section's loader throws, the whole load stops there: profiles later in the
            // order keep their previous data, and the exception is dropped without notice.
            try
            {
                // A result that is not a JSON object, such as an array or a scalar, makes the cast
                // yield null, so no section is loaded.
                var packet = Json.Deserialize(content) as Dictionary<string, object>;
                if (packet != null)
                {
                    // Each call is independent of the others; the sequence only matters because a
                    // throw stops the rest of the sequence.
                    ProfileMgr.DailyFestivalFightRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "DailyFFRwd"));
                    ProfileMgr.SumFestivalFightRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "SumFFRwd"));
                    ProfileMgr.BigFightRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "BigFightRwd"));
                    ProfileMgr.RegisterRewardProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "Register"));
                    ProfileMgr.SignInRewardProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "SignIn"));
                    ProfileMgr.FestivalLoginRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "FestivalLogin"));
                    ProfileMgr.DailyPeriodRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "DailyPeriod"));
                    ProfileMgr.FestivalExchangeProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "FesExc"));
                    ProfileMgr.GiftCodeExchangeProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "GiftCode"));
                    ProfileMgr.DailyConsumeRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "DailyConsume"));
                    ProfileMgr.SumConsumeRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "SumConsume"));
                    ProfileMgr.DailyRechargeRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "DailyRecharge"));
                    ProfileMgr.SumRechargeRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "SumRecharge"));
                    // Bulletin is the only section read with TryGetList, so BulletinProfile's
                    // LoadProfile takes a list rather than a dictionary.
                    ProfileMgr.BulletinProfile
                        .LoadProfile(DataUtil.TryGetList(packet, "Bulletin"));
                    ProfileMgr.FundationProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "Fundation"));
                    // On a null section NewFundationProfile keeps its previous flags, so a packet
                    // without this key does not reset its lock state.
                    ProfileMgr.NewFundationProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "NewFundation"));
                    ProfileMgr.DailyShareRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "DailyShare"));
                    ProfileMgr.FestivalShareRwdProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "FestivalShare"));
                    ProfileMgr.ReturnProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "Return"));
                    ProfileMgr.EquipLotteryProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "EquipLottery"));
                    ProfileMgr.ChampionsLeagueTaskProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "ChampionsTask"));
                    ProfileMgr.AnyRechargeProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "AnyRecharge"));
                    ProfileMgr.RechargeSignProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "RechargeSign"));
                    ProfileMgr.TreasureSignProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "TreasureSign"));
                    ProfileMgr.ChallengeMissionProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "ChallengeMission"));
                    ProfileMgr.RecruitsActProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "RecruitsAct"));
                    ProfileMgr.EmojiProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "Emoji"));
                    // Key NewPlane feeds NewPlaneLotteryProfile, which returns early on null and
                    // otherwise rebuilds its exchange map from scratch.
                    ProfileMgr.NewPlaneLotteryProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "NewPlane"));
                    ProfileMgr.EggPlaneProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "EggPlane"));
                    ProfileMgr.SelvabexSignInRewardProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "SelvabexSignIn"));
                    ProfileMgr.ThemedEventProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "ThemedEvent"));
                    ProfileMgr.SpringFestActProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "SpringFestAct"));
                    ProfileMgr.WeeklyBountyProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "WeeklyBounty"));
                    ProfileMgr.SeasonGiftProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "SeasonGift"));
                    // NewbieTaskProfile also returns early on a null section and keeps its current
                    // task.
                    ProfileMgr.NewbieTaskProfile.LoadProfile(DataUtil.TryGetDictionary(packet, "NewbieTask"));
                    ProfileMgr.BattlePassProfile
                        .LoadProfile(DataUtil.TryGetDictionary(packet, "BattlePass"));
                    ProfileMgr.CustomGiftProfile.LoadProfile(DataUtil.TryGetDictionary(packet, "CustomGift"));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

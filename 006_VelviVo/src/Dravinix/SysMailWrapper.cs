/*
 * Wraps a system mail so that its title, body text and analytics report can be read. When the
 * content starts with "@@:", the rest is parsed as a JSON object. That object's "key" chooses a
 * localized template, and its other fields fill the placeholders. Mail without the prefix, or
 * whose parse threw, uses the raw title and content; these are localized only when they start with
 * "MT_" or "MC_". The constructor does the parsing once, and GetMailTitle, GetMailContent and
 * GA_ReceiveMail all read the result.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using GA;
using SkeletonAnimator;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class SysMailWrapper
    {
        /// <summary>
        /// rawMail is kept for the fallback text and the Attachment check. wrappedDic holds the
        /// parsed payload, and isWrapped becomes true only if deserialization returned without
        /// throwing.
        /// </summary>
        private SysMail rawMail;
        private Dictionary<string, object> wrappedDic;
        private bool isWrapped;

        public SysMailWrapper(SysMail rawMail)
        {
            isWrapped = false;

            this.rawMail = rawMail;
            if (rawMail.Content.StartsWith("@@:"))
            {
                try
                {
                    // Strips the three-character prefix, so "@@:{...}" becomes "{...}".
                    string jsonMalformed = rawMail.Content.Substring(3);
                    wrappedDic = Json.Deserialize(jsonMalformed) as Dictionary<string, object>;
                    isWrapped = true;
                }
                catch (Exception e)
                {
                    // On failure the raw content and stack trace are logged, isWrapped stays
                    // false, and the getters fall back to the raw title and content.
                    Debugger.LogError("解析系统邮件错误:" + rawMail.Content + "\n报错:" + e.StackTrace);
                }
            }
        }

        public string GetMailTitle()
        {
            if (isWrapped)
            {
                string key = DataUtil.TryGetString(wrappedDic, "key");
                // A few keys map to templates whose names differ from the key. The default case
                // builds the template name as "MT_" plus the key.
                switch (key)
                {
                    case "SznManTre":
                        return LanguageManager.GetValue("MT_AceTreasure");
                    case "RecExpPln":
                        return LanguageManager.GetValue("MT_RetakePlane");
                    case "LeaderboardSprint":
                        return LanguageManager.GetValue("MT_" + key, DataUtil.TryGetString(wrappedDic, "cat"));
                    case "AnniversaryChallenge":
                        // The "id" value is offset by 7, with 1 as its default, so an id of 1
                        // yields 8. The "act" value is cast to PlaneCategory and passed as the
                        // second argument.
                        return LanguageManager.GetValue("MT_" + key, DataUtil.TryGetInt(wrappedDic, "id", 1)+7, (PlaneCategory)DataUtil.TryGetInt(wrappedDic, "act"));
                    default:
                        return LanguageManager.GetValue("MT_" + key);
                }
            }

            string title = rawMail.Title;
            // A plain title is returned as is unless it starts with "MT_"; in that case it is
            // itself used as a language key.
            if (!title.StartsWith("MT_")) return title;
            return LanguageManager.GetValue(title);
        }

        public string GetMailContent()
        {
            if (isWrapped)
            {
                string key = DataUtil.TryGetString(wrappedDic, "key");
                switch (key)
                {
                    case "SznManTre":
                        // The season value is passed as a string, not parsed to a number.
                        string seasonId = DataUtil.TryGetString(wrappedDic, "s");
                        return LanguageManager.GetValue("MC_AceTreasure", seasonId);
                    case "RecExpPln":
                        string countryCode = DataUtil.TryGetString(wrappedDic, "p");
                        // The "p" value is passed to GetPlaneName, and the resulting name fills
                        // the template.
                        string countryName = LocalizeUtils.GetPlaneName(countryCode);
                        return LanguageManager.GetValue("MC_RetakePlane", countryName);
                    case "AvatarExpired":
                        string originAvaStr = DataUtil.TryGetString(wrappedDic, "data");
                        int originAva;
                        // If parsing fails, originAva stays 0 and the first argument becomes -201.
                        // Data "205" gives 4. The unparsed string still goes to GetAvatarName.
                        int.TryParse(originAvaStr, out originAva);
                        int avaName = originAva - 201;
                        return LanguageManager.GetValue($"MC_{key}", avaName, LocalizeUtils.GetAvatarName(originAvaStr));
                    case "AceAcademy":
                        string highlightText = DataUtil.TryGetString(wrappedDic, "data");
                         return LanguageManager.GetValue($"MC_{key}",LocalizeUtils.FormatStringHighlight(highlightText, "#23397E"));
                    case "ChampionCup":
                        int cupSeasonId = DataUtil.TryGetInt(wrappedDic, "seasonId");
                        int group8to4 = DataUtil.TryGetInt(wrappedDic, "group8to4");
                        int group4to2 = DataUtil.TryGetInt(wrappedDic, "group4to2");
                        int final8to4 = DataUtil.TryGetInt(wrappedDic, "final8to4");
                        int final4to2 = DataUtil.TryGetInt(wrappedDic, "final4to2");
                        int final2to1 = DataUtil.TryGetInt(wrappedDic, "final2to1");
                        // Five stage timestamps are converted to local time and formatted as text
                        // after the cup season id.
                        return LanguageManager.GetValue($"MC_{key}", cupSeasonId,
                            TimeUtil.TimestampToLocalTime(group8to4).ToString("yyyy-MM-dd HH:mm:ss"),
                            TimeUtil.TimestampToLocalTime(group4to2).ToString("yyyy-MM-dd HH:mm:ss"),
                            TimeUtil.TimestampToLocalTime(final8to4).ToString("yyyy-MM-dd HH:mm:ss"),
                            TimeUtil.TimestampToLocalTime(final4to2).ToString("yyyy-MM-dd HH:mm:ss"),
                            TimeUtil.TimestampToLocalTime(final2to1).ToString("yyyy-MM-dd HH:mm:ss"));
                    case "Refund":
                        int refundCount = DataUtil.TryGetInt(wrappedDic, "value", 0);
                        return LanguageManager.GetValue($"MC_{key}", refundCount);
                    case "RookieRivalry":
                        int recruitGradeIdx = DataUtil.TryGetInt(wrappedDic, "idx", 0);
                        int idxInGrade = DataUtil.TryGetInt(wrappedDic, "rank", 0);
                        return LanguageManager.GetValue($"MC_{key}",
                                LocalizeUtils.GetRecruitsMailKeyName(recruitGradeIdx - 1), idxInGrade + 1);
                    case "ChallengeMission":
                        int roundcount = DataUtil.TryGetInt(wrappedDic, "r", 0);
                        int playercount = DataUtil.TryGetInt(wrappedDic, "p", 0);
                        return LanguageManager.GetValue($"MC_{key}",
                            roundcount, playercount);
                    case "LeaderboardSprint":
                        int rank = DataUtil.TryGetInt(wrappedDic, "r", 0);
                        string category = DataUtil.TryGetString(wrappedDic, "cat", "");
                        return LanguageManager.GetValue($"MC_{key}", category, rank);
                    case "AnniversaryChallenge":
                        int challengeRank = DataUtil.TryGetInt(wrappedDic, "rank", 0);
                        int actIdx = DataUtil.TryGetInt(wrappedDic, "act", 0);
                        // This uses the same +7 offset as the title, so title and body show the
                        // same number.
                        int days = DataUtil.TryGetInt(wrappedDic, "id", 1) +7;
                        string actKey;
                        // Only act values 0, 1 and 2 have their own keys. Any other value,
                        // including a missing one that defaults to 0 above, falls to the last key.
                        // The letters in GA_ReceiveMail follow the same order, so both switches
                        // have to change together.
                        switch (actIdx)
                        {
                            case 0:
                                actKey = "ClassCKillsRanking";
                                break;
                            case 1:
                                actKey = "ClassBVictoryRanking";
                                break;
                            case 2:
                                actKey = "ClassADamageRanking";
                                break;
                            default:
                                actKey = "ClassSKillsRanking" ;
                                break;
                        }
                        return LanguageManager.GetValue("MC_" + key, days, LanguageManager.GetValue(actKey), challengeRank);
                    // These three keys share one template form that takes only the rank.
                    case "AirbaseBattleReward":
                    case "EggPlaneRank":
                    case "ContributionReward":
                        int rewardRank = DataUtil.TryGetInt(wrappedDic, "rank", 0);
                        return LanguageManager.GetValue($"MC_{key}", rewardRank);
                    case "EmojiExpired":
                        string emojiId = DataUtil.TryGetString(wrappedDic, "data", "");
                        return LanguageManager.GetValue($"MC_{key}", LocalizeUtils.GetEmojiName(emojiId));
                    case "EggPlaneBlueprintExchange":
                        int ownedNum = DataUtil.TryGetInt(wrappedDic, "amount", 0);
                        int receiveNum = DataUtil.TryGetInt(wrappedDic, "rewardNum", 0);
                        return LanguageManager.GetValue($"MC_{key}", ownedNum, receiveNum);
                    case "ReportReply":
                        string nickName = DataUtil.TryGetString(wrappedDic, "target", "");
                        return LanguageManager.GetValue($"MC_{key}", nickName);
                    case "SeasonGiftThansfer":
                        int medal = DataUtil.TryGetInt(wrappedDic, "medal", 0);
                        int gold = DataUtil.TryGetInt(wrappedDic, "gold", 0);
                        return LanguageManager.GetValue($"MC_{key}", medal, gold);
                }
                // A wrapped mail whose key is not listed returns the raw content unchanged, "@@:"
                // prefix included.
                return rawMail.Content;
            }
            string content=rawMail.Content;
            // Unwrapped content follows the same rule as the title, using the "MC_" prefix.
            if (!content.StartsWith("MC_")) return content;
            return LanguageManager.GetValue(content);
        }

        public void GA_ReceiveMail()
        {
            // The method tests wrappedDic rather than isWrapped, so it returns whenever no parsed
            // payload is present.
            if (wrappedDic == null)
            {
                return;
            }

            string key = DataUtil.TryGetString(wrappedDic, "key");
            switch (key)
            {
                case "RookieRivalry":
                    // Here idx is sent unshifted while rank gets +1; GetMailContent instead shifts
                    // idx down for its name lookup.
                    GameAnalysis.GA_RecruitsAct(DataUtil.TryGetInt(wrappedDic, "idx"), DataUtil.TryGetInt(wrappedDic, "rank")+1, false);
                    break;
                case "ChallengeMission":
                    GameAnalysis.GA_ChallengeRewardMail(DataUtil.TryGetInt(wrappedDic, "r"));
                    break;
                case "LeaderboardSprint":
                    GameAnalysis.GA_RankCompetitionMail(DataUtil.TryGetString(wrappedDic, "cat", ""), DataUtil.TryGetInt(wrappedDic, "r"));
                    break;
                case "AnniversaryChallenge":
                    var challengeRank = DataUtil.TryGetInt(wrappedDic, "rank", 0);
                    var actIdx = DataUtil.TryGetInt(wrappedDic, "act", 0);
                    var days = DataUtil.TryGetInt(wrappedDic, "id", 1) + 7;
                    string id;
                    switch (actIdx)
                    {
                        case 0:
                            id = "C";
                            break;
                        case 1:
                            id = "B";
                            break;
                        case 2:
                            id = "A";
                            break;
                        default:
                            id = "S";
                            break;
                    }
                    // days and the letter come from the same +7 offset and act order used in
                    // GetMailContent.
                    GameAnalysis.GA_AnniversaryMail(days,id, challengeRank);
                    break;
                case "EggPlaneRank":
                    // The three rank events are reported only when the mail carries a non-empty
                    // attachment.
                    if (!string.IsNullOrEmpty(rawMail.Attachment))
                    {
                        GameAnalysis.GA_EggPlane_Battle_Rank(DataUtil.TryGetInt(wrappedDic, "rank"));
                    }
                    break;
                case "AirbaseBattleReward":
                    if (!string.IsNullOrEmpty(rawMail.Attachment))
                    {
                        GameAnalysis.GA_ThemedEvent_ReceiveRank(DataUtil.TryGetInt(wrappedDic, "rank"));
                    }
                    break;
                case "ContributionReward":
                    if (!string.IsNullOrEmpty(rawMail.Attachment))
                    {
                        GameAnalysis.GA_ChristmasTask_ReceiveRank(DataUtil.TryGetInt(wrappedDic, "rank"));
                    }
                    break;
            }
        }
    }
}

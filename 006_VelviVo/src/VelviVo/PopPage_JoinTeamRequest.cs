/*
 * Shows the team's pending join requests as a bound list and lets a permitted member accept or
 * refuse each one. PopPage_JoinTeamRequest rebuilds the list from
 * ProfileMgr.TeamProfile.PendingList when brought in, and again on every "TeamProfileUpdate"
 * message while shown, ordering entries by their pending time with the largest first. Each row is
 * a TeamJoinRequestModel. Its taps either open the player's profile or send a blocking
 * "TeamLogic:HandleRequestJoinTeam" request, and the server's status string picks which dialog, if
 * any, follows.
 */
using UnityEngine;
using VelviVo;
using Dravinix;
using System.Collections.Generic;
using System;

namespace VelviVo
{
    /// <summary>
    /// Row model for one pending request; Refresh assigns id and every bound property before the
    /// row can be tapped.
    /// </summary>
    public class TeamJoinRequestModel : UIBinding.ItemContext
    {
        /// <summary>
        /// Key from PendingList, used both to open the player's profile and as the request id sent
        /// to the server.
        /// </summary>
        public int id;
        readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
        public string UserAlias
        {
            get { return _privateUserAliasProperty.GetValue(); }
            set { _privateUserAliasProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateLeagueIconProperty = new UIBinding.Property<string>();
        public string LeagueIcon
        {
            get { return _privateLeagueIconProperty.GetValue(); }
            set { _privateLeagueIconProperty.SetValue(value, false); }
        }

        readonly UIBinding.IntProperty _privateMedalProperty = new UIBinding.IntProperty();
        public int Medal
        {
            get { return _privateMedalProperty.GetValue(); }
            set { _privateMedalProperty.SetValue(value, false); }
        }

        readonly UIBinding.BoolProperty _privateIsVipProperty = new UIBinding.BoolProperty();
        public bool IsVip
        {
            get { return _privateIsVipProperty.GetValue(); }
            set { _privateIsVipProperty.SetValue(value, false); }
        }

        readonly UIBinding.IntProperty _privateAliasTypeProperty = new UIBinding.IntProperty();
        public int AliasType
        {
            get { return _privateAliasTypeProperty.GetValue(); }
            set { _privateAliasTypeProperty.SetValue(value, false); }
        }

        public void OnTapInfo()
        {
            MonoSingletonAC<PlayerProfilePool>.Inst.ShowPlayerInfo(id, "PopPage_ChatInfo");
        }


        /// <summary>
        /// Accept tap. A row with CanProcess false only shows a red localized tip and sends
        /// nothing.
        /// </summary>
        public void OnTapAllow()
        {
            if (CanProcess)
            {
                HandleRequestJoinTeam(true, id);
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NoHandleRequestPermission"), Color.red);
            }
        }

        /// <summary>
        /// Refuse tap, behind the same permission gate as OnTapAllow, sending agree = false.
        /// </summary>
        public void OnTapRefuse()
        {
            if (CanProcess)
            {
                HandleRequestJoinTeam(false, id);
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NoHandleRequestPermission"), Color.red);
            }
        }

        /// <summary>
        /// Sends the decision as 1 (agree) or 0 (refuse) together with the request id. The call is
        /// skipped with an error log unless the local user is in a team and TeamProfile.CanInvite
        /// allows them, a check separate from the CanProcess flag the tap handlers read.
        /// </summary>
        public void HandleRequestJoinTeam(bool agree, int requestJoinId)
        {
            if (Singleton<UserProfile>.Inst.InTeam && ProfileMgr.TeamProfile.CanInvite(Singleton<UserProfile>.Inst.id))
            {
                Client.BlockedRequest("TeamLogic:HandleRequestJoinTeam", agree ? 1 : 0, requestJoinId).OnRequestSuccess(task =>
                {
                    // A missing "#HandleRequestJoinTeam" key becomes an empty string, which
                    // matches no case, so no dialog appears.
                    string requestJoinStatus = task.ContainsKey("#HandleRequestJoinTeam") ? task["#HandleRequestJoinTeam"].ToString() : string.Empty;
                    switch (requestJoinStatus)
                    {
                        // Each failure status maps to a localization key shown in an info dialog
                        // with one OK button; unlisted statuses fall through with no feedback.
                        case "AgreeJoinTeamFailedForProcessed":
                            var repeatBuilder = string.Empty;
                            repeatBuilder = "RequestProcessed";
                            DialogPage.Show("Info", repeatBuilder, string.Empty, "OK");
                            break;

                        case "AgreeJoinTeamFailedForTeamCount":
                            string countBuilder = string.Empty;
                            countBuilder = "JoinTeamFailed_3";
                            DialogPage.Show("Info", countBuilder, string.Empty, "OK");
                            break;
                        case "AgreeJoinTeamSuccess":
                            // Only success refreshes achievements; the list itself is rebuilt by
                            // Refresh when a TeamProfileUpdate message arrives.
                            ProfileMgr.AchievementProfile.RefreshAchievement();
                            break;
                        case "AgreeJoinTeamFailedForJoinOtherTeam":
                            var joinOther = string.Empty;
                            joinOther = "JoinTeamFailed_7";
                            DialogPage.Show("Info", joinOther, string.Empty, "OK");
                            break;
                    }
                });
            }
            else
            {
                Debug.LogError("no permission");
            }


        }

        /// <summary>
        /// Set by Refresh from TeamProfile.CanEditTeam for the local user, so every row gets the
        /// same value.
        /// </summary>
        readonly UIBinding.BoolProperty _privateCanProcessProperty = new UIBinding.BoolProperty();
        public bool CanProcess
        {
            get { return _privateCanProcessProperty.GetValue(); }
            set { _privateCanProcessProperty.SetValue(value, false); }
        }
    }


    public class PopPage_JoinTeamRequest : AbstractPage
    {
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateMemberStrProperty = new UIBinding.Property<string>();
        public string MemberStr
        {
            get { return _privateMemberStrProperty.GetValue(); }
            set { _privateMemberStrProperty.SetValue(value, false); }
        }

        readonly UIBinding.Collection<TeamJoinRequestModel> _privateRequestList = new UIBinding.Collection<TeamJoinRequestModel>();
        public UIBinding.Collection<TeamJoinRequestModel> RequestList
        {
            get { return _privateRequestList; }
        }
        readonly UIBinding.BoolProperty _privateHasRequestProperty = new UIBinding.BoolProperty();
        public bool HasRequest
        {
            get { return _privateHasRequestProperty.GetValue(); }
            set { _privateHasRequestProperty.SetValue(value, false); }
        }
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TeamRequestTitle"));
        }

        /// <summary>
        /// Refresh runs once right away, then the listener keeps the page in step with later team
        /// updates.
        /// </summary>
        public override void OnBringIn()
        {
            Refresh();
            Messenger.AddListener("TeamProfileUpdate", Refresh);
        }

        /// <summary>
        /// Removes the listener added in OnBringIn, so a dismissed page stops refreshing and a
        /// later bring-in does not register Refresh twice.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("TeamProfileUpdate", Refresh);
        }

        /// <summary>
        /// Reuses rows by index through GetItem and then trims leftovers, so the bound list matches
        /// the current pending count. Example: 5 old rows and 3 pending entries leave index at 3,
        /// and RemoveMoreoutItem drops rows 3 and 4.
        /// </summary>
        void Refresh()
        {
            // Member count over TeamCount, e.g. 12 and 30 give "12/30".
            MemberStr = ProfileMgr.TeamProfile.TeamMemberCount + "/" + ProfileMgr.TeamProfile.TeamCount.ToString();
            var dict = ProfileMgr.TeamProfile.PendingList;
            var list = DictionarySort(dict);
            // Cleared first and set inside the loop, so it stays false only when PendingList is
            // empty.
            HasRequest = false;
            int index = 0;
            for (; index < list.Count; index++)
            {
                var id = list[index];
                var data = dict[id];
                var item = UIBinding.UIBindingHelper.GetItem<TeamJoinRequestModel>(index, RequestList);
                item.id = id;
                item.UserAlias = data.name;
                item.Medal = data.medal;
                // VIP while vipTime is still later than the server timestamp.
                item.IsVip = data.vipTime > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                item.LeagueIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(data.medal));
                item.CanProcess = ProfileMgr.TeamProfile.CanEditTeam(Singleton<UserProfile>.Inst.id);
                HasRequest = true;
                item.AliasType = PageHepler.GetAliasType(item.IsVip, data.hasSMPrivilege);
            }
            PageHepler.RemoveMoreoutItem(index, RequestList);
        }

        /// <summary>
        /// Returns PendingList keys ordered by PendingData.time, largest first; e.g. times {7:100,
        /// 8:300, 9:200} give [8, 9, 7]. An empty dictionary gives an empty list.
        /// </summary>
        static List<int> DictionarySort(Dictionary<int, Dravinix.PendingData> dic)
        {
            var list = new List<int>();
            if (dic.Count > 0)
            {
                List<KeyValuePair<int, Dravinix.PendingData>> list1 = new List<KeyValuePair<int, Dravinix.PendingData>>(dic);
                // Comparing s2 to s1 reverses the default ascending order.
                list1.Sort((s1, s2) => { return s2.Value.time.CompareTo(s1.Value.time); });
                foreach (KeyValuePair<int, Dravinix.PendingData> kvp in list1)
                {
                    list.Add(kvp.Key);
                }
                return list;
            }
            return list;
        }
    }
}

/*
 * Collects static entry points that UI code calls to open pages, bubbles and dialogs and to send
 * players to features. The reward workflows share one path: each gets a chest id from a profile or
 * config table and passes it to Workflow_OpenChestReward. It also passes a callback that makes the
 * matching profile receive call, and that method either shows the chest-opening popup or runs the
 * callback at once. Jump methods turn numeric task, return-task or redirect ids into page names
 * plus PageParam index values, and many clear the page path record after switching to MainPage.
 * Resource-cap helpers compare current amounts with storage limits before running a caller's
 * action, and extension methods keep UIBinding collections of EconomyModel in step with a list of
 * resource ids.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;


namespace VelviVo {
    /// <summary>
    /// Holds no instance state. The only shared data are the two static page-name lists, which the
    /// code below reads but never changes.
    /// </summary>
    public static class PageHepler {

        /// <summary>
        /// Popups that make up the chest flow. IsInOpenChestPageProcess reports true while any of
        /// them is active, which covers the opening popup and the two result popups shown by
        /// Workflow_OpenOARwd and Workflow_ShowRewardBalance.
        /// </summary>
        static string[] chestRelativePages = new string[] { "PopPage_ChestOpen", "PopPage_ChestInclude", "PopPage_ChestBalance" };

        /// <summary>
        /// Reads the chest in the given slot only to get its chest id. The open request with the
        /// useKey flag is sent from the callback, so it runs through the chest popup's onShow
        /// entry, or at once when the chest id is not positive.
        /// </summary>
        public static void Workflow_OpenBattleChest(string slotId, bool useKey = false) {
            Workflow_OpenChestReward(ProfileMgr.BattleChestProfile.GetBattleChest(slotId).chestId, () => {
                ProfileMgr.BattleChestProfile.OpenChest(slotId, useKey);
            });
        }

        /// <summary>
        /// Same pattern for the score chest. The optional action travels as the popup's close
        /// handle, so this helper never calls it when the chest id is zero or negative.
        /// </summary>
        public static void Workflow_ReceiveScoreChest(Action action = null) {
            Workflow_OpenChestReward(ProfileMgr.ScoreChestProfile.Chest.Id, () => {
                ProfileMgr.ScoreChestProfile.ReceiveScoreChest();
            }, action);
        }

        /// <summary>
        /// The chest id comes from the PvP bonus package config rather than a profile, while the
        /// receive call goes to the PvP bonus profile.
        /// </summary>
        public static void Workflow_ReceivePvPChest(Action action = null) {
            Workflow_OpenChestReward(CfgDataCollection.GetPvpBonusPkgCfgData().BoxId, () => {
                ProfileMgr.PvpBonusPkgProfile.RecieveBonus();
            }, action);
        }

        /// <summary>
        /// Does nothing unless some free chest can be received. Even then it acts only when the
        /// current target's reward kind is "chest"; for any other kind, neither the receive call
        /// nor lastHandle runs.
        /// </summary>
        public static void Workflow_ReceiveDailyGift(Action lastHandle = null) {
            if (ProfileMgr.FreeChestProfile.AnyChestCanReceive()) {
                int giftId = ProfileMgr.FreeChestProfile.CurTargetChestId;
                FreeChest freeChestEntity = ProfileMgr.FreeChestProfile.GetFreeChest(giftId);
                if (freeChestEntity.rewardItem.k1 == "chest") {
                    // k2 holds the chest id as text, and int.Parse throws a FormatException if it
                    // is not a plain integer. giftId is captured here, so the receive call targets
                    // the chest chosen now even if CurTargetChestId changes before the callback
                    // runs.
                    Workflow_OpenChestReward(int.Parse(freeChestEntity.rewardItem.k2), () => {
                        ProfileMgr.FreeChestProfile.ReceiveFreeChest(giftId);
                    }, lastHandle);
                }
            }
        }

        public static void Workflow_ReceiveSignInRwd(int dayIdx) {
            int rewardScheme = ProfileMgr.SignInRewardProfile.RewardScheme;
            var rewardSchemeArr = CfgDataCollection.GetSignInRewardCfgData().GetWeeklyRewardScheme(rewardScheme);
            // dayIdx is 1-based and must fall within the weekly scheme for the profile's current
            // reward scheme; an out-of-range day returns without a popup or request. Example: a
            // scheme with 7 entries accepts days 1 to 7.
            if (dayIdx < 1 || dayIdx > rewardSchemeArr.Count) {
                return;
            }
            // Converts to a 0-based index for the scheme list only, so dayIdx 7 reads entry 6. The
            // receive call below still gets the original 1-based day.
            int curIdx = dayIdx - 1;
            // The scheme entry is a reward string, and ExtractChestId pulls the chest id out of it
            // before the chest flow starts.
            Workflow_OpenChestReward(CfgDataUtils.ExtractChestId(rewardSchemeArr[curIdx]), () => {
                ProfileMgr.SignInRewardProfile.ReceiveSignInRwd(dayIdx);
            });
        }

        public static void Workflow_ReceiveRegisterReward(int dayIdx) {
            string rewardStr = CfgDataCollection.GetRegisterRewardCfgData().GetRewardStr(dayIdx);
            // An empty or missing reward string for the day stops the workflow before any popup or
            // request.
            if (string.IsNullOrEmpty(rewardStr)) {
                return;
            }

            Workflow_OpenChestReward(CfgDataUtils.ExtractChestId(rewardStr), () => {
                ProfileMgr.RegisterRewardProfile.ReceiveRegisterReward(dayIdx);
            });
        }

        public static void Workflow_ReceiveCommonActivityFightReward(ICommonActivityFightRwdCfgData iCfgData, CommonRewardTaskProfile iProfile, int taskIdx) {
            iProfile.ReceiveActivePeriodReward(taskIdx);
        }

        public static void Workflow_CheckBulletinReward(int bulletinId) {
            BulletinCfgItem bulletinItem = CfgDataCollection.GetBulletinCfgData().GetBulletinCfgItem(bulletinId);
            // An unknown bulletin id gives null and nothing happens. Otherwise, marking the
            // bulletin as checked is tied to the chest flow for the bulletin's reward string.
            if (bulletinItem != null) {
                Workflow_OpenChestReward(CfgDataUtils.ExtractChestId(bulletinItem.reward), () => {
                    ProfileMgr.BulletinProfile.CheckBulletin(bulletinId);
                });
            }
        }

        /// <summary>
        /// Central step for every chest workflow here. A positive chestId opens the chest popup,
        /// passing openAction under onShow and closeAction under handle for that page to call. A
        /// zero or negative id means there is no chest to show, so openAction runs at once and
        /// closeAction is dropped.
        /// </summary>
        public static void Workflow_OpenChestReward(int chestId, Action openAction, Action closeAction = null) {
            if (chestId > 0) {
                PageMgr.ShowTipPage("PopPage_ChestOpen", new PageParam() { { "chestId", chestId }, { "onShow", openAction }, { "handle", closeAction } });
            } else {
                openAction?.Invoke();
            }
        }

        /// <summary>
        /// Shows the result popup for the reward content buffered in RewardResponseHandler, but
        /// only while one of the listed activity popups is shown. If none is shown, the method
        /// builds its parameters and returns without showing anything.
        /// </summary>
        public static void Workflow_OpenOARwd() {
            PageParam extParam = new PageParam();
            List<RewardContentItem> rewardContent = RewardResponseHandler.GetTempChestContent();
            extParam["rewardContent"] = rewardContent;

            bool hasOneAcitivityOpen = false;
            var activityPages = new List<string> { "PopPage_OA", "PopPage_SignIn", "PopPage_NewerSign", "PopPage_ReturnActivity", "PopPage_ReturnRecharge" };
            // Stops at the first listed page that exists and is shown; a page that exists but is
            // hidden does not count.
            foreach (string page in activityPages) {
                AbstractPage abstractPage = PageMgr.GetExistedPage(page);
                if (abstractPage != null && abstractPage.Shown) {
                    hasOneAcitivityOpen = true;
                    break;
                }
            }

            List<string> returnPackList = new List<string>();
            // Collects the k2 codes of items tagged ExFJ. An FJ item whose code is in this list
            // does not start the separate new-plane step below.
            for(int i = 0; i < rewardContent.Count; i++) {
                var item = rewardContent[i];
                if(item.extraTag == "ExFJ") {
                    returnPackList.Add(item.k2);
                }
            }
            if (hasOneAcitivityOpen) {
                bool hasPlane = false;
                // Only the first LT or FJ item decides the outcome, because the loop breaks on it.
                // If that item is FJ and its code is not in the tagged list, all pop pages are
                // hidden and a handle is added that calls ShowNewPlane for that code.
                for (int i = 0; i < rewardContent.Count; i++) {
                    RewardContentItem item = rewardContent[i];
                    if (item.k1 == "LT" || item.k1 == "FJ") {
                        hasPlane = true;
                        if (item.k1 == "FJ" && !returnPackList.Contains(item.k2)) {
                            //解锁飞机奖励需要单独跳转
                            PageMgr.HideAllPopPage(false);
                            // Uses the same handle key that Workflow_ShowRewardBalance fills with
                            // its close action. item is declared inside the loop, so the lambda
                            // keeps the plane code of the item found.
                            extParam.Add("handle", new Action(() => {
                                ShowNewPlane(item.k2, "");
                            }));
                        }
                        break;
                    }
                }
                // Content with no LT or FJ item goes to the balance popup. Content with one goes
                // to the include popup, together with the optional handle.
                if (!hasPlane) {
                    PageMgr.ShowTipPage("PopPage_ChestBalance", extParam);
                }
                else {
                    PageMgr.ShowTipPage("PopPage_ChestInclude", extParam);
                }
            }
        }

        /// <summary>
        /// Does nothing unless the Han singleton exists. The tip names the egg plane when one is
        /// given and the base plane otherwise; for example, a planeCode with an empty eggPlaneCode
        /// names planeCode.
        /// </summary>
        public static void ShowNewPlane(string planeCode, string eggPlaneCode = "") {
            if (MonoSingleton<Han>.Exist()) {
                MonoSingleton<Han>.Inst.FocusPlane(planeCode, eggPlaneCode);
                ParticleUnit.Play("NewPlane", null);
                string planeName = LocalizeUtils.GetPlaneName(string.IsNullOrEmpty(eggPlaneCode) ? planeCode : eggPlaneCode, "");
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("GetNewPlaneTip", planeName));
            }
        }

        /// <summary>
        /// Builds the balance popup's parameters from the content and the close action, then merges
        /// in any extra parameters. A null extParam skips the merge.
        /// </summary>
        public static void Workflow_ShowRewardBalance(List<RewardContentItem> content, Action closeAction = null, PageParam extParam = null) {
            PageParam param = new PageParam();
            param["rewardContent"] = content;
            param["handle"] = closeAction;

            // The merge comes after rewardContent and handle are set. Whether extParam keys with
            // the same names replace those two depends on MergeStringKeys.
            if (extParam != null) {
                param.MergeStringKeys(extParam);
            }
            PageMgr.ShowTipPage("PopPage_ChestBalance", param);
        }

        public static bool IsInOpenChestPageProcess() {
            // Checks the chest popups in list order and returns true at the first one that is
            // active.
            foreach (string pageName in chestRelativePages) {
                if (PageMgr.IsPageActive(pageName)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a pilot academy task type to a destination, and types not listed do nothing.
        /// Game-mode and PvP types go through MainPage and then clear the page path record. Lab
        /// types open PopPage_Alteration on tab 1, 2 or 3. Types 106 and 107 open the store on
        /// index 1, and 106 also passes To 1.
        /// </summary>
        public static void PilotAcademyJumpTo(int taskType) {
            MainPage mainPage;
            switch (taskType) {
                case 102:
                case 103:
                case 105:
                case 201:
                case 202:
                case 206:
                case 207:
                case 306:
                    mainPage = PageMgr.ShowBasePage("MainPage") as MainPage;
                    if (mainPage != null) {
                        mainPage.ShowGameModePage();
                    }
                    PageMgr.ClearCurrentPagePathPointRecord();
                    break;
                case 104:
                case 301:
                    // For 104 and 301, the map canvas of the Level2 singleton is hidden before the
                    // lab page opens. Inst is used without an Exist check, so this case needs that
                    // singleton to be present.
                    MonoSingleton<Level2>.Inst.MapCanvas.gameObject.SetActive(false);
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 1));
                    break;
                case 106:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 1, "To", 1));
                    break;
                case 107:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 1));
                    break;
                case 203:
                case 204:
                case 205:
                case 302:
                    mainPage = PageMgr.ShowBasePage("MainPage") as MainPage;
                    if (mainPage != null) {
                        mainPage.ShowChoosePvpPage();
                    }
                    PageMgr.ClearCurrentPagePathPointRecord();
                    break;
                case 303:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 2));
                    break;
                case 304:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 3));
                    break;
                case 305:
                    // Opens the social tab. Only for players in a team, it also asks an existing
                    // Social_Team page to start a donate request, and skips that step when the
                    // page is not found.
                    mainPage = PageMgr.ShowBasePage("MainPage") as MainPage;
                    if (mainPage != null) {
                        mainPage.OnTapSocial();
                        if (UserProfile.Inst.InTeam) {
                            Social_Team social_Team = PageMgr.GetExistedPage("Social_Team") as Social_Team;
                            if (social_Team != null) {
                                social_Team.OnTapDonateRequest();
                            }
                        }
                    }
                    PageMgr.ClearCurrentPagePathPointRecord();
                    break;
                case 307:
                    mainPage = PageMgr.ShowBasePage("MainPage") as MainPage;
                    if (mainPage != null) {
                        // 307 shows MainPage and triggers its chest click, then clears the path
                        // record like the other MainPage routes.
                        mainPage.ClickChest();
                    }
                    PageMgr.ClearCurrentPagePathPointRecord();
                    break;
            }
        }

        /// <summary>
        /// Unlike PilotAcademyJumpTo, this looks up an existing MainPage instead of showing one.
        /// When none exists, the PvP and game-mode cases only clear the page path record. Type 5
        /// closes the return activity popup, and other types do nothing.
        /// </summary>
        public static void ReturnTaskJumpTo(int type) {
            MainPage mainPage = PageMgr.GetExistedPage("MainPage") as MainPage;
            switch (type) {
                case 1:
                case 3:
                case 4:
                case 6:
                case 7:
                case 8:
                case 10:
                    if (mainPage != null) {
                        mainPage.ShowChoosePvpPage();
                    }
                    PageMgr.ClearCurrentPagePathPointRecord();
                    break;
                case 2:
                case 9:
                case 11:
                case 12:
                    if (mainPage != null) {
                        mainPage.ShowGameModePage();
                    }
                    PageMgr.ClearCurrentPagePathPointRecord();
                    break;
                case 5:
                    PageMgr.Hide("PopPage_ReturnActivity", true);
                    PageMgr.ClearCurrentPagePathPointRecord();
                    break;
            }
        }
        /// <summary>
        /// Byte-backed store destinations read by ToStore, which turns each into an Index and To
        /// pair for PopPage_Store. None opens the store with no parameters.
        /// </summary>
        public enum StoreType : byte {
            None,
            Diamond,
            Gold,
            PushPlane,
            SeasonManual,
            V28NewbieGift,
            NewbieEquipGift,
            EquipGift,
            SupplyBox,
            AnniversaryManual,
            TriggerReseachGift
        }
        /// <summary>
        /// When the shop feature is not open, every type falls back to the plain store page.
        /// Otherwise Diamond and Gold use Index 1 with To 1 and 2. Every later member uses Index 2:
        /// PushPlane with To 2, SeasonManual with To 1, and the rest with To 3 up to 8 in
        /// declaration order.
        /// </summary>
        public static void ToStore(StoreType storeType = StoreType.Diamond) {
            if (!GameFuncMgr.IsShopOpened()) {
                PageMgr.ShowBasePage("PopPage_Store", null);
                return;
            }
            switch (storeType) {
                case StoreType.None:
                    PageMgr.ShowBasePage("PopPage_Store", null);
                    break;
                case StoreType.Diamond:
                    // If the discount page is already active, it is scrolled to section 1 in place
                    // instead of the store being reopened. Gold does the same with section 2.
                    if (PageMgr.IsPageActive("Store_Discount")) {
                        (PageMgr.GetExistedPage("Store_Discount") as Store_Discount).ScrollInternal(1);
                    } else {
                        PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 1, "To", 1));
                    }
                    break;
                case StoreType.Gold:
                    if (PageMgr.IsPageActive("Store_Discount")) {
                        (PageMgr.GetExistedPage("Store_Discount") as Store_Discount).ScrollInternal(2);
                    } else {
                        PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 1, "To", 2));
                    }
                    break;
                case StoreType.PushPlane:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 2, "To", 2));
                    break;
                case StoreType.SeasonManual:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 2, "To", 1));
                    break;
                case StoreType.V28NewbieGift:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 2, "To", 3));
                    break;
                case StoreType.NewbieEquipGift:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 2, "To", 4));
                    break;
                case StoreType.EquipGift:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 2, "To", 5));
                    break;
                case StoreType.SupplyBox:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 2, "To", 6));
                    break;
                case StoreType.AnniversaryManual:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 2, "To", 7));
                    break;
                case StoreType.TriggerReseachGift:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 2, "To", 8));
                    break;
            }
        }

        public static void ToActivity(ActivityType type) {
            // Always uses activity index 1. ToActivityAsync is the variant that takes the index
            // and a sub index.
            PageMgr.ShowPopPage("PopPage_OA", PageParam.Hash("activeIndex", 1, "actType", type));
        }

        public static void CallChestBubble(int chestId, int leagueLevel = -1, BubbleDirection direction = BubbleDirection.Left) {
            // -1 means no level was given. In that case the league comes from the user's current
            // medal score through the rank config, so a caller passes an explicit level to show a
            // chest for another league.
            if (leagueLevel == -1) {
                var userProfile = UserProfile.Inst;
                var curMedalScore = userProfile.Medal;
                leagueLevel = CfgDataCollection.GetRankEtcCfgData().GetRank(curMedalScore);
            }
            MonoSingletonAC<BubbleManager>.Inst.Show("ChestBubble", direction, PageParam.Hash("ChestId", chestId, "LeagueLevel", leagueLevel));
        }

        /// <summary>
        /// posOffset defaults to the zero vector, written as new Vector2() because C# allows only
        /// constant or default struct values as parameter defaults.
        /// </summary>
        public static void CallFriendBubble(int playerId, string userAlias, int teamId, Vector2 posOffset = new Vector2(), BubbleDirection dir = BubbleDirection.Right) {
            MonoSingletonAC<BubbleManager>.Inst.Show("FriendBubble", dir, PageParam.Hash("playerId", playerId, "userAlias", userAlias, "teamId", teamId, "posOffset", posOffset));
        }

        public static void CallDrGhostRankBubble(int playerId, string userAlias, int teamId, Vector2 posOffset = new Vector2()) {
            // Same as the friend bubble, except the direction is fixed to Right and the name is
            // passed under alias instead of userAlias.
            MonoSingletonAC<BubbleManager>.Inst.Show("DrGhostRankBubble", BubbleDirection.Right, PageParam.Hash("playerId", playerId, "alias", userAlias, "teamId", teamId, "posOffset", posOffset));
        }

        /// <summary>
        /// 计算修改锚点后的锚点位置
        /// </summary>
        public static Vector2 CalcNewAnchorPos(Vector2 rectSize, Vector2 newPivot, Vector2 oldPivot, Vector2 oldAnchorPos) {
            // Offsets the old anchored position by the pivot difference scaled to the rect size.
            // Example: size (100, 50), old pivot (0.5, 0.5), new pivot (0, 0) and old position (0,
            // 0) give (0.5 × 100, 0.5 × 50) = (50, 25).
            return Vector2.Scale(oldPivot - newPivot, rectSize) + oldAnchorPos;
        }

        public static void RemoveMoreoutItem<T>(int count, T collection) where T : UIBinding.Collection {
            if (collection != null) {
                // Removes from the last index downward, so each Remove leaves the indices still to
                // be removed unchanged. Example: with 5 items and count 3 it removes index 4, then
                // 3. A count at or above ItemsCount, or a null collection, removes nothing.
                for (int i = collection.ItemsCount - 1; i >= count; --i) {
                    collection.Remove(i);
                }
            }
        }

        /// <summary>
        /// Shows the game-over popup and, if an AutoSwitchQualityPage exists, moves it to the last
        /// sibling so Unity UI draws it above the new popup. The as-cast returns null when the
        /// shown page is not a PopPage_GameOverPage.
        /// </summary>
        public static PopPage_GameOverPage ShowGameOverPage(string pageName) {
            var page = PageMgr.ShowPopPage(pageName) as PopPage_GameOverPage;
            var qualityPage = PageMgr.GetExistedPage("AutoSwitchQualityPage");
            if (qualityPage == null) {
                return page;
            }

            qualityPage.transform.SetAsLastSibling();
            return page;
        }
        public static void ToMainPage(string planeCode = null, string eggPlaneCode = "") {
            // Clears the page path record and leaves the map page before showing MainPage. The
            // plane is focused only when MainPage came back and a plane code was given, and
            // eggPlaneCode is passed through unchanged.
            PageMgr.ClearCurrentPagePathPointRecord();
            HideMapPage();
            MainPage mainPage = PageMgr.ShowBasePage("MainPage") as MainPage;
            if (mainPage != null && !string.IsNullOrEmpty(planeCode)) {
                MonoSingleton<Han>.Inst.FocusPlane(planeCode, eggPlaneCode);
            }
        }
        public static void ToLabPage() {
            // Always opens lab tab 1. The overload below picks the tab from a consume type.
            HideMapPage();
            PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 1));
        }

        public static void ToLabPage(string consumeType) {
            HideMapPage();
            // CLJ opens tab 3, CLT opens tab 2, and anything else opens tab 1. A null consumeType
            // throws, because Equals is called on it.
            PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", consumeType.Equals("CLJ") ? 3 : (consumeType.Equals("CLT") ? 2 : 1)));
        }

        public static void HideMapPage() {
            // Leaves the map through its own back action rather than hiding the page directly, and
            // only when the page exists and is shown.
            MapUIPage mapUIPage = PageMgr.GetExistedPage("MapUIPage") as MapUIPage;
            if (mapUIPage != null && mapUIPage.Shown) {
                mapUIPage.ClickBack();
            }
        }

        public static void CheckExceedBeforeAdds(string resStr, Action action, ResAddType type, bool exchangeBp = false) {
            action?.Invoke();
        }

        public static void CheckExceedBeforeAdds(List<RewardContentItem> rewardArr, Action action, ResAddType type, bool exchangeBp = false) {
            action?.Invoke();
        }

        /// <summary>
        /// Builds the excess-storage warning with the localized verb and button key for Exchange,
        /// Buy or Receive. Any other type leaves the message empty and the button labelled Ok. The
        /// action goes to PopPage_TransformReward as its handle, along with the resource id, the
        /// amount and exchangeBp.
        /// </summary>
        public static void CheckExceedBeforeAddDialog(Action action, ResAddType type, string resId, int addCnt, bool exchangeBp) {
            string resName = LocalizeUtils.GetRewardResName(resId);
            string descStr = string.Empty;
            string toGoldDesc = LanguageManager.GetValue("ExcessConvertToGold");
            string ackTag = "Ok";
            if (type == ResAddType.Exchange) {
                descStr = LanguageManager.GetValue("ExcessStorageWarning", LanguageManager.GetValue("Exchange"), resName, LanguageManager.GetValue("Exchange") + "?");
                ackTag = "Exchange";
            } else if (type == ResAddType.Buy) {

                descStr = LanguageManager.GetValue("ExcessStorageWarning", LanguageManager.GetValue("Buy"), resName, LanguageManager.GetValue("Buy") + "?");
                ackTag = "Buy";
            } else if (type == ResAddType.Receive) {
                descStr = LanguageManager.GetValue("ExcessStorageWarning", LanguageManager.GetValue("Receive"), resName, LanguageManager.GetValue("Receive") + "?");
                ackTag = "Receive";
            }
            PageMgr.ShowTipPage("PopPage_TransformReward", PageParam.Hash("fromRes", resId, "amt", addCnt, "msg", descStr, "exchangeBp", exchangeBp, "handle", action, "btnOk", LanguageManager.GetValue(ackTag)));
        }

        public static void CheckExceedBeforeAdd(string resId, int amount, Action action, ResAddType type, bool ignoreExchangeConfirm = false, bool exchangeBp = false, bool checkExceed = false) {
            // Two-stage guard before adding resources. Exchange requests first show a confirm
            // dialog unless ignoreExchangeConfirm is set, and other types skip it. Then, only when
            // checkExceed is set, overflow is current amount plus amount minus storage limit, and
            // a positive overflow shows the transform dialog instead of running the action.
            if (type == ResAddType.Exchange && !ignoreExchangeConfirm) {
                var content = LanguageManager.GetValue("ConfirmExchangeTip", LocalizeUtils.GetRewardResName(resId));
                var okText = "Exchange";
                DialogPage.Show("Tip", content, null, "Cancel", null, okText, () => {
                    // Computed inside the confirm callback, so it reads the held amount and the
                    // limit at the moment the player confirms, not when the dialog opened.
                    int finalAddCnt = ProfileMgr.GetResAmount(resId) + amount - ProfileMgr.GameEtcProfile.GetStorageLimit(resId);
                    if (checkExceed && finalAddCnt > 0) {
                        // The dialog amount is capped at the requested amount. Example: holding 90
                        // with a limit of 100 and adding 30 gives overflow 20, so 20 is shown;
                        // holding 120 and adding 30 gives 50, which is capped to 30.
                        CheckExceedBeforeAddDialog(action, type, resId, Math.Min(finalAddCnt, amount), exchangeBp);
                    }
                    else {
                        action?.Invoke();
                    }
                }, true, true, null, "H_BTN_Red_S");
            }
            else {
                int finalAddCnt = ProfileMgr.GetResAmount(resId) + amount - ProfileMgr.GameEtcProfile.GetStorageLimit(resId);
                // Same check as in the confirm path, run at once. Without checkExceed, the action
                // always runs, even when the limit would be passed.
                if (checkExceed && finalAddCnt > 0) {
                    CheckExceedBeforeAddDialog(action, type, resId, Math.Min(finalAddCnt, amount), exchangeBp);
                }
                else {
                    action?.Invoke();
                }
            }
        }

        public static void CheckExceedBefore(string resId, int amount, Action action, ResAddType type) {
            // Checks only whether the held amount has already reached the limit, not whether this
            // addition passes it. When it has, the dialog gets the full amount with exchangeBp
            // true. Example: with limit 100, holding 100 shows the dialog, while holding 99 runs
            // the action even for 50.
            if (ProfileMgr.GetResAmount(resId) >= ProfileMgr.GameEtcProfile.GetStorageLimit(resId)) {
                CheckExceedBeforeAddDialog(action, type, resId, amount, true);
            }
            else {
                action?.Invoke();
            }
        }

        /// <summary>
        /// Returns false with a red tip in two cases: the plane is at or above its max level, or
        /// the owned blueprints already reach the cap for its category at the current level.
        /// </summary>
        public static bool CheckBeforePurchaseBlueprint(string planeCode) {
            int planeLv = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
            int maxCurPlaneLv = CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(planeCode);
            bool canPurchase = true;
            if (planeLv >= maxCurPlaneLv) {
                canPurchase = false;
                MonoSingletonAC<TipsMgr>.Inst.Create("PlaneMaxLevel", Color.red);
            }
            else {
                // The blueprint cap is looked up only when the level check passes, so a maxed
                // plane shows only the PlaneMaxLevel tip.
                PlaneCategory planeCat = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
                int ownBpNum = ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode);
                int maxOwnBpNum = CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(planeCat, planeLv);
                if (ownBpNum >= maxOwnBpNum) {
                    canPurchase = false;
                    MonoSingletonAC<TipsMgr>.Inst.Create("BpUnlimited", Color.red);
                }
            }
            return canPurchase;
        }

        /// <summary>
        /// Pages that count as covering MainPage while active. The chest popups are included, so a
        /// running chest flow also counts as covering.
        /// </summary>
        static List<string> PageCanOverlayMainPage = new List<string> {
            "SocialPage", "PopPage_Alteration", "PopPage_Store", "CloseUpPage", "Main_Weapon", "PopPage_Versus", "PopPage_ChestBalance", "PopPage_ChestOpen"
        };

        public static bool IsMainPageBeCover() {
            for (int i = 0; i < PageCanOverlayMainPage.Count; ++i) {
                if (PageMgr.IsPageActive(PageCanOverlayMainPage[i])) {
                    return true;
                }
            }

            return false;
        }

        public static bool IsMainPageActiveAndNoBeCover(params string[] exceptPages) {
            // All three must hold: MainPage is active, none of the covering pages is active, and
            // no pop page is open apart from those in exceptPages, as judged by PageCaches.
            return PageMgr.IsPageActive("MainPage") && !IsMainPageBeCover() && !PageCaches.Inst.AnyPopPageOn(exceptPages);
        }

        // 获取显示在UI上的位置（3D空间内点事通过摄像机投影在Canvas上的位置
        public static Vector2 GetUIAnchorPositionByWorldPosition(Vector3 worldPos, RectTransform referenceRect) {
            // Projects the world point to screen space through the UI camera. It then maps that
            // point into the local space of referenceRect with the same camera, so the result is
            // relative to that rect's pivot.
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(PageMgr.UICam, worldPos);
            Vector2 pos = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(referenceRect, screenPoint, PageMgr.UICam, out pos);
            return pos;
        }

        /// <summary>
        /// Extension that fills the collection with one item per resource id, initializing item i
        /// with resIdArray[i] and then removing items beyond the array length. A null array leaves
        /// the collection untouched, while an empty array removes every item.
        /// </summary>
        public static void Init(this UIBinding.Collection<EconomyModel> collection, params string[] resIdArray) {
            if (resIdArray == null) {
                return;
            }
            for (int i = 0; i < resIdArray.Length; ++i) {
                var item = UIBindingHelper.GetItem<EconomyModel>(i, collection);
                item.Init(resIdArray[i]);
            }
            RemoveMoreoutItem(resIdArray.Length, collection);
        }

        /// <summary>
        /// Asks every model in the collection to refresh its value. A null collection is ignored.
        /// </summary>
        public static void RefreshVal(this UIBinding.Collection<EconomyModel> collection) {
            if (collection == null) {
                return;
            }

            int cnt = collection.Count;
            for (int i = 0; i < cnt; ++i) {
                var model = collection.GetItem(i);
                model.RefreshVal();
            }
        }
        /// <summary>
        /// Walks the models in order and stops at the first whose RefreshVal returns true for
        /// resId, so models after that one are not asked.
        /// </summary>
        public static void RefreshVal(this UIBinding.Collection<EconomyModel> collection, string resId) {
            if (collection == null) {
                return;
            }

            int cnt = collection.Count;
            for (int i = 0; i < cnt; ++i) {
                var model = collection.GetItem(i);
                if (model.RefreshVal(resId)) {
                    break;
                }
            }
        }

        public static void ShowMyTeam() {
            // Opens the team popup on the team info tab with the team profile, and only for users
            // in a team; otherwise nothing happens.
            if (Singleton<UserProfile>.Inst.InTeam) {
                PageMgr.ShowPopTabPage("PopPage_Team", "Team_TeamInfo", PageParam.Hash("Team", ProfileMgr.TeamProfile));
            }
        }

        #region 消息弹窗检查
        public static bool CheckReputation() {
            // The returned flag is the same one that decides the dialog, so the cannot-fight
            // dialog appears exactly when false is returned.
            bool canBattle = ProfileMgr.ReputationProfile.CanBattle();
            if (!canBattle) {
                string title = LanguageManager.GetValue("CannotFight");
                string msg = LanguageManager.GetValue("ReputationMsg2");
                DialogPage.Show(title, msg, string.Empty, "Ok", null, true, true, null);
            }
            return canBattle;
        }
        #endregion

        #region 飞机选择弹窗命令
        public static void ChoosePlane(GameMode mode, ActMode actMode, PlaneCategory cat, Action<string, string> callBack = null) {
            // Forwards with a null default plane.
            ChoosePlane(mode, actMode, cat, null, callBack);
        }

        public static void ChoosePlane(GameMode mode, ActMode actMode, PlaneCategory cat, string defaultPlane, Action<string, string> callBack = null) {
            // The choose popup always starts at index 0. The callback receives two strings from
            // that page.
            var p = PageParam.Hash("mode", mode, "actMode", actMode, "cat", cat, "plane", defaultPlane, "callback", callBack, "index", 0);
            PageMgr.ShowPopPage("PopPage_Choose", p);
        }
        #endregion

        #region 优化相关指令
        public static void SetInputEnabled(bool val) {
            InputEnabled = val;
        }

        /// <summary>
        /// Write-only. Setting false shows BlockPage and setting true hides it, but only while the
        /// Level2 or Level2_Airbase singleton exists; elsewhere the value is ignored. Exceptions
        /// from the page calls are logged and not rethrown.
        /// </summary>
        public static bool InputEnabled {
            set {
                if (MonoSingleton<Level2>.Exist() || MonoSingleton<Level2_Airbase>.Exist()) {
                    try {
                        if (!value) {
                            PageMgr.ShowBlockPage("BlockPage");
                        } else {
                            PageMgr.Hide("BlockPage", true);
                        }
                    } catch (Exception e) {
                        Debug.LogException(e);
                    }
                }
            }
        }
        #endregion

        #region 弹窗命令
        public static void ShowDisconnectPage(int code, string msg) {
            // Suppressed during battle until the battle manager reports its over page ready. With
            // no battle manager, the page always shows, and its OK button logs the user out.
            if (MonoSingleton<BattleManager>.Exist() && !MonoSingleton<BattleManager>.Inst.OverPageReady) {
                return;
            }
            NetworkDisconnectPage.Show("DisconnectPage", "ConnectFailed", LocalizeUtils.GetRequestResult(code, msg), "OK", () => {
                Utils.Logout();
            });
        }

        public static void HideDisconnectPage() {
            NetworkDisconnectPage.Hide("DisconnectPage");
        }

        /// <summary>
        /// Packs the two flags into bits: bit 0 for VIP and bit 1 for privilege. Example: VIP only
        /// gives 1, privilege only gives 2, and both give 3.
        /// </summary>
        public static int GetAliasType(bool isVip, bool hasPrivilege) {
            int type1 = isVip ? 1 : 0;
            int type2 = hasPrivilege ? (1 << 1) : 0;
            return type1 + type2;
        }

        public static void ShowPhotonDisconnectPage(bool needLogout = false) {
            // Hides the territory countdown popup before showing the disconnect page. With
            // needLogout set, the callback logs out; otherwise it restores UI state without
            // logging out.
            PageMgr.Hide("PopPage_TerritoryCountTime");
            PhotonDisconnectPage.Show("ConnectFailed", "ConnectFailedMsg", () => {
                if (needLogout) {
                    Utils.Logout();
                } else {
                    // 切换账号重新登录失败处理逻辑 以下
                    // 玩家PVP报错,需要返回活动选择界面
                    if (PageMgr.IsPageActive("PopPage_Versus")) {
                        // The versus check comes first, then infinite-battle versus, and each
                        // returns right after going back, so at most one of them acts and the
                        // social handling is skipped.
                        PageMgr.ReturnPage();
                        return;
                    }
                    if (PageMgr.IsPageActive("PopPage_InfiniteBattleVersus")) {
                        PageMgr.ReturnPage();
                        return;
                    }

                    //需要刷新群聊界面
                    if (PageMgr.IsPageActive("SocialPage")) {
                        (PageMgr.GetExistedPage("SocialPage") as SocialPage).Locked = false;
                        // 把是否预进入战斗这个设置为否
                        if (PageMgr.IsPageActive("Social_Group")) {
                            (PageMgr.GetExistedPage("Social_Group") as Social_Group).WillLoadBattleScene = false;
                        }
                    }
                }
            });
        }

        public static void ShowMaintainQuitPage() {
            // The single button quits the game, and the two false flags are passed to
            // DialogPage.Show as they stand.
            DialogPage.Show("Tip", "QuitGameNotice", null, "QuitGame", Utils.QuitGame, false, false);
        }

        #endregion

        public static bool NeedShowTransformRewardPage(string resId, int addCnt, Action handle) {
            // Applies only to resource ids starting with LTZHK_ or LTJZ_, or the id CJJB. For
            // those, when the player already holds enough against the level-dependent limit, the
            // transform popup is shown with handle and true is returned. In every other case
            // nothing is shown and false is returned.
            if (resId.StartsWith("LTZHK_") || resId.StartsWith("LTJZ_") || resId == "CJJB") {
                int limitAmt = CfgDataCollection.GetBpPropMiscCfgData().GetLimitAmount(resId, UserProfile.Inst.Level);
                if (ProfileMgr.MiscResProfile.IsResEnough(resId, limitAmt)) {
                    PageMgr.ShowTipPage("PopPage_TransformReward", PageParam.Hash("fromRes", resId, "amt", addCnt, "handle", handle));
                    return true;
                }
            }
            return false;
        }

        public static void ShowThemePlaneBubble(string planeCode) {
            MonoSingletonAC<BubbleManager>.Inst.Show("ThemePlaneBubble", BubbleDirection.Up, PageParam.Hash("planeCode", planeCode));
        }

        public static void SwitchAwayFromCustomService(Action callback) {
            // While the custom service page is editing, callback runs only if the player confirms
            // leaving; otherwise it runs at once. A null callback throws on the direct path, since
            // it is called without a null check.
            if (Person_CustomService.Editing) {
                DialogPage.Show("Tip", "QuitEditConfirmMsg", string.Empty, "Cancel", null, "Okay", callback, true, true, null, "H_BTN_Red_S");
            } else {
                callback();
            }
        }

        #region InfoPage命令
        public static void ShowInfoPage(params object[] dataArr) {
            // The params array is passed to PopPage_Info as a single dataArr entry. The titled
            // variant below adds title beside it.
            PageMgr.ShowPopPage("PopPage_Info", PageParam.Hash("dataArr", dataArr));
        }

        public static void ShowInfoPageWithTitle(string title, params object[] dataArr) {
            PageMgr.ShowPopPage("PopPage_Info", PageParam.Hash("title", title, "dataArr", dataArr));
        }
        #endregion

        //报告界面
        public static void ShowReportPage(int playerId, PageParam param) {
            // A player who cannot be reported gets the AlreadyReportTip and no page opens.
            // Otherwise param is passed through unchanged.
            if (!ProfileMgr.LocalUserProfile.CanReportPlayer(playerId)) {
                MonoSingletonAC<TipsMgr>.Inst.Create("AlreadyReportTip");
                return;
            }
            PageMgr.ShowPopPage("PopPage_Report", param);
        }

        #region UI资源显示
        /// <summary>
        /// Builds a general bubble in two passes. The first switch picks localized name and
        /// description text by resource id. The -OL ids share the text of their base id, and
        /// unknown ids fall back to ResName_ and Desc_ keys built from the id.
        /// </summary>
        public static void ShowResBubble(string resId, BubbleDirection bubbleDirection = BubbleDirection.Up) {
            string nameStr;
            string desStr;
            switch (resId) {
                case "gold":
                    nameStr = LanguageManager.GetValue("Gold");
                    desStr = LanguageManager.GetValue("TapTipGold");
                    break;
                case "diamond":
                    nameStr = LanguageManager.GetValue("Diamond");
                    desStr = LanguageManager.GetValue("TapTipDiamond");
                    break;
                case "T1":
                    nameStr = LanguageManager.GetValue("RawMat_T1");
                    desStr = LanguageManager.GetValue("CostDesc_T1");
                    break;
                case "JZGR":
                    nameStr = LanguageManager.GetValue("Workers");
                    desStr = LanguageManager.GetValue("Desc_Workers");
                    break;
                case "JS":
                case "JS-OL":
                    nameStr = LanguageManager.GetValue("ResName_Crystal");
                    desStr = LanguageManager.GetValue("Desc_Crystal");
                    break;
                case "GC":
                case "GC-OL":
                    nameStr = LanguageManager.GetValue("ResName_Steel");
                    desStr = LanguageManager.GetValue("Desc_Steel");
                    break;
                case "SY":
                case "SY-OL":
                    nameStr = LanguageManager.GetValue("ResName_Oil");
                    desStr = LanguageManager.GetValue("Desc_Oil");
                    break;
                case "AirbaseTech":
                    nameStr = LanguageManager.GetValue("bdPro_DevelopmentLevel");
                    desStr = LanguageManager.GetValue("DevelopmentLevel_Desc");
                    break;
                case "AirBaseTechPoint":
                    nameStr = LanguageManager.GetValue("ResName_TechnologyPoints");
                    desStr = LanguageManager.GetValue("Desc_TechnologyPoints");
                    break;
                case "KJJD_001":
                case "KJJD_002":
                case "KJJD_003":
                case "KJJD_004":
                    // The four KJJD ids use id-based keys like the default case, but their
                    // description takes the server season id as a format argument.
                    nameStr = LanguageManager.GetValue("ResName_" + resId);
                    desStr = LanguageManager.GetValue("Desc_" + resId, ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);
                    break;
                case "AirbaseSeasonScore":
                    nameStr = LocalizeUtils.GetCostTypeName(resId);
                    desStr = LocalizeUtils.GetCostTypeDesc(resId);
                    break;
                case "HonorCoin":
                    nameStr = LanguageManager.GetValue(resId);
                    desStr = LanguageManager.GetValue("Desc_" + resId);
                    break;
                default:
                    nameStr = LanguageManager.GetValue("ResName_" + resId);
                    desStr = LanguageManager.GetValue("Desc_" + resId);
                    break;
            }

            StringBuilder desp = new StringBuilder(desStr);
            Func<string> getMsgFunc = null;
            // The second switch extends the text. JS, GC and SY, but not their -OL forms, get
            // production speed, storage limit and protected amount, each abbreviated by
            // GetNumberAbbr.
            switch (resId) {
                case "JS":
                case "GC":
                case "SY":
                    desp.AppendLine();
                    desp.AppendLine();
                    desp.Append(LanguageManager.GetAddColonValue(LanguageManager.GetValue("Production", LocalizeUtils.GetRewardResName(resId)), AppendPos.After));

                    //加工速度
                    string number = LocalizeUtils.GetNumberAbbr(ProfileMgr.AirbaseProfile.GetProduceSpeed(resId));
                    desp.Append(LanguageManager.GetValue("bdPro_CapacityNumber", number));
                    desp.AppendLine();

                    //储量
                    desp.Append(LanguageManager.GetAddColonValue("bdPro_Storagelimit", AppendPos.After));
                    desp.Append(LocalizeUtils.GetNumberAbbr(ProfileMgr.AirbaseProfile.GetStorageLimit(resId)));
                    desp.AppendLine();

                    //资源保护
                    desp.Append(LanguageManager.GetAddColonValue("bdPro_Repositoryprotection", AppendPos.After));
                    desp.Append(LocalizeUtils.GetNumberAbbr(ProfileMgr.AirbaseProfile.GetRepositoryProtect(resId)));
                    break;
                case "JZGR":
                    // For workers, the text is deferred into getMsgFunc, which rebuilds it on each
                    // call from the worker expiry and server time at that moment. desp still
                    // carries only the static description.
                    getMsgFunc = () => {
                        StringBuilder descStr = new StringBuilder();
                        descStr.Append(desStr);
                        // The countdown block appears only when the max worker count is above 2.
                        // leftTime is clamped at 0, so an expiry in the past shows zero rather
                        // than a negative time.
                        if (ProfileMgr.AirbaseProfile.GetMaxWorkerNum() > 2) {
                            descStr.Append(LanguageManager.GetValue("AirBaseWorkers_Desc"));
                            descStr.AppendLine();
                            int leftTime = Mathf.Max(0, (int)(ProfileMgr.AirbaseProfile.WorkerExpireTime - MonoSingleton<TimeManager>.Inst.ServerTimestamp));
                            descStr.Append(TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.CutPrecision, "#d93dee"));
                            descStr.AppendLine();
                            descStr.AppendLine();
                        } else {
                            descStr.AppendLine();
                        }
                        descStr.Append(LanguageManager.GetValue("CurrentlyAvailableWorkers", ProfileMgr.AirbaseProfile.GetWorkerNum()));
                        return descStr.ToString();
                    };
                    break;
                default:
                    break;
            }
            // getMsgFunc stays null for every resource except JZGR.
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", bubbleDirection, PageParam.Hash("title", LanguageManager.GetValue(nameStr), "msg", desp.ToString(), "getMsgFunc", getMsgFunc));
        }
        #endregion

        public static void Redirect(int ui) {
            // Routes a numeric redirect id to a destination. Zero or negative ids show the
            // Unfinished tip, and positive ids not listed here do nothing. Some ids check unlock
            // state and show a tip instead of navigating.
            if (ui <= 0) {
                MonoSingletonAC<TipsMgr>.Inst.Create("Unfinished");
                return;
            }
            switch (ui) {
                case 1:
                    PageMgr.ShowBasePage("MainPage");
                    break;
                case 2: {
                    MainPage mainPage = PageMgr.ShowBasePage("MainPage") as MainPage;
                    if (mainPage != null) {
                        mainPage.ShowChoosePvpPage();
                    }
                    PageMgr.ClearCurrentPagePathPointRecord();
                    break;
                }
                case 3:
                    PageMgr.ShowBasePage("MapUIPage");
                    break;
                case 4: {
                    // Locked DrGhost shows the unlock requirement from misc config. Unlocked opens
                    // the map and the DrGhost popup, then focuses building v3.
                    if (!GameFuncMgr.IsUnlockDrGhost()) {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("DrGhostUnlockRequirementTip", CfgDataCollection.GetMiscCfgData().UnlockDrGhost));
                    }
                    else {
                        PageMgr.ShowBasePage("MapUIPage");
                        PageMgr.ShowPopPage("PopPage_DrGhost");
                        MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v3", 10);
                    }
                    break;
                }
                case 5:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 1));
                    break;
                case 6:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 2));
                    break;
                case 7:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 3));
                    break;
                case 8:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 3, "subIndex", 2, "tabIndex", 1));
                    break;
                case 9:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 3, "subIndex", 3));
                    break;
                case 10:
                    PageMgr.ShowBasePage("SocialPage", PageParam.Hash("index", 1));
                    break;
                case 11:
                    PageMgr.ShowBasePage("SocialPage", PageParam.Hash("index", 2));
                    break;
                case 12:
                    PageMgr.ShowBasePage("SocialPage", PageParam.Hash("index", 3));
                    break;
                case 13:
                    PageMgr.ShowBasePage("SocialPage", PageParam.Hash("index", 4));
                    break;
                case 14:
                    PageMgr.ShowBasePage("TerritoryPage");
                    break;
                case 15:
                    PageMgr.ShowBasePage("TerritoryPage");
                    break;
                case 16:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 1, "To", 1));
                    break;
                case 17:
                    PageMgr.ShowPopPage("PopPage_Chest");
                    break;
                case 18:
                    // Daily tasks open only at or above the DailyTaskLimit level, with focus index
                    // 0; below it, the NotUnLock tip shows.
                    if (UserProfile.Inst.Level < GameFuncMgr.DailyTaskLimit) {
                        MonoSingletonAC<TipsMgr>.Inst.Create("NotUnLock");
                    } else {
                        PageMgr.ShowPopPage("PopPage_DailyTask", PageParam.Hash("FocusIndex", 0));
                    }
                    break;
                case 19:
                    PageMgr.ShowBasePage("Main_Weapon", PageParam.Hash("activeIndex", 1));
                    break;
                case 20:
                    PageMgr.ShowBasePage("Main_Weapon", PageParam.Hash("activeIndex", 2));
                    break;
                case 21:
                    PageMgr.ShowBasePage("Main_Weapon", PageParam.Hash("activeIndex", 4));
                    break;
                case 25: {
                        // Finds the active pay activity mode from the trusted client time. A
                        // locked mode shows the unlock tip with its required level and a grade
                        // letter: CE gives C, HE gives B, SE gives A and SPE gives S, while other
                        // modes leave the letter empty.
                        var curTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
                        int actTime;
                        var actMode = CfgDataCollection.GetCommonPayActivityCfgData().GetActiveActMode(curTime, out actTime);

                        if (!GameFuncMgr.IsUnlockCommonPayActivity(actMode)) {
                            int liftLev = GameFuncMgr.ChallengeLev(actMode);
                            string actStr = string.Empty;
                            switch (actMode) {
                                case ActMode.CE:
                                    actStr = "C"; break;
                                case ActMode.HE:
                                    actStr = "B"; break;
                                case ActMode.SE:
                                    actStr = "A"; break;
                                case ActMode.SPE:
                                    actStr = "S"; break;
                            }
                            MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ClassChallengeUnlockTip", liftLev, actStr));
                            return;
                        }

                        MainPage mainPage = PageMgr.ShowBasePage("MainPage") as MainPage;
                        if (mainPage != null) {
                            mainPage.ShowGameModePage();
                        }
                        PageMgr.ClearCurrentPagePathPointRecord();
                        MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v6", 10);
                        break;
                    }
                case 27:
                case 28:
                    // Cases 27 and 28 read the active egg plane config. If the egg plane cannot be
                    // used yet, the egg plane page opens and its button handler gets 2. If it is
                    // usable but not the focused egg and base plane pair, it is focused and the
                    // lab opens.
                    EggPlaneConfig config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                    if (config != null) {
                        if (!ProfileMgr.EggPlaneProfile.CanUseEggPlane(config.EggPlaneCode)) {
                            PageMgr.ShowBasePage<EggPlanePage>().OnTapBtn(new object[] { 2 });
                        } else if (MonoSingleton<Han>.Inst.CurrentEggPlaneCode != config.EggPlaneCode || MonoSingleton<Han>.Inst.CurrentPlaneCode != config.PlaneCode) {
                            string eggPlaneCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(config.PlaneCode);
                            MonoSingleton<Han>.Inst.FocusPlane(config.PlaneCode, eggPlaneCode);
                            ToLabPage();
                        }
                        else {
                            // Falls back to redirect 2 for 27 and 3 for 28. Neither target
                            // redirects again, so the recursion ends here.
                            Redirect(ui == 27 ? 2 : 3);
                        }
                    }
                    else {
                        Redirect(ui == 27 ? 2 : 3);
                    }
                    break;

                case 29:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 2, "To", 9));
                    break;
                case 30:
                    PageMgr.ShowBasePage("MapUIPage");
                    MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v9", 10);
                    break;
                case 31:
                    PageMgr.ShowBasePage("MapUIPage");
                    MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v8", 10);
                    break;
                case 32:
                    ToActivityAsync(0, ActivityType.BattlePass2);
                    break;
                case 33:
                    ToActivityAsync(0, ActivityType.BattlePass3);
                    break;
                case 34:
                    ToActivityAsync(0, ActivityType.BattlePass1);
                    break;
                case 35:
                    PageMgr.ShowPopTabPage("PopPage_LeaderboardPage", "Leaderboard_MyRank");
                    break;
                case 36:
                    ToActivityAsync(0, ActivityType.NewFundation);
                    break;
                case 37:
                    PageMgr.ShowPopPage<PopPage_Profile>(PageParam.Hash("pageIdx", 3));
                    break;
                case 38:
                    PageMgr.ShowPopPage("PopPage_RecruitsAct", PageParam.Hash("subIndex", 0, "tabIndex", 1));
                    break;
                case 39:
                    PageMgr.ShowBasePage(nameof(SeasonManualPage));
                    break;
                case 40:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 3, "subIndex", 1, "tabIndex", 1));
                    break;
                case 41:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 3, "subIndex", 1, "tabIndex", 2));
                    break;
                case 42:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 3, "subIndex", 1, "tabIndex", 3));
                    break;
                case 43:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 2, "subIndex", 2));
                    break;
                case 44:
                    PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash("Index", 2, "subIndex", 3));
                    break;
                case 45:
                    PageMgr.ShowBasePage("PopPage_Store", PageParam.Hash("Index", 4));
                    break;
            }
        }

        public static void ToActivityAsync(int activityIndex, ActivityType type, int subIndex = 0) {
            // Opens the activity popup with an explicit activity index and sub index; Redirect
            // always passes index 0.
            PageMgr.ShowPopPage("PopPage_OA", PageParam.Hash("activeIndex", activityIndex, "actType", type, "subIndex", subIndex));
        }

        public static void TaskJumpTo(int taskId) {
            // Task ids become redirect ids through the task jump config, so a result Redirect does
            // not list does nothing, and a non-positive one shows the Unfinished tip.
            Redirect(CfgDataCollection.GetTaskJumpCfgData().GetJumpId(taskId));
        }

        public static void PlayUIClipOnLanguage(string clipId, bool mono = true) {
            // With mono set, the current UI clip stops first so that clips do not overlap. The
            // second argument to PlayUIClip is true whenever the language is not Chinese.
            if (mono) {
                UnitsAudioHelper.StopCurrentUIClip();
            }
            UnitsAudioHelper.PlayUIClip(clipId, !LanguageManager.IsChinese());
        }

        public static bool BlockWhenOnlyChat() {
            // Blocks with a tip only when an existing Social_Team page is in only-chat mode and
            // the group manager reports being in a group. A missing page counts as not only-chat
            // through ?. and ?? false.
            if (((PageMgr.GetExistedPage("Social_Team") as Social_Team)?.OnlyChat ?? false) &&
                MonoSingleton<TBGroupMgr>.Inst.InGroup()) {
                MonoSingletonAC<TipsMgr>.Inst.Create("InWorldTournament");
                return true;
            }
            return false;
        }
    }
}

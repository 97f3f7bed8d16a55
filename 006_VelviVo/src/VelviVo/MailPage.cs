/*
 * Runs a mail screen with three tabs, for system mail, team mail and battle reports, by copying
 * each tab's handler list into one shared MailItemList and showing the selected row in the detail
 * fields. OnBringIn sets up fresh translation caches, opens tab 0 through OnTapLeftBtn and
 * subscribes RefreshPage to four update messages. RefreshPage rebuilds the rows with
 * RefreshMailItem and then reselects a row through SelectMailItem, which marks the mail read,
 * rebuilds the rows again and fills the detail through RefreshMailInfo. Claiming rewards turns
 * attachment strings into key-to-amount dictionaries with GetMailRewardDic, and CheckAttachment
 * then wraps the claim in confirmation dialogs. Translations are cached per mail under a prefixed
 * id key, and that key also decides whether the translate button shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using CustomUI;
using MiniJSON = Dravinix.MiniJSON;

namespace VelviVo
{
    /// <summary>
    /// Every public property here reads or writes a UIBinding property field, and the two nested
    /// item classes hold the data for one list row or one reward cell.
    /// </summary>
    public class MailPage : AbstractPage
    {
		// 翻译后的缓存邮件
		System.Collections.Generic.Dictionary<string, string> translateMails;
		/// <summary>
		/// Holds translated titles under the same keys as translateMails. RefreshMailInfo hides the
		/// translate button once a key is present here, so a mail is only translated once per
		/// showing of the page.
		/// </summary>
		System.Collections.Generic.Dictionary<string, string> translateMailsTitle;
		
		/// <summary>
		/// Used as a prefix in front of the mail id to build cache keys, for example id 42 gives
		/// "sys_42". System and team mails that share an id therefore get separate translation
		/// entries.
		/// </summary>
		const string sysMailSuffix = "sys_";
		const string teamMailSuffix = "team_";
		
		/// <summary>
		/// Remembered row index per tab. RefreshPage reselects it when the list did not shrink,
		/// SelectMailItem updates it, and it is reset to 0 in OnBringIn and when that tab's read
		/// mails are deleted.
		/// </summary>
		int lastSysMailPosition = 0;
		int lastTeamMailPosition = 0;
		int lastBattleReportPosition = 0;

		/// <summary>
		/// The row whose detail is shown. RefreshMailInfo, OnTapReceive, OnTapTranslate,
		/// OnTapBattleInfo and OnTapCollect all read through it, so each of them needs some row to
		/// have been selected first.
		/// </summary>
		MailItem lastSelectMailItem;

		/// <summary>
		/// Each public property below stores its value in one of these binding fields, and the
		/// getters and setters pass straight through to GetValue and SetValue.
		/// </summary>
		private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Collection<EconomyModel> _privateEconomyListName = new UIBinding.Collection<EconomyModel>();
		private readonly UIBinding.IntProperty _privateMailTypeIndexProperty = new UIBinding.IntProperty();
		private readonly UIBinding.BoolProperty _privateHasMailProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.BoolProperty _privateIsInTeamProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.BoolProperty _privateIsChineseProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.BoolProperty _privateCanReadAllProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
		private readonly UIBinding.BoolProperty _privateIsTipActiveProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.Property<bool> _privateTranslateVisibleProperty = new UIBinding.Property<bool>();
		private readonly UIBinding.BoolProperty _privateIsCollectProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.Property<string> _privateCollectDescProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateMailTitleProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateMailContentProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateMailSenderProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateMailSendTimeProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<int> _privateContentTypeProperty = new UIBinding.Property<int>();
		private readonly UIBinding.BoolProperty _privateIsReceiveProperty = new UIBinding.BoolProperty();
		private readonly UIBinding.Collection<MailItem> _privateMailItemList = new UIBinding.Collection<MailItem>();
		private readonly UIBinding.Collection<MailRewardItem> _privateRewardItemList = new UIBinding.Collection<MailRewardItem>();

		public string Title
		{
			get => _privateTitleProperty.GetValue();
			set => _privateTitleProperty.SetValue(value, false);
		}

		/// <summary>
		/// Filled with gold and diamond in OnCreate; RefreshPage calls RefreshVal on every entry
		/// after each rebuild.
		/// </summary>
		public UIBinding.Collection<EconomyModel> EconomyList => _privateEconomyListName;

		/// <summary>
		/// The tab that is shown. It is compared against MailType values throughout, and
		/// OnTapLeftBtn(0) in OnBringIn picks the starting tab.
		/// </summary>
		public int MailTypeIndex
		{
			get => _privateMailTypeIndexProperty.GetValue();
			set => _privateMailTypeIndexProperty.SetValue(value, false);
		}

		public bool HasMail
		{
			get => _privateHasMailProperty.GetValue();
			set => _privateHasMailProperty.SetValue(value, false);
		}

		/// <summary>
		/// Set in OnTapLeftBtn to true only when the player is not in a team, the tab index is 1
		/// and GameFuncMgr reports the team feature open.
		/// </summary>
		public bool IsInTeam
		{
			get => _privateIsInTeamProperty.GetValue();
			set => _privateIsInTeamProperty.SetValue(value, false);
		}

		public bool IsChinese
		{
			get => _privateIsChineseProperty.GetValue();
			set => _privateIsChineseProperty.SetValue(value, false);
		}

		/// <summary>
		/// RefreshPage sets this from the handler list of the current tab. When that list is null
		/// the old value is kept, and the system branch of RefreshMailItem can also set it to true
		/// but never to false.
		/// </summary>
		public bool CanReadAll
		{
			get => _privateCanReadAllProperty.GetValue();
			set => _privateCanReadAllProperty.SetValue(value, false);
		}

		public string Tip
		{
			get => _privateTipProperty.GetValue();
			set => _privateTipProperty.SetValue(value, false);
		}

		public bool IsTipActive
		{
			get => _privateIsTipActiveProperty.GetValue();
			set => _privateIsTipActiveProperty.SetValue(value, false);
		}

		public bool TranslateVisible
		{
			get => _privateTranslateVisibleProperty.GetValue();
			set => _privateTranslateVisibleProperty.SetValue(value, false);
		}

		public bool IsCollect
		{
			get => _privateIsCollectProperty.GetValue();
			set => _privateIsCollectProperty.SetValue(value, false);
		}

		public string CollectDesc
		{
			get => _privateCollectDescProperty.GetValue();
			set => _privateCollectDescProperty.SetValue(value, false);
		}

		public string MailTitle
		{
			get => _privateMailTitleProperty.GetValue();
			set => _privateMailTitleProperty.SetValue(value, false);
		}

		public string MailContent
		{
			get => _privateMailContentProperty.GetValue();
			set => _privateMailContentProperty.SetValue(value, false);
		}

		public string MailSender
		{
			get => _privateMailSenderProperty.GetValue();
			set => _privateMailSenderProperty.SetValue(value, false);
		}

		public string MailSendTime
		{
			get => _privateMailSendTimeProperty.GetValue();
			set => _privateMailSendTimeProperty.SetValue(value, false);
		}

		public int ContentType
		{
			get => _privateContentTypeProperty.GetValue();
			set => _privateContentTypeProperty.SetValue(value, false);
		}

		public bool IsReceive
		{
			get => _privateIsReceiveProperty.GetValue();
			set => _privateIsReceiveProperty.SetValue(value, false);
		}

		public UIBinding.Collection<MailItem> MailItemList => _privateMailItemList;

		public UIBinding.Collection<MailRewardItem> RewardItemList => _privateRewardItemList;

		/// <summary>
		/// Registers the two currencies shown in the header once, when the page is created.
		/// </summary>
		public override void OnCreate()
        {
            PageHepler.Init(EconomyList, new string[] { "gold", "diamond" });
        }

        /// <summary>
        /// Order matters here. The caches are replaced first so no translation from an earlier
        /// showing survives. OnTapLeftBtn(0) then refreshes before the row-select handler and the
        /// messages are hooked up. The positions are zeroed only after that first refresh, which
        /// therefore still reads the values left from the previous showing.
        /// </summary>
        public override void OnBringIn()
        {
	        translateMails = new System.Collections.Generic.Dictionary<string, string>();
	        translateMailsTitle = new System.Collections.Generic.Dictionary<string, string>();
	        
	        UnitsAudioHelper.SetGarageEnvVolumeScale(0.5f);
			
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("MailSystem"));
            IsChinese = LanguageManager.IsChinese();

            OnTapLeftBtn(0);
			
            // Paired with the removal in OnDismiss. Without that removal each later showing would
            // add another handler and run SelectMailItem more than once per tap.
            MailItemList.OnItemSelect += SelectMailItem;
			
            // All four update messages lead to a full RefreshPage. OnDismiss removes the same four
            // with the same handler.
            Messenger.AddListener("MSG_SysMailUpdate", RefreshPage);
            Messenger.AddListener("MSG_TeamMailUpdate", RefreshPage);
            Messenger.AddListener("MSG_BattleReportUpdate", RefreshPage);
            Messenger.AddListener("UserProfileUpdate", RefreshPage);

            lastSysMailPosition = 0;
            lastTeamMailPosition = 0;
            lastBattleReportPosition = 0;
        }
        
        /// <summary>
        /// Undoes only the subscriptions made in OnBringIn, whatever the value of destroyed is. The
        /// translation caches are left as they are and are replaced on the next OnBringIn.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
	        MailItemList.OnItemSelect -= SelectMailItem;
	        
	        Messenger.RemoveListener("MSG_SysMailUpdate", RefreshPage);
	        Messenger.RemoveListener("MSG_TeamMailUpdate", RefreshPage);
	        Messenger.RemoveListener("MSG_BattleReportUpdate", RefreshPage);
	        Messenger.RemoveListener("UserProfileUpdate", RefreshPage);
        }
		
		/// <summary>
		/// Closing the mail page returns to the base page named MainPage.
		/// </summary>
		protected override void OnTapClose()
		{
			PageMgr.ShowBasePage("MainPage");
		}
		
		public void OnTapLeftBtn(params object[] param)
		{
			// param[0] must be a boxed int; any other type makes this cast throw
			// InvalidCastException.
			MailTypeIndex = (int)param[0];
			IsInTeam = !Singleton<UserProfile>.Inst.InTeam && MailTypeIndex == 1 && GameFuncMgr.IsTeamOpened();
			// LockPage is hidden on every tab change; RefreshMailItem shows it again only for the
			// team tab while the team feature is locked.
			PageMgr.Hide("LockPage");
			
			RefreshPage();
		}

        public void OnTapReadAll()
        {
	        bool hasItem = false;
	        // The loop ends at the first unread mail, so ReadAll is triggered whenever the list
	        // holds at least one unread mail.
	        for (int i = 0; i < MailItemList.Count; i++)
	        {
		        if (!MailItemList.GetItem(i).IsRead)
		        {
			        hasItem = true;
			        break;
		        }
	        }
	        
	        if (hasItem)
	        {
		        // Tab indexes other than system and team fall to the default branch, so they mark
		        // battle reports read.
		        switch (MailTypeIndex)
		        {
			        case (int) MailType.MAIL_SYSTEM:
				        MonoSingleton<SysMailHandler>.Inst.ReadAll();
				        break;
			        case (int) MailType.MAIL_TEAM:
				        MonoSingleton<TeamMailHandler>.Inst.ReadAll();
				        break;
			        default:
				        MonoSingleton<BattleReportHandler>.Inst.ReadAll();
				        break;
		        }

				// The tip is created as soon as ReadAll returns, whether or not the handler has
				// finished its work.
				MonoSingletonAC<TipsMgr>.Inst.Create("AllMailsRead");
	        }
		}

		/// <summary>
		/// Asks for confirmation first; the deletion runs in the lambda passed after the "Ok"
		/// label, for the tab that is current when that lambda runs.
		/// </summary>
		public void OnTapDeleteRead()
		{
			DialogPage.Show("Tip", "DeleteReadMailsConfirmMsg", null, "Cancel", null, "Ok"
				, ()=>
				{
					// The stored row for the tab is reset to 0 because deleting shifts the rows,
					// and the old index could point past the end of the shorter list.
					if (MailTypeIndex == (int)MailType.MAIL_SYSTEM)
					{
						lastSysMailPosition = 0;
						MonoSingleton<SysMailHandler>.Inst.DeleteAll();
					}
					else if (MailTypeIndex == (int)MailType.MAIL_TEAM)
					{
						lastTeamMailPosition = 0;
						MonoSingleton<TeamMailHandler>.Inst.DeleteAll();
					}
					else
					{
						lastBattleReportPosition = 0;
						MonoSingleton<BattleReportHandler>.Inst.DeleteAll();
					}
					
					MonoSingletonAC<TipsMgr>.Inst.Create("DeleteReadMailsSuccessfully");
				}, true, true, null, "H_BTN_Red_S");
		}

		/// <summary>
		/// Merges one or more attachment strings of comma-separated "key:amount" pairs into a
		/// single dictionary, adding up amounts for repeated keys. For example "gold:100,gold:50"
		/// gives gold=150. A pair without a colon or with a non-numeric amount makes int.Parse or
		/// the indexer throw.
		/// </summary>
		System.Collections.Generic.Dictionary<string, int> GetMailRewardDic(params string[] attachmentsArr)
	    {
		    var dic = new System.Collections.Generic.Dictionary<string, int>();
		    
	        foreach (var attachments in attachmentsArr)
	        {
				// 解析出不同的附件资源
		        string[] array = attachments.Split(",");
		        foreach (string i in array)
		        {
			        string[] str = i.Split(":");
			        string key = str[0];
			        int val = int.Parse(str[1]);
			        // Pairs with an amount of zero or less are dropped before any other check,
			        // including VIP pairs.
			        if (val > 0)
			        {
				        string[] g = str[0].Split('-');
				        if (g[0] == "VIP")
				        {
					        // For a key such as "VIP-3" the amount becomes the number after the
					        // dash, here 3, whatever the pair's own amount was. A repeat of the
					        // same VIP key is then skipped instead of being added, so
					        // "VIP-3:1,VIP-3:1" gives VIP-3=3.
					        val = int.Parse(g[1]);
					        
					        if (dic.ContainsKey(key))
						        continue;
				        }

				        if (dic.ContainsKey(key))
					        dic[key] += val;
				        else
					        dic.Add(key, val);
			        }
		        }
	        }

	        return dic;
	    }

		/// <summary>
		/// Claims every system mail with ReceiveStatus 1 and a non-empty attachment in one request.
		/// The "NoReceivableItems" tip is shown when the mail list is null or when the merged
		/// rewards come out empty.
		/// </summary>
		public void OnTapReceiveAll()
		{
			var tmpMails = new List<SysMail>();
			if (MonoSingleton<SysMailHandler>.Inst.Mails != null)
			{
				// tmpMails is filled as a side effect inside Select, and that only happens because
				// ToArray enumerates the query right here. The list is therefore complete before
				// GetMailRewardDic and before the callback that reads it.
				string[] arr = MonoSingleton<SysMailHandler>.Inst.Mails.Where(mail => mail.ReceiveStatus == 1 && !string.IsNullOrEmpty(mail.Attachment))
					.Select(mail =>
					{
						tmpMails.Add(mail);
						return mail.Attachment;
					})
					.ToArray();

				var dic = GetMailRewardDic(arr);
                
				if (dic.Count > 0)
				{
					// The return skips the "nothing to claim" tip even if the dialogs set up in
					// CheckAttachment never lead to ReceiveAll.
					CheckAttachment(dic, ()=>
					{
						MonoSingleton<SysMailHandler>.Inst.ReceiveAll();
						foreach (var mail in tmpMails)
						{
							SysMailWrapper sysMailWrapper = new SysMailWrapper(mail);
							sysMailWrapper.GA_ReceiveMail();
						}
					});
			        return;
				}
			}

			MonoSingletonAC<TipsMgr>.Inst.Create("NoReceivableItems");
		}

		/// <summary>
		/// Claims the selected mail only if it is a system mail that still has ReceiveStatus
		/// Default and a non-empty attachment. Anything else, including a team mail whose cast
		/// gives null, returns without any message.
		/// </summary>
		public void OnTapReceive()
		{
			SysMail mail = lastSelectMailItem.mail as SysMail;
			if (mail == null || mail.ReceiveStatus != (int)MailReceiveStatus.Default || string.IsNullOrEmpty(mail.Attachment))
			{
				return;
			}
			
			var dic = GetMailRewardDic(mail.Attachment);

			CheckAttachment(dic, () =>
			{
				// The analytics call runs in Receive's completion callback, so it is only reported
				// once the handler calls back.
				MonoSingleton<SysMailHandler>.Inst.Receive(mail, () =>
				{
					SysMailWrapper sysMailWrapper = new SysMailWrapper(mail);
					sysMailWrapper.GA_ReceiveMail();
				});
			});
		}

		/// <summary>
		/// 检测某封奖励邮件里的物品是否需要先提示：
		/// 1. 实验室未开启时领取实验室资源，提示确认
		/// 2. 装备仓库已满，提示前往整理
		/// 3. 已拥有的飞机将被折算，提示确认
		/// </summary>
		/// <param name="attachment"></param>
		/// <param name="onSuccess"></param>
		public void CheckAttachment(IDictionary<string, int> attachment, System.Action onSuccess)
		{
			// The three flags pick the dialogs that will be placed in front of onSuccess. The
			// dictionaries collect what those dialogs list: owned planes, their conversion cost
			// per cost type, and lab resources while the lab is still locked.
			bool hasPlaneReward = false;
			bool isPlaneMax = false;
			bool hasLabResReward = false;
			System.Collections.Generic.Dictionary<string, int> planeRewardDic = new System.Collections.Generic.Dictionary<string, int>();
			System.Collections.Generic.Dictionary<string, int> planeTCostDic = new System.Collections.Generic.Dictionary<string, int>();
			System.Collections.Generic.Dictionary<string, int> labResRewards = new System.Collections.Generic.Dictionary<string, int>();
			
			int planeCount = 0;	// 领完这封奖励的话，将会领取到多少件装备（计算是否超出装备仓库容量上限）

			List<RewardContentItem> rewardList = new List<RewardContentItem>();
			// Every positive entry goes into rewardList for the final exceed check, even when the
			// switch below skips it with continue; continue inside the switch moves on to the next
			// dictionary entry.
			foreach (var mailReward in attachment)
			{
				if (mailReward.Value > 0)
				{
					rewardList.Add(new RewardContentItem(mailReward.Key + ":" + mailReward.Value.ToString()));
					
					// The category is the key text before its first dash. For FJ keys the third
					// dash-separated part is used to look up the plane, so an FJ key needs at
					// least three parts or str[2] throws.
					string[] str = mailReward.Key.Split('-');
					string res = str[0];
					switch (res)
					{
						case "FJ":
							if (!ProfileMgr.PlaneProfile.IsPlaneOwned(str[2]))
							{
								continue;
							}

							if (planeRewardDic.ContainsKey(mailReward.Key))
							{
								planeRewardDic[mailReward.Key] += mailReward.Value;
							}
							else
							{
								planeRewardDic.Add(mailReward.Key, mailReward.Value);
							}

							ResCost resCost = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(str[2]).ReCost;
							string costType = resCost.CostType.ToString();
							// The conversion cost is the plane's ReCost value times the amount,
							// summed per cost type. For example a cost of 200 and an amount of 2
							// add 400 under that cost type.
							int cost = resCost.CostValue * mailReward.Value;
							if (planeTCostDic.ContainsKey(costType))
							{
								planeTCostDic[costType] += cost;
							}
							else
							{
								planeTCostDic.Add(costType, cost);
							}

							hasPlaneReward = true;
							break;
						// LJ and MK rewards only matter while the lab is locked; once it is open
						// they skip all checks here.
						case "LJ":
						case "MK":
							if (GameFuncMgr.IsLabOpened())
							{
								continue;
							}

							hasLabResReward = true;
							if (labResRewards.ContainsKey(mailReward.Key))
							{
								labResRewards[mailReward.Key] += mailReward.Value;
							}
							else
							{
								labResRewards.Add(mailReward.Key, mailReward.Value);
							}
							break;
						// E rewards are listed for the lab warning while the lab is locked, and
						// they always count toward planeCount for the storage check.
						case "E":
							if (!GameFuncMgr.IsLabOpened())
							{
								hasLabResReward = true;
								if (labResRewards.ContainsKey(mailReward.Key))
								{
									labResRewards[mailReward.Key] += mailReward.Value;
								}
								else
								{
									labResRewards.Add(mailReward.Key, mailReward.Value);
								}
							}

							planeCount += mailReward.Value;
							// IsStorageFull receives the running total of E amounts, and once it
							// reports full the flag stays set for the remaining entries.
							if (!isPlaneMax && ProfileMgr.EquipProfile.IsStorageFull(planeCount))
							{
								isPlaneMax = true;
							}
							
							break;
					}
				}
			}

			// The dialogs are stacked by wrapping onSuccess. Each wrapper captures the callback
			// built before it, so the dialog added last is the one shown first.
			if (hasLabResReward)
			{
				System.Action labTempAction = onSuccess;

				onSuccess = () =>
				{
					string labTip = string.Format(LanguageManager.GetValue("MailRewardConfirmMsg1"), GetMailRewardStr(labResRewards));
					DialogPage.Show("Tip", labTip, null, "Cancel", null, "Ok"
						, () =>
						{
							labTempAction();
						}, true, true, null, "H_BTN_Red_S");
				};
			}

			// Unlike the other two branches, this one replaces the callback instead of wrapping
			// it. When storage would be full, the chain no longer reaches the claim or the lab
			// dialog, and the dialog offers to open the equipment page instead.
			if (isPlaneMax)
			{
				onSuccess = () =>
				{
					DialogPage.Show("Tip", LanguageManager.GetValue("EquipStorageLimitHint"), null, "ForwardNow"
						, () =>
						{
							// The equipment page opens only with the lab unlocked; otherwise a tip
							// shows the lab unlock requirement from GameFuncMgr.LabLimit.
							if (GameFuncMgr.IsLabOpened())
							{
								(PageMgr.ShowBasePage("PopPage_Alteration").ShowTabPage("PopPage_EquipmentPage") as AbstractPage<PopPage_EquipmentPageModel>).StandardModel.ClickButton(new object[] { 3 });
								return;
							}

							MonoSingletonAC<TipsMgr>.Inst.Create("LabUnlockTip", UIDataUtils.WHITE_TXT_COLOR, new object[] { GameFuncMgr.LabLimit });
						});
				};
			}
			
			// The plane dialog is added last, so it is shown first. Its message is formatted once
			// here, with the owned planes and the summed conversion costs.
			if (hasPlaneReward)
			{
				System.Action tempAction = onSuccess;
				string tip = string.Format(LanguageManager.GetValue("MailRewardConfirmMsg2"), GetMailRewardStr(planeRewardDic), GetMailRewardStr(planeTCostDic));

				onSuccess = () => 
				{
					DialogPage.Show("Tip", tip, null, "Ok"
						, () => 
						{
							tempAction();
						});
				};
			}
			
			// The finished chain is handed to PageHepler.CheckExceedBeforeAdds along with every
			// positive reward, so that check comes before all the dialogs built above.
			PageHepler.CheckExceedBeforeAdds(rewardList, onSuccess, ResAddType.Receive, false);
		}

		/// <summary>
		/// Rebuilds the rows and then picks a row to select. With 5 rows before and 4 after, row 0
		/// is selected; with 5 before and 6 after, the stored position for the tab is reselected.
		/// </summary>
		private void RefreshPage()
		{
			// MailItemList is shared by all tabs, so on a tab switch this count belongs to the tab
			// that filled the list last and is compared with the new tab's count.
			int origCount = MailItemList.Count;
			RefreshMailItem();

			if (HasMail)
			{
				if (origCount == 0 || origCount > MailItemList.Count)
				{
					//原来没有邮件 或者现在的邮件比之前更少
					SelectMailItem(MailItemList.GetItem(0));
				}
				else
				{
					// A tab index outside the three cases leaves the position at 0.
					int position = 0;
					switch ((MailType)MailTypeIndex)
					{
						case MailType.MAIL_SYSTEM:
							position = lastSysMailPosition;
							break;
						case MailType.MAIL_TEAM:
							position = lastTeamMailPosition;
							break;
						case MailType.MAIL_BATTLE:
							position = lastBattleReportPosition;
							break;
					}
					SelectMailItem(MailItemList.GetItem(position));
				}
			}

			for (int i = 0; i < EconomyList.Count; i++)
			{
				EconomyList.GetItem(i).RefreshVal();
			}

			// CanReadAll is worked out from the handler data and not from the rows, and it keeps
			// its previous value when the handler list is null.
			switch ((MailType) MailTypeIndex)
			{
				case MailType.MAIL_SYSTEM:
					if (MonoSingleton<SysMailHandler>.Inst.Mails != null)
					{
						CanReadAll = MonoSingleton<SysMailHandler>.Inst.Mails.Any(mail => mail.ReadStatus == (int)MailReadStatus.Unread);
					}

					break;
				
				case MailType.MAIL_TEAM:
					if (MonoSingleton<TeamMailHandler>.Inst.Mails != null)
					{
						CanReadAll = MonoSingleton<TeamMailHandler>.Inst.Mails.Any(mail => mail.ReadStatus == (int)MailReadStatus.Unread);
					}
					break;
				
				case MailType.MAIL_BATTLE:
					if (MonoSingleton<BattleReportHandler>.Inst.BattleReports != null)
					{
						CanReadAll = MonoSingleton<BattleReportHandler>.Inst.BattleReports.Any(report => report.ReadStatus == (int)MailReadStatus.Unread);
					}
					break;
				default:
					break;
			}
		}

		// 更新列表内容包括HasMail等
		private void RefreshMailItem()
		{
			// Stays 0 when the tab has no rows or is locked; that count is then passed to
			// RemoveMoreoutItem at the end.
			int newMailIndex = 0;
			
			switch ((MailType) MailTypeIndex)
			{
				case MailType.MAIL_SYSTEM:
					HasMail = MonoSingleton<SysMailHandler>.Inst.Mails != null && MonoSingleton<SysMailHandler>.Inst.Mails.Count != 0;
					IsTipActive = !HasMail;

					if (HasMail)
					{
						for (int i = 0; i < MonoSingleton<SysMailHandler>.Inst.Mails.Count; i++)
						{
							var mail = MonoSingleton<SysMailHandler>.Inst.Mails[i];
							var mailWrapper = new SysMailWrapper(mail);

							//注意 i不是位置索引 而是列表的项目序列号
							var item = UIBinding.UIBindingHelper.GetItem<MailItem>(i, MailItemList);
							item.mail = mail;
							item.Type = 0;
							item.MailTitle = mailWrapper.GetMailTitle();
							item.Time = GetMailItemTime(GetMailCreateAt(mail));
							item.IsRead = mail.ReadStatus == (int) MailReadStatus.Readed;
							item.HasAttachment = !string.IsNullOrEmpty(mail.Attachment) &&
							                     mail.ReceiveStatus == (int) MailReceiveStatus.Default;
							// A system row shows the tip marker while it is unread or while its
							// attachment is still unclaimed.
							item.HasTip = !item.IsRead || item.HasAttachment;
							item.IsCollect = false;
							if (!item.IsRead)
							{
								CanReadAll = true;
							}
						}

						newMailIndex = MonoSingleton<SysMailHandler>.Inst.Mails.Count;
					}
					else
					{
						Tip = LanguageManager.GetValue("NoSystemMails");
					}
					break;
				
				case MailType.MAIL_TEAM:
					// The team tab has three states: feature locked shows LockPage with no tip, no
					// team shows the "NotInTeamTitle" tip, and otherwise the handler's mails are
					// listed.
					ContentType = 0;
					if (!GameFuncMgr.IsTeamOpened())
					{
						HasMail = false;
						IsTipActive = false;
						ShowTabPage("LockPage", PageParam.Hash("Func", "Mail_Team"));
					}
					else if (!Singleton<UserProfile>.Inst.InTeam)
					{
						HasMail = false;
						IsTipActive = true;
						Tip = LanguageManager.GetValue("NotInTeamTitle");
					}
					else
					{
						HasMail = MonoSingleton<TeamMailHandler>.Inst.Mails != null && MonoSingleton<TeamMailHandler>.Inst.Mails.Count != 0;
						if (HasMail)
						{
							IsTipActive = false;
							for (int i = 0; i < MonoSingleton<TeamMailHandler>.Inst.Mails.Count; i++)
							{
								var mail = MonoSingleton<TeamMailHandler>.Inst.Mails[i];
								var item = UIBinding.UIBindingHelper.GetItem<MailItem>(i, MailItemList);
								item.Type = 1;
								item.mail = mail;
								item.MailTitle = mail.Title;
								item.IsRead = mail.ReadStatus == (int)MailReadStatus.Readed;
								item.Time = GetMailItemTime(mail.CreateAt);
								item.HasAttachment = false;
								item.HasTip = !item.IsRead;
								item.IsCollect = false;
							}
							
							newMailIndex = MonoSingleton<TeamMailHandler>.Inst.Mails.Count;
						}
						else
						{
							IsTipActive = true;
							Tip = LanguageManager.GetValue("NoTeamMail");
						}
					}
					break;
				
				// Battle rows set battleReport and never mail, which is why RefreshMailInfo checks
				// the tab before it reads mail on the last line.
				case MailType.MAIL_BATTLE:
					HasMail = MonoSingleton<BattleReportHandler>.Inst.BattleReports != null && MonoSingleton<BattleReportHandler>.Inst.BattleReports.Count != 0;
					IsTipActive = !HasMail;
					ContentType = (int) MailType.MAIL_BATTLE;
					
					if (HasMail)
					{
						for (int i = 0; i < MonoSingleton<BattleReportHandler>.Inst.BattleReports.Count; i++)
						{
							var report = MonoSingleton<BattleReportHandler>.Inst.BattleReports[i];
							var item = UIBinding.UIBindingHelper.GetItem<MailItem>(i, MailItemList);
							item.Type = (int) MailType.MAIL_BATTLE;
							item.battleReport = report;
							item.Time = GetMailItemTime(report.CreateAt);
							item.MailTitle = GetBattleReportTitle(report);
							item.IsRead = report.ReadStatus == (int)MailReadStatus.Readed;
							item.HasAttachment = false;
							item.HasTip = false;
							item.GameResultStr = GetGameResultStr((GameMode)report.GameMode, report.GameResult);
							item.IsCollect = report.Collect == 1;
							
							if (report.GameMode != (int) GameMode.AirBattle)
							{
								// The result is stored shifted up by one, for example 1 becomes 2.
								// AirBattle rows get 0, which the existing note marks as not
								// showing a result.
								item.GameResult = report.GameResult + 1;
							}
							else
							{
								item.GameResult = 0;//0空中霸主不显示战斗结果
							}
						}

						newMailIndex = MonoSingleton<BattleReportHandler>.Inst.BattleReports.Count;
					}
					else
					{
						Tip = LanguageManager.GetValue("NoBattleMail");
					}

					break;
			}
			
			// Removes leftover rows beyond the count filled on this pass, so that a shorter tab
			// does not keep rows from a longer one.
			PageHepler.RemoveMoreoutItem(newMailIndex, MailItemList);
		}

		/// <summary>
		/// AirBattle results are shown as a rank number; the other modes map Failed, Planish and
		/// Complete to text, and any other value gives an empty string.
		/// </summary>
		private string GetGameResultStr(GameMode gameMode, int gameResult)
		{
			if (gameMode == GameMode.AirBattle)
			{
				return LanguageManager.GetValue("RankNumber", gameResult);
			}
			else
			{
				if (gameResult == (int) MapCompleteStatus.Failed)
				{
					return LanguageManager.GetValue("Result_MapFailed");
				}
				else if (gameResult == (int) MapCompleteStatus.Planish)
				{
					return LanguageManager.GetValue("Result_Planish");
				}
				else if (gameResult == (int) MapCompleteStatus.Complete)
				{
					return LanguageManager.GetValue("Result_MapComplete");
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// 新手奖励邮件（MT_NPReward）使用角色创建时间，其他邮件使用邮件自身的创建时间
		/// </summary>
		private static double GetMailCreateAt(IMail mail)
		{
			var createAt = mail.GetCreateAt();
			// If the profile's CreateAt text does not parse with DateTime.TryParse, the mail's own
			// timestamp is used even for this title.
			if (mail.GetTitle() == "MT_NPReward" &&
			    DateTime.TryParse(Singleton<UserProfile>.Inst.CreateAt, out var time))
			{
				createAt = TimeUtil.ToTimestamp(time);
			}

			return createAt;
		}

		private static string GetMailItemTime(double lastLoginTime)
		{
            // The parameter receives a creation timestamp. It is subtracted from the server's
            // current timestamp, and the difference becomes relative text through
            // LocalizeUtils.GetTimeAgo.
            return LocalizeUtils.GetTimeAgo(MonoSingleton<TimeManager>.Inst.ServerTimestamp - lastLoginTime);
		}

		/// <summary>
		/// Handles both taps on rows and calls from RefreshPage. A context that is not a MailItem
		/// is ignored.
		/// </summary>
		private void SelectMailItem(UIBinding.ItemContext context)
		{
			MailItem item = context as MailItem;
			if (item != null)
			{
				item.IsSelect = true;
				// The previous row is deselected only while its index is still inside the list,
				// because the last rebuild may have trimmed it off.
				if (lastSelectMailItem != null && lastSelectMailItem != item && lastSelectMailItem.PositionIndex < MailItemList.Count)
				{
					lastSelectMailItem.IsSelect = false;
				}

				lastSelectMailItem = item;
				switch ((MailType) MailTypeIndex)
				{
					case MailType.MAIL_SYSTEM:
						lastSysMailPosition = lastSelectMailItem.PositionIndex;
						// A mail is marked read with the handler only while it is still unread, so
						// selecting it again does not send another request.
						if (item.mail.GetReadStatus() == MailReadStatus.Unread)
						{
							MonoSingleton<SysMailHandler>.Inst.Read(item.mail as SysMail);
						}

						break;
					case MailType.MAIL_TEAM:
						lastTeamMailPosition = lastSelectMailItem.PositionIndex;
						if (item.mail.GetReadStatus() == MailReadStatus.Unread)
						{
							MonoSingleton<TeamMailHandler>.Inst.Read(item.mail as TeamMail);
						}

						break;
					case MailType.MAIL_BATTLE:
						lastBattleReportPosition = lastSelectMailItem.PositionIndex;
						if (item.battleReport.ReadStatus == (int)MailReadStatus.Unread)
						{
							MonoSingleton<BattleReportHandler>.Inst.Read(item.battleReport);
						}

						break;
				}

				MailItemList.SelectedItem = null;
				// Marks the row read at once; RefreshMailItem then rewrites every row from handler
				// data, so the flag stays only if the handler's record already shows the mail
				// read.
				item.IsRead = true;
				
				RefreshMailItem();
				RefreshMailInfo();
			}
		}

		/// <summary>
		/// Fills the detail fields from lastSelectMailItem for the current tab, then decides
		/// whether to show the translate button.
		/// </summary>
		private void RefreshMailInfo()
		{
			int senderId = 0;
			switch ((MailType)MailTypeIndex)
			{
				case MailType.MAIL_SYSTEM:
					SysMail sysMail = lastSelectMailItem.mail as SysMail;
					SysMailWrapper sysMailWrapper = new SysMailWrapper(sysMail);

					// The key has the same form as the one OnTapTranslate writes, so a translation
					// cached earlier is shown in place of the original title and content.
					string key = sysMailSuffix + (sysMail?.GetId() ?? 0).ToString();
					MailTitle = translateMailsTitle.ContainsKey(key) ? translateMailsTitle[key] : sysMailWrapper.GetMailTitle();
					MailContent = translateMails.ContainsKey(key) ? translateMails[key] : sysMailWrapper.GetMailContent();
					MailSender = LanguageManager.GetValue("SystemMail");
					MailSendTime = MonoSingleton<TimeManager>.Inst.TimestampToClientTrustyTime(GetMailCreateAt(sysMail)).ToString("yyyy-MM-dd HH:mm:ss");
					// ContentType 1 means the mail has an attachment, and only then is the reward
					// grid rebuilt.
					ContentType = string.IsNullOrEmpty(sysMail.Attachment) ? 0 : 1;
					senderId = sysMail.SenderId;
					if (ContentType == 1)
					{
						// IsReceive is true only for ReceiveStatus Received, and every reward cell
						// copies it so claimed rewards can be shown as claimed.
						var mailRewardDic = GetMailRewardDic(sysMail.Attachment);

						IsReceive = sysMail.ReceiveStatus == (int) MailReceiveStatus.Received;
                        int rewardIndex = 0;
						foreach (var mailReward in mailRewardDic)
						{
                            var mailRewardItem = UIBinding.UIBindingHelper.GetItem<MailRewardItem>(rewardIndex++, RewardItemList);
                            mailRewardItem.rewardItem = new RewardContentItem(mailReward.Key + ":" + mailReward.Value.ToString());
							// Keys starting with "FJ-ID-" are shown as planes, using the text
							// after those six characters as the icon. "BQ-" keys are shown as
							// emoji, and anything else gets a generic reward icon.
							if (mailReward.Key.StartsWith("FJ-ID-"))
							{
								mailRewardItem.Type = 1;
								mailRewardItem.PlaneIcon = mailReward.Key.Substring(6);
								mailRewardItem.EmojiIcon = null;
								mailRewardItem.Icon = null;
							}
							else if (mailReward.Key.StartsWith("BQ-"))
							{
								mailRewardItem.Type = 2;
								mailRewardItem.EmojiIcon = UIDataUtils.GetRewardIcon(mailRewardItem.rewardItem, false);
								mailRewardItem.PlaneIcon = null;
		                        mailRewardItem.Icon = null;
							}
							else
							{
								mailRewardItem.Type = 0;
								mailRewardItem.PlaneIcon = null;
								mailRewardItem.EmojiIcon = null;
								mailRewardItem.Icon = UIDataUtils.GetRewardIcon(mailRewardItem.rewardItem, false);
							}
							
							mailRewardItem.Amount = mailReward.Value;
							mailRewardItem.IsReceived = IsReceive;
						}
						// Trims reward cells left over from a mail with more rewards.
						PageHepler.RemoveMoreoutItem(mailRewardDic.Count, RewardItemList);
					}

					break;
				
				case MailType.MAIL_TEAM:
					TeamMail teamMail = lastSelectMailItem.mail as TeamMail;

					string key2 = teamMailSuffix + (teamMail?.GetId() ?? 0).ToString();
					MailTitle = translateMailsTitle.ContainsKey(key2) ? translateMailsTitle[key2] : teamMail.Title;
					MailContent = translateMails.ContainsKey(key2) ? translateMails[key2] : teamMail.Content;
					// The sender's team title is wrapped in a colour tag and full-width brackets,
					// followed by the sender's name.
					MailSender = "<color=#4697d8>【" + LocalizeUtils.GetTeamTitle(teamMail.SenderTitle) +"】</color>"+ teamMail.SenderName;
					MailSendTime = MonoSingleton<TimeManager>.Inst.TimestampToClientTrustyTime(teamMail.CreateAt).ToString("yyyy-MM-dd HH:mm:ss");
					senderId = teamMail.SenderId;
					ContentType = 0;
					break;
					
				case MailType.MAIL_BATTLE:
					BattleReport report = lastSelectMailItem.battleReport;
					MailTitle = GetBattleReportTitle(report);
					MailContent = GetBattleReportContent(report);
					// ContentType 2 is used when BattleDetail is anything other than the text "0",
					// and 3 when it is "0".
					ContentType = report.BattleDetail != "0" ? 2 : 3;
					MailSender = LanguageManager.GetValue("SystemMail");
					MailSendTime = MonoSingleton<TimeManager>.Inst.TimestampToClientTrustyTime(report.CreateAt).ToString("yyyy-MM-dd HH:mm:ss");
					IsCollect = report.Collect == 1;
					// Produces the collect label followed by count/limit, for example the label
					// then "3/10" when three reports are collected and the limit is 10.
					CollectDesc = string.Format("{0}{1}/{2}", LanguageManager.GetAddColonValue("AlreadyCollect", AppendPos.After), MonoSingleton<BattleReportHandler>.Inst.BattleReports.Count(battleReport => battleReport.Collect == 1), CfgDataCollection.GetMiscCfgData().BattleReportCollectLimit);
					break;
			}
			
			// The button shows only outside the China version, only off the battle tab, only for
			// content CanTranslate accepts, only for mail not sent by the player, and only while
			// no translation is cached. The battle check comes before the mail lookup, so battle
			// rows never reach mail.GetId().
			TranslateVisible = !GameConfigExtensions.IsChinaVersion() && MailTypeIndex != (int)MailType.MAIL_BATTLE && CustomUI.LinkImageText.CanTranslate(MailContent) && senderId != Singleton<UserProfile>.Inst.id && !translateMailsTitle.ContainsKey(GetKeySuffix() + lastSelectMailItem.mail.GetId());
		}

		/// <summary>
		/// Modes below 1000 are GameMode values; 1000 and above are ActMode values offset by 1000,
		/// so 1000 + k is read as ActMode k. Unlisted modes get the "Null" text.
		/// </summary>
		private string GetBattleReportTitle(BattleReport report)
		{
			var gameMode = report.GameMode;
			var friendlyFlag = report.FriendlyFlag == 1;
			if (gameMode < 1000)
			{
				switch ((GameMode) gameMode)
				{
					case GameMode.SinglePlayer:
						return LanguageManager.GetValue(friendlyFlag ? "1V1Training" : "EmailTitle_1V1");
					case GameMode.TwoVsTwoMode:
						return LanguageManager.GetValue(friendlyFlag ? "2V2Training" : "EmailTitle_2V2");
					case GameMode.FourPlayer:
						return LanguageManager.GetValue(friendlyFlag ? "4V4Training" : "EmailTitle_4V4");
					case GameMode.AirSupCfm:
						return LanguageManager.GetValue("AirSupremacy_CaptureFlag");
					case GameMode.AirBattle:
						return LanguageManager.GetValue("AirSupremacy_Scuffle");
					case GameMode.AirSupAtk:
						return LanguageManager.GetValue("AirSupremacy_FleetRaid");
					case GameMode.EW1v1Mode:
						return LanguageManager.GetValue("EmpireWar");
					case GameMode.ChampionLeague1:
						return LanguageManager.GetValue("PHOTON_VER_CHAMPIONSLEAGUE_1");
					case GameMode.ChampionLeague2:
						return LanguageManager.GetValue("PHOTON_VER_CHAMPIONSLEAGUE_2");
					case GameMode.ChampionLeague3:
						return LanguageManager.GetValue("PHOTON_VER_CHAMPIONSLEAGUE_3");
					case GameMode.AirbaseDefense:
						return LanguageManager.GetValue(report.AirbaseDetail.IsAttacker ? "AirbaseAttackBattle" : "AirbaseDefendBattle");
					default:
						return LanguageManager.GetValue("Null");
				}
			}
			else
			{
				switch ((ActMode) (gameMode - 1000))
				{
					case ActMode.BlitzMode2v2:
						return LanguageManager.GetValue("BATitle_C_2v2");
					case ActMode.TournamentMode2v2:
						return LanguageManager.GetValue("BATitle_B_2v2");
					case ActMode.ChampionshipMode2v2:
						return LanguageManager.GetValue("BATitle_A_2v2");
					case ActMode.GrandPrixMode2v2:
						return LanguageManager.GetValue("BATitle_S_2v2");
					default:
						return LanguageManager.GetValue("Null");
				}
			}
		}
		
		/// <summary>
		/// The full-width colon placed between each label and its value in the report text.
		/// </summary>
		const string Split = "：";
		private string GetBattleReportContent(BattleReport report)
		{
			if (report.GameMode == (int) GameMode.AirbaseDefense)
			{
				var versusDetail = report.AirbaseDetail;
				
				string result = null;		// 战斗结果
				string cause = null;		// 战斗原因
				
				var causeParam = versusDetail.CauseParam;	// 结束原因的附加值
				// The airbase cause text is keyed by CauseParam. For a loss or win with CauseParam
				// 3 it is replaced by the general Battle_Lose_2 or Battle_Win_2 text, and a
				// GameResult other than -1 or 1 leaves result null, so that line ends right after
				// the colon.
				cause = LanguageManager.GetValue($"AirbaseBattle_Lose_{causeParam}");
				var airbaseResult = report.GameResult;
				switch (airbaseResult)
				{
					case -1:
						result = LanguageManager.GetValue("Result_MapFailed");
						if (causeParam == 3) cause = LanguageManager.GetValue("Battle_Lose_2");
						break;
					case 1:
						result = LanguageManager.GetValue("Result_MapComplete");
						if (causeParam == 3) cause = LanguageManager.GetValue("Battle_Win_2");
						break;
				}

				StringBuilder sb = new StringBuilder(50);
				sb.AppendLine(LanguageManager.GetValue("BRP_Result") + Split + result);
				sb.AppendLine($"{LanguageManager.GetValue("BRP_Kills")}{Split}{versusDetail.KillPlaneCount}");
				// Only the attacking side gets the destroyed-facility line; the attacker then
				// lists rewards, and the defender lists losses.
				if (versusDetail.IsAttacker)
				{
					sb.AppendLine($"{LanguageManager.GetValue("BRP_Destroy")}{Split}{versusDetail.DestroyFacilityCount}");
				}
				sb.AppendLine($"{LanguageManager.GetValue("BRP_Deaths")}{Split}{versusDetail.PlaneDeathCount}");
				sb.AppendLine($"{LanguageManager.GetValue("BRP_Damage")}{Split}{versusDetail.CausePlaneDamage}");
				sb.AppendLine(LanguageManager.GetValue("BRP_Reason") + Split + cause);
				if (report.AirbaseDetail.IsAttacker)
				{
					sb.AppendLine(LanguageManager.GetValue("BRP_Reward") + Split + GetMailRewardStr(versusDetail.AttackRewards));
				}
				else
				{
					sb.AppendLine(LanguageManager.GetValue("BRP_Lost") + Split + GetMailRewardStr(versusDetail.DefenseLost));
				}

				return sb.ToString();
			}
			
			// For other modes the result text comes from GameResult and the cause from
			// detail.Cause. For example a win with Cause 2 reads "Battle_Win_2", and the mode
			// branches below may then replace either value.
			BattleReportDetailParser detail = new BattleReportDetailParser(report.ResultDetail);
			string reportResult = null;		// 战斗结果
			string reportCause = null;		// 战斗原因
			string modeStr = string.Empty;	// 挂机断线
			// PassiveAct values 1, 2 and 3 each have their own text; any other value shows the
			// "Null" text.
			if (detail.PassiveAct == 1)
			{
				modeStr = LanguageManager.GetValue("InactiveFight");
			}
			else if (detail.PassiveAct == 2)
			{
				modeStr = LanguageManager.GetValue("InactiveDisconnect");
			}
			else if (detail.PassiveAct == 3)
			{
				modeStr = LanguageManager.GetValue("InactiveHangOutAndDisconnect");
			}
			else
			{
				modeStr = LanguageManager.GetValue("Null");
			}
				
			var gameResult = report.GameResult;
			switch (gameResult)
			{
				case -1:
					reportResult = LanguageManager.GetValue("Result_MapFailed");
					reportCause = LanguageManager.GetValue("Battle_Lose_" + detail.Cause);
					break;
				case 0:
					reportResult = LanguageManager.GetValue("Result_Planish");
					reportCause = LanguageManager.GetValue("Battle_Draw");
					break;
				case 1:
					reportResult = LanguageManager.GetValue("Result_MapComplete");
					reportCause = LanguageManager.GetValue("Battle_Win_" + detail.Cause);
					break;
			}
			
			if (report.GameMode == (int)GameMode.AirSupCfm)
			{
				reportCause = detail.Cause == 2 ? LanguageManager.GetValue("Battle_AllPlaneDestoryed") : LanguageManager.GetValue("Battle_TimeUp");
			}
			else if (report.GameMode == (int)GameMode.AirBattle)
			{
				// In AirBattle, GameResult is shown as a rank number instead of a win or loss.
				reportResult = LanguageManager.GetValue("RankNumber", report.GameResult);
				reportCause = detail.Cause == 2 ? LanguageManager.GetValue("Battle_OnlyOnePlaneLeft") : LanguageManager.GetValue("Battle_TimeUp");
			}
			else if (report.GameMode == (int)GameMode.AirSupAtk)
			{
				// For AirSupAtk, causes 1 and 2 give the "_3" loss or win text, and other causes
				// give the "_1" text.
				if (report.GameResult == 0)
				{
					reportCause = detail.Cause == 3 ? LanguageManager.GetValue("Battle_AllPlaneDestoryed") : LanguageManager.GetValue("Battle_TimeUp");
				}
				else if (report.GameResult == -1)
				{
					reportCause = (detail.Cause == 1 || detail.Cause == 2) ? LanguageManager.GetValue("Battle_Lose_3") : LanguageManager.GetValue("Battle_Lose_1");
				}
				else
				{
					reportCause = (detail.Cause == 1 || detail.Cause == 2) ? LanguageManager.GetValue("Battle_Win_3") : LanguageManager.GetValue("Battle_Win_1");
				}
			}
			else if (GameModeHelper.IsChampionsLeagueMode((GameMode)report.GameMode))
			{
				// In Champions League modes the cause is read on its own: 0 means the opponent
				// gave up, 3 or 4 means time ran out, 1 is the normal rule, and anything else uses
				// the "_2" text.
				if (detail.Cause == 0)//对手挂机
				{
					reportCause = LanguageManager.GetValue("OpponentGiveUp");
				}
				else if (detail.Cause == 3 || detail.Cause == 4)//访问逾时
				{
					reportCause = LanguageManager.GetValue("Battle_TimeUp");
				}
				else if (detail.Cause == 1)//正常规则
				{
					reportCause = LanguageManager.GetValue(report.GameResult == 1 ? "Battle_Win_1" : "Battle_Lose_1");
				}
				else
				{
					reportCause = LanguageManager.GetValue(report.GameResult == 1 ? "Battle_Win_2" : "Battle_Lose_2");
				}
			}
			else if (report.GameMode == (int)GameMode.EW1v1Mode && detail.Cause == 0)
			{
				reportCause = LanguageManager.GetValue("OpponentGiveUp");
			}
			
			StringBuilder sb2 = new StringBuilder(50);
			sb2.AppendLine(LanguageManager.GetValue("BRP_Mode") + Split + GetBattleReportTitle(report));
			// A detail timestamp of 0 falls back to the report's CreateAt; the time is shown as
			// month-day hour:minute.
			sb2.AppendLine(LanguageManager.GetValue("BRP_Time") + Split + MonoSingleton<TimeManager>.Inst.TimestampToClientTrustyTime(detail.Timestamp == 0 ? report.CreateAt : detail.Timestamp).ToString("MM-dd HH:mm"));
			sb2.AppendLine(LanguageManager.GetValue("BRP_Result") + Split + reportResult);
			sb2.AppendLine($"{LanguageManager.GetValue("BRP_Kills")}{Split}{detail.KillCount}");
			sb2.AppendLine($"{LanguageManager.GetValue("BRP_Deaths")}{Split}{detail.DestroyCount}");
			sb2.AppendLine($"{LanguageManager.GetValue("BRP_Damage")}{Split}{detail.Damage}");
			sb2.AppendLine(LanguageManager.GetValue("BRP_Reason") + Split + reportCause);
			sb2.AppendLine(LanguageManager.GetValue("BRP_Reward") + Split + GetMailRewardStr(detail.Reward));
			// The inactive line is left out in infinite battle modes.
			if (!GameModeHelper.IsInfiniteBattleMode((GameMode)report.GameMode))
			{
				sb2.AppendLine(LanguageManager.GetValue("BRP_Inactive") + Split + modeStr);
			}
			return sb2.ToString();
		}
		
		/// <summary>
		/// Parses a reward string through CfgDataUtils.ParseRewardList and lists the positive
		/// amounts as "name*amount, ", for example "Gold*100, Diamond*5". TrimEnd removes the
		/// trailing comma and space, and empty input or no positive amount gives the localized
		/// "Null" text.
		/// </summary>
		private string GetMailRewardStr(string reward)
		{
			if (string.IsNullOrEmpty(reward) == false)
			{
				var rewardItemList = CfgDataUtils.ParseRewardList(reward);
				string rewardStr = string.Empty;
				for (var i = 0; i < rewardItemList.Count; i++)
				{
					RewardContentItem item = rewardItemList[i];
					if (item.amount > 0)
					{
						rewardStr += LocalizeUtils.GetRewardResName(item) + "*" + item.amount.ToString() + ", ";
					}
				}
				rewardStr = rewardStr.TrimEnd(' ', ',');
				if (string.IsNullOrEmpty(rewardStr))
					return LanguageManager.GetValue("Null");
				return rewardStr;
			}
			return LanguageManager.GetValue("Null");
		}
		
		/// <summary>
		/// Joins entries as "name*amount" with a bare comma between them and skips only zero
		/// amounts. Unlike the string overload, empty input gives an empty string.
		/// </summary>
		private string GetMailRewardStr(System.Collections.Generic.Dictionary<string, int> rewards)
		{
			StringBuilder str = new StringBuilder();
			foreach (var reward in rewards)
			{
				if (reward.Value != 0)
				{
					str.Append(LocalizeUtils.GetRewardResName(new RewardContentItem(reward.Key + ":" + reward.Value.ToString())));
					str.Append('*');
					str.Append(reward.Value);
					str.Append(',');
				}
			}
			
			// 大于0说明存在数据，将最后的逗号去除
			if (str.Length > 0)
				str.Length -= 1;

			return str.ToString();
		}

		private string GetKeySuffix()
		{
			MailType type = (MailType) MailTypeIndex;
			// Battle reports and any other tab get an empty prefix.
			return type switch
			{
				MailType.MAIL_SYSTEM => sysMailSuffix,
				
				MailType.MAIL_TEAM => teamMailSuffix,
				
				_ => string.Empty,
			};
		}

		public void OnTapTranslate()
		{
			// The button is hidden first so that further taps cannot send the same request again
			// while it is pending.
			TranslateVisible = false;

			if (!string.IsNullOrEmpty(MailContent) && CustomUI.LinkImageText.CanTranslate(MailContent))
			{
				// The response is handled only if it contains "#title", and then "#context" is
				// read without a check. The result is cached under the mail that was translated,
				// and shown only if that mail is still selected.
				IMail requestMail = lastSelectMailItem.mail;
				// The mail, prefix and key are taken before the request, so a late reply is stored
				// under the mail it was asked for even if another row or tab is selected by then.
				string requestSuffix = GetKeySuffix();
				string requestKey = requestSuffix + requestMail.GetId().ToString();
				// Sends the original title, the content shown right now and the device's system
				// language to the "TranslateMail" call.
				AsyncJsonRPC.Request("TranslateMail", requestMail.GetTitle(), MailContent, Application.systemLanguage.ToString()).OnRequestSuccess(result =>
				{
					if (result.ContainsKey("#title"))
					{
						string title = result["#title"].ToString();
						string content = result["#context"].ToString();

						translateMailsTitle[requestKey] = title;
						translateMails[requestKey] = content;
						
						if (lastSelectMailItem != null && lastSelectMailItem.mail == requestMail && GetKeySuffix() == requestSuffix)
						{
							MailTitle = title;
							MailContent = content;
							// RefreshMailInfo reads the new cache entry again and, because the key
							// is now cached, leaves the translate button hidden.
							RefreshMailInfo();
						}
					}
				});
			}
		}

		/// <summary>
		/// objs[0] is the link type and objs[1] its text; the bubble allows a jump only when the
		/// type is "url".
		/// </summary>
		public void OnTapLink(object[] objs)
		{
			string type = objs[0].ToString();
			string text = objs[1].ToString();

			MonoSingletonAC<BubbleManager>.Inst.Show("MailBubble", BubbleDirection.RightTop, 
				PageParam.Hash("text", text, "canJump", type == "url"));
		}

		private void OnTapBattleInfo()
		{
			// BattleDetail must deserialize to a JSON object; otherwise the as-cast gives null and
			// the next assignment throws NullReferenceException.
			System.Collections.Generic.Dictionary<string, object> json = MiniJSON.Json.Deserialize(lastSelectMailItem.battleReport.BattleDetail) as System.Collections.Generic.Dictionary<string, object>;
			// Before the detail is serialized again for the popup, "w" is set to the report's
			// result and "id" to the player's id.
			json["w"] = lastSelectMailItem.battleReport.GameResult;
			json["id"] = Singleton<UserProfile>.Inst.PlayerId;
			
			if (GameModeHelper.IsInfiniteBattleMode((GameMode) lastSelectMailItem.battleReport.GameMode))
			{
				//无限回合
				PageMgr.ShowPopPage("PopPage_BattleDetailInfinite", PageParam.Hash("data", MiniJSON.Json.Serialize(json), "shareVisible", true));
			}
			else
			{
				//非无限回合
				PageMgr.ShowPopPage("PopPage_BattleDetail", PageParam.Hash("data", MiniJSON.Json.Serialize(json), "gameModeId", lastSelectMailItem.battleReport.GameMode, "shareVisible", true, "friendlyFlag", lastSelectMailItem.battleReport.FriendlyFlag));
			}
		}

		/// <summary>
		/// Collects or uncollects the selected battle report through the handler; the tip text
		/// follows the bool that the handler passes back.
		/// </summary>
		public void OnTapCollect()
		{
			BattleReport report = lastSelectMailItem.battleReport;

			if (report == null)
			{
				return;
			}

			//先校验
			if (report.Collect == 0)
			{
				// The limit is checked only when collecting, against the number of reports already
				// marked collected. Uncollecting is never blocked.
				if (MonoSingleton<BattleReportHandler>.Inst.BattleReports.Count(battleReport => battleReport.Collect == 1) >= CfgDataCollection.GetMiscCfgData().BattleReportCollectLimit)
				{
					MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("BattleReportCollectFullTip"));
					return;
				}
			}

			MonoSingleton<BattleReportHandler>.Inst.Collect(report, isCollect =>
			{
				MonoSingletonAC<TipsMgr>.Inst.Create(isCollect ? LanguageManager.GetValue("BattleReportCollectSuccessTip") : LanguageManager.GetValue("BattleReportCollectCancelTip"));
			});
		}

		/// <summary>
		/// One list row. mail is set for system and team rows and battleReport for battle rows.
		/// Type is 0 for system rows, 1 for team rows and the battle MailType value for battle
		/// rows.
		/// </summary>
		public class MailItem : UIBinding.ItemContext
		{
			public IMail mail;
			public BattleReport battleReport;

			private readonly UIBinding.IntProperty _privateTypeProperty = new UIBinding.IntProperty();
			private readonly UIBinding.Property<string> _privateMailTitleProperty = new UIBinding.Property<string>();
			private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
			private readonly UIBinding.IntProperty _privateGameResultProperty = new UIBinding.IntProperty();
			private readonly UIBinding.Property<string> _privateGameResultStrProperty = new UIBinding.Property<string>();
			private readonly UIBinding.BoolProperty _privateIsReadProperty = new UIBinding.BoolProperty();
			private readonly UIBinding.BoolProperty _privateIsSelectProperty = new UIBinding.BoolProperty();
			private readonly UIBinding.BoolProperty _privateIsCollectProperty = new UIBinding.BoolProperty();
			private readonly UIBinding.BoolProperty _privateHasTipProperty = new UIBinding.BoolProperty();
			private readonly UIBinding.BoolProperty _privateHasAttachmentProperty = new UIBinding.BoolProperty();

			public int Type
			{
				get => _privateTypeProperty.GetValue();
				set => _privateTypeProperty.SetValue(value, false);
			}

			public string MailTitle
			{
				get => _privateMailTitleProperty.GetValue();
				set => _privateMailTitleProperty.SetValue(value, false);
			}

			public string Time
			{
				get => _privateTimeProperty.GetValue();
				set => _privateTimeProperty.SetValue(value, false);
			}

			public int GameResult
			{
				get => _privateGameResultProperty.GetValue();
				set => _privateGameResultProperty.SetValue(value, false);
			}

			public string GameResultStr
			{
				get => _privateGameResultStrProperty.GetValue();
				set => _privateGameResultStrProperty.SetValue(value, false);
			}

			public bool IsRead
			{
				get => _privateIsReadProperty.GetValue();
				set => _privateIsReadProperty.SetValue(value, false);
			}

			public bool IsSelect
			{
				get => _privateIsSelectProperty.GetValue();
				set => _privateIsSelectProperty.SetValue(value, false);
			}

			public bool IsCollect
			{
				get => _privateIsCollectProperty.GetValue();
				set => _privateIsCollectProperty.SetValue(value, false);
			}

			public bool HasTip
			{
				get => _privateHasTipProperty.GetValue();
				set => _privateHasTipProperty.SetValue(value, false);
			}

			public bool HasAttachment
			{
				get => _privateHasAttachmentProperty.GetValue();
				set => _privateHasAttachmentProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// One reward cell in the detail view. Type is 1 for planes, 2 for emoji and 0 for other
		/// rewards, and only the icon field matching that type is set.
		/// </summary>
		public class MailRewardItem : UIBinding.ItemContext
		{
			public RewardContentItem rewardItem;

			private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
			private readonly UIBinding.IntProperty _privateAmountProperty = new UIBinding.IntProperty();
			private readonly UIBinding.Property<string> _privatePlaneIconProperty = new UIBinding.Property<string>();
			private readonly UIBinding.BoolProperty _privateIsReceivedProperty = new UIBinding.BoolProperty();
			private readonly UIBinding.Property<int> _privateTypeProperty = new UIBinding.Property<int>();
			private readonly UIBinding.Property<string> _privateEmojiIconProperty = new UIBinding.Property<string>();

			public string Icon
			{
				get => _privateIconProperty.GetValue();
				set => _privateIconProperty.SetValue(value, false);
			}

			public int Amount
			{
				get => _privateAmountProperty.GetValue();
				set => _privateAmountProperty.SetValue(value, false);
			}

			public string PlaneIcon
			{
				get => _privatePlaneIconProperty.GetValue();
				set => _privatePlaneIconProperty.SetValue(value, false);
			}

			public bool IsReceived
			{
				get => _privateIsReceivedProperty.GetValue();
				set => _privateIsReceivedProperty.SetValue(value, false);
			}

			public int Type
			{
				get => _privateTypeProperty.GetValue();
				set => _privateTypeProperty.SetValue(value, false);
			}

			public string EmojiIcon
			{
				get => _privateEmojiIconProperty.GetValue();
				set => _privateEmojiIconProperty.SetValue(value, false);
			}

			/// <summary>
			/// Type 1 cells open the plane info popup in view mode with rewardItem.k2; every other
			/// cell shows the reward bubble through ActivityManager.
			/// </summary>
			public void OnTapShowInfo()
			{
				if (Type == 1)
				{
					PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash("planeCode", rewardItem.k2, "IsViewMode", true));
					return;
				}

				MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(rewardItem, BubbleDirection.RightTop, 0d, 0f);
			}
		}
	}
}

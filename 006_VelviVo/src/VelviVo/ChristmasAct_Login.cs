/*
 * Lists the activity's login rewards and keeps them in step with the profile. Showing the page
 * subscribes to profile updates and refreshes; dismissing unsubscribes.
 */
using Dravinix;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
namespace VelviVo
{
	public class ChristmasAct_Login : AbstractPage
	{
		public UIBinding.Collection<ChristmasActLoginItem> RewardList { get; } = new UIBinding.Collection<ChristmasActLoginItem>();
		        
		public string IconTitle { get => _privateIconTitleProperty.GetValue (); set => _privateIconTitleProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateIconTitleProperty = new UIBinding.Property<string>();

		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			Messenger.AddListener("UserProfileUpdate", Refresh);
			Refresh();
		}

		public override void OnDismiss(bool destroyed)
		{
			Messenger.RemoveListener("UserProfileUpdate", Refresh);
		}

		private void Refresh()
		{
			// With no active period nothing is rebuilt, so the list keeps whatever it showed
			// before.
			if (CfgDataCollection.GetChristmasActCfgData().GetActivePeriod() == null)
			{
				return;
			}
			var rewards = CfgDataCollection.GetChristmasActCfgData().LoginRwds;
			for (var i = 0; i < rewards.Count; i++)
			{
				// One cell per configured reward is fetched by index from the bound collection.
				// With 7 rewards, the titles get 1 to 7 and only index 6 is marked last.
				var item = UIBindingHelper.GetItem<ChristmasActLoginItem>(i, RewardList);
				item.Init(rewards[i], true);
				item.Title = LanguageManager.GetValue("OneDay", i + 1);
				item.IsLast = i == rewards.Count - 1;
				item.State = (int)ProfileMgr.ChristmasActProfile.GetLoginTaskState(i);
			}
		}
	}
}

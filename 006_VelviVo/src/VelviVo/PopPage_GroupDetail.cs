/*
 * Shows the members of the current group in a popup titled from the "title" page parameter. Update
 * runs every frame and rebuilds the item list: first one item per actor, then empty slots up to
 * MaxPlayerCount, and finally it trims the list to that count. When there is no current group, the
 * page hides itself.
 */
using Dravinix;
using Dravinix.Realtime;
using UIBinding;

namespace VelviVo
{
	public class PopPage_GroupDetail : AbstractPage<GroupDetailModel>
	{
		public override void OnCreate()
		{

		}

		public override void OnDismiss(bool destroyed)
		{

		}

		public override void OnBringIn()
		{
			StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue(Param.TryPopGet<string>("title", null)));
		}

		void Update()
		{
			Group g = MonoSingleton<GroupMgr>.Inst.CurrentGroup;
			if (g != null)
			{
				int i = 0;
				// Filled slots come first. For example, 2 actors with a maximum of 4 fill items 0
				// and 1 here; items 2 and 3 become empty slots below.
				foreach (var player in g.ActorProperties)
				{
					UIBindingHelper.GetItem<GroupItem>(i, StandardModel.ItemList).SetUpWithMode(player.Key, player.Value, g);
					++i;
				}
				int cnt = g.MaxPlayerCount;
				for (; i < cnt; ++i)
				{
					UIBindingHelper.GetItem<GroupItem>(i, StandardModel.ItemList).SetUpWithMode(null, null, g);
				}
				// Removes items left over from an earlier, larger rebuild so the list never holds
				// more than cnt entries.
				PageHepler.RemoveMoreoutItem<UIBinding.Collection<GroupItem>>(cnt, StandardModel.ItemList);
			}
			else
			{
				Hide(true);
			}
		}
	}
}

/*
 * Builds the honor-rewards popup once, in OnCreate. HOFRewardItem binds an avatar id and a name
 * for one reward entry. The page fills its item list from the configured team range, and fills the
 * tip list from a localized text chosen by the season state, with one tip per line.
 */
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
	public class HOFRewardItem : UIBinding.ItemContext
	{

		public int TeamAvatar
		{
			get
			{
				return ((UIBinding.Property<int>)this._privateTeamAvatarProperty).GetValue();
			}
			set
			{
				((UIBinding.Property<int>)this._privateTeamAvatarProperty).SetValue(value, false);
			}
		}

		public string Name
		{
			get
			{
				return this._privateNameProperty.GetValue();
			}
			set
			{
				this._privateNameProperty.SetValue(value, false);
			}
		}

		private readonly global::UIBinding.IntProperty _privateTeamAvatarProperty = new global::UIBinding.IntProperty();

		private readonly global::UIBinding.Property<string> _privateNameProperty = new global::UIBinding.Property<string>();
	}

	public class PopPage_HOFRewards : AbstractPage
	{
		public string Title
		{
			get
			{
				return this._privateTitleProperty.GetValue();
			}
			set
			{
				this._privateTitleProperty.SetValue(value, false);
			}
		}

		public UIBinding.Collection<HOFRewardItem> ItemList
		{
			get
			{
				return this._privateItemList;
			}
		}

		public UIBinding.Collection<RuleTips> TipList { get; } = new UIBinding.Collection<RuleTips>();

		private readonly global::UIBinding.Property<string> _privateTitleProperty = new global::UIBinding.Property<string>();

		private readonly UIBinding.Collection<HOFRewardItem> _privateItemList = new UIBinding.Collection<HOFRewardItem>();

		public override void OnCreate()
		{
			Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("HonorRewards"));
			// The config is expected to hold "begin-end"; for example "3-5" gives team ids 3, 4
			// and 5.
			string[] teamIdsStr = CfgDataCollection.GetMiscCfgData().HOFTeamAvatars.Split('-');
			int beginTeamId = int.Parse(teamIdsStr[0]);
			int endTeamId = int.Parse(teamIdsStr[1]);
			int index = 0;
			for (int i = beginTeamId; i <= endTeamId; ++i)
			{
				HOFRewardItem item = UIBindingHelper.GetItem<HOFRewardItem>(index++, ItemList);
				// The id is written twice in decimal: 3 becomes 303 and 12 becomes 1212.
				item.TeamAvatar = i * 100 + i;
				item.Name = LocalizeUtils.GetTeamAvatarName(i);
			}
			// The newer text key is used once the season profile reports it has reached the
			// divide-board season.
			string value = ProfileMgr.SeasonProfile.IsReachDivideBoardSeason ? LanguageManager.GetValue("HOFReward_New") : LanguageManager.GetValue("HOFReward");
			// Each newline-separated line becomes its own RuleTips entry, in order.
			string[] array = value.Split('\n');
			for(int i = 0; i < array.Length; ++i)
			{
				UIBindingHelper.GetItem<RuleTips>(i, TipList).Tips = array[i];
			}
		}

		public override void OnBringIn()
		{
		}
	}
}

/*
 * Holds an icon, its scale and a season title for one champions honour entry, and on tap shows a
 * bubble at the top with the reward's localized name and description.
 */
using Dravinix;

namespace VelviVo
{
	public class PersonInfoChampionsHonourItem: UIBinding.ItemContext
	{
		private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        
		public string Icon
		{
			get { return _privateIconProperty.GetValue(); }
			set { _privateIconProperty.SetValue(value); }
		}
        
		private readonly UIBinding.Property<UnityEngine.Vector3> _privateIconScaleProperty = new UIBinding.Property<UnityEngine.Vector3>();
        
		public UnityEngine.Vector3 IconScale
		{
			get { return _privateIconScaleProperty.GetValue(); }
			set { _privateIconScaleProperty.SetValue(value); }
		}
        
		private readonly UIBinding.Property<string> _privateSeasonTitleProperty = new UIBinding.Property<string>();
        
		public string SeasonTitle
		{
			get { return _privateSeasonTitleProperty.GetValue(); }
			set { _privateSeasonTitleProperty.SetValue(value); }
		}
		
		public string ConstType;
		
		public void OnTapIcon()
		{
			string name = "";
			string desc = "";
			// SeasonTitle must read as "S" followed by digits; every "S" is stripped, so "S12"
			// becomes 12 for the lookup. Any other text makes Int32.Parse throw, and a null title
			// throws on Replace.
			LocalizeUtils.GetChampionsRewardNameAndDesc(ConstType, System.Int32.Parse(SeasonTitle.Replace("S", "")), out name, out desc);
			MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Top,
				PageParam.Hash(
					"title", name,
					"msg", desc,
					"posOffset", new UnityEngine.Vector2(0, -37)
				));
		}
	}
}

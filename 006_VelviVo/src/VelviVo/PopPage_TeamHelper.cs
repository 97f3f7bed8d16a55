/*
 * Fills a help popup with five tip lists, each built from one localized string split into lines.
 * OnCreate sets the title once. OnBringIn reloads every list each time the page is shown, so the
 * lists always match the current language table. All five lists go through RefreshInfo, which
 * reuses existing RuleTips items by index rather than rebuilding them.
 */
using UIBinding;

namespace VelviVo
{
    public class PopPage_TeamHelper : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value,false);
        }
        public Collection<RuleTips> PositionInfoList => _privatePositionInfoList;
        public Collection<RuleTips> ChestInfoList => _privateChestInfoList;
        public Collection<RuleTips> DonateInfoList => _privateDonateInfoList;
        public Collection<RuleTips> EmpireInfoList => _privateEmpireInfoList;
        public Collection<RuleTips> TeamLogInfoList => _privateTeamLogInfoList;
        public override void OnCreate()
        {
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TeamIntroTitle"));
        }

        public override void OnBringIn()
        {
            var info = LanguageManager.GetValue("TeamPositionIntro");
            RefreshInfo(info, PositionInfoList);
            info = LanguageManager.GetValue("TeamChestDes");
            RefreshInfo(info, ChestInfoList);
            info = LanguageManager.GetValue("BlueprintDonationDes");
            RefreshInfo(info, DonateInfoList);
            info = LanguageManager.GetValue("EmpireWarDes");
            RefreshInfo(info, EmpireInfoList);
            info = LanguageManager.GetValue("TeamLogDes");
            RefreshInfo(info, TeamLogInfoList);
        }

        /// <summary>
        /// Turns each newline-separated line of fullText into one RuleTips item at the same index,
        /// then trims any leftovers. For example, a three-line text shown after a five-line one
        /// reuses items 0 to 2 and removes items 3 and 4. A null or empty text clears the list
        /// instead.
        /// </summary>
        private void RefreshInfo(string fullText, Collection<RuleTips> collection)
        {
            if (string.IsNullOrEmpty(fullText))
            {
                collection.Clear();
                return;
            }
           var infos = fullText.Split('\n');
            for (int i = 0; i < infos.Length; i++)
            {
                var item = UIBindingHelper.GetItem<RuleTips>(i, collection);
                item.Tips = infos[i];
            }
            PageHepler.RemoveMoreoutItem(infos.Length, collection);
        }

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        private readonly Collection<RuleTips> _privatePositionInfoList = new Collection<RuleTips>();

        private readonly Collection<RuleTips> _privateChestInfoList = new Collection<RuleTips>();

        private readonly Collection<RuleTips> _privateDonateInfoList = new Collection<RuleTips>();

        private readonly Collection<RuleTips> _privateEmpireInfoList = new Collection<RuleTips>();

        private readonly Collection<RuleTips> _privateTeamLogInfoList = new Collection<RuleTips>();
    }
}

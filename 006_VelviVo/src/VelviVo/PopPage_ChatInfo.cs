/*
 * Shows either team info or a personal profile as a single tab, chosen by whether the page
 * parameters contain a Team key.
 */
namespace VelviVo
{
    using UIBinding;

    public class PopPage_ChatInfo : PopTabsPage
    {
       
        public override void OnCreate()
        {
            this.CloseVisible = true;
        }

        
        public override void OnBringIn()
        {
            if (Param.ContainsKey("Team"))
            {
                SetTapPages("Team_TeamInfo");
                this.BtnText1 = LanguageManager.GetValue("Team_Title");
                // Only the first tab gets a label; the other two are set to null so text from an
                // earlier opening does not remain.
                this.BtnText2 = null;
                this.BtnText3 = null;
            }
            else
            {
                SetTapPages("Profile_Person");
                this.BtnText1 = LanguageManager.GetValue("Profile_Title");
                this.BtnText2 = null;
                this.BtnText3 = null;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Parameters are cleared on dismiss, so the Team key does not carry over into the next
            // opening.
            Param.Clear();          
        }

    }
}

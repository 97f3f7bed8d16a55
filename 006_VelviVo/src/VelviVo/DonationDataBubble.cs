/*
 * Shows the local player's donation count against their limit, and the remaining cooldown, in a
 * bubble. OnBringIn starts UpdatePerSec immediately and repeats it every second; OnDismiss stops
 * it.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class DonationDataBubble : AbstractBubble 
    {
        private readonly Property<string> _privateDonationCountProperty = new Property<string>();

        public string DonationCount
        {
            get { return _privateDonationCountProperty.GetValue(); }
            set { _privateDonationCountProperty.SetValue(value); }
        }

        private readonly Property<string> _privateCoolingTimeProperty = new Property<string>();

        public string CoolingTime
        {
            get { return _privateCoolingTimeProperty.GetValue(); }
            set { _privateCoolingTimeProperty.SetValue(value); }
        }
        
        public override void OnBringIn()
        {
            base.OnBringIn();
            InvokeRepeating(nameof(UpdatePerSec),0f,1f);
        }
        
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            // With no arguments, CancelInvoke stops every pending Invoke on this behaviour,
            // including the repeating refresh.
            CancelInvoke();
        }

        public void UpdatePerSec()
        {
            DonationProfile which = ProfileMgr.TeamProfile.GetTeamMember(UserProfile.Inst.id).DonationProfile;
            // Reads as "donated/limit", where the limit comes from the rank derived from the
            // player's medal; for example, "3/10".
            DonationCount = which.DonationNum.ToString() + "/" +
                            CfgDataCollection.GetRankEtcCfgData().GetDonateLimit(CfgDataCollection.GetRankEtcCfgData().GetRank(UserProfile.Inst.Medal)).ToString();
            // The cooldown is formatted with the hour as its time unit.
            CoolingTime = TimeFormatter.FormatTime(which.DonationCoolingTime, TimeFormatter.TimeUnitType.Hour);
        }
    }
}

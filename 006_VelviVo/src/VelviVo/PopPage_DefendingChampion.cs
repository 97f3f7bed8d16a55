/*
 * Popup that shows a team's name and avatar: each time it opens it asks the page-record profile to
 * sync the world dominator record, then reads teamName and teamAvatar from the page parameters
 * through TryPopGet.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class PopPage_DefendingChampion : AbstractPage
    {
        private readonly Property<string> _privateTeamAvatarProperty    = new Property<string>();
        private readonly Property<string> _privateTeamNameProperty      = new Property<string>();
        public string TeamAvatar      { get { return _privateTeamAvatarProperty.GetValue();    } set { _privateTeamAvatarProperty.SetValue(value, false);} }
        public string TeamName        { get { return _privateTeamNameProperty.GetValue();      } set { _privateTeamNameProperty.SetValue(value, false); } }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            ProfileMgr.PageRecordProfile.SyncWorldDominatorRecord();
            TeamName = Param.TryPopGet<string>("teamName");
            TeamAvatar = Param.TryPopGet<string>("teamAvatar");
        }
    }
}

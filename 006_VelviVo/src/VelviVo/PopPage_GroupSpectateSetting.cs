/*
 * Shows a popup that lets a player turn spectating on or off for the group handed in as "group".
 * OnBringIn reads the current setting into AllowSpectate, the open and close taps change only that
 * local value, and OnTapConfirm sends it. Turning spectating off while spectators are present
 * first asks for confirmation, and DoSet then sends the command to the group and closes the page
 * after success.
 */
using Dravinix.Realtime;
using Dravinix;
using Dravinix.Tools;
using UIBinding;

namespace VelviVo
{
    public class PopPage_GroupSpectateSetting : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        
        public bool AllowSpectate
        {
            get => _privateAllowSpectateProperty.GetValue();
            set => _privateAllowSpectateProperty.SetValue(value);
        }

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly BoolProperty _privateAllowSpectateProperty = new BoolProperty();

        private ISpectatedGroup _group;
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SpectatorSettings"));
        }

        public override void OnBringIn()
        {
            // TryPopGet removes "group" from the parameters, so the same page needs a fresh
            // parameter on each bring-in; when it is missing, the page hides at once.
            _group = Param.TryPopGet("group", (ISpectatedGroup)null);
            if (_group == null)
            {
                HideNow(true);
                return;
            }

            if (_group is Group)
            {
                AllowSpectate = _group?.AllowSpectator ?? ProfileMgr.LocalUserProfile.AllowSpectator;   
            }
            else
            {
                AllowSpectate = _group.AllowSpectator;
            }
        }

        private void SetOpen()
        {
            AllowSpectate = true;
        }

        private void SetClose()
        {
            AllowSpectate = false;
        }

        private void OnTapConfirm()
        {
            // A spectator count of null is treated as 0, so the confirmation dialog appears only
            // when the user is closing spectating and at least one spectator is present.
            if (!AllowSpectate && (_group?.SpectatorCount ?? 0) > 0)
            {
                DialogPage.Show("Tip", "ConfirmCloseSpectator", string.Empty, "Cancel", null, "Confirm", () =>
                {
                    DoSet(false);
                }, true, true, null, "H_BTN_Red_S");
                return;
            }
            DoSet(AllowSpectate);
        }

        private void DoSet(bool allow)
        {
            // For a plain Group, the choice is written to the local profile before the battle
            // check and before the command is sent, so it is stored even when nothing is sent.
            if (_group is Group)
            {
                ProfileMgr.LocalUserProfile.AllowSpectator = allow;
            }

            // A started TBGroup battle shows a tip and closes the page without changing the group.
            if (_group is TBGroup tbGroup && tbGroup.IsBattleStarted)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("BattleStartInProgress");
                Hide(true);
                return;
            }

            // The page stays open until the command succeeds; only closing spectating shows the
            // extra tip.
            _group?.SetGroupAllowSpectator(allow).OnCommandSuccess(t =>
            {
                if (!allow)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("SpectatorClosedTip");
                }
                Hide(true);});
        }
    }
}

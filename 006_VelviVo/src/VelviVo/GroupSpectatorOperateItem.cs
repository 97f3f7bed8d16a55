/*
 * Builds one reusable row of a spectator list from a group's actor data, and turns the row's taps
 * into kick or invite actions. FillData must run before either tap handler, because it stores the
 * group and client id those handlers read. The handlers take separate routes for TBGroup and for
 * other groups: a started TBGroup battle blocks both actions, and other groups need the local user
 * to be the group master before a kick is sent.
 */
using System.Collections.Generic;
using Dravinix;
using Dravinix.Realtime;
using UIBinding;

namespace VelviVo
{
    public class GroupSpectatorOperateItem: ItemContext
    {
        public string Avatar
        {
            get => _privateAvatarProperty.GetValue();
            set => _privateAvatarProperty.SetValue(value);
        }
        
        public string Alias
        {
            get => _privateAliasProperty.GetValue();
            set => _privateAliasProperty.SetValue(value);
        }
        
        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }
        
        public bool CanOperate
        {
            get => _privateCanOperateProperty.GetValue();
            set => _privateCanOperateProperty.SetValue(value);
        }

        public bool IsMe
        {
            get => _privateIsMeProperty.GetValue();
            set => _privateIsMeProperty.SetValue(value);
        }
        
        public string ClientId { get; private set; }

        /// <summary>
        /// Group passed to the latest FillData call; a null group makes OnTapKick do nothing.
        /// </summary>
        private IGroup _group;

        private readonly Property<string> _privateAvatarProperty = new Property<string>();
        private readonly Property<string> _privateAliasProperty = new Property<string>();
        private readonly IntProperty _privateLevelProperty = new IntProperty();
        private readonly BoolProperty _privateCanOperateProperty = new BoolProperty();
        private readonly BoolProperty _privateIsMeProperty = new BoolProperty();

        public void FillData(Dictionary<string, object> data, IGroup group)
        {
            _group = group;

            // An empty slot clears the id, avatar, alias, level, self flag and operate flag left
            // by whatever the reused row held before.
            if (data == null)
            {
                ClientId = string.Empty;
                Avatar = string.Empty;
                Alias = string.Empty;
                Level = 0;
                CanOperate = false;
                IsMe = false;
                return;
            }

            ClientId = data.Get<string>((byte)ActorProperty.ClientId);
            Avatar = UIDataUtils.GetAvatarSprite(data.Get<string>((byte)ActorProperty.Pic));
            Alias = data.Get<string>((byte)ActorProperty.PlayerName);
            Level = data.Get<int>((byte)ActorProperty.Level);
            
            // Compares the realtime session's client id with the row's id, so only the local
            // player's row is marked as self.
            IsMe = Dravinix.MonoSingleton<RealtimeMgr>.Inst.ClientId == ClientId;
            // TBGroup rows take their permission from the team profile's edit right for the local
            // user id; every other group type asks GroupMgr whether the local user is master.
            bool canOp = group is TBGroup ? ProfileMgr.TeamProfile.CanEditTeam(Singleton<UserProfile>.Inst.id) : Dravinix.MonoSingleton<GroupMgr>.Inst.IsMasterUser();
            // A user who has the right still gets no operate button on their own row.
            CanOperate = canOp && !IsMe;
        }

        private void OnTapKick()
        {
            if (_group == null)
                return;

            if (_group is TBGroup tbGroup)
            {
                if (tbGroup.IsBattleStarted)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("BattleStartInProgress");
                    return;
                }

                // TBGroup removals show no success tip, unlike the path below.
                tbGroup.RemovePlayer(ClientId);
                return;
            }
            
            if (Dravinix.MonoSingleton<GroupMgr>.Exist() && Dravinix.MonoSingleton<GroupMgr>.Inst.IsMasterUser())
            {
                // Takes a copy of the alias before the command is sent; the row can be refilled by
                // a later FillData before the success callback runs, and the tip must still name
                // the kicked player.
                var name = Alias;
                _group.RemovePlayer(ClientId).OnCommandSuccess((res) => MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PlayerKickedTip", name)));
            }
        }

        /// <summary>
        /// A TBGroup opens the invite popup with SingleInvite set, a Group opens it without that
        /// key, and any other IGroup type does nothing.
        /// </summary>
        private void OnTapInvite()
        {
            if (_group is TBGroup tbGroup)
            {
                if (tbGroup.IsBattleStarted)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("BattleStartInProgress");
                    return;
                }

                Camp camp = tbGroup.GetMyCamp();

                var param = PageParam.Hash("Group", _group, "SingleInvite", 1, "PlayerType", 1, "Camp", camp);
                PageMgr.ShowPopPage("PopPage_Invite", param);
            }
            else if (_group is Group group)
            {
                Camp camp = group.GetMyCamp();
                
                var param = PageParam.Hash("Group", group, "PlayerType", 1, "Camp", camp);
                PageMgr.ShowPopPage("PopPage_Invite", param);
            }
        }
    }
}

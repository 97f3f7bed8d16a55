/*
 * List item that shows one player's slot in a versus lobby: avatar, name, verification mark, VIP
 * badge, medals, equipped plane, cannon and missile, readiness and whether the slot is the local
 * player. Each public property forwards to a private Property object that AutoBind ties to a child
 * of the item's UI. Two entry points fill it from a player data dictionary. TerritoryBattle
 * applies Init's friend flag, visibility and waiting hint, then runs the private Setup. The public
 * Setup also records the game mode and a change-plane callback. Of the two, only the public Setup
 * ever sets CanChangePlane to true. OnTapChangePlane reports the player's equipped plane back
 * through that callback.
 */
using System.Collections.Generic;
using UIBinding;
using Dravinix;
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

namespace VelviVo
{
    public class UGUIVersusItem : ItemContext
    {
        /// <summary>
        /// Stored only by the public Setup, so TerritoryBattle leaves it at whatever it held
        /// before.
        /// </summary>
        public GameMode  gameMode;
        /// <summary>
        /// CurPlane and CurEggPlaneCode keep the raw codes from the last data set, so
        /// OnTapChangePlane can report them later.
        /// </summary>
        public string    CurPlane;
        public string    CurEggPlaneCode;
        private BoolProperty             _privateIsFriendProperty = new BoolProperty();
        private Property<string>         _privateAvatarProperty = new Property<string>();
        private Property<string>         _privateAliasProperty = new Property<string>();
        private IntProperty              _privateAliasTypeProperty = new IntProperty();
        private BoolProperty             _privateIsVipProperty = new BoolProperty();
        private IntProperty              _privateMedalProperty = new IntProperty();
        private Property<string>         _privateCannonProperty = new Property<string>();
        private Property<string>         _privateCannonNameProperty = new Property<string>();
        private Property<string>         _privateMissileProperty = new Property<string>();
        private Property<string>         _privateMissileNameProperty = new Property<string>();
        private Property<string>         _privatePlaneProperty = new Property<string>();
        private Property<string>         _privatePlaneNameProperty = new Property<string>();
        private BoolProperty             _privateReadyingProperty = new BoolProperty();
        private BoolProperty             _privateVisibleProperty = new BoolProperty();
        private ColorProperty            _privateDisplayColorProperty = new ColorProperty();
        private Property<string>         _privateWaitingHintProperty = new Property<string>();
        private BoolProperty             _privateIsMyselfProperty = new BoolProperty();
        private Property<bool>           _privateCanChangePlaneProperty = new Property<bool>();
        /// <summary>
        /// Set by the public Setup and cleared by the private one, so items filled through
        /// TerritoryBattle never call out on a tap.
        /// </summary>
        private System.Action<string>    OnTapChangePlaneCallBack;
        /// <summary>
        /// Sets the friend flag, visibility and hint, then fills the player fields. Null data
        /// leaves the slot visible but marked as not ready.
        /// </summary>
        public void TerritoryBattle(Dictionary<byte, object> playerGameData,bool friend ,string waitingHint)
        {
            Init(friend,waitingHint);
            Setup(playerGameData);
        }
        private void Setup(Dictionary<byte, object> playerGameData)
        {
            if (playerGameData != null)
            {
                // Each lookup passes a typed default as its second argument. For strings that
                // default is null, which then reaches the sprite and name helpers.
                Avatar =        playerGameData.Get((byte)OPTKParamKey.AVATAR,         (string)null).GetAvatarSprite();
                Alias =         playerGameData.Get((byte)OPTKParamKey.ALIAS,          (string)null);
                Medal =         playerGameData.Get((byte)OPTKParamKey.MEDAL,          0);
                IsVip =         playerGameData.Get((byte)OPTKParamKey.IS_VIP,          false);
                // AliasType reads IsVip, so IsVip must be assigned first. The result selects the
                // verified image through its VerifiedType index.
                AliasType =  PageHepler.GetAliasType(IsVip, playerGameData.Get((byte)OPTKParamKey.IS_AUTHENTICATED, false));
                var planeCode = playerGameData.Get((byte)OPTKParamKey.EQUIPPED_PLANE, (string)null);
                var eggPlaneCode = playerGameData.Get((byte)OPTKParamKey.EQUIPPED_EGG_PLANE, (string)null);
                CurPlane = planeCode;
                CurEggPlaneCode = eggPlaneCode;
                // Both the texture path and the display name take the egg plane code alongside the
                // base plane code.
                Plane =     planeCode.GetPlaneTexturePath(eggPlaneCode);
                PlaneName = planeCode.GetPlaneName(eggPlaneCode);
                var cannonCode = playerGameData.Get((byte)OPTKParamKey.EQUIPPED_WEAPON1, (string)null);
                Cannon =        cannonCode.GetWeaponSprite();
                CannonName =    cannonCode.GetWeaponName();
                var missileCode = playerGameData.Get((byte)OPTKParamKey.EQUIPPED_WEAPON2, (string)null);
                Missile =       missileCode.GetWeaponSprite();
                MissileName =   missileCode.GetWeaponName();
                // The slot is the local player when its session id equals the realtime client id.
                // A missing id yields null, which matches only a null ClientId.
                IsMyself =      playerGameData.Get((byte)OPTKParamKey.SESSION_ID, (string)null) == RealtimeMgr.Inst.ClientId;
                // Any slot with data shows the object bound to Readying.
                Readying = true;
            }
            else
            {
                // Without data only these four flags are reset. Avatar, name, medal and equipment
                // keep whatever values the item held before.
                IsMyself = false;
                Readying = false;
                IsVip = false;
                AliasType = 0;
            }

            // Clears the tap callback and hides the change-plane icon whether or not data was
            // given.
            OnTapChangePlaneCallBack = null;
            CanChangePlane           = false;
        }
        public void Init(bool friend,string waitingHint)
        {
            IsFriend = friend;
            Visible = true;
            WaitingHint = waitingHint;
        }

        /// <summary>
        /// Unlike the private overload, this one stores the mode and callback before reading data,
        /// and it can enable plane changing.
        /// </summary>
        public void Setup(Dictionary<string,object> playerGameData,GameMode _gameMode,System.Action<string> onTapChangePlane)
        {
            gameMode = _gameMode;
            OnTapChangePlaneCallBack = onTapChangePlane;
            if (playerGameData != null)
            {
                Avatar          = playerGameData.Get((byte)OPTKParamKey.AVATAR,           (string)null).GetAvatarSprite();
                Alias           = playerGameData.Get((byte)OPTKParamKey.ALIAS,            (string)null);
                IsVip           = playerGameData.Get((byte)OPTKParamKey.IS_VIP,            false);
                AliasType = PageHepler.GetAliasType(IsVip, playerGameData.Get((byte)OPTKParamKey.IS_AUTHENTICATED, false));
                Medal           = playerGameData.Get((byte)OPTKParamKey.MEDAL,            0);
                
                var planeCode   = playerGameData.Get((byte)OPTKParamKey.EQUIPPED_PLANE,   (string)null);
                var eggPlaneCode = playerGameData.Get((byte)OPTKParamKey.EQUIPPED_EGG_PLANE, (string)null);
                CurPlane = planeCode;
                CurEggPlaneCode = eggPlaneCode;
                Plane =         planeCode.GetPlaneTexturePath(eggPlaneCode);
                PlaneName =     planeCode.GetPlaneName(eggPlaneCode);
                var cannonCode = playerGameData.Get((byte)OPTKParamKey.EQUIPPED_WEAPON1, (string)null);
                Cannon = cannonCode.GetWeaponSprite();
                CannonName      = cannonCode.GetWeaponName();
                var missileCode = playerGameData.Get((byte)OPTKParamKey.EQUIPPED_WEAPON2, (string)null);
                Missile = missileCode.GetWeaponSprite();
                MissileName     = missileCode.GetWeaponName();
                IsMyself        = playerGameData.Get((byte)OPTKParamKey.SESSION_ID,       (string)null) == RealtimeMgr.Inst.ClientId;
                Readying        = true;
                // Plane changing is enabled only for the local player's own slot in the two
                // territory modes, and the early return skips the final assignment. For example,
                // the local player in TerritoryBattle gets true, while another player's slot ends
                // at false.
                if (IsMyself)
                {
                    if (gameMode == GameMode.TerritoryCapture || gameMode == GameMode.TerritoryBattle)
                    {
                        CanChangePlane = true;
                        return;
                    }
                }
            }
            else
            {
                IsMyself  = false;
                Readying  = false;
                IsVip = false;
                AliasType = 0;
            }
            // Reached on every other path, including null data, so the icon stays hidden unless
            // the case above returned.
            CanChangePlane = false;
        }

        [AutoBind("", BindingComponent.Bool_IsFriend)]
        public bool IsFriend
        {
            get { return _privateIsFriendProperty.GetValue(); }
            set { _privateIsFriendProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Avatar", BindingComponent.Image_Sprite)]
        public string Avatar
        {
            get { return _privateAvatarProperty.GetValue(); }
            set { _privateAvatarProperty.SetValue(value); }
        }
        
        [AutoBind("./Text_Name", BindingComponent.Text_Text)]
        public string Alias
        {
            get { return _privateAliasProperty.GetValue(); }
            set { _privateAliasProperty.SetValue(value); }
        }
        
        /// <summary>
        /// The int is an index into the image's VerifiedType set. Both Setup methods assign 0 when
        /// there is no data.
        /// </summary>
        [AutoBind("./Image_Verified", BindingComponent.Image_EnumIndex,"VerifiedType")]
        public int AliasType
        {
            get { return _privateAliasTypeProperty.GetValue(); }
            set { _privateAliasTypeProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Vip", BindingComponent.Active)]
        public bool IsVip
        {
            get { return _privateIsVipProperty.GetValue(); }
            set { _privateIsVipProperty.SetValue(value); }
        }
        
        [AutoBind("./Text_Medal", BindingComponent.Text_Text)]
        public int Medal
        {
            get { return _privateMedalProperty.GetValue(); }
            set { _privateMedalProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Badge/Image_Cannon", BindingComponent.Image_Sprite)]
        public string Cannon
        {
            get { return _privateCannonProperty.GetValue(); }
            set { _privateCannonProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Badge/Text_Cannon", BindingComponent.Text_Text)]
        public string CannonName
        {
            get { return _privateCannonNameProperty.GetValue(); }
            set { _privateCannonNameProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Badge/Image_Missile", BindingComponent.Image_Sprite)]
        public string Missile
        {
            get { return _privateMissileProperty.GetValue(); }
            set { _privateMissileProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Badge/Text_Missile", BindingComponent.Text_Text)]
        public string MissileName
        {
            get { return _privateMissileNameProperty.GetValue(); }
            set { _privateMissileNameProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Badge/Image_Plane", BindingComponent.Image_Sprite)]
        public string Plane
        {
            get { return _privatePlaneProperty.GetValue(); }
            set { _privatePlaneProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Badge/Text_Plane", BindingComponent.Text_Text)]
        public string PlaneName
        {
            get { return _privatePlaneNameProperty.GetValue(); }
            set { _privatePlaneNameProperty.SetValue(value); }
        }
        
        [AutoBind("./Text_UN", BindingComponent.Active)]
        public bool Readying
        {
            get { return _privateReadyingProperty.GetValue(); }
            set { _privateReadyingProperty.SetValue(value); }
        }
        
        /// <summary>
        /// Bound to the item's own object, so false would hide the whole slot. Init sets it true.
        /// </summary>
        [AutoBind(".", BindingComponent.Bool_Active)]
        public  bool Visible
        {
            get { return _privateVisibleProperty.GetValue(); }
            set { _privateVisibleProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_FlagBG", BindingComponent.Image_Color)]
        public   Color DisplayColor
        {
            get { return _privateDisplayColorProperty.GetValue(); }
            set { _privateDisplayColorProperty.SetValue(value); }
        }
        
        [AutoBind("./Text_WUN", BindingComponent.Text_Text)]
        public string WaitingHint
        {
            get { return _privateWaitingHintProperty.GetValue(); }
            set { _privateWaitingHintProperty.SetValue(value); }
        }
        
        [AutoBind("./Image_Avatar/Image_ready",BindingComponent.Active)]
        public bool IsMyself
        {
            get { return _privateIsMyselfProperty.GetValue(); }
            set { _privateIsMyselfProperty.SetValue(value); }
        }

        /// <summary>
        /// Shows the change-plane icon on the plane image. Only the public Setup ever turns it on.
        /// </summary>
        [AutoBind("./Image_Badge/Image_Plane/Image_ChangePlaneBg_Icon", BindingComponent.Active)]
        public bool CanChangePlane
        {
            get => _privateCanChangePlaneProperty.GetValue();
            set => _privateCanChangePlaneProperty.SetValue(value);
        }

        /// <summary>
        /// Reports the egg plane code when one is set and the base plane code otherwise. For
        /// example, CurPlane "A" with an empty CurEggPlaneCode sends "A". With no callback, as
        /// after the private Setup, the tap does nothing.
        /// </summary>
        public void OnTapChangePlane()
        {
            OnTapChangePlaneCallBack?.Invoke(string.IsNullOrEmpty(CurEggPlaneCode) ? CurPlane : CurEggPlaneCode);
        }
    }
}

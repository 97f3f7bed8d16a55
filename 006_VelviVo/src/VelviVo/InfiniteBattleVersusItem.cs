/*
 * Holds what one player's row on the Infinite Battle versus screen shows, and fills it from that
 * player's game-data dictionary. Each public property wraps a UIBinding property object, so
 * assigning it updates whatever UI is bound to it. Most string properties hold sprite or texture
 * paths and localized names resolved through UIDataUtils and LocalizeUtils, not raw codes. Setup
 * does all the filling: it reads the dictionary by numeric keys, picks the plane code to show,
 * then resolves the cannon and missile. With a null dictionary it resets only the VIP flag and
 * alias type, and every other field keeps its previous value.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// Bindable item context; the view reads the public properties, and only Setup writes them
    /// here.
    /// </summary>
    public class InfiniteBattleVersusItem : ItemContext
    {
        public string Avatar
        {
            get
            {
                return _privateAvatarProperty.GetValue();
            }
            set
            {
                _privateAvatarProperty.SetValue(value, false);
            }
        }

        public string Plane
        {
            get
            {
                return _privatePlaneProperty.GetValue();
            }
            set
            {
                _privatePlaneProperty.SetValue(value, false);
            }
        }
        public string PlaneName
        {
            get
            {
                return _privatePlaneNameProperty.GetValue();
            }
            set
            {
                _privatePlaneNameProperty.SetValue(value, false);
            }
        }

        public bool IsVip
        {
            get
            {
                return _privateIsVipProperty.GetValue();
            }
            set
            {
                _privateIsVipProperty.SetValue(value, false);
            }
        }

        public string Alias
        {
            get
            {
                return _privateAliasProperty.GetValue();
            }
            set
            {
                _privateAliasProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Backing field for AliasType, which is an int that PageHepler.GetAliasType derives in
        /// Setup.
        /// </summary>
        readonly UIBinding.IntProperty _privateAliasTypeProperty = new UIBinding.IntProperty();
        public int AliasType
        {
            get
            {
                return _privateAliasTypeProperty.GetValue();
            }
            set
            {
                _privateAliasTypeProperty.SetValue(value, false);
            }
        }

        readonly UIBinding.IntProperty _privateMedalProperty = new UIBinding.IntProperty();
        public int Medal
        {
            get
            {
                return _privateMedalProperty.GetValue();
            }
            set
            {
                _privateMedalProperty.SetValue(value, false);
            }
        }

        public string Cannon
        {
            get
            {
                return _privateCannonProperty.GetValue();
            }
            set
            {
                _privateCannonProperty.SetValue(value, false);
            }
        }

        public string CannonName
        {
            get
            {
                return _privateCannonNameProperty.GetValue();
            }
            set
            {
                _privateCannonNameProperty.SetValue(value, false);
            }
        }

        public string Missile
        {
            get
            {
                return _privateMissileProperty.GetValue();
            }
            set
            {
                _privateMissileProperty.SetValue(value, false);
            }
        }

        public string MissileName
        {
            get
            {
                return _privateMissileNameProperty.GetValue();
            }
            set
            {
                _privateMissileNameProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Backing binding objects for the string and bool properties above; each property getter
        /// and setter goes only through its own field.
        /// </summary>
        readonly UIBinding.Property<string> _privateAvatarProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privatePlaneProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<bool> _privateIsVipProperty = new UIBinding.Property<bool>();
        readonly UIBinding.Property<string> _privateAliasProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateCannonProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateCannonNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateMissileProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateMissileNameProperty = new UIBinding.Property<string>();

        /// <summary>
        /// PlaneCode and EggPlaneCode are plain auto-properties with no binding, so setting them
        /// does not refresh the UI; they keep the raw codes, while Plane and PlaneName hold what is
        /// displayed.
        /// </summary>
        public string PlaneCode { set; get; }
        public string EggPlaneCode { set; get; }

        public void Setup(Dictionary<string, object> playerGameData)
        {
            if(playerGameData != null)
            {
                // The avatar value read from the dictionary is turned into a sprite path before it
                // is bound.
                Avatar = UIDataUtils.GetAvatarSprite(playerGameData.Get<string>(177));
                Alias = playerGameData.Get<string>(7);
                Medal = playerGameData.Get<int>(182);
                IsVip = playerGameData.Get<bool>(179);
                // IsVip must already be set on the line above, because the alias type is computed
                // from it plus a second flag from the data.
                AliasType = PageHepler.GetAliasType(IsVip, playerGameData.Get<bool>(185));

                // The plane entry is read with the dictionary indexer under the key's string form,
                // then treated as a list whose first element is the only one used.
                var plane = playerGameData[((byte)172).ToString()];
                var planeItems = plane as List<object>;
                if(planeItems != null && planeItems.Count > 0)
                {
                    var planeItem = planeItems[0];
                    // The first element comes in one of two shapes: a dictionary with planeCode
                    // and eggPlaneCode, or a bare value that is itself the plane code.
                    var planeCode = planeItem as Dictionary<string, object>;

                    if (planeCode != null)
                    {
                        PlaneCode = planeCode["planeCode"].ToString();
                        EggPlaneCode = planeCode["eggPlaneCode"].ToString();
                        // A non-empty egg code takes priority for the picture and name. For
                        // example, planeCode "P1" with eggPlaneCode "" shows P1, but with
                        // eggPlaneCode "E2" it shows E2, while PlaneCode still stores "P1".
                        Plane = UIDataUtils.GetPlaneTexturePath(string.IsNullOrEmpty(EggPlaneCode) ? PlaneCode : EggPlaneCode);
                        PlaneName = LocalizeUtils.GetPlaneName(string.IsNullOrEmpty(EggPlaneCode) ? PlaneCode : EggPlaneCode);
                    }
                    else
                    {
                        // Bare-value shape: its string form is the plane code, and EggPlaneCode is
                        // not assigned on this path.
                        PlaneCode = planeItem.ToString();
                        Plane = UIDataUtils.GetPlaneTexturePath(PlaneCode);
                        PlaneName = LocalizeUtils.GetPlaneName(PlaneCode);
                    }
                }
                else
                {
                    // With no plane list, the category string is parsed into PlaneCategory, and
                    // Enum.Parse throws an ArgumentException if it names no member. The config's
                    // basic plane for that category is then shown, with the egg code cleared.
                    PlaneCategory planeCategory = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), playerGameData.Get<string>(82));
                    PlaneCode = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(planeCategory);
                    EggPlaneCode = "";
                    Plane = UIDataUtils.GetPlaneTexturePath(PlaneCode);
                    PlaneName = LocalizeUtils.GetPlaneName(PlaneCode);
                }
                // The cannon and the missile code are each resolved twice: to a weapon sprite and
                // to a localized weapon name.
                var cannon = playerGameData.Get<string>(189);
                Cannon = UIDataUtils.GetWeaponSprite(cannon);
                CannonName = LocalizeUtils.GetWeaponName(cannon);
                var missile = playerGameData.Get<string>(190);
                Missile = UIDataUtils.GetWeaponSprite(missile);
                MissileName = LocalizeUtils.GetWeaponName(missile);
            }
            else
            {
                // Null data resets only these two fields, so every other binding keeps whatever an
                // earlier Setup wrote.
                IsVip = false;
                AliasType = 0;
            }
            
        }
    }
}

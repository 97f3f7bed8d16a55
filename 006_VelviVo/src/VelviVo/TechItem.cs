/*
 * One node of the tech tree grid. SetUp assigns the node its index and a fixed layout position.
 * Refresh reads the current plane from Han.Inst, looks up the node's config by plane nature and
 * index, and computes whether it is open, its level progress, whether it is at max level, and
 * whether the next level is affordable. Refresh must follow SetUp because it reads Index, and
 * Click uses the plane code that only Refresh stores.
 */
using System.Collections.Generic;
using UnityEngine;
using UIBinding;
using Dravinix;
using Dravinix.Logic;

namespace VelviVo
{
    public class TechItem : ItemContext
    {
        private string curPlaneCode;
        private string curEggPlaneCode;
        /// <summary>
        /// A plain field that is not bound to the UI; Refresh resets it on each call.
        /// </summary>
        public bool IsFull;

        readonly IntProperty _privateIndexProperty = new IntProperty();
        public int Index
        {
            get
            {
                return _privateIndexProperty.GetValue();
            }
            set
            {
                _privateIndexProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Fixed layout of 27 nodes in rows, mirrored about x = 0 with about 300 units between
        /// rows. SetUp indexes it directly, so ids must lie between 0 and 26.
        /// </summary>
        public static readonly List<Vector2> Position = new List<Vector2>
        {
            new Vector2(0, 2002),
            
            new Vector2(0, 1702),
            
            new Vector2(0, 1402),
            
            new Vector2(-400, 1002),
            new Vector2(400, 1002),
            
            new Vector2(-400, 702),
            new Vector2(400, 702),
            
            new Vector2(-600, 302),
            new Vector2(-200, 302),
            new Vector2(200, 302),
            new Vector2(600, 302),
            
            new Vector2(-600, 2),
            new Vector2(-200, 2),
            new Vector2(200, 2),
            new Vector2(600, 2),
            
            new Vector2(-600, -298),
            new Vector2(-200, -298),
            new Vector2(200, -298),
            new Vector2(600, -298),
            
            new Vector2(-400, -698),
            new Vector2(400, -698),
            
            new Vector2(-400, -998),
            new Vector2(400, -998),
            
            new Vector2(-400, -1298),
            new Vector2(400, -1298),
            
            new Vector2(0, -1698),
            new Vector2(0, -1998),
        };

        readonly BoolProperty _privateIsOpenProperty = new BoolProperty();
        public bool IsOpen
        {
            get
            {
                return _privateIsOpenProperty.GetValue();
            }
            set
            {
                _privateIsOpenProperty.SetValue(value, false);
            }
        }

        readonly BoolProperty _privateIsMaxLevelProperty = new BoolProperty();
        public bool IsMaxLevel
        {
            get
            {
                return _privateIsMaxLevelProperty.GetValue();
            }
            set
            {
                _privateIsMaxLevelProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privateProgressProperty = new Property<string>();
        public string Progress
        {
            get
            {
                return _privateProgressProperty.GetValue();
            }
            set
            {
                _privateProgressProperty.SetValue(value, false);
            }
        }

        readonly Vector3Property _privatePosProperty = new Vector3Property();
        public Vector3 Pos
        {
            get
            {
                return _privatePosProperty.GetValue();
            }
            set
            {
                _privatePosProperty.SetValue(value, false);
            }
        }

        readonly Property<string> _privateIconProperty = new Property<string>();
        public string Icon
        {
            get
            {
                return _privateIconProperty.GetValue();
            }
            set
            {
                _privateIconProperty.SetValue(value, false);
            }
        }

        readonly BoolProperty _privateCanUpgradeProperty = new BoolProperty();
        public bool CanUpgrade
        {
            get
            {
                return _privateCanUpgradeProperty.GetValue();
            }
            set
            {
                _privateCanUpgradeProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// The Vector2 is widened to a Vector3 with z set to 0 when assigned to Pos.
        /// </summary>
        public void SetUp(int id)
        {
            Index = id;
            Pos = Position[id];
        }

        public void Refresh()
        {
            curPlaneCode = Han.Inst.CurrentPlaneCode;
            curEggPlaneCode = Han.Inst.CurrentEggPlaneCode;

            // Reset before any check, so an empty plane code leaves the node neither full nor
            // upgradable; the other bound values keep what they held.
            IsFull = false;
            CanUpgrade = false;
            if (!string.IsNullOrEmpty(curPlaneCode))
            {
                var planeNature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(curPlaneCode);
                var cfg = CfgDataCollection.GetTechCfgData().GetTechEtc(planeNature, Index);
                // A plane counts as owned when bought or when a usable egg plane exists for it; a
                // plane in a season trial also shows real levels.
                bool isPlaneOwned = ProfileMgr.PlaneProfile.IsPlaneOwned(curPlaneCode) ||
                    ProfileMgr.EggPlaneProfile.HasUsableEggPlane(curPlaneCode);
                Icon = cfg.TechIcon;
                if (isPlaneOwned || ProfileMgr.SeasonManualProfile.IsPlaneExperiencing(curPlaneCode))
                {
                    IsOpen = ProfileMgr.TechProfile.IsTechPosOpen(curPlaneCode, Index);

                    var curLev = ProfileMgr.TechProfile.GetTechLevel(curPlaneCode, Index);
                    var max = CfgDataCollection.GetTechCfgData().GetTechMaxLev(Index);
                    // Worked example: level 12 with max 10 is clamped to 10, giving "10/10" and
                    // IsMaxLevel. Level 3 with max 10 gives "3/10", and level 4's price is
                    // checked.
                    if (curLev >= max)
                    {
                        curLev = max;
                        IsMaxLevel = true;
                    }
                    else
                    {
                        IsMaxLevel = false;
                    }

                    Progress = IsOpen ? curLev + "/" + max : string.Empty;

                    IsFull = curLev >= max;
                    // Short-circuiting means the price of the next level is looked up only for
                    // open nodes below max level.
                    CanUpgrade = IsOpen && !IsMaxLevel && PosCanUpgrade(curLev + 1);
                }
                else
                {
                    IsOpen = false;
                    Progress = string.Empty;
                    IsMaxLevel = false;
                }
            }
        }

        /// <summary>
        /// Checks whether current resources cover the cost list configured for nextLev on this
        /// plane and node.
        /// </summary>
        private bool PosCanUpgrade(int nextLev)
        {
            var price = CfgDataCollection.GetTechCfgData().GetTechPrice(curPlaneCode, Index, nextLev).costList;
            return price.IsResEnough();
        }

        public override void Click()
        {
            // Clicks on closed nodes are ignored; open ones pass the stored plane code and this
            // node's index to the upgrade page.
            if (IsOpen)
            {
                PageMgr.ShowPopPage("PopPage_TechUpgrade", PageParam.Hash("curUpgradePlane", curPlaneCode, "techPos", Index));
            }
        }
    }
}

/*
 * Backs one character-slot cell on a plane's tech page with bindable values for its icon, quality
 * frame and art, slot state, and unlock-effect scale and alpha. A cell is filled in one of two
 * ways. Init works out whether the slot is locked or unlocked from config, tech progress and plane
 * ownership. InitInfo copies the state from a CharacterInfo. Click then picks a tip or a pop page
 * from the state, slot and plane code those calls stored. IsShared must be set before either init
 * call, since both read it, and ShowCanActivateEffect reuses its two DOTween tweeners after the
 * first run.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Logic;
using DG.Tweening;

namespace VelviVo
{
    public class PlaneCharSloatItem : ItemContext
    {
        readonly Property<string> _privateIconProperty = new Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }

        readonly Property<string> _privateCharQualityBgProperty = new Property<string>();
        public string CharQualityBg
        {
            get { return _privateCharQualityBgProperty.GetValue(); }
            set { _privateCharQualityBgProperty.SetValue(value, false); }
        }

        readonly Property<string> _privateCharQualityIconProperty = new Property<string>();
        public string CharQualityIcon
        {
            get { return _privateCharQualityIconProperty.GetValue(); }
            set { _privateCharQualityIconProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Holds a CharacterSlotState cast to int so the binding sees a plain number; Click
        /// compares it against the same casts.
        /// </summary>
        readonly IntProperty _privateCharStateProperty = new IntProperty();
        public int CharState
        {
            get { return _privateCharStateProperty.GetValue(); }
            set { _privateCharStateProperty.SetValue(value, false); }
        }

        readonly Property<string> _privateParticleIdProperty = new Property<string>();
        public string ParticleId
        {
            get { return _privateParticleIdProperty.GetValue(); }
            set { _privateParticleIdProperty.SetValue(value, false); }
        }

        readonly Property<Vector3> _privateUnlockedScaleProperty = new Property<Vector3>();
        public Vector3 UnlockedScale
        {
            get { return _privateUnlockedScaleProperty.GetValue(); }
            set { _privateUnlockedScaleProperty.SetValue(value, false); }
        }

        readonly FloatProperty _privateUnlockedAlphaProperty = new FloatProperty();
        public float UnlockedAlpha
        {
            get { return _privateUnlockedAlphaProperty.GetValue(); }
            set { _privateUnlockedAlphaProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Stored by Init or InitInfo and read by Click; before either runs they keep their
        /// defaults (null and 0).
        /// </summary>
        string CurPlaneCode;
        int SlotId;
        public CharacterInfo CharacterInfo;
        public PlaneCharacter PlaneCharacter;
        public bool IsShared;
        /// <summary>
        /// Built on the first ShowCanActivateEffect call; SetAutoKill(false) keeps them alive so
        /// later calls can restart them instead of creating new ones.
        /// </summary>
        private DG.Tweening.Tweener scaleTweener;
        private DG.Tweening.Tweener alphaTweener;

        /// <summary>
        /// Tip keys indexed by SlotId in Click. Entry 0 is empty because Click returns for slot 0
        /// before reaching the locked-tip branch. Entry 1 is used as a format string with a
        /// percentage, and entries 2 to 4 are passed to TipsMgr as they stand.
        /// </summary>
        List<string> lockedTips = new List<string>()
        {
            "",
            "SubAttributeRequirement1",
            "SubAttributeRequirement2",
            "SubAttributeRequirement3",
            "SubAttributeRequirement4"
        };

        /// <summary>
        /// Clears CharacterInfo and PlaneCharacter first so values left by an earlier InitInfo
        /// cannot make Click treat this slot as holding a character.
        /// </summary>
        public void Init(int sloatId, string curPlaneCode)
        {
            CurPlaneCode = curPlaneCode;
            SlotId = sloatId;
            CharacterInfo = null;
            PlaneCharacter = null;
            // A shared slot always shows an empty locked frame with state Locked, whatever the
            // slot number.
            if (IsShared)
            {
                Icon = "";
                CharQualityIcon = "";
                CharQualityBg = UIDataUtils.GetPlaneCharQualityLockedBg();
                CharState = (int) CharacterSlotState.Locked;
            }
            else
            {
                // Slot 0 shows the plane's exclusive character with unlock-style art but keeps
                // state Locked; Click opens the development page for slot 0 regardless of state.
                if (sloatId == 0) //plane char
                {
                    PlaneCharacter = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneExclusiveChar(CurPlaneCode);
                    Icon = UIDataUtils.GetPlaneCharUnlockIcon(PlaneCharacter.CharTypeId);
                    CharQualityBg = UIDataUtils.GetPlaneCharQualityUnlockBg(PlaneCharacter.CharQuality);
                    CharQualityIcon = UIDataUtils.GetPlaneCharQualityUnlockIcon(PlaneCharacter.CharQuality);
                    CharState = (int)CharacterSlotState.Locked;
                }
                else
                {
                    Icon = "";
                    CharQualityIcon = "";
                    CharQualityBg = UIDataUtils.GetPlaneCharQualityLockedBg();
                    // Reached here only for slot numbers of 1 or below other than 0. The slot is
                    // Unlocked only when config says current tech progress allows activation and
                    // the plane is usable; either check failing gives Locked.
                    if (SlotId <= 1)
                    {
                        var isCanActive = CfgDataCollection.GetPlaneCharacterCfgData().
                            PlaneCharSlot0orSlot1CanActivate(CurPlaneCode, SlotId,
                                ProfileMgr.TechProfile.CaclTechProgress(CurPlaneCode));
                        if (isCanActive)
                        {
                            //检测是否拥有机型
                            var isPlaneOwner = ProfileMgr.PlaneProfile.IsPlaneUsable(CurPlaneCode, true);
                            if (!isPlaneOwner)
                            {
                                CharState = (int)CharacterSlotState.Locked;
                            }
                            else
                            {
                                CharState = (int)CharacterSlotState.Unlocked;
                            }
                        }
                        else
                        {
                            CharState = (int)CharacterSlotState.Locked;
                        }
                    }
                    else
                    {
                        // Slots 2 and up depend on the profile entry fetched with SlotId - 1. If
                        // no entry comes back, ?. yields null, which differs from Developmented,
                        // so the slot stays Locked.
                        var charInfo = ProfileMgr.Get<PlaneCharacterProfile>().GetPlaneSloatChar(CurPlaneCode, SlotId - 1);
                        var isPlaneOwner = ProfileMgr.PlaneProfile.IsPlaneUsable(CurPlaneCode, true);
                        if (!isPlaneOwner)
                        {
                            CharState = (int)CharacterSlotState.Locked;
                        }
                        else
                        {
                            if (charInfo?.SlotState != CharacterSlotState.Developmented)
                            {
                                CharState = (int)CharacterSlotState.Locked;
                            }
                            else
                            {
                                CharState = (int)CharacterSlotState.Unlocked;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// info must be non-null because its SlotState is read directly; the state is copied first
        /// and may be overridden to Locked at the end.
        /// </summary>
        public void InitInfo(CharacterInfo info, int sloatId, string curPlaneCode)
        {
            CharacterInfo = info;
            SlotId = sloatId;
            CurPlaneCode = curPlaneCode;
            CharState = (int)CharacterInfo.SlotState;
            // Only a developed character is resolved to its config by full type id to show its
            // real icon and quality art; other states get an empty icon and a fixed frame name.
            if (CharacterInfo.SlotState == CharacterSlotState.Developmented)
            {
                PlaneCharacter = CfgDataCollection.GetPlaneCharacterCfgData()
                    .GetPlaneCharacterByFullTypeId(info.CharFullTypeId);
                Icon = UIDataUtils.GetPlaneCharIcon(PlaneCharacter.CharTypeId);
                CharQualityBg = UIDataUtils.GetPlaneCharQualityBg(PlaneCharacter.CharQuality);
                CharQualityIcon = UIDataUtils.GetPlaneCharQualityIcon(PlaneCharacter.CharQuality);
            }
            else
            {
                Icon = "";
                CharQualityBg = "Feature_Frame_Gray";
                CharQualityIcon = "";
            }

            // Non-shared slots on an unusable plane are forced to Locked after the copy, while
            // shared slots keep the info's state, which Click checks for Developmented.
            if (!ProfileMgr.PlaneProfile.IsPlaneUsable(CurPlaneCode, true) && !IsShared)
            {
                CharState = (int)CharacterSlotState.Locked;
            }
        }

        public override void Click()
        {
            if (IsShared)
            {
                if (CharState == (int)CharacterSlotState.Developmented)
                {
                    PageMgr.ShowPopPage("PopPage_PlaneCharDev", PageParam.Hash("SloatId", SlotId, "CurPlaneCode", CurPlaneCode, "IsShare", true, "CharacterInfo", CharacterInfo));
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NoAttributeResearchedHere"));
                }
            }
            else
            {
                // The ownership gate applies only when the slot holds a character or config allows
                // activation; an unusable plane then gets a tip and Click stops there.
                if (CharacterInfo != null || CfgDataCollection.GetPlaneCharacterCfgData().
                    PlaneCharSlot0orSlot1CanActivate(CurPlaneCode, SlotId,
                        ProfileMgr.TechProfile.CaclTechProgress(CurPlaneCode)))
                {
                    var isPlaneOwner = ProfileMgr.PlaneProfile.IsPlaneUsable(CurPlaneCode, true);
                    if (!isPlaneOwner)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PlaneNotOwnedTip"));
                        return;
                    }
                }
                // Once past the gate, slot 0 always opens the development page, without looking at
                // CharState.
                if (SlotId == 0)
                {
                    PageMgr.ShowPopPage("PopPage_PlaneCharDev", PageParam.Hash("SloatId", SlotId, "CurPlaneCode", CurPlaneCode));
                    return;
                }

                if (CharState == (int)CharacterSlotState.Locked)
                {
                    if (SlotId == 1)
                    {
                        // Worked example: a config value of 0.5 gives 0.5 * 100 = 50, so text is
                        // "50%", which is inserted into the localized slot-1 format.
                        var text = (CfgDataCollection.GetMiscCfgData().UnlockCharRequireTechProgressSloat1 * 100).ToString() + "%";
                        MonoSingletonAC<TipsMgr>.Inst.Create(string.Format(LanguageManager.GetValue(lockedTips[SlotId]), text));
                    }
                    else
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(lockedTips[SlotId]);
                    }
                }
                else if (CharState == (int)CharacterSlotState.Unlocked)
                {
                    // Unlocked opens the activation page and any other state opens the development
                    // page; each pop page receives its own parameter key names.
                    PageMgr.ShowPopPage("PopPage_ActivatePlaneChar", PageParam.Hash("sloat", SlotId, "planeCode", CurPlaneCode));
                }
                else
                {
                    PageMgr.ShowPopPage("PopPage_PlaneCharDev", PageParam.Hash("SloatId", SlotId, "CurPlaneCode", CurPlaneCode));
                }
            }
        } 

        /// <summary>
        /// Resets to scale 0.2 and alpha 1, then tweens over 2 seconds to scale 2 and alpha 0.
        /// Restart(true, -1) replays an existing tween with its delay unchanged.
        /// </summary>
        public void ShowCanActivateEffect()
        {
            UnlockedScale = new Vector3(0.2f, 0.2f, 0.2f);
            UnlockedAlpha = 1.0f;
            var endScale = new Vector3(2f, 2f, 2f);
            // If either tweener is missing, both are rebuilt, so the pair always starts together.
            if (scaleTweener == null || alphaTweener == null)
            {
                alphaTweener =  DOTween.To(() => UnlockedAlpha, x =>
                {
                    UnlockedAlpha = x;
                }, 0f, 2f).SetAutoKill(false);

                scaleTweener = DOTween.To(() => UnlockedScale, x =>
                {
                    UnlockedScale = x;
                }, endScale, 2f).SetAutoKill(false);
            }
            else
            {
                alphaTweener.Restart(true, -1);
                scaleTweener.Restart(true, -1);
            }
        }
    }
}

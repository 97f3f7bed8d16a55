/*
 * Runs a popup that shows one plane slot's current character next to a newly developed candidate.
 * The player pays the "gold", "T1" and "diamond" costs to develop a candidate, then replaces the
 * current character with it, gives it up, or locks the slot. Refresh works out the costs and calls
 * RefreshPage, which reloads profile data through RefershWithExclusiveChar for slot 0 or
 * RefershWithSubSloat for other slots; both fill the two items through RefershCurCharModel. The
 * profile calls Development, Replace, Giveup and SetLocked take callbacks, and those callbacks
 * refresh the page. Before developing a locked item, Development records its level in levelRecord,
 * so the next RefreshPage plays ShowDevelopResult instead of reloading. canOperateDevelop blocks
 * development and lock taps while that animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
	public class PopPage_PlaneCharDev : AbstractPage
    {
        /// <summary>
        /// Item at index 0 of CharItemList, assigned in OnCreate; shows the slot's current
        /// character.
        /// </summary>
        private PlaneCharDevItem CurCharItem;
        /// <summary>
        /// Item at index 1; shows a developed candidate that has not yet replaced the current
        /// character. Its alpha pulses for as long as the page exists.
        /// </summary>
        private PlaneCharDevItem NewCharItem;
        /// <summary>
        /// Slot being edited. 0 selects the exclusive-character path; any other value selects the
        /// sub-slot path and a numbered title.
        /// </summary>
        [SerializeField]
        private int SloatId;
        [SerializeField]
        private string CurPlaneCode;

        /// <summary>
        /// Looked up from CurPlaneCode on each Refresh; it selects the category's maximum character
        /// level and the sub-slot tip text.
        /// </summary>
        private PlaneCategory CurPlaneCat;
      
        private int curSlotId;
        /// <summary>
        /// Zero except after Development on a locked item stores that item's pre-development level
        /// here. While it is nonzero, RefreshPage skips the profile reload, so ShowDevelopResult
        /// can compare this level with the freshly loaded one.
        /// </summary>
        private int levelRecord;
        /// <summary>
        /// Snapshot of CurCharItem.Locked taken in Development. RefreshPage reads it once and then
        /// clears it, so each development callback starts at most one result animation.
        /// </summary>
        private bool isLocked;
        /// <summary>
        /// Cleared while ShowDevelopResult runs and set again when it or ShowPropInfo finishes.
        /// OnTapDevelopment and OnTapLock do nothing while it is false.
        /// </summary>
        private bool canOperateDevelop;
       
        /// <summary>
        /// Character currently in the slot, reloaded from the profile by the two RefershWith
        /// methods and by ShowDevelopResult.
        /// </summary>
        private CharacterInfo CharacterInfo;
        /// <summary>
        /// Developed candidate waiting for Replace or Giveup; null when there is none. Most button
        /// states and tips depend on whether it is null.
        /// </summary>
        private CharacterInfo NewCharacterInfo;

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            // The null-conditional keeps a null title null instead of passing it to ToTitleUpper.
            set { _privateTitleProperty.SetValue(value?.ToTitleUpper()); }
        }

        public int CoinRequire
        {
            get { return _privateCoinRequireProperty.GetValue(); }
            set { _privateCoinRequireProperty.SetValue(value); }
        }

        public int ChipRequire
        {
            get { return _privateChipRequireProperty.GetValue(); }
            set { _privateChipRequireProperty.SetValue(value); }
        }
        
        public int DiamondRequire
        {
            get { return _privateDiamondRequireProperty.GetValue(); }
            set { _privateDiamondRequireProperty.SetValue(value); }
        }
        
        public bool CoinEnough
        {
            get { return _privateCoinEnoughProperty.GetValue(); }
            set { _privateCoinEnoughProperty.SetValue(value); }
        }
        
        public bool ChipEnough
        {
            get { return _privateChipEnoughProperty.GetValue(); }
            set { _privateChipEnoughProperty.SetValue(value); }
        }

        public bool DiamondEnough
        {
            get { return _privateDiamondEnoughProperty.GetValue(); }
            set { _privateDiamondEnoughProperty.SetValue(value); }
        }

        public bool CanDevelopment
        {
            get { return _privateCanDevelopmentProperty.GetValue(); }
            set { _privateCanDevelopmentProperty.SetValue(value); }
        }

        public UIBinding.Collection<PlaneCharDevItem> CharItemList => _privateCharItemList;

        /// <summary>
        /// 0 means no candidate, 1 a candidate beside a developed character, 2 a candidate for an
        /// empty or activated slot, -1 a locked item at the category maximum, and -2 the interval
        /// while a development result is displayed.
        /// </summary>
        public int BtnState
        {
            get { return _privateBtnStateProperty.GetValue(); }
            set { _privateBtnStateProperty.SetValue(value); }
        }

        public string Tips
        {
            get { return _privateTipsProperty.GetValue(); }
            set { _privateTipsProperty.SetValue(value); }
        }

        public bool ShowTechProgerss
        {
            get { return _privateShowTechProgerssProperty.GetValue(); }
            set { _privateShowTechProgerssProperty.SetValue(value); }
        }
        public float TechProgress
        {
            get { return _privateTechProgressProperty.GetValue(); }
            set { _privateTechProgressProperty.SetValue(value); }
        }
        public string ProgressLabel
        {
            get { return _privateProgressLabelProperty.GetValue(); }
            set { _privateProgressLabelProperty.SetValue(value); }
        }

        public bool ShowBtn
        {
            get { return _privateShowBtnProperty.GetValue(); }
            set { _privateShowBtnProperty.SetValue(value); }
        }

        public bool CanReplace
        {
            get { return _privateCanReplaceProperty.GetValue(); }
            set { _privateCanReplaceProperty.SetValue(value); }
        }

        public string ResearchBtnText
        {
            get { return _privateResearchBtnTextProperty.GetValue(); }
            set { _privateResearchBtnTextProperty.SetValue(value); }
        }
        public bool CheckCharVisible
        {
            get { return _privateCheckCharVisibleProperty.GetValue(); }
            set { _privateCheckCharVisibleProperty.SetValue(value); }
        }
        public float PropNum
        {
            get { return _privatePropNumProperty.GetValue(); }
            set { _privatePropNumProperty.SetValue(value); }
        }
        public int PropVal
        {
            get { return _privatePropValProperty.GetValue(); }
            set { _privatePropValProperty.SetValue(value); }
        }
        public float SubPropNum
        {
            get { return _privateSubPropNumProperty.GetValue(); }
            set { _privateSubPropNumProperty.SetValue(value); }
        }
        public int SubPropVal
        {
            get { return _privateSubPropValProperty.GetValue(); }
            set { _privateSubPropValProperty.SetValue(value); }
        }
        public bool IsSuc
        {
            get { return _privateIsSucProperty.GetValue(); }
            set { _privateIsSucProperty.SetValue(value); }
        }
        public bool ParticleVisible
        {
            get { return _privateParticleVisibleProperty.GetValue(); }
            set { _privateParticleVisibleProperty.SetValue(value); }
        }
        public float RequireAlpha
        {
            get { return _privateRequireAlphaProperty.GetValue(); }
            set { _privateRequireAlphaProperty.SetValue(value); }
        }
        public float ResultAlpha
        {
            get { return _privateResultAlphaProperty.GetValue(); }
            set { _privateResultAlphaProperty.SetValue(value); }
        }
        public Vector3 ResultScale
        {
            get { return _privateResultScaleProperty.GetValue(); }
            set { _privateResultScaleProperty.SetValue(value); }
        }
        public float MaxTipAlpha
        {
            get { return _privateMaxTipAlphaProperty.GetValue(); }
            set { _privateMaxTipAlphaProperty.SetValue(value); }
        }
       
        public bool IsShare
        {
            get { return _privateIsShareProperty.GetValue(); }
            set { _privateIsShareProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateLuckStrProperty = new Property<string>();
        public string LuckStr
        {
            get { return _privateLuckStrProperty.GetValue(); }
            set { _privateLuckStrProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateMaxLvTipsProperty = new Property<string>();

        public string MaxLvTips
        {
            get { return _privateMaxLvTipsProperty.GetValue(); }
            set { _privateMaxLvTipsProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateCoinRequireProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateChipRequireProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateDiamondRequireProperty = new UIBinding.IntProperty();
        
        private readonly UIBinding.BoolProperty _privateCoinEnoughProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateChipEnoughProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateDiamondEnoughProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateCanDevelopmentProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Collection<PlaneCharDevItem> _privateCharItemList = new UIBinding.Collection<PlaneCharDevItem>();
        private readonly UIBinding.IntProperty _privateBtnStateProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateTipsProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateShowTechProgerssProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.FloatProperty _privateTechProgressProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateProgressLabelProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateShowBtnProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateCanReplaceProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateResearchBtnTextProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateCheckCharVisibleProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<float> _privatePropNumProperty = new UIBinding.Property<float>();
        private readonly UIBinding.Property<int> _privatePropValProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<float> _privateSubPropNumProperty = new UIBinding.Property<float>();
        private readonly UIBinding.Property<int> _privateSubPropValProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<bool> _privateIsSucProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<bool> _privateParticleVisibleProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<float> _privateRequireAlphaProperty = new UIBinding.Property<float>();
        private readonly UIBinding.Property<float> _privateResultAlphaProperty = new UIBinding.Property<float>();
        private readonly UIBinding.Property<Vector3> _privateResultScaleProperty = new UIBinding.Property<Vector3>();
        private readonly UIBinding.Property<float> _privateMaxTipAlphaProperty = new UIBinding.Property<float>();
        private readonly UIBinding.Property<bool> _privateIsShareProperty = new UIBinding.Property<bool>();
		
        /// <summary>
        /// Copy of CharacterInfo taken by Development on a locked item. ShowDevelopResult uses it
        /// to show the pre-development state on CurCharItem after CharacterInfo has been reloaded.
        /// </summary>
        private CharacterInfo characterInfo;

    
        public override void OnCreate()
        {
            // The collection is expected to hold exactly two items: index 0 becomes the current
            // item and index 1 the candidate item.
            for (int i = 0; i < 2; i++)
            {
                PlaneCharDevItem item = UIBindingHelper.GetItem<PlaneCharDevItem>(i, CharItemList);
                item.ItemPosition = i;
                if (i == 0)
                {
                    CurCharItem = item;
                    item.AlphaChange = 0;
                }
                else
                {
                    NewCharItem = item; 
                    item.AlphaChange = 1;
                    item.ParticleId = "UIEfx_tihuanBanner";
                    // Tweens the candidate's alpha from 1 toward 0.3 over 0.5 seconds. The -1 loop
                    // count with Yoyo makes it bounce back and forth indefinitely.
                    DOTween.To(() => NewCharItem.AlphaChange, x => NewCharItem.AlphaChange = x, 0.3f, 0.5f)
                        .SetLoops(-1, LoopType.Yoyo);
                }
            }
            
            // Selecting either item routes to OnTapLock; OnDestroy removes this handler.
            CharItemList.OnItemSelect += OnTapLock;
            
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            CharItemList.OnItemSelect -= OnTapLock;
        }

        public override void OnBringIn()
        {
            // Paired with the RemoveListener in OnDismiss, so profile updates re-render the page
            // only while it is shown.
            Messenger.AddListener("UserProfileUpdate", RefreshPage);
            
            // When returning to this page, the previous SloatId, CurPlaneCode and IsShare values
            // are kept instead of being read from the parameters again.
            if (!IsReturning)
            {
                IsShare = Param.TryPopGet<bool>("IsShare", false);
                SloatId = Param.Get<int>("SloatId", 0);
                CurPlaneCode = Param.Get<string>("CurPlaneCode", null);
            }

            Refresh();

        }

        /// <summary>
        /// Recomputes the whole page state. It resets the animation fields and levelRecord to their
        /// idle values before reloading, so the RefreshPage call below always takes the reload
        /// path.
        /// </summary>
        private void Refresh()
        {
            canOperateDevelop = true;

            RequireAlpha = 1;
            ResultAlpha = 1;
            ResultScale = Vector3.one;
            // Reset to -1 here; Development stores the slot id in it once its profile callback has
            // run.
            curSlotId = -1;
            levelRecord = 0;
            isLocked = false;
            CurPlaneCat = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(CurPlaneCode);
            // Slot 0 uses a fixed title. For other slots the number is appended, with a space
            // except in the two Chinese languages; for example, slot 2 gives the SubAttribute text
            // followed by " 2".
            if (SloatId == 0)
            {
                Title = LanguageManager.GetValue("ExclusiveAttribute");
            }
            else if (LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified ||
                     LanguageManager.CurrentLanguage == SystemLanguage.ChineseTraditional)
            {
                Title = LanguageManager.GetValue("SubAttribute") + SloatId;
            }
            else
            {
                Title = LanguageManager.GetValue("SubAttribute") +" "+ SloatId;
            }

            ShowTechProgerss = false;
            List<ResCost> CostList = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetDevPlaneCharRequireResList(CurPlaneCode);
            // Must run before the lock check below, because RefreshPage is what loads
            // CharacterInfo for the current slot.
            RefreshPage();
            // Only a locked sub-slot character adds the lock cost list; in every other case the
            // diamond requirement is zeroed.
            if (CharacterInfo != null && CharacterInfo.Locked && SloatId!=0)
            {
                CostList.AddRange(CfgDataCollection.GetPlaneCharacterMiscCfgData().GetLockPlaneCharRequireResList(CurPlaneCode));
            }
            else
            {
                DiamondRequire = 0;
            }

            // Maps each cost entry onto its displayed amount; for example, gold 500 and T1 3 give
            // CoinRequire 500 and ChipRequire 3. A later entry of the same type overwrites an
            // earlier one, and a type that is absent keeps its previous value.
            foreach (ResCost cost in CostList)
            {
                if (cost.CostType == "T1")
                {
                    ChipRequire = cost.CostValue;
                }
                else if (cost.CostType == "gold")
                {
                    CoinRequire = cost.CostValue;
                }
                else if (cost.CostType == "diamond")
                {
                    DiamondRequire = cost.CostValue;
                }
            }

            CalcResEnough();
        }

        public override void OnFinishBringIn()
        {
            
            // A shared view returns before the base call and the tutorial step check.
            if (IsShare)
            {
                return;
            }
            
            base.OnFinishBringIn();
            // Advances the hangar tutorial when it is waiting on this page to open.
            if (HangarGuider.Exist && HangarGuider.Inst.Step == TutorialStep.COMPLETE_PLANECHARA)
            {
                HangarGuider.Inst.CompleteCurrentState();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshPage);
        }

        /// <summary>
        /// Re-renders both items from the current state. It is also the handler for
        /// "UserProfileUpdate", so it can run at any time while the page is shown.
        /// </summary>
        public void RefreshPage()
        {
            MaxTipAlpha = 0;
            // The max tip is visible only while no development result is pending. A pending result
            // skips the reload, and ShowDevelopResult fades the tip back in itself.
            if (levelRecord == 0)
            {
                MaxTipAlpha = 1;
                if (SloatId == 0)
                {
                    RefershWithExclusiveChar();
                }
                else
                {
                    RefershWithSubSloat();
                }   
            }
            
            CurCharItem.CanAddAlternative = false;
            // An alternative can be set on the current item only for a sub slot, only when the
            // candidate is hidden or undeveloped, and only when the profile has at least one
            // alternative.
            CurCharItem.CanSetAlternative = (!NewCharItem.Active|| NewCharItem.DevelopmentedState ==0) && SloatId > 0 &&
                                            ProfileMgr.PlaneCharacterProfile.Alternatives.Count>0;
            CurCharItem.CurPlaneCode = CurPlaneCode;
            CurCharItem.Sloat = SloatId;
            
            // The candidate item offers adding an alternative only when the current character is
            // developed and unlocked in a sub slot.
            NewCharItem.CanAddAlternative = !CurCharItem.Locked && 
                                            CurCharItem.DevelopmentedState==1 && SloatId > 0;
            NewCharItem.CanSetAlternative = false;
            NewCharItem.CurPlaneCode = CurPlaneCode;
            NewCharItem.Sloat = SloatId;
            
            if (!isLocked)
            {
                CanReplace = NewCharacterInfo != null;
                // The level comparison applies only when both characters exist, the current one is
                // not type "0", and they share a CharTypeId. Contrast2Other is 1 when the
                // candidate is higher, 2 when lower, 3 when equal; for example, candidate level 4
                // against current 3 gives 1. This must come after the RefershWith calls, because
                // RefershCurCharModel resets it to 0.
                if (CharacterInfo != null && NewCharacterInfo != null && CharacterInfo.CharFullTypeId != "0" && NewCharacterInfo.PlaneCharacter.CharTypeId==CharacterInfo.PlaneCharacter.CharTypeId)
                {   
                    if (NewCharacterInfo.CharLevel > CharacterInfo.CharLevel)
                    {
                        NewCharItem.Contrast2Other = 1;
                    }
                    else if (NewCharacterInfo.CharLevel < CharacterInfo.CharLevel)
                    {
                        NewCharItem.Contrast2Other = 2;
                    }
                    else
                    {
                        NewCharItem.Contrast2Other = 3;
                    }
                }
            }
            else if(levelRecord != 0 && isActiveAndEnabled)
            {
                StartCoroutine(ShowDevelopResult());
            }
            
            if (CurCharItem.Locked)
            {
                ResearchBtnText = LanguageManager.GetValue("Strengthen");
            }
            else
            {
                 // The && binds first, so "ResearchAgain" appears either for a slot-0 item or for
                 // a sub slot that already holds a non-"0" character.
                 if (CharacterInfo != null && CharacterInfo.CharFullTypeId != "0" || SloatId == 0)
                {
                    ResearchBtnText = LanguageManager.GetValue("ResearchAgain");
                }
                else
                {
                    ResearchBtnText = LanguageManager.GetValue("Research");
                }
            }
           
            
            // Cleared so that a later RefreshPage, for example one triggered by a profile update,
            // does not start the result animation again.
            isLocked = false;
            CalcResEnough();
        }

        IEnumerator ShowDevelopResult()
        {
            // Development and lock taps stay blocked until the final tween completes.
            canOperateDevelop = false;
            
            NewCharItem.CanAddAlternative = false;
            NewCharItem.CanSetAlternative = false;
            CurCharItem.CanAddAlternative = false;
            CurCharItem.CanSetAlternative = false;
            
            // Holds the button state from before the animation, because BtnState is set to -2
            // while the result is shown and restored later.
            int tmpBtnState = BtnState;
            Sequence seq = DOTween.Sequence();
            // First, the requirement panel fades out over 0.25 seconds. Its completion reloads the
            // slot character and compares levels: with levelRecord 3 and a reloaded level 4, IsSuc
            // is true and the upgrade clip plays; an unchanged level plays the lose clip.
            seq.Append(DOTween.To(() => 1, (value) => RequireAlpha = value, 0, 0.25f).OnComplete(() => {
                CharacterInfo = ProfileMgr.PlaneCharacterProfile.GetPlaneSloatChar(CurPlaneCode, SloatId);
                int curLevel = CharacterInfo?.CharLevel ?? 0;
                BtnState = -2;
                IsSuc = levelRecord != curLevel;
                UnitsAudioHelper.PlayUIClip((IsSuc ? "BPUpgrade" : "AttackLose"));
                ResultAlpha = 0f;
                // On success, the current item briefly shows the pre-development snapshot and the
                // candidate item shows the new state. This comparison is skipped when the state
                // was already at the maximum (-1).
                if (IsSuc && tmpBtnState != -1)
                {
                    var oldChar = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneCharacterByFullTypeId(characterInfo.CharFullTypeId);
                    RefershCurCharModel(CurCharItem,oldChar,characterInfo);
                    var newChar = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneCharacterByFullTypeId(CharacterInfo.CharFullTypeId);
                    RefershCurCharModel(NewCharItem,newChar,CharacterInfo);
                    CanReplace = true;
                }
            }));
            
            // The result fades in while its scale shrinks from double size to normal, both over
            // 0.25 seconds.
            seq.Append(DOTween.To(() => 0, (value) => ResultAlpha = value, 1, 0.25f));
            seq.Join(DOTween.To(() => Vector3.one * 2, (value) => ResultScale = value, Vector3.one, 0.25f));
            
            yield return new WaitForSeconds(1.5f);
            // If the reloaded level equals the category maximum, the restored button state becomes
            // -1.
            tmpBtnState = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetPlaneCanGetCharMaxLevel(CurPlaneCat) == CharacterInfo.CharLevel ? -1 : tmpBtnState;
            
            // The result fades out. Its completion restores the button state and alphas, fades in
            // the max tip at -1, shows the reloaded character on the current item, hides the
            // candidate, re-enables operations, and schedules SetCheckChar: 0.5 seconds later
            // after a success, otherwise at once.
            seq.Append(DOTween.To(() => 1, (value) => ResultAlpha = value, 0, 0.25f).OnComplete(() => { 
                BtnState = tmpBtnState;
                ResultAlpha = 0f;
                RequireAlpha = 1f;
                if (tmpBtnState == -1)
                {
                    CheckCharVisible = true;
                    seq.Append(DOTween.To(() => 0, (value) => MaxTipAlpha = value, 1, 0.25f));
                }
                var newChar = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneCharacterByFullTypeId(CharacterInfo.CharFullTypeId);
                RefershCurCharModel(CurCharItem,newChar,CharacterInfo);
             
                NewCharItem.Active = false;
                CanReplace = false;
                canOperateDevelop = true;
                MonoSingletonAC<Invoker>.Inst.InvokeDelay(SetCheckChar, IsSuc ? 0.5f : 0, 0);
                IsSuc = false;
            }));
        }

        /// <summary>
        /// Recomputes the three affordability flags from the currently displayed amounts, so call
        /// it again whenever a requirement changes.
        /// </summary>
        void CalcResEnough()
        {
            CoinEnough = ResHelper.IsResEnough("gold", CoinRequire, false);
            ChipEnough = ResHelper.IsResEnough("T1", ChipRequire, false);
            DiamondEnough= ResHelper.IsResEnough("diamond", DiamondRequire, false);
        }
        
        /// <summary>
        /// Slot-0 path. The current item is always marked locked; development is possible only once
        /// the profile has a character for slot 0.
        /// </summary>
        void RefershWithExclusiveChar()
        {
            PlaneCharacter curPlaneChar = null;
            CharacterInfo = ProfileMgr.PlaneCharacterProfile.GetPlaneSloatChar(CurPlaneCode, 0);
            NewCharacterInfo = ProfileMgr.PlaneCharacterProfile.GetPlaneNewSloatChar(CurPlaneCode, 0);
            CurCharItem.LockBtnState = 0;
            CurCharItem.Locked = true;
            CanDevelopment = CharacterInfo != null;
            BtnState = NewCharacterInfo == null ? 0 : 1;
    
            // An empty slot or a NoneType character falls back to the plane's configured exclusive
            // character, rendered with its default info.
            if (CharacterInfo != null && CharacterInfo.CharFullTypeId != PlaneCharacterProfile.NoneType)
            {
                curPlaneChar = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneCharacterByFullTypeId(CharacterInfo.CharFullTypeId);
                RefershCurCharModel(CurCharItem,curPlaneChar,CharacterInfo);
            }
            else
            {
                curPlaneChar = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneExclusiveChar(CurPlaneCode);
                RefershCurCharModel(CurCharItem,curPlaneChar,ProfileMgr.PlaneCharacterProfile.GetDefaultCharInfo(curPlaneChar));
            }
            
            NewCharItem.Active = NewCharacterInfo != null;
            if (NewCharacterInfo != null)
            {
                RefershCurCharModel(NewCharItem,NewCharacterInfo.PlaneCharacter,NewCharacterInfo);
                Tips  = "";
            }
            else
            {
                // With no candidate, a plane that cannot develop yet shows the required tech
                // progress. For example, a configured 0.5 becomes "50%", and a current progress of
                // 0.372 is labeled "37%" by the "{0:0%}" format.
                if (CanDevelopment == false)
                {
                    string ProAmout = (CfgDataCollection.GetMiscCfgData().UnlockCharRequireTechProgressSloat0 * 100f).ToString() + "%";
                    Tips = string.Format(LanguageManager.GetValue("ActivateRequirement"), ProAmout);
                    ShowTechProgerss = true;
                    float techProgress = ProfileMgr.TechProfile.CaclTechProgress(CurPlaneCode);
                    TechProgress = techProgress;
                    ProgressLabel = string.Format("{0:0%}", techProgress);
                    CheckCharVisible = false;
                }
                else
                {
                    Tips = LanguageManager.GetValue("ChangeAttributeTip");
                    SetCheckChar();
                    
                }
                
            }
            ShowBtn = false;
        }
        /// <summary>
        /// Decides whether the check-character view or the property info is shown, and what the
        /// max-level or protection tip says. It expects BtnState to be set already, because it may
        /// only switch it to -1.
        /// </summary>
        private void SetCheckChar()
        {
            if (CharacterInfo == null)
            {
                CheckCharVisible = true;
                return;
            }
            int maxLvByCat = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetPlaneCanGetCharMaxLevel(CurPlaneCat);
            // A locked character at the category maximum forces state -1; otherwise BtnState is
            // left as it is.
            BtnState = (CharacterInfo.CharLevel == maxLvByCat) && CurCharItem.Locked  ? -1 : BtnState;
            CheckCharVisible = (BtnState == -1) || !CurCharItem.Locked; 
            // The check view is hidden only for a locked character below the maximum; that case
            // animates the property info instead.
            if (!CheckCharVisible)
            {
                MaxLvTips = string.Empty;
                if (isActiveAndEnabled)
                {
                    StartCoroutine(ShowPropInfo());
                }
            }
            else
            {
                if (CharacterInfo.CharLevel == maxLvByCat)
                {
                    // At the maximum, only an unlocked character in a sub slot gets the reach-max
                    // tip.
                    if (CharacterInfo.SlotId > 0)
                    {
                        MaxLvTips = CurCharItem.Locked ? string.Empty : LanguageManager.GetValue("ReachMaxTip",CurPlaneCat.ToString());
                    }
                    else
                    {
                        MaxLvTips =  string.Empty;
                    }

                }else
                {
                    int devSubCnt = ProfileMgr.PlaneCharacterProfile.GetDevSubCnt(CurPlaneCode, SloatId);
                    int subProtectCnt = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetSubProtectCnt(CharacterInfo.CharLevel);
                    if (subProtectCnt>0)
                    {
                        // Shows how many more developments are needed before protection applies,
                        // never fewer than 1. For example, a protect count of 10 with 7
                        // developments gives 3; with 12 developments it gives 1.
                        int needReCharCnt = Mathf.Max(1, subProtectCnt - devSubCnt);
						MaxLvTips = LanguageManager.GetValue("HigherTraitTip",needReCharCnt);
                    }
                    else
                    {
                        MaxLvTips = string.Empty;
                    }
                }
            }
        }
        
        /// <summary>
        /// Waits for CanReplace to become false, which ShowDevelopResult sets in its final step, so
        /// the property info appears only after the result has finished.
        /// </summary>
        private IEnumerator ShowPropInfo()
        {
            yield return new WaitUntil(()=>!CanReplace);
            ParticleVisible = levelRecord != 0;
            int strengthenCnt = ProfileMgr.PlaneCharacterProfile.GetStrengthenCnt(CurPlaneCode, SloatId);
            List<float> values = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetStrengthenProp(CharacterInfo.CharLevel);
            // Needs at least two config values: a base value plus a per-strengthen step. For
            // example, 0.2 + 3 × 0.1 = 0.5 gives PropNum 0.5 and PropVal 50; any sum above 1 is
            // capped at 1, giving 100.
            float Percent = values[0] + strengthenCnt * values[1];
            PropNum =  Mathf.Min(Percent, 1f);
            PropVal =  Mathf.FloorToInt(100 * PropNum);
            yield return new WaitForSeconds(1f);
            ParticleVisible = false;
            canOperateDevelop = true;

        }
  
        /// <summary>
        /// Sub-slot path. BtnState is 2 when a candidate exists and the slot is empty or activated,
        /// 1 when a candidate sits beside a developed character, and 0 when there is no candidate.
        /// CanDevelopment is set here only in the 0 case, so in the other cases it keeps its
        /// previous value.
        /// </summary>
        void RefershWithSubSloat()
        {
            CurCharItem.Active = true;
            CharacterInfo = ProfileMgr.PlaneCharacterProfile.GetPlaneSloatChar(CurPlaneCode, SloatId);
            NewCharacterInfo = ProfileMgr.PlaneCharacterProfile.GetPlaneNewSloatChar(CurPlaneCode, SloatId);
            CurCharItem.LockBtnState = 0;
            if ((CharacterInfo == null || CharacterInfo.SlotState == CharacterSlotState.Activated) && NewCharacterInfo != null)
            {
                BtnState = 2;
            }
            else if (CharacterInfo != null && NewCharacterInfo != null)
            {
                BtnState = 1;
            }
            else
            {
                BtnState = 0;
                CanDevelopment = true;
                // Only a developed character without a candidate offers a lock toggle:
                // LockBtnState 2 when locked, 1 when unlocked. Every other case leaves it at 0,
                // which also means unlocked.
                if (CharacterInfo != null &&CharacterInfo.SlotState == CharacterSlotState.Developmented)
                {
                    if (CharacterInfo.Locked)
                    {
                        CurCharItem.LockBtnState = 2;
                    }
                    else
                    {
                        CurCharItem.LockBtnState = 1;
                    }
                    CurCharItem.CurPlaneCode = CurPlaneCode;
                    CurCharItem.Sloat = SloatId;
                }
            }

            CurCharItem.Locked = CurCharItem.LockBtnState == 2;
            // Shared views render from the page parameter instead of the profile. Otherwise a
            // missing CharacterInfo is shown like an activated slot.
            if (IsShare)
            {
                RefershCurCharModel(CurCharItem);
            }else if (CharacterInfo == null || CharacterInfo.SlotState == CharacterSlotState.Activated)
            {
                CurCharItem.DevelopmentedState = 0;
            }
            else if(CharacterInfo.SlotState == CharacterSlotState.Developmented)
            {
                RefershCurCharModel(CurCharItem,CharacterInfo.PlaneCharacter,CharacterInfo);
            }
          
            // A pending candidate hides the develop button; otherwise the candidate item is hidden
            // and the tip depends on the lock state.
            if (NewCharacterInfo != null)
            {
                Tips = "";
                ShowBtn = false;
                RefershCurCharModel(NewCharItem,NewCharacterInfo.PlaneCharacter,NewCharacterInfo);
            }
            else
            {
                NewCharItem.Active = false;
                if (CurCharItem.Locked)
                {
                    Tips = LanguageManager.GetValue("LockResearchTip");
                }
                else
                {
                    Tips = GetSubSloatCanGetPlaneCharTips();
                }
                ShowBtn = true;
            }

            // While a development result is pending, this call is skipped, because
            // ShowDevelopResult schedules SetCheckChar itself when it finishes.
            if (levelRecord == 0)
            {
                SetCheckChar();
            }
        }
        /// <summary>
        /// Copies a character's config and instance values into one item. data must be non-null,
        /// except in the shared view, where both arguments are replaced by the "CharacterInfo" page
        /// parameter (falling back to CharacterInfo). BtnState must already be set, because it
        /// decides the item's CanReplace.
        /// </summary>
        void RefershCurCharModel(PlaneCharDevItem model,PlaneCharacter data = null,CharacterInfo info = null)
        {
            if (IsShare)
            {
                 info = Param.TryGet<CharacterInfo>("CharacterInfo", CharacterInfo);
                 data = info.PlaneCharacter;
            }
            model.CharFullTypeId = data.CharFullTypeId;
            model.CharIcon = UIDataUtils.GetPlaneCharIcon(data.CharTypeId);
            model.CharQualityBg = UIDataUtils.GetPlaneCharQualityBg(data.CharQuality);
            model.CharQualityIcon = UIDataUtils.GetPlaneCharQualityIcon(data.CharQuality);
            model.CharName = UIDataUtils.GetPlaneCharName(data.CharFullTypeId);
            string planeCharAttrDes = UIDataUtils.GetPlaneCharAttrDes(data.CharFullTypeId);
            if (info != null)
            {
               
                // The attribute text is a format string with one or two placeholders, filled from
                // the instance's first or both values scaled by quality.
                if (data.NeedDispTwoAttr2UI())
                {
                    model.CharAttrDes = string.Format(planeCharAttrDes, UIDataUtils.GetPlaneCharValue(data.CharQuality, info.GetValue01Value2UI()), UIDataUtils.GetPlaneCharValue(data.CharQuality, info.GetValue02Value2UI()));
                }
                else
                {
                    model.CharAttrDes = string.Format(planeCharAttrDes, UIDataUtils.GetPlaneCharValue(data.CharQuality, info.GetValue01Value2UI()));
                }
                model.Level = info.CharLevel;
            }
            else
            {

                // Without instance data, the placeholders are filled with empty strings and the
                // level shows 0.
                if (data.NeedDispTwoAttr2UI())
                {
                    model.CharAttrDes =   string.Format(planeCharAttrDes, "", "");
                }
                else
                {
                    model.CharAttrDes = string.Format(planeCharAttrDes, "");
                }
                model.Level = 0;
            }
            // Resets the comparison marker; RefreshPage sets it again afterwards for a candidate
            // whose type matches the current character.
            model.Contrast2Other = 0;
            model.Active = true;
            model.DevelopmentedState = 1;
            model.CanReplace = BtnState == 1 || BtnState == 2;
          
        }
        public void OnTapDevelopment()
        {
            if (!canOperateDevelop)
            {
                return;
            }
            // A sub slot that cannot develop returns silently; only slot 0 explains its
            // tech-progress requirement.
            if (CanDevelopment == false )
            {
                if (SloatId == 0)
                {
                    string ProAmout = (CfgDataCollection.GetMiscCfgData().UnlockCharRequireTechProgressSloat0 * 100f).ToString() + "%";
                    string Tips = string.Format(LanguageManager.GetValue("ActivateRequirement"), ProAmout);
                    MonoSingletonAC<TipsMgr>.Inst.Create(Tips);

                }
                return;
            }
            int maxLvByCat = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetPlaneCanGetCharMaxLevel(CurPlaneCat);
            // Developing a character that is already at the category maximum first asks for
            // confirmation; Development runs only if the player confirms.
            if (CharacterInfo != null && CharacterInfo.CharLevel == maxLvByCat)
            {
                ConfirmPage_ReplacePlaneChar.ShowWarnPage(LanguageManager.GetValue("UnableToReconnect"), LanguageManager.GetValue("ResearchAgainConfirmMsg"), 
                    () =>
                    {
                        Development();
                    }, null);
                return;
    
            }
            Development();
        }
        
        /// <summary>
        /// Charges the three displayed amounts, even those that are zero, through the purchase
        /// flow, then develops the slot. For a locked item, the current level and character are
        /// recorded first, so the following RefreshPage plays the result animation.
        /// </summary>
        private void Development()
        {
            ResCost costGold = new ResCost("gold", CoinRequire);
            ResCost costChip = new ResCost("T1", ChipRequire);
            ResCost costDiamond = new ResCost("diamond", DiamondRequire);     
            List<ResCost> costList = new List<ResCost> {costGold, costChip, costDiamond};
			isLocked = CurCharItem.Locked;
            if (isLocked)
            {
                levelRecord = CharacterInfo.CharLevel;
                characterInfo = CharacterInfo;
            }
            
           PurchaseWorkflow.Inst.StartPurchase(costList, delegate
            {
				// The profile development runs only after the purchase succeeds. Its callback
				// refreshes the page and broadcasts the sort message.
				ProfileMgr.PlaneCharacterProfile.Development(CurPlaneCode, SloatId, delegate
                {
                    curSlotId = SloatId;
                    RefreshPage();
                    Messenger.Broadcast("MSG_HanPlaneSort");
                });
            });
        }
        public void OnTapReplace()
        {
            // Replacing needs a candidate, so it works only in states 1 and 2.
            if (BtnState != 1 
                && BtnState != 2)
            {
                return;
            }
            
            if (NewCharacterInfo == null)
            {
                return;
            }
            CurCharItem.PaticleVisible = false;
            // Overwriting a developed character asks for confirmation; an empty or activated slot
            // is replaced directly. In both cases, the particle is re-enabled in the completion
            // callback.
            if (CharacterInfo != null && CharacterInfo.SlotState == CharacterSlotState.Developmented)
            {
                ConfirmPage_ReplacePlaneChar.ShowWarnPage(LanguageManager.GetValue("ReplaceAttribute"), LanguageManager.GetValue("ReplaceAttributeConfirmMsg"),
                    delegate
                    {
                        ProfileMgr.PlaneCharacterProfile.Replace(CurPlaneCode, SloatId, delegate
                        {
                            MonoSingletonAC<TipsMgr>.Inst.Create("ReplaceAttributeSuccessfulTip");
                            CurCharItem.PaticleVisible = true;
                            UnitsAudioHelper.PlayUIClip("equipStrengthen");
                            RefreshPage();
                            Messenger.Broadcast("MSG_HanPlaneSort");
                        });
                    }, null);
                return;

            }
            ProfileMgr.PlaneCharacterProfile.Replace(CurPlaneCode, SloatId, delegate
            {
                RefreshPage();
                CurCharItem.PaticleVisible = true;
                UnitsAudioHelper.PlayUIClip("equipStrengthen");
                Messenger.Broadcast("MSG_HanPlaneSort");
            });
        }


        public void OnTapGiveup()
        {
            // Giving up is allowed only in state 1, where a developed character sits beside the
            // candidate.
            if (BtnState != 1)
            {
                return;
            }
            ProfileMgr.PlaneCharacterProfile.Giveup(CurPlaneCode, SloatId, delegate
            {
                RefreshPage();
            });
        }

        public void OnTapShowSubSloatChars()
        {
            PageMgr.ShowPopPage("PopPage_PlaneCharMisc", PageParam.Hash("planeCode", CurPlaneCode));

        }
        protected override void OnTapClose()
        {
            // A pending candidate cannot just be dismissed. If the current character is type "0",
            // the candidate is kept through Replace and the page hides in its callback. Otherwise,
            // after confirmation, it is given up and the page hides without waiting for the
            // profile call to finish.
            if (NewCharacterInfo!= null)
            {
                 if (CharacterInfo != null && CharacterInfo.CharFullTypeId == "0")
                {
                    ProfileMgr.PlaneCharacterProfile.Replace(CurPlaneCode, SloatId, delegate
                    {
                        Hide();
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("AttributeSavedTip"));
                    });
                }
                else
                {
                    ConfirmPage_ReplacePlaneChar.ShowWarnPage(LanguageManager.GetValue("UnableToReconnect"), LanguageManager.GetValue("GiveUpConfirmMsg"),
                        delegate
                        {
                            ProfileMgr.PlaneCharacterProfile.Giveup(CurPlaneCode, SloatId, null);
                            Hide();
                        }, null);
                } 
            }
            else
            {
                Hide();
            }

            
        }

        /// <summary>
        /// Toggles the lock on the tapped item, ignoring taps while development is blocked.
        /// LockBtnState 1 (unlocked) requests a lock and any other value requests an unlock; the
        /// callback re-reads the profile to set the item's lock state.
        /// </summary>
        public void OnTapLock(ItemContext item)
        {
            if (canOperateDevelop)
            {
                PlaneCharDevItem charItem = item as PlaneCharDevItem;
                if (charItem != null)
                {
                    ProfileMgr.PlaneCharacterProfile.SetLocked(charItem.CurPlaneCode, charItem.Sloat, charItem.LockBtnState == 1, delegate
                    {
                        CharacterInfo characterInfo = ProfileMgr.PlaneCharacterProfile.GetPlaneSloatChar(charItem.CurPlaneCode, charItem.Sloat);
                        charItem.LockBtnState = characterInfo.Locked ? 2 : 1;
                        charItem.Locked = charItem.LockBtnState == 2;
                        // Unlocking removes the diamond cost. Locking takes the diamond amount
                        // from the lock cost list and switches the tips and button text.
                        if (!charItem.Locked)
                        {
                            DiamondRequire = 0;
                            Tips = GetSubSloatCanGetPlaneCharTips();
                            ResearchBtnText = LanguageManager.GetValue("ResearchAgain");
                        }
                        else
                        {
                            List<ResCost> CostList = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetLockPlaneCharRequireResList(CurPlaneCode);
                            foreach (ResCost cost in CostList)
                            {
                                if (cost.CostType == "diamond")
                                {
                                    DiamondRequire = cost.CostValue;
                                }
                            }

                            Tips = LanguageManager.GetValue("LockResearchTip");
                            ResearchBtnText = LanguageManager.GetValue("Strengthen");
                            
                        }
						
						// The full Refresh then recomputes the costs and the item state from the
						// updated profile.
						Refresh();

                        
                    });
                }
            }
            // The selection is cleared whether or not the tap was handled.
            CharItemList.SelectedItem = null;
        }

        private string GetSubSloatCanGetPlaneCharTips()
        {
            // Fills the random sub-attribute tip with the item tips for the plane's category.
            return string.Format(LanguageManager.GetValue("GetRandomSubAttributeTip"), UIDataUtils.GetPlaneCharSubSloatItemTips(CurPlaneCat));
        }
         
    }
}

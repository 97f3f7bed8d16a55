/*
 * Shows a tutorial speech bubble next to a UI element and can voice its message. The static Show
 * overloads choose the target, select it in the EventSystem and ask BubbleManager for a
 * "TutorialBubble" with a message key. The bubble instance then reads that key in OnBringIn and
 * plays the voice once it has finished appearing. It stops the voice when dismissed and runs the
 * stored callback after the dismissal finishes. The callback is held in one static field, so only
 * the most recent Show call's callback is kept.
 */
using UnityEngine;
using UIBinding;
using Dravinix;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace VelviVo
{
    // Logic class for Page TutorialBubble of Type AbstractBubble.
    public class TutorialBubble : AbstractBubble
    {
        // Fields for properties
        public UIBinding.Collection<ExpBubbleItem> ItemList { get; } = new UIBinding.Collection<ExpBubbleItem>();
        
        /// <summary>
        /// Holds the localized text for the bubble, looked up from the message key.
        /// </summary>
        protected readonly Property<string> _privateMsgProperty = new Property<string>();
        
        // Properties
        public string Msg
        {
            get { return _privateMsgProperty.GetValue(); }
            set { _privateMsgProperty.SetValue(value); }
        }
        
        // Fields
        private string _msgKey;
        private bool _playVoice;
        
        public override void OnBringIn()
        {
            base.OnBringIn();
            // The key is kept as well as the text, because the voice clip is looked up by the same
            // key.
            _msgKey = Param.Get<string>("msg");
            // This defaults to true, and the step-based Show never passes "voice", so tutorial
            // steps are always voiced.
            _playVoice = Param.Get("voice", true);
            Msg = LanguageManager.GetValue(_msgKey);
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            if (_playVoice) PageHepler.PlayUIClipOnLanguage(_msgKey);
        }

        private static TutorialStep tutorialStep;
        /// <summary>
        /// Static and shared by all bubbles; each Show overload overwrites it.
        /// </summary>
        private static System.Action hideCbk;
        public static void Show(TutorialStep step, System.Action cbk = null)
        {
            tutorialStep = step;
            RectTransform btn = null;
            string msg = "";
            // Steps 4204 and 4205 keep this Down; 4206 and 4207 change it.
            var dir = BubbleDirection.Down;
            if (step == TutorialStep.Step4204)
            {
                btn = Dravinix.Tutorial_ClickItem.GetUiRectTransform("BaseParent/AirbaseEnemyPage/TutorialBtn");
                msg = "tHint_ViewBasicInformation";
            }
            else if (step == TutorialStep.Step4205)
            {
                //指向总基地的伤害数字
                btn = Dravinix.Tutorial_ClickItem.GetUiRectTransform("BaseParent/AirbaseEnemyPage/MiddleLeft/Bonus/Absolute/AirbaseBattleGainItem_0/Text");
                msg = "tHint_DestroyHeadquarter";
                int id = Dravinix.AirbaseFacilityTypeUtils.GetFacilityId(Dravinix.AirbaseFacilityType.MainFacility);
                // Step 4205 also selects the main facility on the map before the bubble appears.
                Dravinix.MnpltHelper.SelectFacility(Dravinix.MonoSingleton<Dravinix.AirbaseFacilitySiteMgr>.Inst.FindFacility(id));
            }
            else if (step == TutorialStep.Step4206)
            {
                btn = Dravinix.Tutorial_ClickItem.GetUiRectTransform("BaseParent/AirbaseEnemyPage/BottomLeft/Planes/BtnTutorial");
                msg = "tHint_FinishConfigure";
                dir = BubbleDirection.Up;
            }
            else if (step == TutorialStep.Step4207)
            {
                btn = Dravinix.Tutorial_ClickItem.GetUiRectTransform("BaseParent/AirbaseEnemyPage/MiddleRight/Btn_AttackLeft");
                msg = "SwitchDirectionTip";
                dir = BubbleDirection.Left;
            }

            // Any step not listed above leaves btn null. That case logs an error and returns
            // without showing a bubble or storing cbk, so the previous callback stays in place.
            if (btn == null)
            {
                Debug.LogError($"教程 {step} 找到的UI为Null");
                return;
            }
            EventSystem.current.SetSelectedGameObject(btn.gameObject);
            Dravinix.MonoSingletonAC<BubbleManager>.Inst.Show("TutorialBubble", dir, PageParam.Hash("msg", msg));
            // This is stored after the bubble is requested, replacing any earlier callback,
            // including with null.
            hideCbk = cbk;
        }

        public static void Show(Transform uiObj, string msg, bool playVoice = true, BubbleDirection dir = BubbleDirection.Down, System.Action cbk = null)
        {
            EventSystem.current.SetSelectedGameObject(uiObj.gameObject);
            Dravinix.MonoSingletonAC<BubbleManager>.Inst.Show("TutorialBubble", dir, PageParam.Hash("msg", msg, "voice", playVoice));
            hideCbk = cbk;
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            // Stops the voice clip if the bubble closes before the voice ends.
            Dravinix.UnitsAudioHelper.StopCurrentUIClip();
        }

        public override void OnFinishDismiss(bool destroyed)
        {
            base.OnFinishDismiss(destroyed);
            // The callback is not cleared after it runs, so it fires again on later dismissals
            // until a Show call replaces it.
            hideCbk?.Invoke();
        }
    }
}

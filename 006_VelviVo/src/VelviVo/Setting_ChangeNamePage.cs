/*
 * Drives the change-name dialog view, while Setting_ChangeNamePageModel handles the button taps.
 * OnCreate sets the button labels and hooks the input field. OnBringIn fills the model according
 * to two things: the ChangeAlias tutorial state and whether a free alias change is available.
 * OnFinishDismiss then reports the outcome to the hangar tutorial. It does this through the static
 * HasChangedName flag, which the model writes before the page closes.
 */
namespace VelviVo
{
    using UnityEngine;
    using UnityEngine.UI;

    using Dravinix;

    /// <summary>
    /// 设置名称界面。
    /// </summary>
    public class Setting_ChangeNamePage : AbstractPage<Setting_ChangeNamePageModel>
    {
        /// <summary>
        /// Static, so it is shared by every instance. The model sets it to true only when
        /// submitting a first-time name, and to false when the close or left button is tapped.
        /// </summary>
        public static bool HasChangedName = false;

        /// <summary>
        /// 输入框。
        /// </summary>
        public InputField input;

        /// <summary>
        /// 页面进入界面回调。
        /// </summary>
        public override void OnBringIn()
        {
            // While the ChangeAlias stage is incomplete, the page is in first-name mode. Silence
            // is set, and the method returns before any diamond or cost fields are touched.
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.ChangeAlias))
            {
                // 第一次修改昵称
                StandardModel.Silence = true;
                StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("InputNameTitle"));
                StandardModel.Message = LanguageManager.GetValue("InputNameMsg");
                return;
            }

            StandardModel.Silence = false;
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ChangeName"));

            // A paid change takes its price from misc config. The price text is white when the
            // player has enough diamonds and red when they do not.
            if (!ProfileMgr.UserAliasProfile.CanUserAliasChange)
            {
                StandardModel.NeedDiamond = true;
                StandardModel.Diamond = CfgDataCollection.GetMiscCfgData().ChangeNameDiamond;
                StandardModel.DiamondTxtColor = ResHelper.IsResEnough("diamond", StandardModel.Diamond) ? Color.white : UIDataUtils.RED_TXT_COLOR;
                StandardModel.Message = LanguageManager.GetValue("ChangeNameTips_2", CfgDataCollection.GetMiscCfgData().ChangeNameDiamond);
            }
            else
            {
                StandardModel.NeedDiamond = false;
                StandardModel.Message = LanguageManager.GetValue("ChangeNameTips_1");
            }
        }

        /// <summary>
        /// 页面创建后回调。
        /// </summary>
        public override void OnCreate()
        {
            StandardModel.LeftBtnTxt = LanguageManager.GetValue("Cancel");
            StandardModel.RightBtnTxt = LanguageManager.GetValue("Ok");

            if (input != null)
            {
                // Newlines are stripped whenever editing ends. The same config character limit is
                // applied again by InputFilter.Filter in the model.
                input.onEndEdit.AddListener(delegate (string text) { input.text = InputFilter.RemoveNewline(text); });
                input.characterLimit = CfgDataCollection.GetMiscCfgData().UserAliasCharacterLimit;
            }
        }

        public override void OnFinishDismiss(bool destroyed)
        {
            base.OnFinishDismiss(destroyed);

            // Dismissal affects the tutorial only at step 0102. A submitted name advances the
            // guide; otherwise the tutorial is stopped.
            if (HangarGuider.Exist && HangarGuider.Inst.Step == TutorialStep.Tutorial_Step_0102_Setting_Compelete)
            {
                if (HasChangedName)
                {
                    HangarGuider.Inst.CompleteCurrentState();
                }
                else
                {
                    MonoSingletonAC<TutorialMgr>.Inst.StopWork(true);
                }
            }
        }

        /// <summary>
        /// 页面销毁时回调。
        /// </summary>
        public override void OnDestroy()
        {
            if (input != null)
            {
                // Removes the onEndEdit listener that OnCreate added.
                input.onEndEdit.RemoveAllListeners();
            }

            base.OnDestroy();
        }
    }
}

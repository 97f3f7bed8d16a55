/*
 * OnBringIn reads the dialog lines and options from Param and readies both speaker panels.
 * OnFinishBringIn shows the first line. Each later line comes from a tap or, with autoContinue, a
 * timed Invoke of Refresh. Refresh switches between the left and right panels by each line's flag
 * and closes the page once the list is used up. OnFinishDismiss restores finger input, runs the
 * finish handle and cancels any pending timer.
 */
namespace VelviVo
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;
	using Dravinix;

	/// <summary>
	/// 某个状态下播放一段剧情对话.
	/// 对话一段段的自动或点击显示，全部播放完毕后选择继续目前流程.
	/// </summary>

	public class StoryDialog_UGUI : AbstractPage
	{
		private readonly UIBinding.Property<string> _privateImageIconProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateImageExpProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<bool> _privateShowCustomProperty = new UIBinding.Property<bool>();

		/// <summary>
		/// Index of the next line to show; reset to 0 on each bring-in.
		/// </summary>
		private int textIdx = 0;

		private List<DialogText> textList = new List<DialogText>();

        private bool allowSkip = true;
		/// <summary>
		/// Runs when the page is dismissed, and earlier in some tutorial steps, after which it is
		/// cleared.
		/// </summary>
		private Action _finishHandle;
        private UnityEvent<int> _stepCallback;

		public string ImageIcon
		{
			get => _privateImageIconProperty.GetValue();
			set => _privateImageIconProperty.SetValue(value);
		}

		public string ImageExp
		{
			get => _privateImageExpProperty.GetValue();
			set => _privateImageExpProperty.SetValue(value);
		}

		public bool ShowCustom
		{
			get => _privateShowCustomProperty.GetValue();
			set => _privateShowCustomProperty.SetValue(value);
		}

		public StoryDialogTweenCtl leftDialog;
		public StoryDialogTweenCtl rightDialog;

        bool autoContinue;

        public override void OnCreate()
		{
		}
        float lastTapTime;

		public void OnTapContinue()
		{
            // Taps less than 0.5 real seconds after the last accepted tap are dropped.
            if(Time.realtimeSinceStartup - lastTapTime < 0.5f){
                return;
            }
            lastTapTime = Time.realtimeSinceStartup;
			// With allowSkip false only the autoContinue timer advances the dialog. OnBringIn
			// forces allowSkip to true in manual mode, so the dialog cannot stall.
			if (allowSkip)
			{
				Refresh();
			}
		}

        void Prepare(FigureTextureEnum leftFigure, FigureTextureEnum rightFigure)
		{
			leftDialog.Hide(true);
			rightDialog.Hide(true);

			leftDialog.SetFigureTexture(leftFigure, true);
			rightDialog.SetFigureTexture(rightFigure, false);
		}

        public void SetFinishHandle(Action finishHandle)
        {
			_finishHandle = finishHandle;
        }
		void Refresh()
		{
            // Drops a pending timed Refresh, so a tap and the timer do not both advance a line.
            CancelInvoke("Refresh");
			// In these four tutorial steps the finish handle runs at the next Refresh and is then
			// nulled, so OnFinishDismiss does not run it a second time.
			if (HangarGuider.Exist)
			{
				var step = HangarGuider.Inst.Step;
				if (_finishHandle != null)
				{
					switch (step)
					{
						case TutorialStep.FlyBackMission_Dialog1:
						case TutorialStep.FlyBackMission_Dialog2:
						case TutorialStep.AcceptStageReward_Dialog2_2:
						case TutorialStep.BackToLv2_MS1_Dialog2:
							_finishHandle();
							_finishHandle = null;
							break;
					}
				}
			}

			// Once every line is shown, the visible panel hides its text, then its figure leaves,
			// and only then does the page hide. With no panel active the page hides at once.
			if (textIdx >= textList.Count)
			{
				StoryDialogTweenCtl curActiveDialog = null;
				if (leftDialog.IsActive)
                {
					curActiveDialog = leftDialog;
				}
				else if (rightDialog.IsActive)
                {
					curActiveDialog = rightDialog;
				}
				if (curActiveDialog != null)
                {
					curActiveDialog.HideDialog(()=>{
						curActiveDialog.BringOutFigure(()=>{
							curActiveDialog.Hide(true);
							Hide(false);
						});
					});
				}
				else
                {
					Hide(false);
				}
				return;
			}
            DialogText curtext = textList[textIdx];
            bool isLeft = curtext.flag == 0;

            // A showTime under 0.1 counts as unset: 0 gives 3 seconds, while 1.5 stays 1.5.
            float cdTime = curtext.showTime < 0.1f ? 3f : curtext.showTime;

            // The step callback gets the index of the line being shown, captured before textIdx
            // moves on to the next line.
            int showStepIdx = textIdx;
			textIdx += 1;

			string exname = curtext.customLogName;
			// A line naming a custom page opens that tab page, and ShowDialog then also writes the
			// text into it as a StoryDialog_CustomDialog.
			ShowCustom = !string.IsNullOrEmpty(exname);
			if (ShowCustom)
            {
				ShowTabPage(exname);
			}

            if (_stepCallback != null)
            {
                _stepCallback.Invoke(showStepIdx);
            }

            //剧情对话流程
            StoryDialogTweenCtl needActiveDialog = isLeft ? leftDialog : rightDialog;
			StoryDialogTweenCtl needHideDialog = isLeft ? rightDialog : leftDialog;
            // If the other side is showing, its text and figure leave first, and this side's
            // figure enters before the text appears. If this side is already showing, only the
            // text changes.
            if (needHideDialog.IsActive)
			{
				needHideDialog.HideDialog(()=>{
					needHideDialog.BringOutFigure(()=>{
						needHideDialog.Hide(true);
						needActiveDialog.Hide(false);
						needActiveDialog.BringInFigure(()=>{
							ShowDialog(curtext);
						});
                    });
				});
			}
            else if (needActiveDialog.IsActive)
            {
                ShowDialog(curtext);
            }
            else
            {
                needActiveDialog.Hide(false);
                needActiveDialog.BringInFigure(()=>{
					ShowDialog(curtext);
				});
            }

			// The icon and explanation update immediately, without waiting for the panel
			// animations above.
			ImageIcon = curtext.imagePath;
			ImageExp = LanguageManager.GetValue(curtext.explain);

            // Schedules the next line after cdTime seconds; Refresh cancels this timer first if a
            // tap arrives earlier.
            if (autoContinue)
            {
				Invoke("Refresh", cdTime);
            }
		}

		public override void OnBringIn()
		{
			UGUIMapController.IgnoreFinger(true);
			// A missing "dialogText" gives an empty list, so the first Refresh simply closes the
			// page.
			textList = Param.TryPopGet<List<DialogText>>("dialogText", null);
			if (textList == null)
			{
				textList = new List<DialogText>();
			}

			// Default figures: a line with flag 0 puts EAC on the left, and flag 1 puts PPI on the
			// right. The "leftFigure" and "rightFigure" parameters override these. Flags must be 0
			// or 1 to index this two-slot array.
			FigureTextureEnum[] figures = new FigureTextureEnum[2];
			for (int i = 0, max = textList.Count; i < max; i++)
            {
                figures[textList[i].flag] = textList[i].flag == 0 ? FigureTextureEnum.EAC : FigureTextureEnum.PPI;
			}
			figures[0] = Param.TryPopGet("leftFigure", figures[0]);
			figures[1] = Param.TryPopGet("rightFigure", figures[1]);

			allowSkip = Param.TryPopGet("allowSkip", true);

			autoContinue = Param.TryPopGet("autoContinue", false);

			_finishHandle = Param.TryPopGet("handle", (Action)null);

            _stepCallback = Param.TryPopGet<UnityEvent<int>>("stepCallback", null);

			// Without auto-advance, taps are the only way forward, so skipping is always allowed.
			if (!autoContinue)
            {
				allowSkip = true;
			}

			textIdx = 0;

			Prepare(figures[0], figures[1]);

			HandleExtraParam();
		}

        void HandleExtraParam()
        {
			// The "alpha" parameter sets the Mask image's opacity, and the mask catches clicks
			// only when alpha is above 0. The boss dialog's 0.8 blocks clicks; a missing alpha
			// gives 0 and lets clicks through.
			Transform maskTf = transform.Find("Mask");
			if (maskTf != null)
			{
				Image maskImage = maskTf.GetComponent<Image>();
				if (maskImage != null)
                {
					maskImage.raycastTarget = false;

					float alpha = Param.TryGet("alpha", 0f);
					Color tmp = maskImage.color;
					tmp.a = alpha;
					maskImage.color = tmp;
					if (alpha <= 0f)
					{
						maskImage.raycastTarget = false;
					}
					else
					{
						maskImage.raycastTarget = true;
					}
				}
            }
		}

		/// <summary>
		/// The first line appears only after the bring-in animation finishes.
		/// </summary>
		public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();

            Refresh();
        }

		/// <summary>
		/// Stops the UI voice clip in every case, but skips the rest while the page is being
		/// destroyed.
		/// </summary>
		public override void OnFinishDismiss(bool destroyed)
		{
            UnitsAudioHelper.StopCurrentUIClip();
            if (Destroying)
					return;

            UGUIMapController.IgnoreFinger(false);

            if (_finishHandle != null)
            {
                _finishHandle();
            }

            // If PopPage_CPA is open, finger input is blocked again. Unless the
            // "CompleteLevelChallengeRequest" key is active, the CPARecruitSuccess tutorial stage
            // is reported complete.
            if (PageMgr.IsPageActive("PopPage_CPA"))
            {
                UGUIMapController.IgnoreFinger(true);
                var levelChallengeInProgress = KVRepLite.IsKeyActive("CompleteLevelChallengeRequest");
                if (!levelChallengeInProgress)
                {
                    Client.Request("TutorialLogic:CompleteTutorialStage", TutorialStage.CPARecruitSuccess.ToString(), "1");
                }
            }
            CancelInvoke("Refresh");
            _stepCallback?.RemoveAllListeners();
        }

        /// <summary>
        /// Chooses the panel by flag and shows the localized text there and in any custom page. It
        /// plays a voice clip keyed on the untranslated text key.
        /// </summary>
        public void ShowDialog(DialogText curtext)
        {
            var dialog = curtext.flag == 0 ? leftDialog : rightDialog;
            dialog.ShowDialog(LanguageManager.GetValue(curtext.text));
            if (ShowCustom)
            {
				(CurrentShownTabPage as StoryDialog_CustomDialog).ShowDialog(LanguageManager.GetValue(curtext.text));
			}
			PageHepler.PlayUIClipOnLanguage(curtext.text);
        }



        #region debug

        /// <summary>
        /// Debug helpers that open the full and small dialogs with five sample lines and a 0.2
        /// alpha mask.
        /// </summary>
        public static void TestShowDialog()
		{
			List<DialogText> list = new List<DialogText>
			{
				new DialogText("你好啊,二大王,我要挑战你!", 0),
				new DialogText("小子,你胆子挺大呀!", 1),
				new DialogText("那就走着瞧呗!", 0),
				new DialogText("居然小看我,看我等下怎么收拾你!", 0),
				new DialogText("哈哈哈哈哈哈~~~~", 0),
			};
			PageAdapter.ShowStoryDialog(PageParam.Hash("dialogText", list,
															"block", true,
															"alpha", 0.2f), null);
		}

		public static void TestShowDialogSmall()
		{
			List<DialogText> list = new List<DialogText>
			{
				new DialogText("你好啊,二大王,我要挑战你!", 0),
				new DialogText("小子,你胆子挺大呀!", 1),
				new DialogText("那就走着瞧呗!", 0),
				new DialogText("居然小看我,看我等下怎么收拾你!", 0),
				new DialogText("哈哈哈哈哈哈~~~~", 0),
			};
			PageAdapter.ShowStoryDialogSmall(PageParam.Hash("dialogText", list,
															"block", true,
															"alpha", 0.2f), null);
		}

		#endregion
	}
}

/*
 * Shows a pop-up telling the player they were removed, with a seconds countdown that closes the
 * page when it runs out. ShowWarnPage opens it by name with MsgKey and CountTime params. OnBringIn
 * reads those params, and then Update subtracts frame time on every frame and either closes the
 * page or refreshes the countdown line.
 */
using System;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
	public class ConfirmPage_BeKickout	: AbstractPage
	{
		private float countTime;
		private int lastDisplayTime;

		private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();
		public bool CloseVisible
		{
			get
			{
				return _privateCloseVisibleProperty.GetValue();
			}
			set
			{
				_privateCloseVisibleProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateTitleProperty = new Property<string>();
		public string Title
		{
			get
			{
				return _privateTitleProperty.GetValue();
			}
			set
			{
				_privateTitleProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateSubMessageProperty = new Property<string>();
		public string SubMessage
		{
			get
			{
				return _privateSubMessageProperty.GetValue();
			}
			set
			{
				_privateSubMessageProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateMessageProperty = new Property<string>();
		public string Message
		{
			get
			{
				return _privateMessageProperty.GetValue();
			}
			set
			{
				_privateMessageProperty.SetValue(value);
			}
		}

		private readonly IntProperty _privateBtnNumProperty = new IntProperty();
		public int BtnNum
		{
			get
			{
				return _privateBtnNumProperty.GetValue();
			}
			set
			{
				_privateBtnNumProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateCenterBtnTxtProperty = new Property<string>();
		public string CenterBtnTxt
		{
			get
			{
				return _privateCenterBtnTxtProperty.GetValue();
			}
			set
			{
				_privateCenterBtnTxtProperty.SetValue(value);
			}
		}

		public override void OnCreate()
		{
			// Set once at creation, so every showing uses a single centre button, a visible close
			// control and the localized Tip title.
			BtnNum = 1;
			CloseVisible = true;
			Title = LocalizeUtils.ToTitleUpper(global::LanguageManager.GetValue("Tip"));
			CenterBtnTxt = global::LanguageManager.GetValue("OK");
		}

		public override void OnBringIn()
		{
			// The param is unboxed with a (float) cast, so it has to be stored as a float, which
			// ShowWarnPage does by passing blockTime.
			countTime = (float)Param["CountTime"];
			// With no MsgKey given, the RemovedFromTeamTip text is used.
			var msgkey = Param.TryPopGet("MsgKey", "RemovedFromTeamTip");
			Message = global::LanguageManager.GetValue(msgkey);
			RefreshDynamicMessage();
		}

		public void OnTapCenterBtn()
		{
			OnTapClose();
		}
		
		private void Update()
		{
			countTime -= Time.deltaTime;
			// Once the time reaches zero the page closes, and no countdown text is written on that
			// frame.
			if (countTime <= 0)
			{
				OnTapClose();
			}
			else
			{
				RefreshDynamicMessage();
			}
		}
		void RefreshDynamicMessage()
		{
			// The ceiling keeps the shown number above 0 while any time is left: 2.3 s shows 3 and
			// 0.4 s shows 1. The text is rebuilt only when this whole number changes, so most
			// frames skip the localization calls.
			int intCountTime = Mathf.CeilToInt(countTime);
			if (intCountTime != lastDisplayTime)
			{
				var timeStr = intCountTime.ToString() + global::LanguageManager.GetValue("s");
				SubMessage = global::LanguageManager.GetValue("RejoinCountDown", timeStr);
				lastDisplayTime = intCountTime;
			}
		}
		public static void ShowWarnPage(float blockTime, String msgKey)
		{
			PageMgr.ShowPopPage("ConfirmPage_BeKickout", PageParam.Hash("MsgKey", msgKey, "CountTime", blockTime));
		}
	}
}

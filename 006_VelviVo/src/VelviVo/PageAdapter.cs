/*
 * Static helpers that turn plain strings into DialogText lists and open story dialog tip pages
 * through PageMgr. They pass the lines and options in a PageParam under keys such as dialogText,
 * block, alpha and handle. Most overloads build the param themselves with block true and alpha
 * 0.8, while the PageParam overloads add to a param the caller supplies. One overload delays the
 * dialog through the Invoker and cancels any earlier delayed request first.
 */
using DG.Tweening;
using UnityEngine;
using Dravinix;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace VelviVo
{
	public static class PageAdapter
	{
		/// <summary>
		/// All delayed dialogs share this group id, so cancelling by it leaves only the newest
		/// delayed request pending.
		/// </summary>
		private const int DelayInvokeGroup = 2004;

		public static void ShowFriendlyDialog(Action finishHandle, float delayTm, params string[] logs)
		{
			MonoSingletonAC<Invoker>.Inst.CancelInvokeEventByGroupId(DelayInvokeGroup);

			MonoSingletonAC<Invoker>.Inst.InvokeDelay(() => {
				ShowFriendlyDialog(finishHandle, logs);
			}, delayTm, DelayInvokeGroup);
		}

		public static void ShowFriendlyDialog(Action finishHandle, params string[] logs)
		{
			List<DialogText> texts = new List<DialogText>();
			foreach(string _log in logs) {
				texts.Add(new DialogText(_log, 0, 0f));
			}

			ShowStoryDialog(PageParam.Hash("dialogText", texts, "block", true, "alpha", 0.8f), finishHandle);
		}

		public static void ShowStoryDialog(PageParam param, Action finishHandle, params string[] logs)
		{
			List<DialogText> texts = new List<DialogText>();
			foreach (string _log in logs)
			{
				// Unlike the other builders, this passes 1 as the second DialogText argument.
				texts.Add(new DialogText(_log, 1, 0f));
			}
			// The caller's param is changed in place before it is handed to the page.
			param.Add("dialogText", texts);
			param.Add("handle", finishHandle);
			
			PageMgr.ShowTipPage("StoryDialog_UGUI", param);
		}
		public static void ShowStoryDialog(PageParam param, Action finishHandle)
		{
			param.Add("handle", finishHandle);
			PageMgr.ShowTipPage("StoryDialog_UGUI", param);
		}
        public static void ShowStoryDialogSmall(PageParam param, Action finishHandle = null)
        {
            param.Add("handle", finishHandle);
            PageMgr.ShowTipPage("StoryDialogSmall_UGUI", param);
        }
		public static void ShowStoryDialog(Action finishHandle, string[] text, UnityEvent<int> _stepCallback = null, bool block = true, float alpha = 0.8f, Dictionary<int, string[]> extraInfo = null)
		{
			List<DialogText> texts = new List<DialogText>();
			int idx = 0;
			foreach (string _log in text)
			{
				DialogText tmpText = null;
				// extraInfo is keyed by line position starting at 0; a matching entry must hold at
				// least two strings, which go to the DialogText constructor in place of the 0f.
				if(extraInfo != null && extraInfo.ContainsKey(idx))
				{
					string[] target = extraInfo[idx];
					tmpText = new DialogText(_log, 0, target[0], target[1]);
				}
				else
				{
					tmpText = new DialogText(_log, 0, 0f);
				}

				texts.Add(tmpText);
				idx++;
			}

			// A null _stepCallback is still stored under stepCallback.
			PageParam param =  PageParam.Hash("dialogText", texts, "block", block, "alpha", alpha, "stepCallback", _stepCallback);
			param.Add("handle", finishHandle);

			PageMgr.ShowTipPage("StoryDialog_UGUI", param);
		}


		public static void ShowCustomStoryDialog(Action finishHandle, string subName, params string[] logs)
		{
			List<DialogText> texts = new List<DialogText>();
			foreach (string _log in logs)
			{
				texts.Add(new DialogText(_log, 0, 0f));
			}

			PageParam param = PageParam.Hash("dialogText", texts, "block", true, "alpha", 0.8f, "subName", subName, "handle", finishHandle);

			PageMgr.ShowTipPage("StoryDialog_UGUI", param);
		}

		public static void ShowCustomStoryDialog(Action finishHandle, Dictionary<int,string> subNames, params string[] logs)
		{
			List<DialogText> texts = new List<DialogText>();
			int _cnt = 0;
			foreach (string _log in logs)
			{
				// TryGetValue leaves subName null for lines without an entry, so keys are line
				// positions starting at 0; a null subNames dictionary throws here.
				subNames.TryGetValue(_cnt++, out var subName);
				
				texts.Add(new DialogText(_log, 0, subName));
			}

			PageParam param = PageParam.Hash("dialogText", texts, "block", true, "alpha", 0.8f,  "handle", finishHandle);

			PageMgr.ShowTipPage("StoryDialog_UGUI", param);
		}
	}
}

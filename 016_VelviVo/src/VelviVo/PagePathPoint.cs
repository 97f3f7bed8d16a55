/*
 * Holds one step of navigation history: the base page that was shown plus two bounded name stacks
 * for pages opened on top of it. RecordPage sends pop pages to the returnable stack and tip pages
 * to the other stack. A name already present moves to the top instead of being duplicated, and the
 * oldest entry is dropped once StackCapacity is reached. DeRecordPage removes every copy of a name
 * and keeps the rest in order. PageMgr keeps these points in PageCaches and replays the returnable
 * stack when going back.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace VelviVo
{
    /// <summary>
    /// 记录页面跳转路径点，触发跳转：页面切换标识首个页面(上一个页面 ——> 当前页面)，栈保存除首个页面外的弹窗页面
    /// </summary>
    public class PagePathPoint
    {
        /// <summary>
        /// 路径点的起始基础页面名字(第一个Base页面)
        /// </summary>
        public string BasePageName;

        /// <summary>
        /// 栈容量，除去PagePathPoint.StartPageName时，最多只能装PagePathPoint.StackCapacity个页面
        /// </summary>
        public static int StackCapacity = 5;
        /// <summary>
        /// PageMgr and PageCaches use this name as the page the history falls back to and restarts
        /// from.
        /// </summary>
        public static string StartPageName = "MainPage";

        /// <summary>
        /// 可返回流程栈
        /// 这是一个会导致新页面出栈被覆盖的栈。
        /// 例，容量为2时，依次入栈A,B,C，A将丢弃;
        /// 入栈D,C丢弃，B存在，另外若入栈A，可以再次保存页面A，类似的先进先出的容器实现
        /// </summary>
        public Stack<string> ReturnablePageNameRecord = new Stack<string>(StackCapacity);

        /// <summary>
        /// 不可返回流程栈
        /// </summary>
        public Stack<string> OtherPageNameRecord = new Stack<string>(StackCapacity);

        /// <summary>
        /// 记录页面(弹出一个入栈一个)
        /// </summary>
        /// <param name="pageName">页面名字</param>
        /// <param name="pageType">页面类型</param>
        public void RecordPage(string pageName, PageType pageType)
        {
            // Page types other than PopPage and TipPage are ignored.
            if (string.IsNullOrEmpty(pageName)) return;

            switch (pageType)
            {
                case PageType.PopPage:
                    AddPageToRecord(pageName, ReturnablePageNameRecord);
                    break;
                case PageType.TipPage:
                    AddPageToRecord(pageName, OtherPageNameRecord);
                    break;
            }
        }

        public void DeRecordPage(string pageName, PageType pageType)
        {
            if (string.IsNullOrEmpty(pageName)) return;

            switch (pageType)
            {
                case PageType.PopPage:
                    RemovePageFromRecord(pageName, ReturnablePageNameRecord);
                    break;
                case PageType.TipPage:
                    RemovePageFromRecord(pageName, OtherPageNameRecord);
                    break;
            }
        }

        private void AddPageToRecord(string pageName, Stack<string> container)
        {
            if (container == null)
                container = new Stack<string>();

            lock (container)
            {
                // The array length is the current count plus one, capped at StackCapacity. With
                // capacity 5 and a full E D C B A (top first), adding F gives length 5.
                var temArray = new string[Mathf.Min(container.Count + 1, StackCapacity)];
                //当val进入前栈已经满了，那么最后一个元素已经被替换掉，在将其重新入栈即是对其的刷新
                //如，A,B,C,当C进入时栈满，出栈时已经丢失了A,B,中间的栈C可以不用遍历，直接入栈即可
                var stackAlreadyFull = container.Count >= StackCapacity;
                // Slot 0 is kept free for the new name, and popped names fill slots from 1 upward.
                // With C B A, adding B gives slots B, C, A, null, because the old B is skipped.
                var index = 1;

                // Popping yields newest first, so temArray is filled newest to oldest and the new
                // name goes before them.
                while (container.Count > 0)
                {
                    // Trace for the full E D C B A plus F: E, D, C and B fill slots 1 to 4. When A
                    // is popped, the stack is empty, so the loop stops and A is dropped.
                    var pop = container.Pop();
                    //与当前和同名，跳过
                    if (pop == pageName) continue;

                    //栈容量在3个时 "A B C"  ->  "A B D", 丢掉C, 入栈D
                    if (stackAlreadyFull && container.Count == 0) break;
                    temArray[index++] = pop;
                }

                // Slot 0 is reserved for the new name, so it always fits.
                temArray[0] = pageName;

                // Pushing from the last slot back to slot 0 restores oldest-at-bottom order with
                // the new name on top, giving F E D C B; null slots are skipped.
                for (var i = temArray.Length - 1; i >= 0; i--)
                {
                    //栈满时可能在尾部补一个空元素
                    if (temArray[i] != null) container.Push(temArray[i]);
                }
            }
        }

        private void RemovePageFromRecord(string pageName, Stack<string> container)
        {
            if (container == null || container.Count <= 0) return;

            lock (container)
            {
                // Removes every copy of the name. For example, C B C A with C removed gives B A,
                // top first.
                var temArray = new string[container.Count];
                var index = 0;

                while (container.Count > 0)
                {
                    var pop = container.Pop();
                    //与当前同名被抛弃
                    if (pop == pageName) continue;
                    temArray[index++] = pop;
                }

                // Pushing back from the end of the array keeps the original relative order of the
                // remaining names.
                for (var i = temArray.Length - 1; i >= 0; i--)
                {//栈满时可能在尾部补一个空元素
                    if (temArray[i] != null) container.Push(temArray[i]);
                }
            }
        }

        public void ClearRecord()
        {
            if (ReturnablePageNameRecord != null) ReturnablePageNameRecord.Clear();
            if (OtherPageNameRecord != null) OtherPageNameRecord.Clear();
        }

        public override string ToString()
        {
            // Each stack is serialized through ToArray, which lists names from the top of the
            // stack down.
            return $"BasePage: {BasePageName}, PopPages: 个数{ReturnablePageNameRecord.Count}, 内容{Json.Serialize(ReturnablePageNameRecord.ToArray())}" +
                   $", OtherPages: 个数{OtherPageNameRecord.Count}, 内容{Json.Serialize(OtherPageNameRecord.ToArray())}";
        }
    }
}

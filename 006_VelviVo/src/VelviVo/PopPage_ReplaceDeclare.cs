/*
 * Popup that walks through the territory profile's ReplaceQueue one entry at a time; each entry
 * pairs a region index with a wall name. OnBringIn shows the head of the queue without removing
 * it. Closing removes that head and calls OnBringIn again, so the popup stays open until the queue
 * is empty.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using UnityEngine.UI;
using System.Collections;
using UnityEngine;
using UIBinding;

namespace VelviVo
{
    public class PopPage_ReplaceDeclare : AbstractPage
    {
        public string Message
        {
            get => _privateMessageProperty.GetValue();
            set => _privateMessageProperty.SetValue(value);
        }

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        
        Queue<KeyValuePair<int, string>> ReplaceQueue => ProfileMgr.TerritoryProfile.ReplaceQueue;
        
        bool ReplaceIsNull => ReplaceQueue.Count <= 0;

        Property<string> _privateMessageProperty = new Property<string>();

        Property<string> _privateTitleProperty = new Property<string>();

        public override void OnCreate ()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Tip"));
        }

        public override void OnBringIn ()
        {
            if (ReplaceIsNull)
            {
                // The base close is called directly because the override dequeues and re-enters
                // OnBringIn, which on an empty queue would call back here without end.
                base.OnTapClose();
                return;
            }
            var kv = ReplaceQueue.Peek();
            var regionIndex = kv.Key;
            var wallName = kv.Value;

            Message = LanguageManager.GetValue("DeclarationReplacedTip", UIDataUtils.FormatRegionLightClr(regionIndex), UIDataUtils.FormatNameColor(wallName));
        }

        protected override void OnTapClose ()
        {
            if (!ReplaceIsNull)
            {
                ReplaceQueue.Dequeue();
            }
            OnBringIn();
        }

        public void OnTapCenterBtn ()
        {
            OnTapClose();
        }
    }
}

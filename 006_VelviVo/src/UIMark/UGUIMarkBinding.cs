/*
 * Feeds a bound text value into the sibling UGUIMark's id and sub key, then refreshes that mark.
 */
using UnityEngine;
using UnityEngine.UI;
using UIBinding;

namespace UIMark
{
    [RequireComponent(typeof(UGUIMark))]
    public class UGUIMarkBinding : TextBinding
    {
        public UGUIMark UGUIMark;

        /// <summary>
        /// Finds the required sibling mark when none is assigned.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            if (UGUIMark == null)
            {
                UGUIMark = GetComponent<UGUIMark>();
            }
        }

        /// <summary>
        /// "12:3" sets id 12 and sub key "3". A value that does not split into exactly two parts
        /// sets only the sub key, to its first part, and keeps the id. An id that fails to parse is
        /// logged and rethrown. An empty value clears both and hides the mark.
        /// </summary>
        protected override void ApplyNewValue(string newValue)
        {
            if (!string.IsNullOrEmpty(newValue))
            {
                var s = newValue.Split(':');
                if (s.Length == 2)
                {
                    UGUIMark.subKey = s[1];
                    try
                    {
                        UGUIMark.id = int.Parse(s[0]);
                    }
                    catch (System.Exception)
                    {
                        Debug.LogError($"Id[{newValue}]无法解析为Mark");
                        throw;
                    }
                }
                else
                {
                    UGUIMark.subKey = s[0];
                }
                
                UGUIMark.Refresh();
            }
            else
            {
                UGUIMark.subKey = string.Empty;
                UGUIMark.id = 0;
                UGUIMark.Active(false);
            }
        }
    }
}

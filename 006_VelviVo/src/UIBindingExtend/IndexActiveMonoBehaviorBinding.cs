/*
 * Enables or disables the chosen behaviour according to data at the bound index; an index at or
 * past the array end leaves it as it is.
 */
using UIBinding;
using UnityEngine;

namespace UIBindingExtend
{
    public class IndexActiveMonoBehaviorBinding : IndexActiveBinding
    {
        public MonoBehaviour behaviour;
        public bool[] data;

        protected override void ApplyNewValue(int index)
        {
            if (data.Length > index)
            {
                behaviour.enabled = data[index];
            }
        }
    }
}

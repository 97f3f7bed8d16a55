/*
 * Enables or disables the sibling OutlineShadow per index, using ShadowEnable as a lookup table.
 * An index at or past the table end, or a missing OutlineShadow, changes nothing.
 */
using UIBinding;
using UnityEngine;
using Waiting.UGUI.Effects;

namespace UIBindingExtend
{
    public class IndexShadowEnableBinding : IndexActiveBinding
    {
        private OutlineShadow _shadow;
        private OutlineShadow Shadow
        {
            get
            {
                return _shadow ?? (_shadow = GetComponent<OutlineShadow>());
            }
        }
        public bool[] ShadowEnable;

        protected override void ApplyNewValue(int index)
        {

            if (index < ShadowEnable.Length && Shadow)
            {
                Shadow.enabled = ShadowEnable[index];
            }
        }
    }
}

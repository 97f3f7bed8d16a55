using Coro = System.Collections.IEnumerator;
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

namespace UIBindingExtend
{
    public class IndexActiveScaleBinding : IndexActiveBinding
    {
        public Vector2[] Scales;
        protected override void ApplyNewValue(int index)
        {
            // Vector2 is assigned to Vector3, which sets z to 0 and so flattens the z scale.
            if (Scales.Length>index)
            {
                transform.localScale = Scales[index];
            }
        }
    }
}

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
            // Only x and y are taken from the Vector2; the z scale keeps its current value.
            if (Scales.Length>index)
            {
                transform.localScale = new Vector3(Scales[index].x, Scales[index].y, transform.localScale.z);
            }
        }
    }
}

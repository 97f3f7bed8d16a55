/*
 * Keeps the number of active prefab copies under this transform equal to the bound number, cast to
 * int with negatives clamped to 0. Awake hides the template. Each new value either instantiates
 * copies at the end or destroys the trailing ones.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;

namespace Dravinix
{
    public class UGUIChildNumBinding : NumericBinding
    {
        public GameObject prefab;

                private readonly List<GameObject> _children = new List<GameObject>();

                public override void Awake()
                {
                    base.Awake();

                    prefab.SetActive(false);
                }

                protected override void ApplyNewValue(double doubleVal)
                {
                    // The cast truncates toward zero, so 3.7 gives 3 copies and −0.2 gives 0.
                    int val = (int) doubleVal;
                    if (val < 0) val = 0;
                    if (_children.Count <= val) // grow
                    {
                        for (int i = _children.Count; i < val; ++i)
                        {
                            var go = Instantiate(prefab, transform);
                            go.SetActive(true);
                            _children.Add(go);
                        }
                    }
                    else // shrink
                    {
                        // Destroy is deferred by Unity to the end of the frame, but the entries
                        // are removed from the list right away, so Count equals val afterwards.
                        for (int i = val; i < _children.Count; ++i)
                        {
                            Destroy(_children[i]);
                        }
                        //删掉多余的
                        _children.RemoveRange(val, _children.Count - val);
                    }
                }
    }
}

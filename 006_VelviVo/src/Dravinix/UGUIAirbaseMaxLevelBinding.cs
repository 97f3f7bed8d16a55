/*
 * Keeps the number of active copies of a prefab under this transform equal to the bound numeric
 * value. Awake hides the prefab template itself. Each new value is cast to int, with negatives
 * clamped to 0, and InitChildren then instantiates new copies to grow or destroys the last ones to
 * shrink, so _children stays in creation order.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;

namespace Dravinix
{
    public class UGUIAirbaseMaxLevelBinding : NumericBinding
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
                    // The cast truncates toward zero, so 2.9 gives 2 copies and −0.5 gives 0.
                    InitChildren((int) doubleVal);
                }

                private void InitChildren(int val)
                {
                    if (val < 0) val = 0;
                    // Equal counts take the grow branch, whose loop then runs zero times.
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
                        // Example: 5 children and a value of 2 destroy indices 2 to 4, then remove
                        // those three entries from the list.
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

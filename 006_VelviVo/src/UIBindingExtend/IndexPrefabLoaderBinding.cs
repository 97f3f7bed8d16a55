/*
 * Keeps at most one instantiated child prefab, chosen by an integer index. In format mode it loads
 * a resource whose name is built from format. Otherwise it takes an entry of the prefabs array.
 * The old instance is destroyed only once a new prefab is found, so an index that resolves to
 * nothing keeps the current child.
 */
using UIBinding;
using UnityEngine;
using Utilities;

namespace UIBindingExtend
{
    public class IndexPrefabLoaderBinding : IndexActiveBinding
    {
        public string format = "{0}";
        public int siblingIndex = 0;
        public GameObject[] prefabs;
        public bool useFormat;
        private GameObject _obj;

        protected override void ApplyNewValue(int index)
        {
            GameObject prefab = null;
            if (useFormat)
            {
                // In format mode, index 0 and negative indexes load nothing.
                if (index > 0)
                {
                    prefab = Loader.UIPrefabLoader(string.Format(format, index));
                }
            }
            else
            {
                // Indexes at or beyond the array length, and null slots, resolve to no prefab.
                if (prefabs.Length > index && prefabs[index] != null)
                {
                    prefab = prefabs[index];
                }
            }

            if (prefab != null)
            {
                if (_obj != null)
                {
                    DestroyImmediate(_obj);
                }

                _obj = Instantiate(prefab, transform);
                _obj.transform.SetSiblingIndex(siblingIndex);
            }
        }
    }
}

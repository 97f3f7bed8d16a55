/*
 * Loads a prefab by path, creates it once under a parent transform, and then applies a local
 * position, rotation and scale to it. Start does this with the inspector values. Later calls reuse
 * the same instance and only move, rotate and rescale it.
 */
using UnityEngine;

namespace Dravinix
{
    public class ChromakeyLoader: MonoBehaviour
    {
        public string prefabPath;
        public Transform rootTrans;
        public Vector3 pos = Vector3.zero;
        public Vector3 euler = Vector3.zero;
        public Vector3 scale = Vector3.one;
        
        private Transform chromakeyTrans;
        
        private void Start()
        {
            LoadChromakeyGameObject(prefabPath, pos, euler, scale);
        }

        public void LoadChromakeyGameObject(string prefabPath, Vector3 pos, Vector3 euler, Vector3 scale)
        {
            // An empty or null path does nothing and leaves any existing instance untouched.
            if (string.IsNullOrEmpty(prefabPath))
            {
                return;
            }

            if (chromakeyTrans == null)
            {
                if (rootTrans == null)
                {
                    // With no parent assigned, the instance is placed under this object.
                    rootTrans = transform;
                }
                
                GameObject obj = GameObject.Instantiate(Loader.GameEctPrefabLoader(prefabPath), rootTrans);
                chromakeyTrans = obj.transform;
            }

            chromakeyTrans.transform.localPosition = pos;
            chromakeyTrans.transform.localEulerAngles = euler;
            chromakeyTrans.transform.localScale = scale;
        }
    }
}

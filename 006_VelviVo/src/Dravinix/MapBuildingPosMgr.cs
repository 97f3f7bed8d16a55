/*
 * Records the world position of each direct child under its GameObject name at construction, so
 * named map points can be looked up. A later child with a duplicate name overwrites an earlier
 * one, and positions are not refreshed if children move.
 */
using Dravinix;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class MapBuildingPosMgr : MonoSingleton<MapBuildingPosMgr>
    {
        private readonly Dictionary<string, Vector3> _posDic = new Dictionary<string, Vector3>();

        public bool TryGetPos(string key, out Vector3 position)
        {
            return _posDic.TryGetValue(key, out position);
        }

        public bool HasPoint(string key)
        {
            return _posDic.ContainsKey(key);
        }

        protected override void Construct()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                _posDic[child.gameObject.name] = child.position;
            }
        }

        protected override void Release()
        {
        }
    }
}

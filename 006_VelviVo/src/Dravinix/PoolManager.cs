/*
 * Keeps pooled effect objects for explosions and debris, keyed by pool name. Construct marks the
 * manager DontDestroyOnLoad and loads one prefab per permanent pool name through its resource
 * path. It then builds an ObjectPool with fixed sizes for each loaded prefab. Spawn and Unspawn
 * route requests by pool name to those pools, with an optional delayed return through a coroutine,
 * and leaving a battlefield returns the active objects of most pools.
 */
using CustomComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix.Framework;

namespace Dravinix
{
    public class PoolManager : MonoSingleton<PoolManager>
    {
        /// <summary>
        /// Maps each pool name to the resource path passed to Loader.GameEctPrefabLoader; a name
        /// missing here gets an empty path from GetResourcePath.
        /// </summary>
        private static Dictionary<string, string> PoolName2ResourcesPathDic = new Dictionary<string, string>()
        {
            {"BigExplosionPool", "BigExplosion"},
            {"BigExplosionPlayerPool", "BigExplosionPlayer"},
            {"MissileExplosionPoolShortPool", "MissileExplosionShort"},
            {"MissileExplosionLongPool", "MissileExplosionLong"},
            {"MissileToTerrainExplosionPool", "MissileToTerrainExplosion"},
            {"CannonExplosionPool", "CannonExplosion"},
            {"CannonToTerrainExplosionPool", "CannonToTerrainExplosion"},
            {"CannonToWaterExplosionPool", "CannonToWaterExplosion"},
            {"GroundUnitExplosionPool", "GroundUnitExplosion"},
            {"MissileToWaterPool", "MissileToWaterExplosion" },
            {"PlaneDebris", "PlaneDebris"},
            {"PlayerPlaneDebris", "PlayerPlaneDebris"},
            {"CarrierExplosion", "CarrierExplosion"},
            {"DestroyerExplosion", "DestroyerExplosion"},
            {"BombExplosion", "BombExplosion"},
            {"BombExplosion_TerritoryOrBuild", "BombExplosion_TerritoryOrBuild"},
            {"BombExplosion_Water", "BombExplosion_Water"},
            {"LaserExplosion_Hit", "LaserExplosion_Hit"},

        };


        /// <summary>
        /// Names loaded at startup; each also appears in the path table and in CreatePermanentPool,
        /// so a new permanent pool needs an entry in all three.
        /// </summary>
        private static List<string> PermanentPools = new List<string>()
        {
            "BigExplosionPool","BigExplosionPlayerPool","MissileExplosionPoolShortPool", "MissileExplosionLongPool",
            "MissileToTerrainExplosionPool","CannonExplosionPool","CannonToTerrainExplosionPool","CannonToWaterExplosionPool",
            "GroundUnitExplosionPool","MissileToWaterPool", "PlaneDebris", "PlayerPlaneDebris", "CarrierExplosion",
            "DestroyerExplosion", "BombExplosion", "BombExplosion_TerritoryOrBuild","BombExplosion_Water", "LaserExplosion_Hit"
        };


        /// <summary>
        /// One loaded prefab per pool name, added once and never replaced.
        /// </summary>
        Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Live pools by name; only names with an entry in Prefabs get a pool.
        /// </summary>
        Dictionary<string, ObjectPool> Pools = new Dictionary<string, ObjectPool>();

        /// <summary>
        /// An unknown name returns string.Empty rather than null.
        /// </summary>
        static string GetResourcePath(string poolName)
        {
            if (PoolName2ResourcesPathDic.TryGetValue(poolName, out var path))
                return path;
            return string.Empty;
        }
        private void Load()
        {
            // Prefabs are loaded first because CreateObjectPool skips any name with no entry in
            // Prefabs.
            LoadPermanentPrefabs();
            CreatePermanentPool();
        }

        private void LoadPermanentPrefabs()
        {
            foreach (var poolName in PermanentPools)
            {
                LoadPrefabSpecify(poolName, GetResourcePath(poolName));
            }
        }

        /// <summary>
        /// 常驻对象池必须永久驻留内存，和对象池本身生命周期一致
        /// </summary>
        private void CreatePermanentPool()
        {
            // Clearing first means a repeated call replaces every pool with a fresh one, while the
            // prefabs are reused.
            Pools.Clear();
            // Arguments are initialCapacity, preInitCount and persistent; for example,
            // CannonToWaterExplosionPool gets 15 and 5, and CarrierExplosion gets 1 and 1.
            CreateObjectPool("BigExplosionPool", 2, 2, true);
            CreateObjectPool("BigExplosionPlayerPool", 2, 2, true);
            CreateObjectPool("MissileExplosionPoolShortPool", 5, 2, true);
            CreateObjectPool("MissileExplosionLongPool", 5, 2, true);
            CreateObjectPool("MissileToTerrainExplosionPool", 10, 2, true);
            CreateObjectPool("CannonExplosionPool", 10, 3, true);
            CreateObjectPool("CannonToTerrainExplosionPool", 10, 5, true);
            CreateObjectPool("CannonToWaterExplosionPool", 15, 5, true);
            CreateObjectPool("MissileToWaterPool", 10, 5, true);
            CreateObjectPool("GroundUnitExplosionPool", 10, 5, true);
            CreateObjectPool("PlaneDebris", 6, 6, true);
            CreateObjectPool("PlayerPlaneDebris", 3, 3, true);
            CreateObjectPool("CarrierExplosion", 1, 1, true);
            CreateObjectPool("DestroyerExplosion", 3, 3, true);
            CreateObjectPool("BombExplosion", 5, 2, true);
            CreateObjectPool("BombExplosion_TerritoryOrBuild", 5, 2, true);
            CreateObjectPool("BombExplosion_Water", 5, 2, true);
            CreateObjectPool("LaserExplosion_Hit", 5, 2, true);
        }

        public void UnspawnObjectPoolWhenLeaveBattlefield()
        {
            // GroundUnitExplosionPool, CarrierExplosion and DestroyerExplosion are not listed, so
            // their active objects stay out. Missing or null pools are skipped.
            string[] unspawnPools = new string[]{

                "BigExplosionPool", 
                "BigExplosionPlayerPool", 
                "MissileExplosionPoolShortPool", 
                "MissileExplosionLongPool",
                "MissileToTerrainExplosionPool", 
                "CannonExplosionPool", 
                "CannonToTerrainExplosionPool", 
                "CannonToWaterExplosionPool", 
                "MissileToWaterPool", 
                "PlaneDebris", 
                "PlayerPlaneDebris",
                "BombExplosion", 
                "BombExplosion_TerritoryOrBuild",
                "BombExplosion_Water", 
                "LaserExplosion_Hit",
            };
            foreach (var poolName in unspawnPools)
            {
                if (Pools.TryGetValue(poolName,out var objectPool) && objectPool != null)
                {
                    objectPool.UnspawnAll();
                }
            }
        }

        private void LoadPrefabSpecify(string poolName, string prefabPath)
        {
            // A name that already has an entry is skipped, so each prefab is loaded at most once
            // per manager.
            if (!Prefabs.ContainsKey(poolName))
            {
                var go = Loader.GameEctPrefabLoader(prefabPath);
                Prefabs.Add(poolName, go);
            }
        }

        private void CreateObjectPool(string poolName, int initialCapacity, int preInitCount, bool persistent)
        {
            // Without a prefab entry no pool is created, and Spawn for that name then returns
            // null.
            if (!Prefabs.ContainsKey(poolName))
                return;
            ObjectPool objectPool = new ObjectPool(
                Prefabs[poolName], initialCapacity, preInitCount, persistent);
            Pools[poolName] = objectPool;
        }

        public GameObject Spawn(string poolName, Vector3 position, Quaternion rotation)
        {
            // Returns null for an unknown pool name instead of throwing.
            return Pools.ContainsKey(poolName)?Pools[poolName].Spawn(position, rotation):null;
        }

        public void Unspawn(string poolName, GameObject obj, float delay = 0)
        {
            // A delay of 0, or close enough for Mathf.Approximately, returns the object at once;
            // otherwise a coroutine waits delay seconds first. Unlike Spawn, this indexes Pools
            // directly, so the pool name must exist.
            if (Mathf.Approximately(delay, 0))
            {
                Pools[poolName].Unspawn(obj);
                return;
            }
            StartCoroutine(Unspawn_Coroutine(poolName,obj,delay));
        }

        public int GetActiveCount(string poolName)
        {
            // Unknown pools report 0 active objects.
            if(Pools.ContainsKey(poolName))
            {
                return Pools[poolName].GetActiveCount();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Runs as a coroutine on this MonoBehaviour, so the wait only continues while the manager
        /// is active. The pool is looked up after the wait.
        /// </summary>
        IEnumerator Unspawn_Coroutine(string poolName, GameObject obj, float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);
            Pools[poolName].Unspawn(obj);
        }

     

        #region Unity Methods
        protected override void Construct()
        {
            // Keeps the manager and its pools alive across scene loads, matching the permanent
            // pools.
            DontDestroyOnLoad(base.gameObject);
            Load();
        }



        protected override void Release()
        {
            // Drops the references to both tables.
            Prefabs = null;
            Pools = null;
        }

        #endregion
    }
}

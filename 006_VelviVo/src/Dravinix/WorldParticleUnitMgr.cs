/*
 * Pools world effects by prefab name. Each static Play overload routes through the singleton to
 * InternalPlay, or returns null when no manager exists. The first request for a name loads the
 * prefab and creates a pool under a new child GameObject named after it. Each request then takes
 * an instance at the given position, rotation and scale, tags it with the name as its pool key,
 * and plays it. Units come back through Recycle by that key, and Release releases every pool.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class WorldParticleUnitMgr : MonoSingleton<WorldParticleUnitMgr>
	{
		/// <summary>
		/// The dictionary key equals the PoolKey set on each instance, which is how Recycle finds
		/// the right pool.
		/// </summary>
		readonly Dictionary<string, Pool.ObjectPool<WorldParticleUnit>> _cachePools = new Dictionary<string, Pool.ObjectPool<WorldParticleUnit>>();

		protected override void Construct()
		{
			
		}

		protected override void Release()
		{
			foreach (var entity in _cachePools)
			{
				entity.Value?.Release();
			}
			_cachePools.Clear();
		}

		[CanBeNull]
		public static WorldParticleUnit Play(string particleName, Vector3 position)
		{
			if (MonoSingleton<WorldParticleUnitMgr>.Exist())
			{
				return MonoSingleton<WorldParticleUnitMgr>.Inst.InternalPlay(particleName, position, Quaternion.identity);
			}

			return null;
		}
		
		public static WorldParticleUnit Play(string particleName, Vector3 position, Quaternion rotation)
		{
			if (MonoSingleton<WorldParticleUnitMgr>.Exist())
			{
				return MonoSingleton<WorldParticleUnitMgr>.Inst.InternalPlay(particleName, position, rotation);
			}

			return null;
		}
		
		public static WorldParticleUnit Play(string particleName, Vector3 position, Quaternion rotation, Vector3 scale)
		{
			if (MonoSingleton<WorldParticleUnitMgr>.Exist())
			{
				return MonoSingleton<WorldParticleUnitMgr>.Inst.InternalPlay(particleName, position, rotation, scale);
			}

			return null;
		}

		private WorldParticleUnit InternalPlay(string particleName, Vector3 position, Quaternion rotation)
		{
			// Uses unit scale.
			return InternalPlay(particleName, position, rotation, Vector3.one);
		}
		
		private WorldParticleUnit InternalPlay(string particleName, Vector3 position, Quaternion rotation, Vector3 scale)
		{
			Pool.ObjectPool<WorldParticleUnit> pool;
			// If loading fails or the prefab lacks a WorldParticleUnit, no pool is stored, so each
			// later call for that name tries to load again and returns null.
			if (!this._cachePools.TryGetValue(particleName, out pool))
			{
				var particlePrefab = Loader.WorldParticlePrefabLoader(particleName);

				if (particlePrefab)
				{
					var unit = particlePrefab.GetComponent<WorldParticleUnit>();

					if (unit)
					{
						// 根节点
						var root = new GameObject(particleName);
						// The per-name root groups that pool's objects under the manager and is
						// handed to the pool.
						root.transform.SetParent(this.transform);

						pool = new Pool.ObjectPool<WorldParticleUnit>(unit, root.transform);
						this._cachePools.Add(particleName, pool);
					}
				}
			}
			
			if (pool != null)
			{
				var instance = pool.Instantiate(position, rotation, scale);
				if (instance != null)
				{
					instance.SetPoolKey(particleName);
					instance.Play();
				}

				return instance;
			}

			return null;
		}

		public void Recycle(WorldParticleUnit unit)
		{
			if (unit == null)
			{
				return;
			}
			
			Pool.ObjectPool<WorldParticleUnit> pool;
			// A unit whose key has no pool, for example after Release cleared the dictionary, is
			// not returned anywhere.
			if (this._cachePools.TryGetValue(unit.PoolKey, out pool))
			{
				pool.Recycle(unit);
			}
		}
	}
}

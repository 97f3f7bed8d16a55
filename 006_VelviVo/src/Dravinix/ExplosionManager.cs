/*
 * Spawns pooled explosion effects and plays the matching sounds. Most effects go through the
 * ParticleExplosion overloads. These spawn from PoolManager by pool name and call
 * ExplosionParticlesControl.Play with that same name, optionally passing a transform. The terrain
 * and water effects spawn directly instead. MissileToTerrainExplosion can skip its visuals when
 * terrain hides the spot from the camera. Plane explosions also start MakePlaneDebris, which
 * spawns three debris pieces over several frames.
 */
using System.Collections;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class ExplosionManager : MonoSingleton<ExplosionManager>
	{
		public void BigExplosion(Vector3 position, Vector3 originDirection)
		{
			ParticleExplosion("BigExplosionPool", position);
			Vector3 playerPos = Vector3.zero;
			if (MonoSingleton<BattlefieldUnitsMgr>.Exist())
			{
				playerPos = MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition;
			}

			// Squared distance avoids a square root. It is compared against 500 * 500 = 250000,
			// which means 500 units. Without BattlefieldUnitsMgr, playerPos stays at the origin.
			var sqrDistH = Vector3.SqrMagnitude(playerPos - position);
			var sqrPlaneExpSpan = 500* 500;
			UnitsAudioHelper.PlayClip(sqrDistH < sqrPlaneExpSpan? "Plane_exp_near" :  "Plane_exp_far", position);
			StartCoroutine(MakePlaneDebris(position, originDirection));
		}

		public void BigExplosionPlayer(Vector3 position, Vector3 originDirection)
		{
			ParticleExplosion("BigExplosionPlayerPool", position);
			UnitsAudioHelper.PlayClip("PlayerPlane_exp", position);
			StartCoroutine(MakePlaneDebris(position, originDirection, true));
		}

		/// <summary>
		/// Spawns three debris pieces from the chosen pool. Player debris is placed relative to the
		/// camera, and all pieces are launched roughly along originDirection.
		/// </summary>
		IEnumerator MakePlaneDebris(Vector3 position, Vector3 originDirection, bool isOnPlayer = false)
		{
			string objPoolName = isOnPlayer ? "PlayerPlaneDebris" : "PlaneDebris";
			for (int i = 0; i < 3; i++)
			{
				if (isOnPlayer)
				{
					yield return Yielders.GetWaitForSeconds(Random.Range(0f, 0f));
				}
				else
				{
					// Non-player pieces are spaced apart by a random 0 to 0.1 seconds.
					yield return Yielders.GetWaitForSeconds(Random.Range(0, 0.1f));
				}

				var pos = position;
				if (isOnPlayer)
				{
					//在世界空间生成会导致，残骸在距离镜头较远的地方销毁
					//转换为屏幕空间的处理
					var cam = MonoSingleton<CameraManager>.Inst.CurrentCamera;
					Transform currentTransform = null;
					if (cam != null && cam.transform != null)
					{
						currentTransform = cam.transform;
					}

					if (currentTransform != null)
					{
						// Works in camera-local space: the point is shifted within a radius of 10
						// on the camera's x/y plane and converted back, so the spread keeps the
						// same depth from the camera.
						var currentSpace = currentTransform.InverseTransformPoint(position);
						var offset = Random.insideUnitCircle * 10;
						currentSpace.x += offset.x;
						currentSpace.y += offset.y;

						var worldSpace = currentTransform.TransformPoint(currentSpace);
						pos = worldSpace;
					}
				}

				// The piece spawns at the jittered pos, but its velocity below is based on the
				// original position.
				var debris = MonoSingleton<PoolManager>.Inst.Spawn(objPoolName, pos, Quaternion.identity)
					.GetComponent<PlaneDebris>();
				// If originDirection is zero, normalized gives zero and the launch direction
				// becomes entirely random.
				var direction = originDirection.normalized;
				// The expression reduces to direction * k plus a random unit vector. A larger k
				// keeps the throw closer to direction: at most about 8 degrees off for k = 7, and
				// about 19.5 degrees for k = 3. Random.Range with ints excludes the maximum, so
				// speeds are 50 to 74 or 240 to 269.
				var finalVelocity = (position + direction * (isOnPlayer ? 3 : 7) + Random.onUnitSphere - position).normalized *
				                    (isOnPlayer ? Random.Range(50, 75) : Random.Range(240, 270));
				debris.StartMove(objPoolName, finalVelocity,isOnPlayer);
			}

			yield return null;
		}
		




		#region Missle
		/// <summary>
		/// Explosion is an animographic of the medium-sized explosion.
		/// </summary>
		public void MissileExplosionShort(Vector3 position)
		{
			MissileExplosion("MissileExplosionPoolShortPool", position);
		}

		public void MissileExplosionShort(Transform bindTrans)
		{
			MissileExplosion("MissileExplosionPoolShortPool", bindTrans);
		}

		/// <summary>
		/// Explosion3 is an animographic of the large sized explosion.
		/// </summary>
		public void MissileExplosionLong(Vector3 position)
		{
			MissileExplosion("MissileExplosionLongPool", position);
		}

		public void MissileExplosionLong(Transform bindTrans)
		{
			MissileExplosion("MissileExplosionLongPool", bindTrans);
		}


		/// <summary>
		/// A missile explosion is the pooled particles plus the "Missile_exp" sound at the same
		/// point.
		/// </summary>
		private void MissileExplosion(string poolName, Vector3 position)
		{
			ParticleExplosion(poolName, position);
			UnitsAudioHelper.PlayClip("Missile_exp", position);
		}

		public void DroneExplosion(Transform bindTrans)
		{
			ParticleExplosion("MissileExplosionPoolShortPool", bindTrans);
			// The sound plays at bindTrans's position at call time; only the particles receive the
			// transform.
			UnitsAudioHelper.PlayClip("Drone_exp", bindTrans.position);
		}

		/// <summary>
		/// Uses the caller's pool name as given and plays no sound.
		/// </summary>
		public void BombExplosion(string explosionName, Vector3 position)
		{
			ParticleExplosion(explosionName, position);
		}
		

		private void MissileExplosion(string poolName, Transform bindTrans)
		{
			ParticleExplosion(poolName, bindTrans);
			UnitsAudioHelper.PlayClip("Missile_exp", bindTrans.position);
		}
		#endregion

		/// <summary>
		/// custom cannon explosion
		/// </summary>
		public void CannonExplosion(Vector3 position, Quaternion rotation)
		{
			ParticleExplosion("CannonExplosionPool", position, rotation);
		}

		/// <summary>
		/// Particle prefabs for missile explosion on the Terrain.
		/// </summary>
		public void MissileToTerrainExplosion(Vector3 position, bool checkOcclusion)
		{
			UnitsAudioHelper.PlayClip("Missile_exp", position);
			// Occlusion is tested only when requested and a CameraManager exists. The sound above
			// has already played, so an occluded hit is heard but not shown.
			if (checkOcclusion)
			{
				if (MonoSingleton<CameraManager>.Exist())
				{
					Vector3 curCamPosition = MonoSingleton<CameraManager>.Inst.CurrentCamera.transform.position;
					if (RaycastUtil.IsTerrainOccluded(curCamPosition, position))
						return;
				}
			}

			MonoSingleton<PoolManager>.Inst.Spawn("MissileToTerrainExplosionPool", position, Quaternion.identity)
				.GetComponent<ExplosionParticlesControl>().Play("MissileToTerrainExplosionPool");
		}

		/// <summary>
		/// Particle prefab of Cannon explosion on the Terrain.
		/// </summary>
		public void CannonToTerrainExplosion(Vector3 position)
		{
			MonoSingleton<PoolManager>.Inst.Spawn("CannonToTerrainExplosionPool", position, Quaternion.identity)
				.GetComponent<ExplosionParticlesControl>().Play("CannonToTerrainExplosionPool");
		}

		/// <summary>
		/// Particle prefab of Cannon explosion on Water.
		/// </summary>
		public void CannonToWaterExplosion(Vector3 position)
		{
			MonoSingleton<PoolManager>.Inst.Spawn("CannonToWaterExplosionPool", position, Quaternion.identity)
				.GetComponent<ExplosionParticlesControl>().Play("CannonToWaterExplosionPool");
		}

		/// <summary>
		/// Particle prefab of ground unit explosion.
		/// </summary>
		public void GroundUnitExplosion(Vector3 position)
		{
			ParticleExplosion("GroundUnitExplosionPool", position);
		}

		/// <summary>
		/// Particle prefabs for missile explosion on the Water.
		/// </summary>
		public void MissileToWaterExplosion(Vector3 position)
		{
			ParticleExplosion("MissileToWaterPool", position);
			UnitsAudioHelper.PlayClip("MissileWater_exp", position);
		}

		public void CarrierExplosion(Vector3 position, Quaternion rotation)
		{
			ParticleExplosion("CarrierExplosion", position, rotation);
		}

		public void DestroyerExplosion(Vector3 position, Quaternion rotation)
		{
			ParticleExplosion("DestroyerExplosion", position, rotation);
		}

		/// <summary>
		/// The pool name is also the key passed to Play.
		/// </summary>
		private void ParticleExplosion(string poolName, Vector3 position)
		{
			MonoSingleton<PoolManager>.Inst.Spawn(poolName, position, Quaternion.identity)
				.GetComponent<ExplosionParticlesControl>().Play(poolName);
		}

		/// <summary>
		/// Spawns at the transform's current position and hands the transform to Play.
		/// </summary>
		private void ParticleExplosion(string poolName, Transform bindTrans)
		{
			MonoSingleton<PoolManager>.Inst.Spawn(poolName, bindTrans.position, Quaternion.identity)
				.GetComponent<ExplosionParticlesControl>().Play(poolName, bindTrans);
		}

		private void ParticleExplosion(string poolName, Vector3 position, Quaternion rotation)
		{
			MonoSingleton<PoolManager>.Inst.Spawn(poolName, position, rotation).GetComponent<ExplosionParticlesControl>()
				.Play(poolName);
		}

		public void LaserExplosion_Hit(Transform bindTrans)
		{
			ParticleExplosion("LaserExplosion_Hit", bindTrans);
		}

		protected override void Construct()
		{
		}

		protected override void Release()
		{
		}
	}
}

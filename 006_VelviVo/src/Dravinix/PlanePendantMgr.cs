/*
 * Keeps the missile, bomb and pod models on a plane model in step with the selected weapons and
 * equipment. Menu messages change the chosen missile or bomb name, or ask for a pod refresh for
 * one plane code. SetMissileAndBomb and SetPod resolve prefab names from the Keeper's plane codes
 * and instantiate each prefab only the first time its name is seen. They then hide every cached
 * instance and hand the chosen ones to the Keeper. Listeners are added in Awake and removed in
 * OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class PlanePendantMgr : MonoBehaviour
    {
        public PlayerPlanePrefabHierarchyKeeper Keeper;
        public string Missile;
        public string Bomb;

        /// <summary>
        /// Two instances per prefab name are created once and reused. Entries are never removed, so
        /// switching back to an earlier weapon does not instantiate again.
        /// </summary>
        private readonly Dictionary<string, GameObject[]> _missiles = new Dictionary<string, GameObject[]>();
        private readonly Dictionary<string, GameObject[]> _bombs = new Dictionary<string, GameObject[]>();
        /// <summary>
        /// One instance per crane prefab name, built by SetPod.
        /// </summary>
        private readonly Dictionary<string, GameObject> _pods = new Dictionary<string, GameObject>();
        
        void Awake()
        {
            Messenger<string>.AddListener("SwitchMissileInMenu", SwitchMissile);
            Messenger<string>.AddListener("SwitchPodInMenu", SwitchPod);
            Messenger<string>.AddListener("SwitchBombInMenu", SwitchBomb);
        }

        void OnDestroy()
        {
            Messenger<string>.RemoveListener("SwitchMissileInMenu", SwitchMissile);
            Messenger<string>.RemoveListener("SwitchPodInMenu", SwitchPod);
            Messenger<string>.RemoveListener("SwitchBombInMenu", SwitchBomb);
        }

        void SwitchMissile(string missile)
        {
            Missile = missile;
            SetMissileAndBomb();
        }

        void SwitchBomb(string bomb)
        {
            Bomb = bomb;
            SetMissileAndBomb();
        }

        void SwitchPod(string planeCode)
        {
            // The message carries a plane code, and only the manager whose Keeper holds that plane
            // refreshes its pod.
            if (Keeper.PlaneCode == planeCode)
            {
                SetPod();
            }
        }

        public void SetMissileAndBomb()
        {
            // Empty names fall back to the profile's active weapons, so a call made before any
            // menu selection uses the saved loadout.
            if (string.IsNullOrEmpty(Missile))
            {
                Missile = ProfileMgr.WeaponProfile.ActiveMissile;
            }

            if (string.IsNullOrEmpty(Bomb))
            {
                Bomb = ProfileMgr.WeaponProfile.ActiveBomb;
            }

            // The prefab name depends on both plane codes as well as the weapon, so the same
            // missile can map to different models on different planes.
            string missilePreafabName = CfgDataCollection.GetPlaneCodeMgr()
                .GetMissilePrefabNameWithPlaneCode(Keeper.PlaneCode, Keeper.EggPlaneCode, Missile);
            string bombPrefabName = CfgDataCollection.GetPlaneCodeMgr()
                .GetBombPrefabNameWithPlaneCode(Keeper.PlaneCode, Keeper.EggPlaneCode, Bomb);
            if (!_missiles.ContainsKey(missilePreafabName))
            {
                var missilePrefab = Loader.MissilePrefabLoader(missilePreafabName);

                if (MonoSingleton<Level2>.Exist())
                {
                    _missiles.Add(missilePreafabName,
                    new[] {Object.Instantiate(missilePrefab), Object.Instantiate(missilePrefab)});
                }
                else
                {
                    _missiles.Add(missilePreafabName,
                        new[] {Object.Instantiate(missilePrefab), Object.Instantiate(missilePrefab)});
                }
            }

            var isBombWeaponUnlock = GameFuncMgr.IsBombWeaponUnlock();
            // Bombs are loaded only while the bomb weapon is unlocked, so _bombs may lack
            // bombPrefabName when it is locked.
            if (isBombWeaponUnlock)
            {
                if (!_bombs.ContainsKey(bombPrefabName))
                {
                    var bombPrefab = Loader.BombPrefabLoader(bombPrefabName);

                    if (MonoSingleton<Level2>.Exist())
                    {
                        _bombs.Add(bombPrefabName,
                            new[] {Object.Instantiate(bombPrefab), Object.Instantiate(bombPrefab)});
                    }
                    else
                    {
                        _bombs.Add(bombPrefabName,
                            new[] {Object.Instantiate(bombPrefab), Object.Instantiate(bombPrefab)});
                    }
                }
            }

            // Every cached instance is hidden, including the ones about to be passed on, so the
            // Keeper receives them inactive.
            foreach (var missile in _missiles)
            {
                foreach (var missilePrefab in missile.Value)
                {
                    missilePrefab.gameObject.SetActive(false);
                }
            }
            
            foreach (var bomb in _bombs)
            {
                foreach (var bombPrefab in bomb.Value)
                {
                    bombPrefab.gameObject.SetActive(false);
                }
            }

            // Bombs are passed only when a Level2 singleton exists and bombs are unlocked. The
            // unlock check guarantees that the _bombs lookup finds the key added above; otherwise
            // the Keeper gets null bombs.
            if (MonoSingleton<Level2>.Exist() && isBombWeaponUnlock)
            {
                Keeper.SetMissile(Missile, _missiles[missilePreafabName], _bombs[bombPrefabName]);
            }
            else
            {
                Keeper.SetMissile(Missile, _missiles[missilePreafabName], null);
            }
        }

        public void SetPod()
        {
            // Reads the active crane-type equipment for this plane. An empty or invalid record
            // hides every cached pod and returns without calling the Keeper.
            string podStr =
                ProfileMgr.EquipProfile.GetActiveEquipment(Keeper.PlaneCode, EquipmentType.Crane);
            EquipmentRecordIndexDetail detail = null;
            if (!string.IsNullOrEmpty(podStr))
            {
                detail = EquipmentRecordIndexDetail.DissectToDetail(podStr);
            }

            if (detail == null || !detail.isValid)
            {
                foreach (var pod in _pods)
                {
                    pod.Value.SetActive(false);
                }
                return;
            }

            // The prefab is chosen by the detail's level and effect index, with one cached
            // instance per resulting name.
            var prefabName = UIDataUtils.GetCranePrefabName(detail.level, detail.effectIdx);

            if (!_pods.ContainsKey(prefabName))
            {
                var podPrefab = Loader.PodPrefabLoader(prefabName);
                _pods.Add(prefabName, Object.Instantiate(podPrefab));
            }

            foreach (var pod in _pods)
            {
                pod.Value.SetActive(false);
            }

            Keeper.SetPod(prefabName, _pods[prefabName]);
        }
    }
}

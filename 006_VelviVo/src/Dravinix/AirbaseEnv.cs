/*
 * Sets up and tears down the airbase scene as a singleton. Construction applies shadow settings
 * and starts the Init coroutine. Init initialises the camera controller, creates the World over
 * the camera's map bounds and adds a manipulation manager. It then waits for the facility-site
 * manager to exist and initialise, and for this scene to be loaded while no Level3 singleton
 * exists. Init next picks a view state (enemy airbase, another airbase, or the player's own), and
 * on the first completed run opens the matching page. Release records upgrading facilities and
 * undoes the quality, camera and world setup.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using VelviVo;

namespace Dravinix
{
    public class AirbaseEnv : MonoSingleton<AirbaseEnv>
    {
        public AirbaseCameraController CameraController;
        public WeatherController WeatherController;
        private bool _inited;
        public MnpltMgr MnpltMgr { get; private set; }
        public Camera MainCamera { get; private set; }
        /// <summary>
        /// False until Init has bound a camera, and false whenever that camera is disabled.
        /// </summary>
        public bool IsCameraActive => MainCamera?.enabled ?? false;
        public bool BlockCameraMove { get; private set; }
        /// <summary>
        /// Static, so it is not tied to this instance; ShowPage and RecordUpgradingData both branch
        /// on it.
        /// </summary>
        public static AirbaseViewState ViewState { get; set; }
        /// <summary>
        /// Set to true only when the player's own airbase is entered; nothing in this class sets it
        /// back to false.
        /// </summary>
        public static bool NeedCheckFacilityRuined { get; set; }
        public float shadowDistance = 3000f;

        /// <summary>
        /// Re-runs Init by name. Because _inited is already true after the first full run, a
        /// restart redoes the camera, world and site setup but does not open the page again.
        /// </summary>
        public void RestartInit()
        {
            StopCoroutine("Init");
            StartCoroutine("Init");
        }

        IEnumerator Init()
        {
            if (CameraController == null) yield break;
            CameraController.Init();
            MainCamera = CameraController.BindCamera;
            World.CreateCurrent(CameraController.MapBoundsVert);
            MnpltMgr = gameObject.AddComponent<MnpltMgr>();
            MnpltMgr.Init();
            // The site manager's Init has to finish before ShowPage, which loads facilities into
            // its sites.
            yield return new WaitUntil(MonoSingleton<AirbaseFacilitySiteMgr>.Exist);
            MonoSingleton<AirbaseFacilitySiteMgr>.Inst.Init();
            // SetActiveScene needs this scene loaded, and the Level3 check holds the airbase back
            // until that singleton is gone.
            yield return new WaitUntil(()=>gameObject.scene.isLoaded && !MonoSingleton<Level3>.Exist());
            SceneManager.SetActiveScene(gameObject.scene);
            // Priority order: the enemy-airbase flag wins, then any state chosen for viewing
            // another airbase. Only otherwise is it the player's own airbase, which alone plays
            // airbase music and requests the ruined-facility check.
            if (Level2_Airbase.IsViewEnemyAirbase)
            {
                ViewState = AirbaseViewState.Enemy;
            }
            else if (ViewOtherAirbaseUtils.ViewState.HasValue)
            {
                ViewState = ViewOtherAirbaseUtils.ViewState.Value;
            }
            else
            {
                ViewState = AirbaseViewState.Myself;
                MonoSingleton<BGMController>.Inst.PlayAirbaseMusic();
                NeedCheckFacilityRuined = true;
            }
            // _inited is set only after the whole coroutine completes, so a run stopped before
            // this point still shows the page on the next run.
            if(!_inited) ShowPage();
            _inited = true;
        }

        void ShowPage()
        {
            // The own-base case loads no facilities here. The other three load them from enemy or
            // other-airbase data and set up the non-owner HUD menu.
            switch (ViewState)
            {
                case AirbaseViewState.Myself:
                    PageMgr.ShowBasePage<AirbasePage>();
                    CameraController.PlayEnterTween();
                    if(MonoSingleton<AirbaseFacilityHudMgr>.Exist()) MonoSingleton<AirbaseFacilityHudMgr>.Inst.InitOperateMenu();
                    break;
                case AirbaseViewState.Enemy:
                    MonoSingleton<AirbaseFacilitySiteMgr>.Inst.LoadFacility(Level2_Airbase.EnemyBuilding.GetFacilities());
                    PageMgr.ShowBasePage<AirbaseEnemyPage>();
                    if (MonoSingleton<AirbaseFacilityHudMgr>.Exist())
                        MonoSingleton<AirbaseFacilityHudMgr>.Inst.InitOtherMenu();
                    break;
                case AirbaseViewState.Other:
                    PageMgr.ShowBasePage<AirbaseOtherPage>();
                    MonoSingleton<AirbaseFacilitySiteMgr>.Inst.LoadFacility(ViewOtherAirbaseUtils.OtherAirbaseData.Facility);
                    if(MonoSingleton<AirbaseFacilityHudMgr>.Exist())
                        MonoSingleton<AirbaseFacilityHudMgr>.Inst.InitOtherMenu();
                    break;
                case AirbaseViewState.Challenge:
                    PageMgr.ShowBasePage<AirbaseChallengePage>();
                    MonoSingleton<AirbaseFacilitySiteMgr>.Inst.LoadFacility(ViewOtherAirbaseUtils.OtherAirbaseData.Facility);
                    if(MonoSingleton<AirbaseFacilityHudMgr>.Exist())
                        MonoSingleton<AirbaseFacilityHudMgr>.Inst.InitOtherMenu();
                    break;
            }
        }

        public void SetCameraBlock(bool block)
        {
            BlockCameraMove = block;
        }

        /// <summary>
        /// True only when the point is in front of the camera (viewport z &gt; 0) and strictly
        /// inside 0..1 on both viewport axes, so x = 0 or x = 1 counts as outside. Returns false
        /// when no camera is bound.
        /// </summary>
        public bool IsInViewport(Vector3 worldPos)
        {
            if (MainCamera)
            {
                var vpp = MainCamera.WorldToViewportPoint(worldPos);
                if (vpp.z > 0)
                {
                    var x = vpp.x;
                    if (x > 0 && x < 1)
                    {
                        var y = vpp.y;
                        if (y > 0 && y < 1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// When BattlefieldUnitsMgr exists, the global quality preset decides shadows; otherwise
        /// the airbase forces its own shadow distance, 3000 by default. Either way Init starts
        /// here, so setup begins as soon as the singleton is built.
        /// </summary>
        protected override void Construct()
        {
            if (MonoSingleton<BattlefieldUnitsMgr>.Exist()) QualityController.SetQualityLevel();
            else QualitySettings.shadowDistance = shadowDistance;
            StartCoroutine(Init());
        }

        /// <summary>
        /// Upgrading facilities are recorded first. Quality is then reset so the global preset
        /// replaces any shadow distance set in Construct, and finally the camera and world are
        /// released.
        /// </summary>
        protected override void Release()
        {
            RecordUpgradingData();
            QualityController.SetQualityLevel();
            CameraController.Release();
            World.Clean();
        }

        /// <summary>
        /// Leaves the current manipulation state and restores main-menu volume. It then stores the
        /// game-scoped DirectEnterMapUI value 1 and loads the Level2 scenes.
        /// </summary>
        public void GoToLevel2()
        {
            MnpltHelper.ExitCurrentState();
            MonoSingleton<BGMController>.Inst.RecoverMainMenuVolume();
            SGData.Put("DirectEnterMapUI", 1, SGData.DataScope.Game);
            Utils.LoadLevel("Level2_Airbase", "Level2_3D");
        }

        public void ActivateWeather(bool active)
        {
            if (this.WeatherController == null)
                return;
            this.WeatherController.Work(active);
        }

        /// <summary>
        /// Runs only for the player's own airbase. It maps each upgrading facility's id to its
        /// current level (facility 12 at level 4 gives {12: 4}) and hands the map to the local
        /// profile. An empty map is still passed when nothing is upgrading.
        /// </summary>
        void RecordUpgradingData()
        {
            if(ViewState != AirbaseViewState.Myself) return;
            var upgradingDataDic = new Dictionary<int, int>();
            foreach (var kv in ProfileMgr.AirbaseProfile.Facility)
            {
                var data = kv.Value;
                if(data.IsUpgrading) upgradingDataDic[data.Id] = data.Level;
            }
            ProfileMgr.LocalUserProfile.RecordFacilityUpgrade(upgradingDataDic);
        }
    }
}

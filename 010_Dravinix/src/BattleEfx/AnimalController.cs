/*
 * Spawns small flocks of pooled birds around the camera, only in the scene named Level2_3D. Start
 * prepares the BirdAnimal pool and the first spawn time, Update checks the clock each frame, and
 * ShowBird places a flock and schedules the next one from BirdInterval.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using Dravinix;
using UnityObjectPool;

namespace Dravinix.BattleEfx
{
    [DefaultExecutionOrder(int.MaxValue)]
    public class AnimalController : MonoBehaviour
    {
        // 屏幕视口坐标 该坐标系统：屏幕左下角为(0,0)，右上角为(1,1)
        //视口坐标以 0.25、0.5、0.75 等等分，以其xy 当比例乘以屏幕宽高 可以得到屏幕位置
        public Threshold BirdHView = new Threshold(0.1f, 0.9f);

        //屏幕视口坐标 该坐标系统：屏幕左下角为(0,0)，右上角为(1,1)
        // 视口坐标以 0.25、0.5、0.75 等等分，以其xy 当比例乘以屏幕宽高 可以得到屏幕位置
        public Threshold BirdVView = new Threshold(0.4f, 1f);

        public Threshold BirdAngle = new Threshold(-20, +2);
        public Threshold BirdHeightRange = new Threshold(15, 30);

        /// <summary>
        /// Used as the viewport z, the distance in world units from the camera.
        /// </summary>
        public Threshold BirdDistance = new Threshold(15, 30);
        public GameObject BirdPrefab;
        public Camera _camera;
        public static Func<Camera> GetMainCamera;
        public bool _needShowBird = true;
        public Threshold BirdInterval = new Threshold(20, 30);

        private float _nextShowBirdTime;

        public void Start()
        {
            var sceneName = SceneManager.GetActiveScene().name;
            // Replaces the inspector value, so birds appear only in this scene.
            _needShowBird = sceneName == "Level2_3D";

            if (_needShowBird)
            {
                var bird = BirdPrefab.GetComponent<BirdAnimal>();
                Singleton<GenericPoolManager<BirdAnimal>>.Inst.Init(bird, 8, true);
                // The first flock comes 10 to 15 seconds after start, before any BirdInterval gap
                // applies.
                _nextShowBirdTime = Time.time + Random.Range(10f, 15f);
            }
        }

        private Camera Cam
        {
            get
            {
                if (!_camera)
                {
                    // Resolves the camera lazily and caches it; ShowBird relies on this to fill
                    // _camera before using it directly.
                    _camera = GetMainCamera?.Invoke() ?? Camera.main;
                }

                return _camera;
            }
        }

        private void Update()
        {
            var now = Time.time;
            if (Cam != null && Cam.enabled && _needShowBird && now > _nextShowBirdTime)
            {
                ShowBird();
            }
        }

        [InspectorButton(InspectorDiplayMode.Always, nameof(ShowBird))]
        private void ShowBird()
        {
            if (!Cam)
            {
                return;
            }

            // Integer Random.Range excludes the max, so 5, 6 or 7 birds.
            var count = Random.Range(5, 8);
            for (int i = 0; i < count; i++)
            {
                var viewPoint = new Vector3(BirdHView.Random(), BirdVView.Random(), BirdDistance.Random());
                var pos = _camera.ViewportToWorldPoint(viewPoint); // 这个检索视口空间坐标的世界位置。

                // The viewport point fixes only the horizontal placement; height becomes an
                // absolute world y.
                pos.y = BirdHeightRange.Random();
                // Pitch comes from BirdAngle, and the heading is any yaw from 0 to 360 degrees.
                var bird = GenericPoolManager<BirdAnimal>.CreatePooled(pos, new Vector3(BirdAngle.Random(), Random.Range(0,360f), 0));
                bird.Play();
            }

            _nextShowBirdTime = Time.time + BirdInterval.Random();
        }
    }
}

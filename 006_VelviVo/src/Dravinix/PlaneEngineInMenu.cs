/*
 * Shows or hides one menu engine flame in response to UI messages. Awake subscribes to the
 * messages and OnDestroy unsubscribes. Init, called right after AddComponent, binds the plane code
 * and flame. The flame emits only while the close-up view is focused, the last selected plane is
 * this one and the profile owns it, and each result is broadcast.
 */
using UnityEngine;

namespace Dravinix
{
    public class PlaneEngineInMenu : MonoBehaviour
    {
        private string bindPlane;
        private ParticleSystem particle;
        private bool isPlaneFocus;
        private IEngineFlame engineFlame;

        private void Awake()
        {
            particle = gameObject.GetComponent<ParticleSystem>();
            AddListener();
        }

        private void Start()
        {
            // Start runs after Init, so the flame is known here, and the engine starts hidden
            // until a close-up message turns it on.
            SetEmit(false);
        }

        private void OnDestroy()
        {
            RemoveListener();
        }

        public void Init(string bindPlane, IEngineFlame engineFlame)
        {
            this.bindPlane = bindPlane;
            this.engineFlame = engineFlame;
        }

        private void AddListener()
        {
            Messenger<string, string>.AddListener("MSG_ChangePlane", OnChangePlane);
            Messenger<bool>.AddListener("MainUICloseUpUpdate", OnMainUICloseUpUpdate);
        }

        private void RemoveListener()
        {
            Messenger<string, string>.RemoveListener("MSG_ChangePlane", OnChangePlane);
            Messenger<bool>.RemoveListener("MainUICloseUpUpdate", OnMainUICloseUpUpdate);
        }

        private void OnChangePlane(string planeName, string eggPlaneCode)
        {
            // Only stores whether this plane matches; emission changes on the next close-up
            // message.
            isPlaneFocus = planeName == bindPlane;
        }

        private void OnMainUICloseUpUpdate(bool focus)
        {
            var emit = focus && isPlaneFocus && ProfileMgr.PlaneProfile.IsPlaneOwned(bindPlane);
            SetEmit(emit);
            Messenger<bool>.Broadcast("PlaneEngineFlameOpen", emit);
        }

        private void SetEmit(bool emit)
        {
            // With a particle system, the flame object, its enabled flag and the emission all
            // follow emit; an EngineFlameV6 is toggled active even when there is no particle
            // system.
            if (particle != null)
            {
                var emission = particle.emission;
                engineFlame.gameObject.SetActive(emit);
                engineFlame.enabled = emit;
                emission.enabled = emit;
            }

            if (engineFlame is EngineFlameV6)
            {
                engineFlame.gameObject.SetActive(emit);
            }
        }
    }
}

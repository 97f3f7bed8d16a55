/*
 * A blocking page that counts how long it has been open. If it stays open longer than MaxDutation
 * seconds, it hides itself, disconnects from Photon and resets the game room manager if one
 * exists. The timer returns to zero on create, bring-in, disable and dismiss, so each showing
 * starts its own count.
 */
using Photon;
using Photon.Pun;
using UnityEngine;

namespace VelviVo
{
    public class BlockPage : AbstractPage
    {
        private float duration;
        public static float MaxDutation = 30;
        private readonly UIBinding.BoolProperty _privateCircleActiveProperty = new UIBinding.BoolProperty();

        public bool CircleActive
        {
            get => _privateCircleActiveProperty.GetValue();
            set => _privateCircleActiveProperty.SetValue(value);
        }

        public override void OnCreate()
        {
            duration = 0;
        }

        public override void OnBringIn()
        {
            duration = 0;
            // The loading circle shows unless the page parameters set CircleActive to false.
            CircleActive = !Param.ContainsKey("CircleActive") || (bool)Param["CircleActive"];
        }

        private void Update()
        {
            // Frame time is added while the component is enabled, and the timeout is checked
            // against it.
            duration += Time.deltaTime;
            if (duration > MaxDutation)
            {
                Hide();
                PhotonNetwork.Disconnect();
                if (GameRoomMgr.Exist())
                {
                    GameRoomMgr.Inst.Reset();
                }
            }
        }

        private void OnDisable()
        {
            duration = 0;
        }

        public override void OnDismiss(bool destroyed)
        {
            duration = 0;
            // Parameters are cleared on dismiss, so the next bring-in reads only values passed for
            // that showing.
            Param.Clear();
        }
    }
}

/*
 * A capturable battle flag. SetUp links it to its BattleFlag and base, gives it the blue texture,
 * and hides it if the flag is already captured; otherwise it shows it at scale 10. Update copies
 * the parent's position into BattleFlag each frame. A plane on the fight-unit layer that touches a
 * visible, normal flag sends a capture request carrying its unit hash and this flag's index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class FlagHierarchyKeeper : MonoBehaviour
    {
        public Renderer Renderer;

        public Texture2D RedTexture;
        public Texture2D BlueTexture;
        /// <summary>
        /// Static, so the property ID lookup runs in the first Awake and is reused by every later
        /// flag.
        /// </summary>
        static int _mainTexId = 0;

        public Transform FlagTop;
        public int FlagIndex;

        private void Awake()
        {
            if (_mainTexId == 0)
            {
                _mainTexId = Shader.PropertyToID("_MainTex");
            }
        }

        public BattleFlag BattleFlag { get; private set; }
        public BattleFlagBase FlagBase { get;private set; }

        public void SetUp(BattleFlag battleFlag,BattleFlagBase flagBase)
        {
            BattleFlag = battleFlag;
            FlagBase = flagBase;
            FlagIndex = battleFlag.FlagIndex;

            Renderer.material.SetTexture(_mainTexId, BlueTexture);
            if (battleFlag.flagStatus == BattleFlagStatus.Capture)
            {
                Renderer.transform.gameObject.SetActive(false);
            }
            else
            {
                Renderer.transform.gameObject.SetActive(true);
                transform.localScale = Vector3.one * 10;
            }
        }

        private void Update()
        {
            if (transform.parent != null)
            {
                // With no parent, BattleFlag keeps its last position.
                BattleFlag.position = transform.parent.position;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if(other.gameObject.layer != LayerMgr.Layer_FightUnit) return;
            var action = other.GetComponent<PlaneActionBase>();
            if(action == null) return;
            // Marking the flag captured locally, right after the request is sent, stops a second
            // trigger from sending it again.
            if (Renderer.gameObject.activeSelf && BattleFlag.flagStatus == BattleFlagStatus.Normal)
            {
                var container = Game.CloudContainer;
                var value = new Dictionary<byte, object>();
                value.Add((byte)ParamCode.HashCode, action.UnitManager.HashCode);
                value.Add((byte)ParamCode.FlagIndex, FlagIndex);
                container.CaptureFlag(value);
                BattleFlag.flagStatus = BattleFlagStatus.Capture;
            }
        }
    }
}

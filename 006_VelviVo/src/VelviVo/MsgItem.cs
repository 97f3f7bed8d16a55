/*
 * Serves as the shared base for chat message views: it holds the bindable self flag and a message
 * id, and it hides rows by moving them off-screen before deactivating them. Awake runs Init, which
 * resolves the RectTransform and the parent FakeChatItemMgr only when they are still unset.
 */
using System;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public abstract class MsgItem: MonoBehaviourContext
    {
        public BoolProperty IsMeProperty => _privateIsMeProperty;

        public bool IsMe {
            get { return IsMeProperty.GetValue();}
            set { IsMeProperty.SetValue(value);}
        }
        
        public const float MsgUpdateInterval = 0.5f;

        /// <summary>
        /// NonSerialized keeps Unity from saving this reference with the object; Init looks it up
        /// in the parents at runtime.
        /// </summary>
        [NonSerialized]
        public FakeChatItemMgr FakeChatItemMgr;
        
        protected RectTransform RectTransform;

        public bool Visible
        {
            set
            {
                // Runs only when the active state changes; a hidden row is first moved 5000 units
                // to the left, so it sits off-screen even if something reads its position.
                if (gameObject.activeSelf != value)
                {
                    if (!value)
                    {
                        gameObject.transform.localPosition = Vector3.left * 5000;
                    }
                     gameObject.SetActive(value);
                }
            }
        }

        public long MsgId;
        
        protected void Init()
        {
            if (RectTransform == null)
            {
                RectTransform = (RectTransform)transform;
            }

            if (FakeChatItemMgr == null)
            {
                FakeChatItemMgr = GetComponentInParent <FakeChatItemMgr>();
            }
        }
        
        protected Func<string> GetReportData { get; set; }
        
        public void Awake()
        {
            Init();
        }

        private readonly BoolProperty _privateIsMeProperty = new BoolProperty();
    }
}

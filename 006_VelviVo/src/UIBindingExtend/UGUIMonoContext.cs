/*
 * In Awake, registers itself with a RootModelView, taken from the serialized _view field or else
 * from the same GameObject; if neither exists, it logs an error. Subclasses that override Awake
 * must call the base method to keep this registration.
 */
using UIBinding;
using UnityEngine;

namespace UIBindingExtend
{
    public class UGUIMonoContext : MonoBehaviourContext
    {
        public RootModelView _view;

        protected RootModelView View
        {
            get
            {
                if (_view == null)
                {
                    _view = GetComponent<RootModelView>();
                    if (_view == null)
                    {
                        Debug.LogError("RootModelView not exit");
                    }
                }

                return _view;
            }
        }
        
        protected virtual void Awake()
        {
            if (View != null)
            {
                View.SetContext(this, false);
            }
        }
    }
}

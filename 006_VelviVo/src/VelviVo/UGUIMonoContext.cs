/*
 * Base context that lazily finds the RootModelView on its own GameObject, caching it in _view
 * unless one is already assigned, and passes itself to the view in Awake. Subclasses that override
 * Awake must call it for this to happen.
 */
namespace VelviVo
{
    using UIBinding;
    using UnityEngine;

    public class UGUIMonoContext : MonoBehaviourContext
    {
        public RootModelView _view = null;
        protected RootModelView View
        {
            get
            {
                if (this._view == null)
                {
                    this._view = GetComponent<RootModelView>();
                    if (this._view == null)
                    {
                        Debug.LogError("RootModelView not exit");
                    }
                }
                return this._view;
            }
        }

        protected virtual void Awake()
        {
            if (this.View != null)
            {
                this.View.SetContext(this);
            }
        }
    }
}

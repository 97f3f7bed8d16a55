/*
 * Base for page view models, holding the owning page; a tap-close hides that page with
 * eraseOnPathPoint set, when a page was given.
 */
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public abstract class AbstractModel : Context
    {
        protected readonly AbstractPage Page;

        protected AbstractModel(AbstractPage page)
        {
            Page = page;
        }

        protected virtual void OnTapClose()
        {
            if (Page != null)
            {
                Page.Hide(true);
            }
        }
    }
}

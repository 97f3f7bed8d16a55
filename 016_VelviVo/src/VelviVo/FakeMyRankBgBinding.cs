/*
 * Creates one placeholder background item from a template when the rank value falls outside a
 * window. The item goes above or below the list depending on the value.
 */
using UnityEngine;

namespace VelviVo
{
    using UnityEngine.UI;
    using UIBinding;

    /// <summary>
    /// 排名不在前20时实例化一个假的背景项的 Binding
    /// </summary>
    public class FakeMyRankBgBinding : NumericBinding
    {
        public GameObject template;

        private GameObject fakeItem;

        protected override void ApplyNewValue(double val)
        {
            // Values strictly between 1.5 and 21.5, which are the whole values 2 through 21,
            // create nothing.
            if (val > 1.5 && val < 21.5) //Top 20
                return;

            if (fakeItem != null || template == null) //实例化非常快, 不需要缓存, 销毁触发动画运行, 也不需要缓存
                return;

            fakeItem = Instantiate(template, transform);
            // Values above 1 are placed at y = 900 and all others at -900. For example, 35 gives
            // 900 and 0 gives -900. Once the item exists, later values never move it.
            fakeItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,val>1?900:-900);
        }
    }
}

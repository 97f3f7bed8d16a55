/*
 * Drives one resource counter in a currency bar. Init binds the entry to a resource id and resets
 * the icon, scale, button visibility and progress. It then applies per-id overrides and reads the
 * current amount through RefreshVal. RefreshVal can be called for every entry with a resource id,
 * and only the matching entry updates. The icon tap shows a resource bubble, and the more tap
 * leads to the gold or diamond store.
 */
using DG.Tweening;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class EconomyModel : ItemContext
    {
        private readonly Property<string> _privateResIconProperty = new Property<string>();
        private readonly Property<string> _privateResValProperty = new Property<string>();
        private readonly Property<string> _privateMaxResValProperty = new Property<string>();

        private readonly BoolProperty _privateShowMaxValProperty = new BoolProperty();
        private readonly Vector3Property _privateIconScaleProperty = new Vector3Property();
        private readonly BoolProperty _privateVisibleProperty = new BoolProperty();
        private readonly BoolProperty _privateMoreBtnVisibleProperty = new BoolProperty();
        private readonly BoolProperty _privateMoreAlignProperty = new BoolProperty();
        private readonly Property<float> _privateProgressProperty = new Property<float>();
        private readonly BoolProperty _privateIsSmallSizeProperty = new BoolProperty();

        private string _resId;
        /// <summary>
        /// True only inside Init when the bound id changes; it is passed to the ResVal property's
        /// SetValue and reset to false once Init has refreshed the value.
        /// </summary>
        private bool _forceChange = false;



        public string ResIcon
        {
            get { return _privateResIconProperty.GetValue(); }
            set { _privateResIconProperty.SetValue(value); }
        }
        public string ResVal
        {
            get { return _privateResValProperty.GetValue(); }
            set { _privateResValProperty.SetValue(value, _forceChange); }
        }
        public string MaxResVal
        {
            get { return _privateMaxResValProperty.GetValue(); }
            set { _privateMaxResValProperty.SetValue(value); }
        }
        public bool ShowMaxVal
        {
            get { return _privateShowMaxValProperty.GetValue(); }
            set { _privateShowMaxValProperty.SetValue(value); }
        }
        public Vector3 IconScale
        {
            get { return _privateIconScaleProperty.GetValue(); }
            set { _privateIconScaleProperty.SetValue(value); }
        }
        public bool Visible
        {
            get { return _privateVisibleProperty.GetValue(); }
            set { _privateVisibleProperty.SetValue(value); }
        }
        public bool MoreBtnVisible
        {
            get { return _privateMoreBtnVisibleProperty.GetValue(); }
            set { _privateMoreBtnVisibleProperty.SetValue(value); }
        }
        public bool MoreAlign
        {
            get { return _privateMoreAlignProperty.GetValue(); }
            set { _privateMoreAlignProperty.SetValue(value); }
        }
        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value); }
        }
        public bool IsSmallSize
        {
            get { return _privateIsSmallSizeProperty.GetValue(); }
            set { _privateIsSmallSizeProperty.SetValue(value); }
        }
        public string BindResId => _resId;
        /// <summary>
        /// Does nothing before Init has bound an id. In the callback given to ExitTerritory, only
        /// "gold" and "diamond" open a store; any other id does nothing there.
        /// </summary>
        public void OnTapMore()
        {
            if (string.IsNullOrEmpty(_resId))
            {
                return;
            }

            TBUtils.ExitTerritory(id => {
                if (id == "gold")
                {
                    PageHepler.ToStore(PageHepler.StoreType.Gold);
                    return;
                } 
                else if (id == "diamond")
                {
                    PageHepler.ToStore(PageHepler.StoreType.Diamond);
                    return;
                }
            }, _resId);

        }

        public void OnTapIcon()
        {
            PageHepler.ShowResBubble(_resId);
        }

        public void Init(string resId)
        {
            _forceChange = _resId != resId;

            _resId = resId;
            ResIcon = UIDataUtils.GetCostSprite(resId, false);

            // Defaults are reset before the switch so an entry rebound to a new id keeps no scale,
            // button or progress state from the previous id.
            ShowMaxVal = false;
            IconScale = Vector3.one;
            MoreBtnVisible = true;
            Progress = 0;
            // "JZGR" is the only id that uses the small size and, below, the max value.
            IsSmallSize = _resId == "JZGR";

            switch (resId)
            {
                case "diamond":
                    IconScale = Vector3.one * 1.13f;
                    MoreBtnVisible = true;
                    break;
                case "T1":
                    IconScale = Vector3.one * 0.7f;
                    MoreBtnVisible = false;
                    break;
                case "GC":
                case "JS":
                case "SY":
                case "AirbaseTech":
                case "AirBaseTechPoint":
                case "HonorCoin":
                    MoreBtnVisible = false;
                    break;
                case "JZGR":
                    MoreBtnVisible = false;
                    ShowMaxVal = true;
                    break;
            }

            RefreshVal();
            Visible = true;
            _forceChange = false;
        }

        /// <summary>
        /// With a resId that differs from the bound one it returns false and changes nothing, so
        /// callers can broadcast one id to all entries. A null resId always refreshes.
        /// </summary>
        public bool RefreshVal(string resId = null)
        {
            if (resId != null && _resId != resId)
            {
                return false;
            }

            string valDesc = string.Empty;
            int val = 0;
            switch (_resId)
            {
                case "gold":
                    val = Singleton<UserProfile>.Inst.Gold;
                    break;
                case "diamond":
                    val = Singleton<UserProfile>.Inst.Diamond;
                    break;
                case "T1":
                    val = ResHelper.GetResAmount("T1");
                    break;
                case "JZGR":
                    val = ProfileMgr.AirbaseProfile.GetWorkerNum();
                    int maxVal = ProfileMgr.AirbaseProfile.GetMaxWorkerNum();
                    // MaxResVal is the max worker count, wrapped in a color tag when above 2; for
                    // example, a max of 3 is wrapped, and a max of 2 gives plain "2".
                    if (maxVal > 2)
                        valDesc = string.Format("<color=#e340f9>{0}</color>", maxVal);
                    else
                        valDesc = string.Format("{0}", maxVal);
                    break;
                case "JS":
                case "GC":
                case "SY":
                    val = ResHelper.GetResAmount(_resId);
                    // Fill ratio of storage: 250 of a 1000 limit gives 0.25. Because the division
                    // is in float, a limit of 0 yields Infinity, or NaN when the amount is also 0.
                    Progress = val * 1.0f / ProfileMgr.AirbaseProfile.GetStorageLimit(_resId);
                    break;
                default:
                    val = ResHelper.GetResAmount(_resId);
                    break;
            }

            ResVal = ResHelper.GetAmountDesc(_resId, val);
            // Every id except "JZGR" leaves valDesc empty, which clears any max text.
            MaxResVal = valDesc;
            return true;
        }
    }
}

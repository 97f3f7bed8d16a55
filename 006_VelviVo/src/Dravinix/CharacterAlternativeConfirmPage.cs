/*
 * Asks the player to confirm buying an extra alternative character for a plane and shows its
 * diamond price. OnBringIn reads the plane code, slot and character id from the page parameters.
 * It prices the purchase from the current number of alternatives, which is capped at six.
 * OnTapConfirm rechecks that cap, runs the diamond purchase and sends the add request, closing the
 * page on success.
 */
using System.Collections.Generic;
using UIBinding;
using Dravinix.Aot;

namespace Dravinix
{
    public class CharacterAlternativeConfirmPage : VelviVo.AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        public int Price
        {
            get => _privatePriceProperty.GetValue();
            set => _privatePriceProperty.SetValue(value);
        }

        public string Count
        {
            get => _privateCountProperty.GetValue();
            set => _privateCountProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new();
        private readonly UIBinding.Property<int> _privatePriceProperty = new();
        private readonly UIBinding.Property<string> _privateCountProperty = new();

        string PlaneCode { get; set; }
        int SlotId { get; set; }
        string CharFullTypeId { get; set; }
        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // When the page is returned to, the parameters were already popped and the values
            // already set, so they are kept.
            if (IsReturning)
                return;

            Title = global::LanguageManager.GetValue("Tip").ToTitleUpper();

            PlaneCode = Param.TryPopGet<string>("planeCode", null);
            SlotId = Param.TryPopGet<int>("slotId", 0);
            CharFullTypeId = Param.TryPopGet<string>("chaId", null);

            List<CharacterInfo> charLst = null;
            ProfileMgr.PlaneCharacterProfile.Alternatives?.TryGetValue(PlaneCode, out charLst);
            charLst ??= new List<CharacterInfo>();
            var cnt = charLst.Count;
            Count = global::LanguageManager.GetValue("AlternativeCharacter") + $"({cnt}/6)";
            // A full list of 6 is priced as if it held 5 alternatives.
            if (cnt >= 6)
            {
                cnt = charLst.Count - 1;
            }

            var basePriceVal = CfgDataCollection.GetMiscCfgData().CharacterAlternativePrice;
            // Price grows with the square of the count: scale * base * (1 + cnt * cnt). For
            // example, scale 3, base 10 and 2 alternatives give 3 * 10 * 5 = 150.
            Price = CfgDataCollection.GetPlaneEtcInfoCfgData().GetDevPlaneCharScale(PlaneCode) * basePriceVal * (1 + cnt * cnt);
        }

        public async void OnTapConfirm()
        {
            ProfileMgr.PlaneCharacterProfile.Alternatives.TryGetValue(PlaneCode, out var charLst);
            var cnt = charLst?.Count ?? 0;
            if (cnt >= 6)
            {
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("AlternativeCharacterFull");
                return;
            }
            PurchaseWorkflow.Inst.StartPurchase(new ResCost("diamond", Price), async () =>
            {
                // The purchase callback sends the add request for this plane and slot. On success,
                // analytics record the new count cnt + 1 and the price paid.
                var rtn = await global::Client.BlockedRequest("PlaneCharLogic:AddAlternative", new object[] { PlaneCode, SlotId });
                if (rtn.Success)
                {
                    GA.GameAnalysis.GA_AddAlternativeCharacter(PlaneCode, CharFullTypeId, cnt + 1, Price);
                    MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("AddAlternativeCharacterSuccess");
                    OnTapClose();
                }
            });
        }
    }
}

/*
 * Lets the player send an assist request. HangarMask is a bit set of chosen hangars toggled per
 * tap, OnlyBestCat is a flag, and both go to the server on send.
 */
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_AirbaseRequestAssist : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string> ();
        private readonly Property<int> _privateHangarMaskProperty = new Property<int> ();
        private readonly Property<bool> _privateOnlyBestCatProperty = new Property<bool> ();
        
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value); }
        public int HangarMask { get => _privateHangarMaskProperty.GetValue(); set => _privateHangarMaskProperty.SetValue(value); }
        public bool OnlyBestCat { get => _privateOnlyBestCatProperty.GetValue(); set => _privateOnlyBestCatProperty.SetValue(value); }

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("RequestAssist"));
        }
        
        public override void OnBringIn()
        {
        }

        public async void OnTapSend()
        {
            // Awaited, so the success tip and the close happen only after the request returns.
            await Client.BlockedRequest("AirbaseLogic:RequestAssist", HangarMask, OnlyBestCat);
            MonoSingletonAC<TipsMgr>.Inst.Create("SendSuccess");
            OnTapClose();
        }

        public void OnTapHangar(params object[] @params)
        {
            // @params[0] must hold a boxed int for this cast.
            int hangarIndex = (int)@params[0];
            // XOR toggles one bit: index 2 flips the value 4, so a mask of 0 becomes 4 and a
            // second tap returns it to 0.
            this.HangarMask ^= 1 << hangarIndex;
        }

        public void OnTapOnlyBestCat()
        {
            this.OnlyBestCat = !this.OnlyBestCat;
        }
    }
}

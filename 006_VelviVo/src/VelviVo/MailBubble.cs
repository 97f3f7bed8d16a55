/*
 * Shows a bubble built from page parameters: on bring-in it reads "text" and "canJump", falling
 * back to an empty string and false. The copy action puts that text on the system clipboard and
 * raises a "CopySuccessful" tip. The jump action hands the same text to the URL opener.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dravinix;
using UIBinding;
using UnityEngine.Serialization;
namespace VelviVo
{
    public class MailBubble : AbstractBubble
    {
        private readonly Property<bool> _privateCanJumpProperty = new Property<bool>();
        private string _text = string.Empty;

        public bool CanJump
        {
            get { return _privateCanJumpProperty.GetValue(); }
            set { _privateCanJumpProperty.SetValue(value, false); }
        }
        
        public override void OnBringIn()
        {
            base.OnBringIn();
            _text = Param.TryPopGet<string>("text", string.Empty);
            CanJump = Param.TryPopGet<bool>("canJump", false);
        }
        
        public void OnTapCopy()
        {
            GUIUtility.systemCopyBuffer = _text;
            MonoSingletonAC<TipsMgr>.Inst.Create("CopySuccessful");
        }

        public void OnTapJump()
        {
            // The URL is the same _text string that OnTapCopy copies; this method does not read
            // CanJump itself.
            DravinixApplication.OpenURL(_text);
        }

    }

}

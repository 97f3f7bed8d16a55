/*
 * Turns a numeric string into an image name through Format before passing it to the base image
 * binding. Zero, negative and unparsable input are dropped.
 */
namespace UIBindingExtend
{
    public class UGUIFormatImageBinding : UGUIImageBinding
    {
        public string Format = "{0}";
        public bool NeedUseS11;
        
        protected override void ApplyNewValue(string newValue)
        {
            int v;
            int.TryParse(newValue, out v);
            
            if (v <= 0) return;

            // With NeedUseS11 set, values above 11 become "S", so Format "a{0}" yields "aS".
            if (NeedUseS11 && v > 11)
            {
                newValue = "S";
            }
            
            string testVal = string.Format(Format, newValue);
            base.ApplyNewValue(testVal);
        }
    }
}

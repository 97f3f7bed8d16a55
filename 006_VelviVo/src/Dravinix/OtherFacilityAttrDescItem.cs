/*
 * List item that holds one attribute description line in a string binding property.
 * OtherFacilityMenu fills these items in its AttrList.
 */
using UIBinding;

namespace Dravinix
{
    public class OtherFacilityAttrDescItem : ItemContext
    {
        private readonly Property<string> _privateAttrDescProperty = new Property<string>();
        
        public string AttrDesc
        {
            get
            {
                return this._privateAttrDescProperty.GetValue();
            }

            set
            {
                this._privateAttrDescProperty.SetValue(value);
            }
        }
    }
}

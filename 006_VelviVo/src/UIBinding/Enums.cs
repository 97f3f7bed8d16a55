// The game's UI binding framework: enums named by the pages' binding attributes (own code).
namespace UIBinding
{
    public enum BindingMode { TwoWay, OneWayToView }

    // Which component an [AutoBind] member drives.
    public enum BindingComponent { Active, Bool_Active, Bool_IsFriend, Button_Event, Image_Color, Image_EnumIndex, Image_FilledAmount, Image_Sprite, ParticleSystem_AssetName, Text_Color, Text_Text }

    public enum HookType { ViewUpdate }

    // Only named by an alias in the parts.
    public enum ValueType { }
}

/*
 * Item context for one list entry that holds a single string, exposed as Sprite, in a UIBinding
 * Property.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class BuffItem : ItemContext
    {
        private readonly Property<string> _privateSpriteProperty = new Property<string>();

        public string Sprite
        {
            get => _privateSpriteProperty.GetValue();
            set => _privateSpriteProperty.SetValue(value);
        }
    }
}

/*
 * Holds one weapon entry for a bound choose list. The code, weaponType and weaponProperty fields
 * are plain data, while each property forwards its getter and setter to a private UIBinding
 * Property or BoolProperty, so a value set here is the one the getter later returns.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class WeaponChooseItem : ItemContext
   {
      public string code;
      public WeaponType weaponType;
      public WeaponProperty weaponProperty;
      
      /// <summary>
      /// Each backing instance is created with the item and, being readonly, never replaced, so the
      /// property wrappers always reach the same store.
      /// </summary>
      private readonly Property<bool> _privateSelectedProperty = new Property<bool>();

      private readonly Property<string> _privateIconProperty = new Property<string>();

      private readonly Property<string> _privateNameProperty = new Property<string>();

      private readonly Property<int> _privateLeftNumProperty = new Property<int>();

      private readonly BoolProperty _privateCantUseProperty = new BoolProperty();

      private readonly Property<bool> _privateIsForbidProperty = new Property<bool>();
      public bool Selected
      {
         get => _privateSelectedProperty.GetValue();
         set => _privateSelectedProperty.SetValue(value);
      }

      public string Icon
      {
         get => _privateIconProperty.GetValue();
         set => _privateIconProperty.SetValue(value);
      }

      public string Name
      {
         get => _privateNameProperty.GetValue();
         set => _privateNameProperty.SetValue(value);
      }

      public int LeftNum
      {
         get => _privateLeftNumProperty.GetValue();
         set => _privateLeftNumProperty.SetValue(value);
      }

      public bool CantUse
      {
         get => _privateCantUseProperty.GetValue();
         set => _privateCantUseProperty.SetValue(value);
      }

      public bool IsForbid
      {
         get => _privateIsForbidProperty.GetValue();
         set => _privateIsForbidProperty.SetValue(value);
      }
   }
}

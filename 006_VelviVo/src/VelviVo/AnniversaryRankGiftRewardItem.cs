/*
 * Holds the bindable display state of one reward cell: an icon name, an amount, a Vector3 Scale, a
 * Vector3 Euler value and a color index. It has no logic of its own. Each property reads and
 * writes its backing property object, so whatever binds to those objects sees the values set here.
 */
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public class AnniversaryRankGiftRewardItem : ItemContext
    {
        public  string Icon {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        private readonly Property<string> _privateIconProperty = new();

        public  int Amount {
            get => _privateAmountProperty.GetValue();
            set => _privateAmountProperty.SetValue(value);
        }

        /// <summary>
        /// Amount and ColorIndex use IntProperty backing fields, while the string and vector values
        /// use the generic Property&lt;T&gt;.
        /// </summary>
        private readonly IntProperty _privateAmountProperty = new();

        public  Vector3 Scale {
            get => _privateScaleProperty.GetValue();
            set => _privateScaleProperty.SetValue(value);
        }

        private readonly Property<Vector3> _privateScaleProperty = new();

        public  Vector3 Euler {
            get => _privateEulerProperty.GetValue();
            set => _privateEulerProperty.SetValue(value);
        }

        private readonly Property<Vector3> _privateEulerProperty = new();

        public  int ColorIndex {
            get => _privateColorIndexProperty.GetValue();
            set => _privateColorIndexProperty.SetValue(value);
        }

        private readonly IntProperty _privateColorIndexProperty = new();
    }
}

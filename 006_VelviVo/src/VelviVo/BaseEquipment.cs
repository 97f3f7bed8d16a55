/*
 * Base for equipment items, giving the target plane, which falls back to the current plane, and
 * the equipment type.
 */
using UIBinding;
using Dravinix;
namespace VelviVo
{
    public class BaseEquipment:ItemContext
    {
        private string _selectedPlane;
        public string selectedPlane { get => _selectedPlane ?? Han.Inst.CurrentPlaneCode; set => _selectedPlane = value; }

        public EquipmentType equipType { get;  set; }

    }
}

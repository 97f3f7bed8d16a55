// Marks the namespace DravinixExtension that Equipment_Storage and InstallEquipItem import; its helpers are in Dravinix.DravinixExtensions.
namespace DravinixExtension { internal static class NamespaceMarker { } }

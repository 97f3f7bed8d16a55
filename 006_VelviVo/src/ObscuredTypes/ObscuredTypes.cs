// The namespace named by "using ObscuredTypes;" in the UIMark files; nothing in it is used (the types are in Dravinix.ObscuredTypes).
namespace ObscuredTypes
{
}

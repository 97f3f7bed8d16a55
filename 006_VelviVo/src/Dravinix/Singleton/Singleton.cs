// Namespace named by "using Dravinix.Singleton;" in some files; nothing in it is used (Singleton<T> is Dravinix.Singleton<T>).
namespace Dravinix.Singleton
{
}

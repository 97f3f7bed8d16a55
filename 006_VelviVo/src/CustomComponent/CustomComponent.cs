// Namespace named by "using CustomComponent;" in one file; nothing in it is used.
namespace CustomComponent
{
}

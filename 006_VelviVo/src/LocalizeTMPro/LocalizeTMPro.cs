// Namespace named by "using LocalizeTMPro;" in two pages; nothing in it is used.
namespace LocalizeTMPro
{
}

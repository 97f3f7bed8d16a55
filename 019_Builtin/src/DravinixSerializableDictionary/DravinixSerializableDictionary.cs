// Namespace named by "using DravinixSerializableDictionary;" in ServerConfig; nothing in it is used (SerializableDictionary is global).
namespace DravinixSerializableDictionary
{
}

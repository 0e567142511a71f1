// Stand-in for NTC.Global.Cache: the scripts only import the namespace.
namespace NTC.Global.Cache
{
	class NamespaceOnly { }
}

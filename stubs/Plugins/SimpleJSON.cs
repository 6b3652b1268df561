// Stand-in for the SimpleJSON library: nothing from it is used; the namespace lets the game's `using SimpleJSON;` compile.
namespace SimpleJSON
{
	internal static class NamespaceMarker
	{
	}
}

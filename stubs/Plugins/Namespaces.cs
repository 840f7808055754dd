// Stand-in of three outside libraries that src/ names only in `using` lines: the path-finding
// library (Pathfinding), the plug-in maker's namespace (Prime31) and a content package
// (Assets.Scripts.Content). No type of theirs is used. A namespace with no type is not written to
// the assembly, so each holds one internal placeholder to make its `using` resolve.

namespace Pathfinding
{
	internal static class Placeholder {}
}

namespace Prime31
{
	internal static class Placeholder {}
}

namespace Assets.Scripts.Content
{
	internal static class Placeholder {}
}

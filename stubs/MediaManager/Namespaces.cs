// Stand-in for MediaManager (package Plugin.MediaManager): the app's files import this namespace
// of the package but call nothing in it. A C# namespace exists only through a type declared in
// it, so it holds an internal marker type and nothing else.

namespace MediaManager.Audio { internal static class NamespaceMarker { } }

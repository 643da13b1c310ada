// Stand-in for FFImageLoading (package FFImageLoading.Compat.Maui): the app's files import this
// namespace of the package but call nothing in it. A C# namespace exists only through a type
// declared in it, so it holds an internal marker type and nothing else.

namespace FFImageLoading { internal static class NamespaceMarker { } }

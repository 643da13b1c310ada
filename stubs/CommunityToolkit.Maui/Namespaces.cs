// Stand-in for CommunityToolkit.Maui (package CommunityToolkit.Maui): the app's files import these
// namespaces of the package but call nothing in them. A C# namespace exists only through a type
// declared in it, so each one holds an internal marker type and nothing else.

namespace CommunityToolkit.Maui.Alerts { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.ApplicationModel { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Behaviors { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Core.Extensions { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Extensions { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Layouts { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Markup { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Media { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Storage { internal static class NamespaceMarker { } }
namespace CommunityToolkit.Maui.Views { internal static class NamespaceMarker { } }

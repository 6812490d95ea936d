// Stands in for the other Febucci Text Animator namespaces the game imports (attributes, parsing, effects); it uses no
// type from them, so each holds only an internal marker.
namespace Febucci.Attributes { internal static class NamespaceMarker { } }
namespace Febucci.UI.Core.Parsing { internal static class NamespaceMarker { } }
namespace Febucci.UI.Core.TAParsing { internal static class NamespaceMarker { } }
namespace Febucci.UI.Effects { internal static class NamespaceMarker { } }

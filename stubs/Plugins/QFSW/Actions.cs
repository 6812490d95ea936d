// Stands in for Quantum Console's QFSW.QC.Actions namespace, which the game imports but takes no type from.
namespace QFSW.QC.Actions { internal static class NamespaceMarker { } }

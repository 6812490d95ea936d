// Stand-in for the UnityEngine.UIElements namespace: src imports it in four files and uses no type from it;
// this one enum of it lets the import resolve. (Image, Button etc. are deliberately absent: they would clash
// with UnityEngine.UI in the same files.)
namespace UnityEngine.UIElements
{
    public enum PickingMode { Position, Ignore }
}

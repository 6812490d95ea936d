// Stand-in for the UnityEngine.Rendering namespace: src imports it (EmporiumOption, MultiPageUIManager) and
// uses no type from it; this one enum of it lets the import resolve.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

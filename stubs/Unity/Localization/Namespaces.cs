// Stand-ins for namespaces of Unity Localization that src imports without using a type from them:
// UnityEngine.Localization.SmartFormat.Extensions and UnityEngine.Localization.PropertyVariants.TrackedProperties.
// Each holds one of the package's types, as a plain marker, so the imports resolve.
namespace UnityEngine.Localization.SmartFormat.Extensions
{
    public class PluralLocalizationFormatter { }
}

namespace UnityEngine.Localization.PropertyVariants.TrackedProperties
{
    public interface ITrackedProperty { }
}

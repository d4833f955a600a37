// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): src only imports the
// namespace (ARManager.cs), so this placeholder just makes the namespace exist.
namespace UnityStandardAssets.ImageEffects
{
    internal static class ImageEffectsPlaceholder
    {
    }
}

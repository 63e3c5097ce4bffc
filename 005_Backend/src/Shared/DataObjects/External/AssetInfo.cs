/*
 * Lists the platforms an asset can target, with Shared as the zero default.
 */
namespace BackendAPI
{
    public enum AssetPlatform
    {
        Shared = 0,
        Android,
        iOS,
        Standalone,
    }
}

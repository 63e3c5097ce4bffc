// Stand-in for Unity's namespace UnityEngine.Analytics. 022's Account.cs imports it and calls none of its members, so
// it holds nothing to call; another assembly sees a namespace only through a type in it, hence the one internal type.
namespace UnityEngine.Analytics
{
    internal static class AnalyticsNamespace
    {
    }
}

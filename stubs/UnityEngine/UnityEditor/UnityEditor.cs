// Stand-in for the Unity editor's namespace UnityEditor. 022's ReferenceFinder.cs (an Editor folder's file that also
// declares runtime types) imports it and calls none of its members, so it holds nothing to call; another assembly
// sees a namespace only through a type in it, hence the one internal type.
namespace UnityEditor
{
    internal static class EditorNamespace
    {
    }
}

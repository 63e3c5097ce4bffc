// Stand-in for Unity's UnityException: an error the engine raises.
using System;

namespace UnityEngine
{
    /// <summary>
    /// This stub has only the parameterless constructor, unlike Unity's, which also takes a
    /// message.
    /// </summary>
    public class UnityException : Exception
    {
    }
}

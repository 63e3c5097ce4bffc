// Stand-in for Unity's PreserveAttribute: marks code that the build's stripping must keep; nothing is stripped here.
using System;

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute { }
}

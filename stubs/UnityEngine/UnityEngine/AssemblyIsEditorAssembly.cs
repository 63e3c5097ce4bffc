// Stand-in for Unity's AssemblyIsEditorAssembly: marks an assembly as editor-only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyIsEditorAssembly : Attribute { }
}

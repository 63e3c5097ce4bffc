// Stand-in for Unity's Shader: a named shader; the stand-in has every shader a name asks for and runs none.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        Shader(string name) { this.name = name; }

        public static Shader Find(string name) { return new Shader(name); }
    }
}

// Stand-in for Unity's Renderer: a component that would draw its object; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
    }
}

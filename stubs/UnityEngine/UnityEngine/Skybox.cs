// Stand-in for Unity's Skybox component: keeps the skybox material a camera would show; nothing is drawn.
namespace UnityEngine
{
    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }
}

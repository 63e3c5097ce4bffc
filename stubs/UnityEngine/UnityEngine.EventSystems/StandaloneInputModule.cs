// Stand-in for Unity's StandaloneInputModule: the input module for mouse and touch; the stand-in's EventSystem
// takes the pointers its caller sends.
namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : BaseInputModule
    {
    }
}

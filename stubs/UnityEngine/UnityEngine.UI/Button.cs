// Stand-in for Unity's Button: a UI control that can be made interactable or not.
namespace UnityEngine.UI
{
    public class Button : Selectable
    {
    }
}

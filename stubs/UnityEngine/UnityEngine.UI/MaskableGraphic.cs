// Stand-in for Unity's MaskableGraphic: the base of the UI graphics a mask can clip (Image, RawImage, Text); the
// stand-in draws nothing, so it adds nothing to Graphic.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}

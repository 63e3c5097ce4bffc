namespace Acronym
{
    /// <summary>
    /// The panel the magic wand's touch effects are drawn on.
    /// </summary>
    public class Panel_MagicWand : Panel_Base
    {
    }
}

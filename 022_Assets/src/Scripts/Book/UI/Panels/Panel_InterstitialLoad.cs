/*
 * Panel that adds nothing to the base panel's font rebuild on enable.
 */
namespace Acronym
{
    public class Panel_InterstitialLoad : Panel_Base
    {
    }
}

using UnityEngine;
using UnityEngine.EventSystems;

namespace Acronym
{
    /// <summary>
    /// Sets the event system's drag threshold as a share of the screen height, so a tap on a page is not a drag.
    /// </summary>
    public static class AdjustDragThreshold
    {
        public static void SetThreshold(EventSystem eventSystem, float screenHeightPercent)
        {
            eventSystem.pixelDragThreshold = Mathf.RoundToInt(Screen.height * screenHeightPercent);
        }
    }
}

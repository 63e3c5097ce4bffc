/*
 * Lists the body areas where items attach and the areas where props are placed.
 */
using UnityEngine;
using FenlaTra;

namespace CurlysWeather.Parts
{
    public enum ItemArea
    {
        /// <summary>
        /// RESET is the default ItemArea value.
        /// </summary>
        RESET,
        HEAD,
        FACE,
        RHAND,
        LHAND,
        SPINE,
        OTHER,
        NONE,
        WHOLEBODY
    }

    public enum PropArea
    {
        ONGROUND,
        ONWATER,
        SKY
    }
}

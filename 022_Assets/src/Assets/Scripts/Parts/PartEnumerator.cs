using UnityEngine;
using Anima2D;
using FenlaTra;

namespace CurlysWeather.Parts
{
    public enum ItemArea
    {
        RESET,
        HEAD,
        FACE,
        RHAND,
        LHAND,
        SPINE,
        OTHER
    }

    public enum PropArea
    {
        ONGROUND,
        ONWATER,
        SKY
    }
}

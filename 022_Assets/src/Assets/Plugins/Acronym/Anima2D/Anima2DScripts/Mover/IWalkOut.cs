/*
 * Declares a contract to start a walk-out and to stop it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CurlysWeather
{
    interface IWalkOut
    {
        void WalkOut();
        void Stop();
    }
}

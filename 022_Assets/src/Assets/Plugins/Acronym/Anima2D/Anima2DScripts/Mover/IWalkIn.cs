/*
 * Declares a contract to start a walk-in and to stop it.
 */
using UnityEngine;
using UnityEngine.UI;
using CurlysWeather;

namespace CurlysWeather
{
    interface IWalkIn
    {
        void WalkIn();
        void Stop();
    }
}

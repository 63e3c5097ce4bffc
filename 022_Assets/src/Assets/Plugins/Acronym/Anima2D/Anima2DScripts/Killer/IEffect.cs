/*
 * Declares a contract for effects that can be played and stopped.
 */
using UnityEngine;
using FenlaTra;
using FenlaTra.MVVM.Data;

namespace CurlysWeather
{
    public interface IEffect
    {
        void Play();
        void Stop();
    }
}

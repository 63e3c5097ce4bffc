using UnityEngine;

namespace CurlysWeather
{
    public interface IEffect
    {
        void Play();
        void Stop();
    }
}

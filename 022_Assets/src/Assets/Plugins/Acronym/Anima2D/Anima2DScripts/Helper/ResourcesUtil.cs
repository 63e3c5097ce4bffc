using System;
using UnityEngine;
using O = System.Object;

namespace CurlysWeather
{
    public interface IDestroyable
    {
        void Destroy(float waitTime);
    }
}

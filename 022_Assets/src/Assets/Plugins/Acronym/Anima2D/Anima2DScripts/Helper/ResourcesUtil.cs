/*
 * Declares a contract for destroying an object after a wait time.
 */
using System;
using UnityEngine;
using O = System.Object;
using FenlaTra;
using FenlaTra.MVVM.Data;

namespace CurlysWeather
{
    public interface IDestroyable
    {
        void Destroy(float waitTime);
    }
}

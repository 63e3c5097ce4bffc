/*
 * Declares a state whose entry and exit return enumerators, so each can span several steps.
 */
using System.Collections;

namespace CurlysWeather.State
{
    public interface IState
    {
        IEnumerator OnEnter();
        IEnumerator OnExit();
    }
}

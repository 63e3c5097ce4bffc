using System.Collections;
using UnityEngine;

namespace CurlysWeather.State
{
    public static class StateMachine
    {
        /// <summary>
        /// Current weather state; it is replaced only inside ChangeStateEnumerator, after the old
        /// state's OnExit has finished.
        /// </summary>
        private static IState weatherState;
        private static IState windLevelState;

        /// <summary>
        /// Runs on first access to StateMachine, so a Character must already be in the scene;
        /// otherwise FindObjectOfType returns null and StartCoroutine throws.
        /// </summary>
        static StateMachine()
        {
            Initialize();
        }

        private static void Initialize()
        {
            weatherState = new SunnyState();
            // A static class cannot host coroutines, so they run on the scene's Character.
            Object.FindObjectOfType<Character>().StartCoroutine(weatherState.OnEnter());

            windLevelState = new NormalWindLevelState();
            Object.FindObjectOfType<Character>().StartCoroutine(windLevelState.OnEnter());

            WeatherCenter.OnWeatherChanged += OnWeatherChanged;
            WeatherCenter.OnWindLevelChanged += OnWindLevelChanged;
        }

        private static void OnWeatherChanged(int prevWeather, int weather)
        {
            WeatherState state;

            // The current state decides whether the new value falls outside its range, and passes
            // back the state to switch to.
            if ((weatherState as WeatherState).IsOutOfCondition(prevWeather, weather, out state))
            {
                ChangeState(state);
            }
        }
        
        private static void OnWindLevelChanged(int prevWindLevel, int windLevel)
        {
            WindLevelState state;

            if ((windLevelState as WindLevelState).IsOutOfCondition(prevWindLevel, windLevel, out state))
            {
                ChangeState(state);
            }
        }
        
        
        public static void ChangeState(IState nextState)
        {
            Object.FindObjectOfType<Character>().StartCoroutine(ChangeStateEnumerator(nextState));
        }

        private static IEnumerator ChangeStateEnumerator(IState nextState)
        {
            IState currentState = null;

            // The slot is chosen by nextState's type: anything that is not a WeatherState is
            // treated as a wind-level state.
            if (nextState is WeatherState)
            {
                currentState = weatherState;                
            }
            else
            {
                currentState = windLevelState;
            }

            // Unity runs a yielded IEnumerator as a nested coroutine, so the swap waits until
            // OnExit completes.
            yield return currentState.OnExit();

            if (currentState is WeatherState)
            {
                weatherState = nextState;
                yield return weatherState.OnEnter();
            }
            else
            {
                windLevelState = nextState;
                yield return windLevelState.OnEnter();
            }
        }
    }
}

// Stand-in for Unity's MonoBehaviour: the scripts' base, whose messages and coroutines the stand-in's frame loop runs.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        /// <summary>Starts the named coroutine method with its one argument; StopCoroutine(methodName) stops it.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = System.Linq.Enumerable.First(GetType().GetMethods(Engine.MessageFlags), m => m.Name == methodName && m.GetParameters().Length == 1);
            Coroutine coroutine = StartCoroutine((IEnumerator)method.Invoke(this, new[] { value }));
            coroutine.methodName = methodName;
            return coroutine;
        }

        /// <summary>Starts the named coroutine method (without arguments); StopCoroutine(methodName) stops it.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var method = System.Linq.Enumerable.First(GetType().GetMethods(Engine.MessageFlags), m => m.Name == methodName && m.GetParameters().Length == 0);
            Coroutine coroutine = StartCoroutine((IEnumerator)method.Invoke(this, null));
            coroutine.methodName = methodName;
            return coroutine;
        }

        /// <summary>Calls the named method (without arguments) after the time, in seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            var method = System.Linq.Enumerable.First(GetType().GetMethods(Engine.MessageFlags), m => m.Name == methodName && m.GetParameters().Length == 0);
            StartCoroutine(InvokeAfter(method, time)).methodName = nameof(Invoke); // CancelInvoke stops it by that name
        }

        IEnumerator InvokeAfter(System.Reflection.MethodInfo method, float time)
        {
            if (time > 0f) yield return new WaitForSeconds(time);
            method.Invoke(this, null);
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }

        /// <summary>Cancels the calls Invoke has not made yet.</summary>
        public void CancelInvoke() { Engine.StopCoroutines(this, nameof(Invoke)); }
    }
}

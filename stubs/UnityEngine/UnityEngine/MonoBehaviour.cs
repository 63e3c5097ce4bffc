// Stand-in for Unity's MonoBehaviour: the scripts' base, whose messages and coroutines the stand-in's frame loop runs.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        /// <summary>Starts the named coroutine method with its one argument; StopCoroutine(methodName) stops it.</summary>
        public Coroutine StartCoroutine(string methodName, object value) { return StartNamedCoroutine(methodName, value); }

        /// <summary>Starts the named coroutine method (without arguments); StopCoroutine(methodName) stops it.</summary>
        public Coroutine StartCoroutine(string methodName) { return StartNamedCoroutine(methodName); }

        Coroutine StartNamedCoroutine(string methodName, params object[] args)
        {
            Coroutine coroutine = StartCoroutine((IEnumerator)Method(methodName, args.Length).Invoke(this, args));
            coroutine.methodName = methodName;
            return coroutine;
        }

        /// <summary>The script's method of the name that takes that many arguments.</summary>
        System.Reflection.MethodInfo Method(string name, int parameters)
        {
            return System.Linq.Enumerable.First(GetType().GetMethods(Engine.MessageFlags), m => m.Name == name && m.GetParameters().Length == parameters);
        }

        /// <summary>Calls the named method (without arguments) after the time, in seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeAfter(Method(methodName, 0), time)).methodName = nameof(Invoke); // CancelInvoke stops it by that name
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

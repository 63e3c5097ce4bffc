// Stand-in for Unity's MonoBehaviour: the scripts' base, whose messages and coroutines the stand-in's frame loop runs.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Engine.MessageFlags, null, System.Type.EmptyTypes, null).Invoke(this, null));
        }

        /// <summary>Starts the named coroutine method with its one argument; StopCoroutine(methodName) stops it.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = System.Linq.Enumerable.First(GetType().GetMethods(Engine.MessageFlags), m => m.Name == methodName && m.GetParameters().Length == 1);
            Coroutine coroutine = StartCoroutine((IEnumerator)method.Invoke(this, new[] { value }));
            coroutine.methodName = methodName;
            return coroutine;
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(Delayed(methodName, time));
        }

        IEnumerator Delayed(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName);
        }

        public static void print(object message) { Debug.Log(message); }
    }
}

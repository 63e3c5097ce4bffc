// Stand-in for iTween, the tweening library that Curly's Weather imports as CurlysWeather.Tweener: only the members
// the game calls. A tween is a component on its target that sets the target's scale or position each frame of the
// engine over its time, then sends its "oncomplete" message to the target and removes itself; a new tween of the same
// kind replaces the one the target has. Eases: linear unless one is named; spring overshoots and settles; easeInBack
// pulls back before it goes. A punch moves the scale away by the amount and swings it back to where it was in dying
// shakes.
using System;
using System.Collections;
using UnityEngine;

namespace CurlysWeather.Tweener
{
    public class iTween : MonoBehaviour
    {
        public enum EaseType
        {
            spring,
            easeInBack
        }

        enum Kind { ScaleTo, MoveTo, PunchScale }

        Kind kind;
        Vector3 from;
        Vector3 to;
        float time;
        float elapsed;
        EaseType? easeType;
        string oncomplete;

        /// <summary>A table of the arguments given as name, value, name, value...</summary>
        public static Hashtable Hash(params object[] args)
        {
            var table = new Hashtable();
            for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
            return table;
        }

        public static void PunchScale(GameObject target, Vector3 amount, float time)
        {
            PunchScale(target, Hash("amount", amount, "time", time));
        }

        /// <summary>Arguments: "amount" (Vector3), "time", "oncomplete".</summary>
        public static void PunchScale(GameObject target, Hashtable args)
        {
            Launch(target, Kind.PunchScale, target.transform.localScale, (Vector3)args["amount"], args);
        }

        /// <summary>Arguments: "scale" (Vector3), "time", "easeType", "oncomplete".</summary>
        public static void ScaleTo(GameObject target, Hashtable args)
        {
            Launch(target, Kind.ScaleTo, target.transform.localScale, (Vector3)args["scale"], args);
        }

        public static void MoveTo(GameObject target, Vector3 position, float time)
        {
            Launch(target, Kind.MoveTo, target.transform.position, position, Hash("time", time));
        }

        static void Launch(GameObject target, Kind kind, Vector3 from, Vector3 to, Hashtable args)
        {
            foreach (iTween running in target.GetComponents<iTween>())
            {
                if (running.kind != kind) continue;
                running.enabled = false;
                Destroy(running);
            }

            iTween tween = target.AddComponent<iTween>();
            tween.kind = kind;
            tween.from = from;
            tween.to = to;
            tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
            tween.easeType = args.ContainsKey("easeType") ? (EaseType?)args["easeType"] : null;
            tween.oncomplete = args["oncomplete"] as string;
        }

        void Update()
        {
            elapsed += Time.deltaTime;
            float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;

            switch (kind)
            {
                case Kind.ScaleTo: transform.localScale = Vector3.LerpUnclamped(from, to, Ease(t)); break;
                case Kind.MoveTo: transform.position = Vector3.LerpUnclamped(from, to, Ease(t)); break;
                case Kind.PunchScale: transform.localScale = from + to * Punch(t); break;
            }

            if (t < 1f) return;
            enabled = false;
            Destroy(this);
            if (oncomplete != null) gameObject.SendMessage(oncomplete);
        }

        float Ease(float t)
        {
            switch (easeType)
            {
                case EaseType.spring: return 1f - Mathf.Cos(t * 4.5f * Mathf.PI) * Mathf.Pow(1f - t, 2.2f);
                case EaseType.easeInBack: const float back = 1.70158f; return t * t * ((back + 1f) * t - back);
                default: return t;
            }
        }

        // Out to the amount and back, three swings dying away, ending where it started.
        static float Punch(float t)
        {
            return Mathf.Sin(t * 6f * Mathf.PI) * (1f - t);
        }
    }
}

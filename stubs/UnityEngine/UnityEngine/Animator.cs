// Stand-in for Unity's Animator: keeps the parameter values set on it (the parameters its controller declares);
// it plays no animation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        RuntimeAnimatorController controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; values.Clear(); }
        }

        public float speed { get; set; } = 1f;
        public AnimatorControllerParameter[] parameters { get { return controller?.parameters ?? new AnimatorControllerParameter[0]; } }
        public int parameterCount { get { return parameters.Length; } }
        public AnimatorControllerParameter GetParameter(int index) { return parameters[index]; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        AnimatorControllerParameter Find(int id) { return parameters.FirstOrDefault(p => p.nameHash == id); }

        void Set(int id, object value)
        {
            if (Find(id) == null) { Debug.LogWarningFormat("Animator: parameter with hash {0} does not exist.", id); return; }
            values[id] = value;
        }

        T Get<T>(int id, T fallback)
        {
            if (values.TryGetValue(id, out object v)) return (T)v;
            AnimatorControllerParameter p = Find(id);
            if (p == null) return fallback;
            object d = typeof(T) == typeof(bool) ? p.defaultBool : typeof(T) == typeof(int) ? p.defaultInt : (object)p.defaultFloat;
            return (T)d;
        }

        public void SetBool(string name, bool value) { Set(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Set(id, value); }
        public bool GetBool(string name) { return Get(StringToHash(name), false); }
        public bool GetBool(int id) { return Get(id, false); }
        public void SetInteger(string name, int value) { Set(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Set(id, value); }
        public int GetInteger(string name) { return Get(StringToHash(name), 0); }
        public int GetInteger(int id) { return Get(id, 0); }
        public void SetFloat(string name, float value) { Set(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Set(id, value); }
        public float GetFloat(string name) { return Get(StringToHash(name), 0f); }
        public float GetFloat(int id) { return Get(id, 0f); }
        public void SetTrigger(string name) { Set(StringToHash(name), true); }
        public void SetTrigger(int id) { Set(id, true); }
        public void ResetTrigger(string name) { Set(StringToHash(name), false); }
        public void ResetTrigger(int id) { Set(id, false); }

        int currentState;

        /// <summary>True when the controller has the state on the layer; the stand-in's states are all on layer 0.</summary>
        public bool HasState(int layerIndex, int stateID) { return layerIndex == 0 && controller != null && controller.states.Any(s => StringToHash(s) == stateID); }

        public void Play(int stateNameHash, int layer)
        {
            if (!HasState(layer, stateNameHash)) { Debug.LogWarningFormat("Animator: state with hash {0} does not exist.", stateNameHash); return; }
            currentState = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(layerIndex == 0 ? currentState : 0); }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>Stand-in only: a controller declaring the given parameters, as an animator controller asset does.</summary>
        public RuntimeAnimatorController(params AnimatorControllerParameter[] parameters) { this.parameters = parameters; }

        /// <summary>Stand-in only: a controller with the given states on its layer 0 and the given parameters.</summary>
        public RuntimeAnimatorController(string[] states, params AnimatorControllerParameter[] parameters) : this(parameters) { this.states = states; }

        internal AnimatorControllerParameter[] parameters { get; }
        internal string[] states { get; } = new string[0];
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; } = AnimatorControllerParameterType.Bool;
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }
}

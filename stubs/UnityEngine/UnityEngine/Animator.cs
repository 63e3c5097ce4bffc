// Stand-in for Unity's Animator: keeps the parameter values set on it (the parameters its controller declares);
// it plays no animation. It keeps layer 0's state, runs the states' StateMachineBehaviours, sends OnAnimatorIK and
// keeps the IK goals set then.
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
        public void SetInteger(int id, int value) { Set(id, value); }
        public int GetInteger(string name) { return Get(StringToHash(name), 0); }
        public void SetFloat(string name, float value) { Set(StringToHash(name), value); }
        public float GetFloat(string name) { return Get(StringToHash(name), 0f); }
        public void SetTrigger(string name) { Set(StringToHash(name), true); }
        public void SetTrigger(int id) { Set(id, true); }

        public AnimatorCullingMode cullingMode { get; set; }
        public Avatar avatar { get; set; }

        // No root motion: the root is where the object is, and the animation moves it by nothing.
        public Vector3 rootPosition { get { return transform.position; } }
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }

        // Layer 0's state. Play takes effect at the animator's next pass, as in Unity; no transitions are blended.
        AnimatorStateInfo state;
        AnimatorStateInfo? pendingState;

        /// <summary>True when the controller has the state on the layer; the stand-in's states are all on layer 0.</summary>
        public bool HasState(int layerIndex, int stateID) { return layerIndex == 0 && controller != null && controller.states.Any(s => StringToHash(s) == stateID); }

        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (controller != null && controller.states.Length > 0 && !HasState(layer, stateNameHash)) { Debug.LogWarningFormat("Animator: state with hash {0} does not exist.", stateNameHash); return; }
            pendingState = new AnimatorStateInfo(stateNameHash, normalizedTime);
        }
        public int layerCount { get { return controller != null ? 1 : 0; } }
        public string GetLayerName(int layerIndex) { return "Base Layer"; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return default(AnimatorTransitionInfo); }

        // Inverse kinematics: the goals set in OnAnimatorIK are kept; no bone is moved.
        readonly Dictionary<AvatarIKGoal, (Vector3 position, float weight)> ikGoals = new Dictionary<AvatarIKGoal, (Vector3, float)>();

        /// <summary>Stand-in only: the look-at weights last set (weight, body, head, eyes, clamp).</summary>
        public float[] lookAtWeights { get; private set; } = new float[5];

        /// <summary>Stand-in only: the look-at position last set.</summary>
        public Vector3 lookAtPosition { get; private set; }

        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
            lookAtWeights = new[] { weight, bodyWeight, headWeight, eyesWeight, clampWeight };
        }

        public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikGoals[goal] = (goalPosition, GetIKPositionWeight(goal)); }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ikGoals[goal] = (GetIKPosition(goal), value); }
        public Vector3 GetIKPosition(AvatarIKGoal goal) { return ikGoals.TryGetValue(goal, out var g) ? g.position : Vector3.zero; }
        public float GetIKPositionWeight(AvatarIKGoal goal) { return ikGoals.TryGetValue(goal, out var g) ? g.weight : 0f; }

        // The animator's pass, after the scripts' Update as in Unity: a state played since the last pass is entered
        // (leaving the one before), or the current state is updated, through its StateMachineBehaviours; then the
        // object's scripts get OnAnimatorIK for layer 0.
        void LateUpdate()
        {
            if (controller == null) return;
            if (pendingState.HasValue)
            {
                AnimatorStateInfo next = pendingState.Value;
                pendingState = null;
                bool changed = next.shortNameHash != state.shortNameHash;
                if (changed) foreach (StateMachineBehaviour b in controller.BehavioursOf(state.shortNameHash)) b.OnStateExit(this, state, 0);
                state = next;
                if (changed) foreach (StateMachineBehaviour b in controller.BehavioursOf(state.shortNameHash)) b.OnStateEnter(this, state, 0);
            }
            else
            {
                foreach (StateMachineBehaviour b in controller.BehavioursOf(state.shortNameHash)) b.OnStateUpdate(this, state, 0);
            }
            foreach (Component c in gameObject.components.ToArray()) if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Engine.Send(c, "OnAnimatorIK", 0);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>Stand-in only: a controller declaring the given parameters, as an animator controller asset does.</summary>
        public RuntimeAnimatorController(params AnimatorControllerParameter[] parameters) { this.parameters = parameters; }

        /// <summary>Stand-in only: a controller with the given states on its layer 0 and the given parameters.</summary>
        public RuntimeAnimatorController(string[] states, params AnimatorControllerParameter[] parameters) : this(parameters) { this.states = states; }

        internal AnimatorControllerParameter[] parameters { get; }
        internal string[] states { get; } = new string[0];

        readonly List<(int state, StateMachineBehaviour behaviour)> behaviours = new List<(int, StateMachineBehaviour)>();

        /// <summary>Stand-in only: puts a StateMachineBehaviour on the named state, as the controller asset does.</summary>
        public T AddStateMachineBehaviour<T>(string stateName) where T : StateMachineBehaviour
        {
            T behaviour = ScriptableObject.CreateInstance<T>();
            behaviours.Add((Animator.StringToHash(stateName), behaviour));
            return behaviour;
        }

        internal StateMachineBehaviour[] BehavioursOf(int stateHash) { return behaviours.Where(b => b.state == stateHash).Select(b => b.behaviour).ToArray(); }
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

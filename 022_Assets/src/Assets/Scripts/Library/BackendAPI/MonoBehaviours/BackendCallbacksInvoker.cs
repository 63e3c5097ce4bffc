using UnityEngine;

namespace BackendAPI
{
    /// <summary>
    /// Use this component to receive user callbacks.
    /// </summary>
    [AddComponentMenu("Harbor Works/BackendAPI/Backend Callbacks Invoker")]
    public sealed class BackendCallbacksInvoker : MonoBehaviour
    {
        private void Awake()
        {
            Configuration.InvokeCallbacksOnMainThread = true;
        }

        private void Update()
        {
            Callbacks.InvokePending();
        }
    }
}

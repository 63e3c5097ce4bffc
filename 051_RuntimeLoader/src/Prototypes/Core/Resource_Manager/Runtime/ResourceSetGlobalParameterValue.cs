/*
 * Applies one global parameter for as long as this component lives: Awake writes the configured
 * name and value into GlobalParameters, and OnDestroy can remove that name again.
 */
using UnityEngine;

namespace ResourceManager.Components
{
    [AddComponentMenu("Driftwood Games/Resource Manager/Resource - Set Global Parameter Value")]
    public sealed class ResourceSetGlobalParameterValue : MonoBehaviour
    {
        [Tooltip("The name of the global parameter.")]
        [SerializeField]
        private string parameterName = string.Empty;

        [Tooltip("The value to set.")]
        [SerializeField]
        private string parameterValue = string.Empty;

        [Tooltip("If the global parameter should be reset when it is destroyed.")]
        [SerializeField]
        private bool resetOnDestroy = true;

        private void Awake()
        {
            if (!string.IsNullOrEmpty(parameterName))
            {
                // An empty value clears the parameter instead of storing an empty string.
                if (!string.IsNullOrEmpty(parameterValue))
                {
                    GlobalParameters.SetValue(parameterName, parameterValue);
                }
                else
                {
                    GlobalParameters.Remove(parameterName);
                }
            }
        }

        private void OnDestroy()
        {
            if (resetOnDestroy)
            {
                if (!string.IsNullOrEmpty(parameterName))
                {
                    // Reset means removal, so a value the parameter held before Awake is not
                    // brought back.
                    GlobalParameters.Remove(parameterName);
                }
            }
        }
    }
}

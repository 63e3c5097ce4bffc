/*
 * Script action that collects every startup parameter stored under one key and outputs their raw
 * values as an object array, in the order the lookup returns them. The parameter source comes from
 * ContentApplication and is cached in a field on first run.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/ContentStartupParameters Get Startup Parameter Values", "Retrieve array of startup parameter values with key.")]
    sealed class ContentStartupParametersGetStartupParameterValues : ScriptAction
    {
        ContentStartupParameters startupParameters = null;

        [ScriptPort("parameterKey", "The key matching retrieved startup parameters.")]
        InputPort<String> parameterKeyPort = new InputPort<String>();

        [ScriptPort("startupParameterValues", "Array of startup parameter values.")]
        OutputPort<Object[]> startupParameterValuesPort = new OutputPort<Object[]>();

        protected override void OnExecuted()
        {
            // Read lazily, so each node instance reads ContentApplication only once and reuses the
            // reference on later executions.
            if (startupParameters == null)
                startupParameters = ContentApplication.ContentStartupParameters;

            String parameterKey = parameterKeyPort.GetValue();

            var parameters = this.startupParameters.GetStartupParameters(parameterKey);
            // One slot per parameter found; a key with no matches gives an empty array.
            Object[] result = new Object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                result[i] = parameters[i].GetRawValue();
            startupParameterValuesPort.Value = result;

            SetAsDone();
        }
    }
}

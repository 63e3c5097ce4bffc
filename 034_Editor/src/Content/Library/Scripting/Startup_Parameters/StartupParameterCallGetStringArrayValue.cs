/*
 * Script action that outputs a startup parameter's value as a string array, or null when the
 * parameter input is null.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/StartupParameter Get String Array Value", "Retrieve string array value of parameter.")]
    sealed class StartupParameterCallGetStringArrayValue : ScriptAction
    {
        [ScriptPort("startupParameter", "The parameter instance.")]
        InputPort<CommonStartupParameter> startupParameterPort = new InputPort<CommonStartupParameter>();

        [ScriptPort("stringArrayValue", "The parameter value.")]
        OutputPort<String[]> stringArrayValuePort = new OutputPort<String[]>();

        protected override void OnExecuted()
        {
            // The fallback is null, not an empty array, which differs from the string getter's
            // empty-string fallback; downstream nodes must check for null.
            String[] value = null;

            CommonStartupParameter startupParameter = startupParameterPort.GetValue();

            if ( startupParameter != null )
                value = startupParameter.GetStringArrayValue();

            stringArrayValuePort.Value = value;

            SetAsDone();
        }
    }
}

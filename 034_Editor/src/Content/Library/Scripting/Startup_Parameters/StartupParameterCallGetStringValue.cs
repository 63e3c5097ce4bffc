/*
 * Script action that outputs a startup parameter's value as a string, falling back to an empty
 * string when the parameter input is null.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/StartupParameter Get String Value", "Retrieve string value of parameter.")]
    sealed class StartupParameterCallGetStringValue : ScriptAction
    {
        [ScriptPort("startupParameter", "The parameter instance.")]
        InputPort<CommonStartupParameter> startupParameterPort = new InputPort<CommonStartupParameter>();

        [ScriptPort("stringValue", "The parameter value.")]
        OutputPort<String> stringValuePort = new OutputPort<String>();

        protected override void OnExecuted()
        {
            // For a null input the output is an empty string rather than null, matching the key
            // getter but not the string array getter, which yields null.
            String value = string.Empty;

            CommonStartupParameter startupParameter = startupParameterPort.GetValue();

            if ( startupParameter != null )
                value = startupParameter.GetStringValue();

            stringValuePort.Value = value;

            SetAsDone();
        }
    }
}

/*
 * Script action that outputs the key of a startup parameter, or an empty string when the parameter
 * input is null.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/StartupParameter Get Key", "Get key of parameter.")]
    sealed class StartupParameterCallGetKey : ScriptAction
    {
        [ScriptPort("startupParameter", "The parameter instance.")]
        InputPort<CommonStartupParameter> startupParameterPort = new InputPort<CommonStartupParameter>();

        [ScriptPort("key", "The parameter key.")]
        OutputPort<String> keyPort = new OutputPort<String>();

        protected override void OnExecuted()
        {
            // Empty string, not null, is the fallback here, so a null input cannot be told apart
            // from a parameter with an empty key.
            String value = string.Empty;

            CommonStartupParameter startupParameter = startupParameterPort.GetValue();

            if ( startupParameter != null )
                value = startupParameter.Key;

            keyPort.Value = value;

            SetAsDone();
        }
    }
}

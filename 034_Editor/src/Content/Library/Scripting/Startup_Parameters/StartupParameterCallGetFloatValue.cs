/*
 * Script action that outputs a startup parameter's value as a float, or 0.0 when the parameter
 * input is null.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/StartupParameter Get Float Value", "Retrieve float value of parameter.")]
    sealed class StartupParameterCallGetFloatValue : ScriptAction
    {
        [ScriptPort("startupParameter", "The parameter instance.")]
        InputPort<CommonStartupParameter> startupParameterPort = new InputPort<CommonStartupParameter>();

        [ScriptPort("floatValue", "The parameter value.")]
        OutputPort<Single> floatValuePort = new OutputPort<Single>();

        protected override void OnExecuted()
        {
            // Stays 0.0 for a null parameter, so a null input and a parameter holding 0 produce
            // the same output; the port is written either way.
            Single value = 0.0f;

            CommonStartupParameter startupParameter = startupParameterPort.GetValue();

            if ( startupParameter != null )
                value = startupParameter.GetFloatValue();

            floatValuePort.Value = value;

            SetAsDone();
        }
    }
}

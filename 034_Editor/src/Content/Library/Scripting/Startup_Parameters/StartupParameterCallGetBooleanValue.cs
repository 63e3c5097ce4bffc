/*
 * Script action that reads a startup parameter from its input port and outputs its value as a
 * boolean, falling back to false when the input is null.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/StartupParameter Get Boolean Value", "Retrieve boolean value of parameter.")]
    sealed class StartupParameterCallGetBooleanValue : ScriptAction
    {
        [ScriptPort("startupParameter", "The parameter instance.")]
        InputPort<CommonStartupParameter> startupParameterPort = new InputPort<CommonStartupParameter>();

        [ScriptPort("booleanValue", "The parameter value.")]
        OutputPort<Boolean> booleanValuePort = new OutputPort<Boolean>();

        protected override void OnExecuted()
        {
            // False is the result for a null parameter; the output port is set on both paths
            // before the node finishes.
            Boolean value = false;

            CommonStartupParameter startupParameter = startupParameterPort.GetValue();

            if ( startupParameter != null )
                value = startupParameter.GetBoolValue();

            booleanValuePort.Value = value;

            SetAsDone();
        }
    }
}

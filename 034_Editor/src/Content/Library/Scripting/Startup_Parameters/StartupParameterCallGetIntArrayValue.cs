/*
 * Script action that outputs a startup parameter's value as an int array, passing null through
 * when the parameter input is null.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/StartupParameter Get Int Array Value", "Retrieve int array value of parameter.")]
    sealed class StartupParameterCallGetIntArrayValue : ScriptAction
    {
        [ScriptPort("startupParameter", "The parameter instance.")]
        InputPort<CommonStartupParameter> startupParameterPort = new InputPort<CommonStartupParameter>();

        [ScriptPort("intArrayValue", "The parameter value.")]
        OutputPort<int[]> intArrayValuePort = new OutputPort<int[]>();

        protected override void OnExecuted()
        {
            // Unlike the scalar getters, the fallback is null rather than an empty array, so
            // consumers of the output port must handle null.
            Int32[] value = null;

            CommonStartupParameter startupParameter = startupParameterPort.GetValue();

            if ( startupParameter != null )
                value = startupParameter.GetIntArrayValue();

            intArrayValuePort.Value = value;

            SetAsDone();
        }
    }
}

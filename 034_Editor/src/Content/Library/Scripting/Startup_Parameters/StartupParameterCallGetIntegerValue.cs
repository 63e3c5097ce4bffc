/*
 * Script action that outputs a startup parameter's value as a 32-bit integer, or 0 when the
 * parameter input is null.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/StartupParameter Get Integer Value", "Retrieve integer value of parameter.")]
    sealed class StartupParameterCallGetIntegerValue : ScriptAction
    {
        [ScriptPort("startupParameter", "The parameter instance.")]
        InputPort<CommonStartupParameter> startupParameterPort = new InputPort<CommonStartupParameter>();

        [ScriptPort("integerValue", "The parameter value.")]
        OutputPort<Int32> integerValuePort = new OutputPort<Int32>();

        protected override void OnExecuted()
        {
            // A null parameter and a parameter whose value is 0 produce the same output; the port
            // is written on both paths.
            Int32 value = 0;

            CommonStartupParameter startupParameter = startupParameterPort.GetValue();

            if ( startupParameter != null )
                value = startupParameter.GetIntValue();

            integerValuePort.Value = value;

            SetAsDone();
        }
    }
}

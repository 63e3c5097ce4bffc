/*
 * Script action that outputs the Type of a startup parameter's value, or null when the parameter
 * input is null.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/StartupParameter Get Value Type", "Retrieve type of parameter value.")]
    sealed class StartupParameterCallGetValueType : ScriptAction
    {
        [ScriptPort("startupParameter", "The parameter instance.")]
        InputPort<CommonStartupParameter> startupParameterPort = new InputPort<CommonStartupParameter>();

        [ScriptPort("type", "The parameter value type.")]
        OutputPort<Type> typePort = new OutputPort<Type>();

        protected override void OnExecuted()
        {
            // Null is the result for a missing parameter, so consumers of the type output must
            // check for it before using it.
            Type value = null;

            CommonStartupParameter startupParameter = startupParameterPort.GetValue();

            if ( startupParameter != null )
                value = startupParameter.GetValueType();

            typePort.Value = value;

            SetAsDone();
        }
    }
}

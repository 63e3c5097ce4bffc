/*
 * Script action that outputs a startup parameter's raw value through a port whose declared type is
 * chosen by a second input. OnModified retypes the output port from the type input, and OnExecuted
 * writes the unconverted raw value, or null when the parameter input is null.
 */
using System;

using CalmScript;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Startup Parameters/StartupParameter Get Value", "Retrieve parameter value.")]
    sealed class StartupParameterCallGetValue : ScriptAction
    {
        [ScriptPort("startupParameter", "The parameter instance.")]
        InputPort<CommonStartupParameter> startupParameterPort = new InputPort<CommonStartupParameter>();

        [ScriptPort("valueType", "Cast parameter value to this type.")]
        InputPort<Type> typePort = new InputPort<Type>();

        [ScriptPort("value", "The parameter value.")]
        DynamicOutputPort valuePort = new DynamicOutputPort();

        protected override void OnModified()
        {
            Type valueType = typePort.GetValue();

            // Only the port's declared type changes; OnExecuted writes the raw value without
            // casting it to this type.
            valuePort.ChangeType( valueType );

            base.OnModified();
        }

        protected override void OnExecuted()
        {
            Object value = null;

            CommonStartupParameter startupParameter = startupParameterPort.GetValue();

            if ( startupParameter != null )
                value = startupParameter.GetRawValue();

            valuePort.Value = value;

            SetAsDone();
        }
    }
}

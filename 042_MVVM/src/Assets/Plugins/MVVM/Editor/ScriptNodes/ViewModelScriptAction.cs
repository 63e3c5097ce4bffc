/*
 * Shared helpers for MVVM script action nodes: they detect when an input port's value type
 * changes, and they build one extra input port per parameter of configuration methods. Each
 * generated port gets a field name "config-Method:parameter" that derived nodes later use with
 * FindInputPort to read argument values at run time. Plain ports are typed to the parameter, while
 * bindable ports carry strings marked with data binding attributes.
 */
using CalmScript;
using MVVM.Actions;
using MVVM.Data;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace MVVM.ScriptNodes
{
  internal abstract class ViewModelScriptAction : ScriptAction
  {
    /**
     * Called from derived classes to handle checking view models when input value changes.
     **/
    public delegate void TypeChangedCallback(Type type);
    /// <summary>
    /// Treats an unset port as a null type. For example, if currentType is null and the port is now
    /// set to a value of type X, onChanged(X) runs and X is returned. The caller must store the
    /// returned value to detect the next change.
    /// </summary>
    protected static Type InvokeIfPortValueTypeChanged(InputPort port, Type currentType, TypeChangedCallback onChanged)
    {
      Type valueType = null;
      if (port.IsSet())
      {
        valueType = port.GetValueType();
      }
      bool changed = (valueType != currentType);
      if(changed)
      {
        onChanged(valueType);
      }
      return valueType;
    }

    /**
     * Creates input ports shared by all the node types.
     **/
    protected static ScriptNode.ExtraInputPort[] CreateInputPortsForConfigurationMethods(MethodInfo[] configurationMethods)
    {
      List<ScriptNode.ExtraInputPort> ports = new List<ScriptNode.ExtraInputPort>();
      int length = (configurationMethods != null) ? configurationMethods.Length : 0;
      for(int methodIndex = 0; methodIndex < length; ++methodIndex)
      {
        ScriptNode.ExtraInputPort[] parameterPorts = CreateInputPortsForConfigurationMethod(configurationMethods[methodIndex]);
        if(parameterPorts != null && parameterPorts.Length > 0)
        {
          ports.AddRange(parameterPorts);
        }
      }
      return ports.ToArray();
    }
    /// <summary>
    /// A null method yields an empty array, not null.
    /// </summary>
    protected static ScriptNode.ExtraInputPort[] CreateInputPortsForConfigurationMethod(MethodInfo configurationMethod)
    {
      List<ScriptNode.ExtraInputPort> ports = new List<ScriptNode.ExtraInputPort>();
      if (configurationMethod != null)
      {
        ParameterInfo[] parameters = configurationMethod.GetParameters();
        int parameterLength = parameters.Length;
        for (int parameterIndex = 0; parameterIndex < parameterLength; ++parameterIndex)
        {
          ScriptNode.ExtraInputPort port = CreateInputPortForMethodParameter(configurationMethod, parameters[parameterIndex]);
          ports.Add(port);
        }
      }
      return ports.ToArray();
    }

    /**
     * Create data binding ports.
     **/
    protected static ScriptNode.ExtraInputPort[] CreateBindableInputPortsForConfigurationMethods(MethodInfo[] configurationMethods)
    {
      List<ScriptNode.ExtraInputPort> ports = new List<ScriptNode.ExtraInputPort>();
      if(configurationMethods != null)
      {
        for (int methodIndex = 0; methodIndex < configurationMethods.Length; ++methodIndex)
        {
          MethodInfo configurationMethod = configurationMethods[methodIndex];
          ParameterInfo[] parameters = configurationMethod.GetParameters();
          for (int parameterIndex = 0; parameterIndex < parameters.Length; ++parameterIndex)
          {
            ports.Add(CreateBindableInputPortForMethodParameter(configurationMethod, parameters[parameterIndex]));
          }
        }
      }
      return ports.ToArray();
    }

    protected static string FieldNameForConfigurationMethodParameter(MethodInfo method, ParameterInfo parameter)
    {
      // This is the key matching ports to parameters, e.g. method SetSpeed with parameter speed
      // gives "config-SetSpeed:speed".
      string fieldName = string.Format("config-{0}:{1}", method.Name, parameter.Name);
      return fieldName;
    }

    private static ScriptNode.ExtraInputPort CreateExtraInputPort(InputPort port, MethodInfo method, ParameterInfo parameter, bool bindable)
    {
      // create attributes used for controlling different types of parameters.
      Attribute[] attributes = bindable ? DataBindingPortAttributes : null;
      // The display name leaves out the "config-" prefix used by the field name.
      string portName = string.Format("{0}:{1}", method.Name, parameter.Name);
      // For the SetSpeed example the description reads "SetSpeed(System.Single speed)", since
      // Type.ToString gives the full type name.
      string portDescription = string.Format("{0}({1} {2})", method.Name, parameter.ParameterType, parameter.Name);
      string fieldName = FieldNameForConfigurationMethodParameter(method, parameter);

      // finally create the port instance.
      ScriptNode.ExtraInputPort texture = null;
      if(bindable)
      {
        texture = new ScriptNode.ExtraInputPort(port, portName, portDescription, fieldName, DataBindingPortAttributes);
      }
      else
      {
        texture = new ScriptNode.ExtraInputPort(port, portName, portDescription, fieldName);
      }

      return texture;
    }
    private static ScriptNode.ExtraInputPort CreateInputPortForMethodParameter(MethodInfo method, ParameterInfo parameter)
    {
      DynamicInputPort port = new DynamicInputPort();
      // The port's value type becomes the parameter's exact type, which meets the exact-type check
      // done before invoking the method.
      port.ChangeType(parameter.ParameterType);

      ScriptNode.ExtraInputPort texture = CreateExtraInputPort(port, method, parameter, false);
      return texture;
    }

    /**
     * Creates an input port for use with data bindings.
     **/
    private static ScriptNode.ExtraInputPort CreateBindableInputPortForMethodParameter(MethodInfo method, ParameterInfo parameter)
    {
      InputPort<string> port = new InputPort<string>();

      ScriptNode.ExtraInputPort texture = CreateExtraInputPort(port, method, parameter, true);
      return texture;
    }

    /**
     * Cache attributes since we use them again and again.
     **/
    private readonly static Attribute[] DataBindingPortAttributes = new Attribute[] {
      new AllowNullAttribute(),
      new ScriptNodes.Attributes.DataBindingPortAttribute()
    };
  }
}

/*
 * Lets a script call one chosen configuration method on an existing view model, passing it values
 * from ports built for that method's parameters. While the node is edited, OnModified tracks the
 * chosen method string and the type of the connected view model, and rebuilds ports when either
 * changes. GatherExtraInputPorts then builds one input per parameter of the chosen method. At run
 * time OnExecuted looks the method up again on the view model's actual type, reads each
 * parameter's port by its field name and invokes the method.
 */
using CalmScript;
using MVVM.ScriptNodes.Attributes;
using System;
using System.Reflection;

namespace MVVM.ScriptNodes
{
  [ScriptNode("Actions/MVVM/ViewModel/View Model Configure Single", "Configure single configuration of existing view model.",
    Flags = ScriptNode.NodeFlags.Runtime)]
  internal sealed class ViewModelConfigureSingleNode : ViewModelScriptAction, IViewModelInputType
  {
    [ScriptPort("viewModel", "Reference to view model this configuration should apply to.")]
    private InputPort<ViewModel.ViewModel> viewModelPort = new InputPort<ViewModel.ViewModel>();
    [ScriptPort("configuration", "The configuration to change.")]
    [ConfigurationMethodPort]
    private InputPort<string> configurationPort = new InputPort<string>();

    /// <summary>
    /// Ports from the last GatherExtraInputPorts call, one per parameter of the selected method, or
    /// empty when no method matches.
    /// </summary>
    private ScriptNode.ExtraInputPort[] configurationParameterInputPorts = null;

    /// <summary>
    /// The selection is kept as the method's serialized string, compared to each candidate's
    /// MethodInfo.ToString() in GetSelectedConfigurationMethod.
    /// </summary>
    private string selectedConfigurationMethod = null;
    /// <summary>
    /// Null while the view model port is unset; updated only through InvokeIfPortValueTypeChanged
    /// in OnModified.
    /// </summary>
    private System.Type selectedViewModelType = null;

    public Type ViewModelType { get { return selectedViewModelType; } }

    protected override void OnModified()
    {
      // detect whether reselection of configuration port is necessary.
      bool reselectConfiguration = false;
      string newConfigurationUrl = configurationPort.GetValue();
      // string.Equals treats two nulls as equal, so an unset port that was already unset does not
      // cause a reselect.
      if(!string.Equals(selectedConfigurationMethod, newConfigurationUrl))
      {
        reselectConfiguration = true;
        selectedConfigurationMethod = newConfigurationUrl;
      }

      // The callback only fires when the port's value type differs from the stored one, and the
      // returned type always replaces the stored one, so clearing the port also sets it to null.
      selectedViewModelType = InvokeIfPortValueTypeChanged(viewModelPort, selectedViewModelType, (newType) =>
      {
        reselectConfiguration = true;
      });
      
      // reselect configuration ports.
      if (reselectConfiguration)
      {
        ResetPorts();
      }
    }
    protected override ScriptNode.ExtraInputPort[] GatherExtraInputPorts()
    {
      // If the stored type or method string does not match anything, method is null and the helper
      // returns an empty array, so the node shows no parameter ports.
      MethodInfo method = GetSelectedConfigurationMethod(selectedViewModelType, selectedConfigurationMethod);
      configurationParameterInputPorts = CreateInputPortsForConfigurationMethod(method);
      return configurationParameterInputPorts;
    }
    protected override void OnExecuted()
    {
      ViewModel.ViewModel viewModel = viewModelPort.GetValue();
      if (viewModel == null)
      {
        LogError("viewModel is null.");
        SetAsDone();
        return;
      }

      string configuration = configurationPort.GetValue();
      if (string.IsNullOrEmpty(configuration))
      {
        LogError("configuration is null or empty.");
        SetAsDone();
        return;
      }

      // the configurationPort is a serialized string of configuration method name.
      MethodInfo method = GetSelectedConfigurationMethod(viewModel.GetType(), configuration);
      if(method == null)
      {
        string errorMessage = string.Format("no configuration method found matching: {0}", configuration);
        LogError(errorMessage);
        SetAsDone();
        return;
      }

      // gather all the arguments.
      ParameterInfo[] parameterInfos = method.GetParameters();
      // Each slot starts as null and is filled only when a matching port is found with the exact
      // parameter type.
      int length = (parameterInfos != null) ? parameterInfos.Length : 0;
      object[] parameterValues = new object[length];
      // extract all the values from the extra input ports.
      for(int parameterIndex = 0; parameterIndex < length; ++parameterIndex)
      {
        ParameterInfo parameterInfo = parameterInfos[parameterIndex];
        
        string portName = FieldNameForConfigurationMethodParameter(method, parameterInfo);
        // The name is built the same way as when the ports were created, e.g. SetSpeed(float
        // speed) gives "config-SetSpeed:speed".
        InputPort port = FindInputPort(portName);

        if(port == null)
        {
          string message = string.Format("couldn't find input port for parameter {0} ({1})", parameterInfo.Name, parameterIndex);
          LogError(message);
          // Skipped parameters keep null in parameterValues and the method is still invoked below.
          continue;
        }

        Type portType = port.GetValueType();
        // An exact Type match is required; assignable or convertible types, such as an int port
        // for a float parameter, count as a mismatch.
        if(portType != parameterInfo.ParameterType)
        {
          string message = string.Format("parameter {0} ({1}) type mismatch ({2} != {3})", parameterInfo.Name, parameterIndex, portType, parameterInfo.ParameterType);
          LogError(message);
          continue;
        }

        parameterValues[parameterIndex] = port.GetRawValue();
      }

      method.Invoke(viewModel, parameterValues);
      SetAsDone();
    }

    /// <summary>
    /// Get the selected configuration method from our prop list based on our selected configuration type.
    /// </summary>
    static private MethodInfo GetSelectedConfigurationMethod(Type viewModelType, string selectedConfiguration)
    {
      MethodInfo[] methods = ReflectionUtility.GetMemberMethods(viewModelType, ReflectionUtility.BaseClassAccess.Exclude, ReflectionUtility.VisibilityAccess.Visisble);
      int length = (methods != null) ? methods.Length : 0;
      MethodInfo selectedMethod = null;
      for (int methodIndex = 0; methodIndex < length; ++methodIndex)
      {
        // For a method void SetSpeed(float speed) this string is "Void SetSpeed(Single)", so it
        // carries parameter types and tells overloads apart.
        string serializedMethodName = methods[methodIndex].ToString();
        // the serialized configuration finds the method with the same name.
        if (string.Equals(selectedConfiguration, serializedMethodName))
        {
          // The first match in the order ReflectionUtility returns is used; a null method list
          // gives a null result.
          selectedMethod = methods[methodIndex];
          break;
        }
      }
      return selectedMethod;
    }
  }
}

/*
 * Runs a view model's configuration methods in response to data bindings instead of fixed values.
 * OnModified tracks the types on the configure and bind view-model ports. When the configure type
 * changes, it lists that type's own visible methods, and a change to either type rebuilds the
 * extra ports. GatherExtraInputPorts creates those ports as bindable, one per method parameter. On
 * execution each method gets an argument array seeded with type defaults. Each parameter port
 * holding a binding string registers a data-binding event on the global scene view. Every later
 * change writes its value into that parameter's slot and invokes the method on the configure view
 * model with all current arguments.
 */
using CalmScript;
using MVVM.Data;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MVVM.ScriptNodes
{
  [ScriptNode("Actions/MVVM/ViewModel/View Model Configure (Bind Data)", "Configure existing view model using data bindings. " + 
    "The configuration method will be invoked each time any of the bound data changes.",
    Flags = ScriptNode.NodeFlags.Runtime)]
  class ViewModelConfigureBindNode : ViewModelScriptAction, IViewModelInputType
  {
    [ScriptPort("configureViewModel", "Reference to view model this configuration should apply to.")]
    private InputPort<MVVM.ViewModel.ViewModel> configureViewModelPort = new InputPort<MVVM.ViewModel.ViewModel>();
    [ScriptPort("bindViewModel", "Reference to view model owning data used for configuration.")]
    private InputPort<MVVM.ViewModel.ViewModel> bindViewModelPort = new InputPort<MVVM.ViewModel.ViewModel>();
    /// <summary>
    /// Methods declared on the configure type itself, without base-class methods; it stays null
    /// until a type has been seen.
    /// </summary>
    private MethodInfo[] configurationMethods = null;
    private ScriptNode.ExtraInputPort[] configurationParameterInputPorts = null;
    private Type configureViewModelType = null;
    private Type bindViewModelType = null;
    /// <summary>
    /// Store values used for configuration.
    /// </summary>
    private Dictionary<string, object[]> parameterValues = new Dictionary<string, object[]>();

    /// <summary>
    /// The bind type, not the configure type, is exposed here; OnExecuted lists static data against
    /// it so binding strings can be matched.
    /// </summary>
    public Type ViewModelType { get { return bindViewModelType; } }

    protected override void OnModified()
    {
      // The flag gathers changes from both ports so ResetPorts runs once, even when both types
      // changed in the same pass.
      bool shouldResetPorts = false;

      // what type are we looking for.
      configureViewModelType = InvokeIfPortValueTypeChanged(configureViewModelPort, configureViewModelType, (newType) =>
      {
        // Only a change of the configure type reloads the method list; a change of the bind type
        // just forces the ports to be rebuilt.
        configurationMethods = ReflectionUtility.GetMemberMethods(newType, ReflectionUtility.BaseClassAccess.Exclude, ReflectionUtility.VisibilityAccess.Visisble);
        shouldResetPorts = true;
      });
      bindViewModelType = InvokeIfPortValueTypeChanged(bindViewModelPort, bindViewModelType, (newType) =>
      {
        shouldResetPorts = true;
      });
      
      if (shouldResetPorts) ResetPorts();
    }
    protected override ScriptNode.ExtraInputPort[] GatherExtraInputPorts()
    {
      // Bindable ports let each parameter hold a serialized binding string rather than a literal
      // value.
      configurationParameterInputPorts = CreateBindableInputPortsForConfigurationMethods(configurationMethods);
      return configurationParameterInputPorts;
    }
    protected override void OnExecuted()
    {
      MVVM.ViewModel.ViewModel configure = configureViewModelPort.GetValue();
      // With no view model to configure, the node logs, finishes and registers no bindings.
      if (configure == null)
      {
        LogError("viewModel is null.");
        SetAsDone();
      }
      else
      {
        DataBindingStatic[] staticDataBindings = ReflectionUtility.ListAvailableStaticData(ViewModelType);
        MVVM.ViewModel.ViewModel viewModel = bindViewModelPort.GetValue();

        // for each of the configuration methods find the appropriate ones.
        if(configurationMethods != null && configurationMethods.Length > 0)
        {
          for(int methodIndex = 0; methodIndex < configurationMethods.Length; ++methodIndex)
          {
            MethodInfo configurationMethod = configurationMethods[methodIndex];
            ParameterInfo[] parameters = configurationMethod.GetParameters();
            int parameterLength = parameters.Length;
            // create a parameter value list we can update later.
            object[] configurationParameterValues = new object[parameterLength];
            // The same array is captured by every binding registered for this method, so a change
            // to one parameter is combined with the latest values of the others.
            parameterValues[configurationMethod.Name] = configurationParameterValues;

            for (int parameterIndex = 0; parameterIndex < parameterLength; ++parameterIndex)
            {
              Type parameterType = parameters[parameterIndex].ParameterType;
              // Value-type parameters start at their default (0 for int, false for bool) and
              // reference types at null, so Invoke receives a full argument list before every
              // parameter has been bound.
              configurationParameterValues[parameterIndex] = GetDefaultValueForType(parameterType);
              // get the port name using the naming convention.
              string parameterPortName = FieldNameForConfigurationMethodParameter(configurationMethod, parameters[parameterIndex]);
              InputPort port = FindInputPort(parameterPortName);
              
              // if the port is set add another data bind
              if(port != null && port.IsSet())
              {
                // A raw value that is not a string, or is empty, is skipped; that parameter then
                // keeps its default for every call.
                string serializedBinding = port.GetRawValue() as string;
                if(!string.IsNullOrEmpty(serializedBinding))
                {
                  RegisterConfigurationDataBinding(serializedBinding, staticDataBindings, configurationMethod, parameterIndex, configurationParameterValues, viewModel, configure);
                }
              }
            }
          }
        }

        SetAsDone();
      }
    }
    /// <summary>
    /// Returns without registering anything when no static data matches the string or the bind view
    /// model is null.
    /// </summary>
    private static void RegisterConfigurationDataBinding(string dataString, DataBindingStatic[] staticDataBindings, 
      MethodInfo configurationMethod, int parameterIndex, object[] parameters, MVVM.ViewModel.ViewModel viewModel, MVVM.ViewModel.ViewModel configure)
    {
      DataBindingStatic staticBinding = DataBindingStatic.GetDataMatchingString(dataString, staticDataBindings);
      if (staticBinding == null || viewModel == null)
        return;

      DataBindingEvent dynamicBinding = new DataBindingEvent(staticBinding, (dataName, dataType, dataValue) =>
      {
        // store the value and invoke the configuration method with the latest parameter values.
        parameters[parameterIndex] = dataValue;
        // The whole shared array is passed, e.g. for Setup(int a, string b) with only b bound,
        // each change to b calls Setup(0, newB).
        configurationMethod.Invoke(configure, parameters);
      });

      MVVM.View.View globalView = View.GlobalSceneView.GetOrCreateGlobalSceneView();
      // The binding is attached to the bind view model's DataContext on the global scene view, so
      // it reacts to that context's data.
      globalView.AddDataBinding(viewModel.DataContext, dynamicBinding);
    }
    /// <summary>
    /// Activator.CreateInstance on a value type yields its zeroed default; reference types fall
    /// through to null.
    /// </summary>
    private static object GetDefaultValueForType(Type type)
    {
      object value = null;
      if(type.IsValueType)
      {
        value = Activator.CreateInstance(type);
      }
      return value;
    }
  }
}

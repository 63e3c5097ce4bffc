/*
 * Calls a view model's own visible methods with values taken from input ports. When the type on
 * the view-model port changes, OnModified reloads the methods declared on that type and resets the
 * ports. GatherExtraInputPorts then creates one input port per parameter, in method order and then
 * parameter order. OnExecuted walks the methods in that same order with a single running port
 * index, so the port array has to stay in step with the method list.
 */
using CalmScript;
using System;
using System.Reflection;

namespace MVVM.ScriptNodes
{
  [ScriptNode("Actions/MVVM/ViewModel/View Model Configure", "Configure existing view model.", 
    Flags = ScriptNode.NodeFlags.Runtime)]
  internal sealed class ViewModelConfigureNode : ViewModelScriptAction, IViewModelInputType
  {
    [ScriptPort("viewModel", "Reference to view model this configuration should apply to.")]
    private InputPort<ViewModel.ViewModel> viewModelPort = new InputPort<ViewModel.ViewModel>();
    private MethodInfo[] configurationMethods = null;
    private ScriptNode.ExtraInputPort[] configurationParameterInputPorts = null;

    private Type viewModelType = null;

    public Type ViewModelType {  get { return viewModelType; } }

    protected override void OnModified()
    {
      viewModelType = InvokeIfPortValueTypeChanged(viewModelPort, viewModelType, (newType) =>
      {
        configurationMethods = ReflectionUtility.GetMemberMethods(newType, ReflectionUtility.BaseClassAccess.Exclude, ReflectionUtility.VisibilityAccess.Visisble);
        // ResetPorts sits inside the callback, so the ports are rebuilt only when the port's type
        // actually changes.
        ResetPorts();
      });
    }
    protected override ScriptNode.ExtraInputPort[] GatherExtraInputPorts()
    {
      configurationParameterInputPorts = CreateInputPortsForConfigurationMethods(configurationMethods);
      return configurationParameterInputPorts;
    }

    protected override void OnExecuted()
    {
      ViewModel.ViewModel viewModel = viewModelPort.GetValue();
      if(viewModel == null)
      {
        LogError("viewModel is null.");
        SetAsDone();
      }
      else
      {
        // With methods A(x) and B(y, z), ports 0, 1 and 2 feed x, y and z in turn.
        int parameterPortIndex = 0;
        for (int methodIndex = 0; configurationMethods != null && methodIndex < configurationMethods.Length; ++methodIndex)
        {
          int parameterLength = configurationMethods[methodIndex].GetParameters().Length;
          object[] parameters = new object[parameterLength];
          for(int parameterIndex = 0; parameterIndex < parameterLength; ++parameterIndex)
          {
            ScriptNode.ExtraInputPort configurationPort = configurationParameterInputPorts[parameterPortIndex++];
            // Raw port values are passed unconverted, so each must already match its parameter
            // type for Invoke to accept it.
            parameters[parameterIndex] = configurationPort.port.GetRawValue();
          }
          configurationMethods[methodIndex].Invoke(viewModel, parameters);
        }
        SetAsDone();
      }
    }
  }
}

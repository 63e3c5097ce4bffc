/*
 * Invokes a chosen action on a view model through its action router. OnModified tracks the type on
 * the view-model port and the selected action string, and loads that type's static action
 * bindings. It picks the binding whose serialized form equals the selected string. A change of
 * type, or of the matched binding, resets the ports. GatherExtraInputPorts resolves the runtime
 * binding for that action and creates one typed input port per parameter. OnExecuted gathers those
 * ports' raw values in order and calls InvokeAction with the action's method name.
 */
using CalmScript;
using MVVM.Actions;
using MVVM.ScriptNodes.Attributes;
using MVVM.ViewModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MVVM.ScriptNodes
{
  [ScriptNode("Actions/MVVM/ViewModel/View Model Execute Action", "Execute action on view model.",
    Flags = ScriptNode.NodeFlags.Runtime)]
  internal sealed class ViewModelExecuteActionNode : ScriptAction, IViewModelInputType
  {
    [TypeFilter(SubclassType = typeof(ViewModel.ViewModel))]
    [ScriptPort("viewModel", "The view-model to execute action on.")]
    private InputPort<ViewModel.ViewModel> viewModelPort = new InputPort<MVVM.ViewModel.ViewModel>();
    [ActionBindingPort]
    [ScriptPort("action", "The action to execute.")]
    private InputPort<string> actionNamePort = new InputPort<string>();

    private Type configuredViewModelType = null;
    /// <summary>
    /// The static action bindings of the configured type; they are refreshed only when a non-null
    /// type differs from the cached one.
    /// </summary>
    private ActionBindingStatic[] availableActions = null;
    /// <summary>
    /// It starts as an empty string rather than null, so a null port value on the first pass counts
    /// as a change.
    /// </summary>
    private string configuredActionName = "";
    private ActionBindingStatic configuredAction = null;
    private ScriptNode.ExtraInputPort[] actionArgumentInputPorts = null;

    public Type ViewModelType { get { return configuredViewModelType; } }

    protected override void OnModified()
    {
      // A null type keeps the cached type and action list, yet didChangeViewModel is still true
      // whenever a type was cached before, which forces a port reset below.
      Type newViewModelType = viewModelPort.GetValueType();
      bool didChangeViewModel = configuredViewModelType != newViewModelType;
      if(newViewModelType != null)
      {
        if(didChangeViewModel)
        {
          configuredViewModelType = newViewModelType;
          availableActions = ReflectionUtility.ListAvailableStaticActions(configuredViewModelType);
        }
      }
      

      // detect whether configured action changed.
      bool configuredActionChanged = false;
      string configuredActionName = actionNamePort.GetValue();
      if (configuredActionName != null)
      {
         // The local shadows the field; the field is reached through this. and is updated only
         // when the name differs.
         configuredActionChanged = !configuredActionName.Equals(this.configuredActionName);
        if (configuredActionChanged)
        {
          this.configuredActionName = configuredActionName;
        }
      }
      else
      {
        // A null port value counts as a change whenever the stored name was non-null, e.g. going
        // from "" to null.
        configuredActionChanged = (this.configuredActionName != null);
        this.configuredActionName = null;
      }

      // do some port swapping if we found the configured bindings.
      if (didChangeViewModel || configuredActionChanged)
      {
        ActionBindingStatic previousConfiguredAction = configuredAction;
        ActionBindingStatic newConfiguredAction = null;
        if (availableActions != null)
        {
          for (int actionIndex = 0; actionIndex < availableActions.Length; ++actionIndex)
          {
            string serializedAction = availableActions[actionIndex].SerializeToString();
            // Matching is by exact serialized string; when nothing matches, newConfiguredAction
            // stays null and execution later reports that no action is set.
            if (string.Equals(configuredActionName, serializedAction))
            {
              newConfiguredAction = availableActions[actionIndex];
              break;
            }
          }
        }

        // The comparison is by reference, so losing a previous match, or changing type, resets the
        // ports and drops the old argument ports.
        if (previousConfiguredAction != newConfiguredAction || didChangeViewModel)
        {
          configuredAction = newConfiguredAction;
          ResetPorts();
        }
      }
    }
    protected override ScriptNode.ExtraInputPort[] GatherExtraInputPorts()
    {
      // The current port type is used here rather than configuredViewModelType, which can differ
      // when the port's type is null.
      actionArgumentInputPorts = CreateActionArgumentInputPorts(viewModelPort.GetValueType(), configuredAction);
      return actionArgumentInputPorts;
    }
    protected override void OnExecuted()
    {
      if(!viewModelPort.IsSet())
      {
        LogError("view-model not set.");
        SetAsDone();
      }
      else
      {
        ViewModel.ViewModel viewModel = viewModelPort.GetValue();
        if(viewModel == null)
        {
          LogError("view-model is null.");
          SetAsDone();
        }
        else if(configuredAction == null)
        {
          LogError("action not set.");
          SetAsDone();
        }
        else
        {
          // One slot per argument port, in parameter order, since the ports were created in that
          // order.
          object[] actionArguments = new object[actionArgumentInputPorts.Length];
          // collect arguments to invoke with.
          for (int argumentIndex = 0; argumentIndex < actionArgumentInputPorts.Length; ++argumentIndex)
          {
            actionArguments[argumentIndex] = actionArgumentInputPorts[argumentIndex].port.GetRawValue();
          }
          // The action is invoked by method name with the raw port values and no type conversion.
          viewModel.ActionRouter.InvokeAction(configuredAction.MethodName, actionArguments);
          SetAsDone();
        }
      }
    }

    /// <summary>
    /// Returns an empty array when no runtime binding is found, so an action without a binding gets
    /// no argument ports.
    /// </summary>
    private static ScriptNode.ExtraInputPort[] CreateActionArgumentInputPorts(Type viewModelType, ActionBindingStatic action)
    {
      ActionBindingRuntime runtimeAction = ActionBindingRuntime.GetRuntimeActionBinding(viewModelType, action);
      List<ScriptNode.ExtraInputPort> actionInputPorts = new List<ScriptNode.ExtraInputPort>();
      if(runtimeAction != null)
      {
        ParameterInfo[] parameters = runtimeAction.GetParameters();
        for(int parameterIndex = 0; parameterIndex < parameters.Length; ++parameterIndex)
	      {
          DynamicInputPort port = new DynamicInputPort();
          string name = string.Format("{0}", parameters[parameterIndex].Name);
          string portDescriptor = string.Format("{0} ({1})", parameters[parameterIndex].Name, parameters[parameterIndex].ParameterType);
          // Field names depend only on position, e.g. the second parameter of any action is always
          // args-1.
          string fieldName = string.Format("args-{0}", parameterIndex);
          port.ChangeType(parameters[parameterIndex].ParameterType);
          actionInputPorts.Add(new ScriptNode.ExtraInputPort(port, name, portDescriptor, fieldName));
	      }
      }

      return actionInputPorts.ToArray();
    }
  }
}

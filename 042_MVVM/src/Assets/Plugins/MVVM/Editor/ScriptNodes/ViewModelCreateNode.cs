/*
 * Instantiates a view model of a chosen type, runs its configuration methods with values from
 * ports and outputs the new instance. The type port takes a fixed type rather than a binding. When
 * that type changes, OnModified reloads the methods declared on it, rebuilds the per-parameter
 * ports and retypes the output port. OnExecuted validates the type and creates the instance
 * through its parameterless constructor. It then feeds the ports to the methods in the same
 * method-then-parameter order used to build them, and finally publishes the instance.
 */
using CalmScript;
using MVVM.ViewModel;
using System;
using System.Reflection;

namespace MVVM.ScriptNodes
{
  [ScriptNode("Actions/MVVM/ViewModel/View Model Create", "Create instance of view model with specific type.",
    Flags = ScriptNode.NodeFlags.Runtime)]
  internal sealed class ViewModelCreateNode : ViewModelScriptAction , IViewModelInputType
  {
    [TypeFilter(SubclassType = typeof(ViewModel.ViewModel))]
    [ScriptPort("viewModelType", "The type of view model to use.")]
    private InputPort<System.Type> viewModelTypePort = new InputPort<System.Type>();
    [ScriptPort("viewModel", "The instantiated view model.")]
    private DynamicOutputPort viewModelPort = new DynamicOutputPort();
    private MethodInfo[] configurationMethods = null;
    private ScriptNode.ExtraInputPort[] configurationParameterInputPorts = null;

    private Type viewModelType = null;

    public Type ViewModelType { get { return viewModelType; } }

    public ViewModelCreateNode()
    {
      // Bindings are disabled so the type is known while editing, which port generation and the
      // output port's type depend on.
      viewModelTypePort.AllowBindings = false;
    }

    protected override void OnModified()
    {
      Type newViewModelType = viewModelTypePort.GetValue();
      // Comparing against the cached type means the ports are rebuilt only when a different type
      // is chosen, not on every modification.
      if(newViewModelType != viewModelType)
      {
        viewModelType = newViewModelType;
        configurationMethods = ReflectionUtility.GetMemberMethods(viewModelType, ReflectionUtility.BaseClassAccess.Exclude, ReflectionUtility.VisibilityAccess.Visisble);
        ResetPorts();

        // Retyping the output port lets downstream nodes see the concrete view-model type instead
        // of a generic value.
        viewModelPort.ChangeType(viewModelType);
      }
    }
    protected override ScriptNode.ExtraInputPort[] GatherExtraInputPorts()
    {
      configurationParameterInputPorts = CreateInputPortsForConfigurationMethods(configurationMethods);
      return configurationParameterInputPorts;
    }

    protected override void OnExecuted()
    {
      if (!viewModelTypePort.IsSet())
      {
        LogError("No view-model type specified.");
        SetAsDone();
      }
      else
      {
        Type viewModelType = viewModelTypePort.GetValue();
        // A type not derived from ViewModel logs an error and ends the node before any instance is
        // created.
        if (!typeof(ViewModel.ViewModel).IsAssignableFrom(viewModelType))
        {
          string message = string.Format("The data context type specified ({0}) isn't compatible with {1}.", viewModelType, typeof(ViewModel.ViewModel));
          LogError(message);
          SetAsDone();
        }
        else
        {
          // Activator.CreateInstance needs a public parameterless constructor and throws if the
          // type has none.
          ViewModel.ViewModel viewModel = (ViewModel.ViewModel)Activator.CreateInstance(viewModelType);

          int parameterPortIndex = 0;
          for (int methodIndex = 0; configurationMethods != null && methodIndex < configurationMethods.Length; ++methodIndex)
          {
            int parameterLength = configurationMethods[methodIndex].GetParameters().Length;
            object[] parameters = new object[parameterLength];
            for (int parameterIndex = 0; parameterIndex < parameterLength; ++parameterIndex)
            {
              // One index runs across all methods, so with A(x) and B(y, z), ports 0, 1 and 2 feed
              // x, y and z.
              ScriptNode.ExtraInputPort configurationPort = configurationParameterInputPorts[parameterPortIndex++];
              parameters[parameterIndex] = configurationPort.port.GetRawValue();
            }
            configurationMethods[methodIndex].Invoke(viewModel, parameters);
          }

          // set the output refrence.
          viewModelPort.Value = viewModel;

          // The node is marked done only after the output port holds the new instance.
          SetAsDone();
        }
      }
    }
  }
}

/*
 * Exposes every static data binding of a chosen view model type as output ports that carry
 * serialized binding strings. The node's only input is a view model type, and when that type
 * changes the binding list is reloaded and the ports are rebuilt. Each output port's value is
 * fixed when the port is created, not read at execution.
 */
using CalmScript;
using MVVM.Data;
using MVVM.Inspector;
using System;
using UnityEngine;

namespace MVVM.ScriptNodes
{
  [ScriptNode("Actions/MVVM/ViewModel/View Model Data", "Reference view model bindable data.",
    Flags = ScriptNode.NodeFlags.Runtime)]
  internal sealed class ViewModelDataNode : ViewModelScriptNode
  {
    [ScriptPort("viewModelType", "The type of view model to use.")]
    [TypeFilter(SubclassType = typeof(ViewModel.ViewModel))]
    private InputPort<System.Type> viewModelType = new InputPort<Type>();

    /// <summary>
    /// Refilled in OnViewModelTypeChanged and read by GatherExtraOutputPorts; null means no ports.
    /// </summary>
    private DataBindingStatic[] dataBindings = null;
    private ExtraOutputPort[] dataBindingOutputPorts = null;

    public override Color BackgroundColor { get { return new Color(0.89f, 1f, 0.92f, 1f); } }

    public ViewModelDataNode()
    {
      // no type changes on constants.
      viewModelType.AllowBindings = false;
    }

    protected override void OnModified()
    {
      Type type = viewModelType.GetValue();
      // The base class compares this type to its current one, passing ViewModel as the required
      // base type.
      EvaluateModifiedType(type, typeof(ViewModel.ViewModel));
    }

    protected override void OnViewModelTypeChanged(Type newType)
    {
      if(newType != null)
      {
        dataBindings = ReflectionUtility.ListAvailableStaticData(newType);
      }
      else
      {
        dataBindings = null;
      }
      ResetPorts();
    }
    protected override ExtraOutputPort[] GatherExtraOutputPorts()
    {
      // Called with null bindings, the helper returns an empty array.
      dataBindingOutputPorts = CreateOutputPortsForDataBindings(dataBindings);
      return dataBindingOutputPorts;
    }

    private static ExtraOutputPort[] CreateOutputPortsForDataBindings(DataBindingStatic[] dataBindings)
    {
      int length = (dataBindings != null) ? dataBindings.Length : 0;
      ExtraOutputPort[] dataBindingPorts = new ExtraOutputPort[length];
      for (int dataBindingIndex = 0; dataBindingIndex < length; ++dataBindingIndex)
      {
        DataBindingStatic dataBinding = dataBindings[dataBindingIndex];
        OutputPort<string> port = new OutputPort<string>();
        // The port's value is the binding's serialized string, which other nodes receive in place
        // of live data.
        port.Value = dataBinding.SerializeToString();
        // The field name is "data-" followed by the binding name; the display name is the friendly
        // name, and the descriptor shows the description and data type.
        string name = string.Format("data-{0}", dataBinding.BindingName);
        string descriptor = string.Format("{0} ({1})", dataBinding.Description, dataBinding.DataType);
        dataBindingPorts[dataBindingIndex] = new ExtraOutputPort(port, dataBinding.FriendlyName, descriptor, name);
      }
      return dataBindingPorts;
    }
  }
}

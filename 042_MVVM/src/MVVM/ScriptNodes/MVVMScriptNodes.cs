/*
 * Three visual-script nodes that connect Unity views to view-models. When a node is modified in
 * the editor, it reads the types assigned to its view and view-model ports, uses reflection to
 * list the matching event or data properties, and rebuilds its extra string ports when either type
 * changes. When the node executes, it fetches the actual instances, gets or adds a hidden View
 * component on the view's GameObject, and attaches action event targets or data bindings chosen by
 * the strings stored in those ports. The trigger node instead routes one named view event to an
 * action router taken from a global event queue for the linked script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using MVVM.Actions;
using MVVM.Data;
using MVVM.View;
using MVVM.ViewModel;
using CalmScript;
using MVVM.ScriptNodes.Attributes;

namespace MVVM.ScriptNodes
{
	/// <summary>
	/// Lets other code read the view-model type configured on a node; the nodes below return null
	/// until a view-model port is set.
	/// </summary>
	public interface IViewModelInputType
	{
		Type ViewModelType{ get; }
	}
	
	/// <summary>
	/// Lets other code read the configured view type; it is null while the view port is unset.
	/// </summary>
	public interface IViewInputType
	{
		Type ViewType{ get; }
	}
	
	/// <summary>
	/// Script node to bind view events to view model actions.
	/// </summary>
	[ScriptNode("Actions/MVVM/View/View Bind Actions", "Connect actions to view events.",
				Flags = ScriptNode.NodeFlags.CanBeUsedAsFlow)]
	internal sealed class ViewBindActionsNode : ScriptAction, IViewModelInputType, IViewInputType
	{
		public Type ViewModelType { get { return configuredViewModelType; } }
		public Type ViewType { get { return configuredViewType; } }
	
		#region script node
		[ScriptPort("view", "The view to apply action bindings to.")]
		private InputPort<MonoBehaviour> viewPort = new InputPort<MonoBehaviour>();
		[ScriptPort("viewModel", "The view-model to bind with.")]
		private DynamicInputPort viewModelPort = new DynamicInputPort();
		
		private Type configuredViewType = null;
		private Type configuredViewModelType = null;
		/// <summary>
		/// Event properties declared directly on the configured view type, with ancestors excluded.
		/// Ports are built from this array in the same order, so extra port i always belongs to
		/// property i, and OnExecuted relies on that.
		/// </summary>
		private PropertyInfo[] viewEventProperties = null;
		
		/// <summary>
		/// The same attribute instances are attached to every generated action port.
		/// </summary>
		private static readonly System.Attribute[] inputPortAttributes =
			new System.Attribute[]{ new AllowNullAttribute(),
									new ActionBindingPortAttribute() };
		private ScriptNode.ExtraInputPort[] actionBindingInputPorts = null;
		
		/// <summary>
		/// Builds one string port per cached event property and keeps the array for OnExecuted; the
		/// result is null while the cache is still null.
		/// </summary>
		protected override ScriptNode.ExtraInputPort[] GatherExtraInputPorts()
		{
			actionBindingInputPorts = CreateInputPortsForProperties( viewEventProperties );
			return actionBindingInputPorts;
		}
		
		protected override void OnModified()
		{
			// A view that refers to a scene object is rejected. The port is reset before the type
			// check, so the node then behaves as if no view were set.
			if( viewPort.IsSet() && viewPort.IsSceneRef )
			{
				string error = string.Format( "{0} => {1}: can't assingn view, scene reference not allowed.",
											   viewPort.GetValue(),
											   viewPort.DisplayName );
				LogError( error );
				viewPort.ResetToOriginal();
			}
			
			//check if should reset any port and gather new ones
			bool needs_reset = false;

			//check for view
			if( viewPort.IsSet() )
			{
				// A reset is needed whenever the type changes, including set to unset. For
				// example, a previously configured view type with the port now cleared gives
				// configuredViewType != null, which is true.
				Type type = viewPort.GetValueType();
				needs_reset = configuredViewType != type;
				configuredViewType = type;
			}
			else
			{
				needs_reset = configuredViewType != null;
				configuredViewType = null;
			}
			
			//check for view-model
			bool view_model_reset = false;
			if( viewModelPort.IsSet() )
			{
				Type view_model_type = viewModelPort.GetValueType();
				view_model_reset = view_model_type != configuredViewModelType;
				configuredViewModelType = view_model_type;
			}
			else
			{
				view_model_reset = configuredViewModelType != null;
				configuredViewModelType = null;
			}
			
			// Either type changing is enough to discard the old ports, because they no longer
			// match the new pair of types.
			needs_reset = needs_reset || view_model_reset;
			
			if( needs_reset )
			{
				// The property cache is refreshed before ResetPorts, so any ports gathered
				// afterwards reflect the new view type.
				viewEventProperties = ReflectionUtility
					.GetMemberEventProperties( configuredViewType,
											   includeAncestors: false );
				ResetPorts();
			}
		}
		
		/// <summary>
		/// Checks the inputs in order, stopping with an error at the first one that is missing,
		/// then binds each filled action port. The node is marked done on every path.
		/// </summary>
		protected override void OnExecuted()
		{
			//get view-model
			if( !viewModelPort.IsSet() || viewModelPort.GetValue() == null )
			{
				LogError( "view-model isn't assigned to valid object instance" );
				SetAsDone();
				return;
			}
			
			//get view
			if( !viewPort.IsSet() || viewPort.GetValue() == null )
			{
				LogError( "view isn't assigned to valid object instance" );
				SetAsDone();
				return;
			}
			
			//get view-model
			object viewModelInstance = viewModelPort.GetValue();
			// Only ViewModel instances are supported, because their ActionRouter is the target of
			// the bindings.
			var viewModel = viewModelInstance as ViewModel.ViewModel;
			if( viewModel == null )
			{
				string error = string.Format( "view-model is unsupported type {0}", viewModelInstance.GetType() );
				LogError( error );
				
				SetAsDone();
				return;
			}
			
			//get or create view
			MonoBehaviour viewInstance = viewPort.GetValue();
			// Reuses an existing View component so that repeated bindings collect on one
			// component; a new one is hidden from the inspector.
			View.View view = viewInstance.GetComponent<View.View>();
			if( view == null )
			{
				view = viewInstance.gameObject.AddComponent<View.View>();
				view.hideFlags = HideFlags.HideInInspector;
			}
			
			//apply action bindings
			var availableActions = ReflectionUtility.ListAvailableStaticActions( viewModel.GetType() );
			for( int index = 0; index < this.actionBindingInputPorts.Length; index++ )
			{
				InputPort port = this.actionBindingInputPorts[index].port;
				if( !port.IsSet() )
					continue;
				
				// The port stores the serialized action signature as its raw value; an empty or
				// null string means the event is left unbound.
				string actionString = port.GetRawValue() as string;
				if( string.IsNullOrEmpty( actionString ) )
					continue;
					
				// A string that matches no action gets an error and is skipped, and the loop
				// continues with the remaining ports.
				ActionBindingStatic matchingAction = ActionBindingStatic.GetActionMatchingString( actionString, availableActions );
				if( matchingAction != null )
				{
					// The event object is read through the property getter on the live view, and
					// the target routes its invocations to the view-model action named by
					// MethodName.
					MethodInfo viewEventGetter = viewEventProperties[index].GetGetMethod();
					if( viewEventGetter != null )
					{
						UnityEventBase eventInstance = (UnityEventBase)viewEventGetter.Invoke( viewInstance, null );
						ActionEventTargetBase eventTarget = ActionEventTargetBase.CreateEventTarget( viewModel.ActionRouter,
																									 matchingAction.MethodName,
																									 eventInstance );
						view.AttachEventTarget( eventTarget );
					}
					else
					{
						string error = string.Format( "Event {0}.{1} doesn't have any get method.",
													  viewInstance.GetType(),
													  viewEventProperties[index].Name );
						LogError( error );
					}
				}
				else
				{
					string error = string.Format( "Target {0} of type {1} doesn't have any action matching signature: {2}",
													 viewModel.ToString(), viewModel.GetType(), actionString );
					LogError( error );
				}
			}
			
			SetAsDone();
		}
		#endregion //script node
		
		#region private
		/// <summary>
		/// Returns null for a null array, so the node then has no extra ports. For a property named
		/// OnClick the field name is action-OnClick.
		/// </summary>
		private static ScriptNode.ExtraInputPort[] CreateInputPortsForProperties( PropertyInfo[] properties )
		{
			if( properties == null )
				return null;
			
			ScriptNode.ExtraInputPort[] results = new ScriptNode.ExtraInputPort[ properties.Length ];
			for( int index = 0; index < properties.Length; index++ )
			{
				string label = string.Format( "{0}", properties[index].Name );
				string doc = string.Format( "{0}({1})", properties[index].Name,
													    properties[index].PropertyType );
				string field_name = string.Format( "action-{0}", properties[index].Name );
				
				InputPort<string> port = new InputPort<string>();
				results[index] = new ScriptNode.ExtraInputPort( port,
																label,
																doc,
																field_name,
																inputPortAttributes );
			}
			return results;
		}
		#endregion
	}
	
	/// <summary>
	/// Script node to bind view data to view model data.
	/// </summary>
	[ScriptNode("Actions/MVVM/View/View Bind Data", "Connect data bindings to view properties.",
				Flags = ScriptNode.NodeFlags.CanBeUsedAsFlow)]
	internal sealed class ViewBindDataNode : ScriptAction, IViewModelInputType, IViewInputType
	{
		public Type ViewModelType { get { return configuredViewModelType; } }
		public Type ViewType { get { return configuredViewType; } }
	
		#region script node
		[ScriptPort("view", "The view to apply data bindings to.")]
		private InputPort<UnityEngine.Object> viewPort = new InputPort<UnityEngine.Object>();
		[ScriptPort("viewModel", "The view-model to bind with.")]
		private DynamicInputPort viewModelPort = new DynamicInputPort();
		
		private Type configuredViewType = null;
		private PropertyInfo[] viewDataProperties = null;
		private Type configuredViewModelType = null;
		private DataBindingStatic[] viewModelData = null;
		
		private static readonly System.Attribute[] inputPortAttributes =
			new System.Attribute[]{ new AllowNullAttribute(),
									new DataBindingPortAttribute() };
		private ScriptNode.ExtraInputPort[] dataBindingInputPorts = null;
		
		protected override ScriptNode.ExtraInputPort[] GatherExtraInputPorts()
		{
			dataBindingInputPorts = CreateInputPortsForProperties( viewDataProperties );
			return dataBindingInputPorts;
		}
		
		protected override void OnModified()
		{
			// Despite its local name, this variable holds the view type; the next variable holds
			// the view-model type.
			Type view_model_type = GetConfiguredViewType( viewPort, LogError );
			bool view_is_reset = view_model_type != configuredViewType;
			configuredViewType = view_model_type;
			
			Type view_type = GetConfiguredViewModelType( viewModelPort, LogError );
			bool view_model_is_reset = view_type != configuredViewModelType;
			configuredViewModelType = view_type;
			
			if( view_is_reset || view_model_is_reset )
			{
				// Starts from all properties declared directly on the view, then narrows them to
				// the types the view-model can supply.
				viewDataProperties = ReflectionUtility
							.GetMemberProperties( configuredViewType,
												  includeAncestors: false );
							
				viewModelData = ReflectionUtility
						.ListAvailableStaticData( configuredViewModelType );
				
				// With no view-model data, such as when the view-model port is unset, the list is
				// not filtered, so every view property gets a port.
				if( viewModelData != null )
				{
					viewDataProperties = FilterMatchingProperties( viewDataProperties, viewModelData );
				}
				
				ResetPorts();
			}
			
			//validte port settings
			if( viewDataProperties != null )
			{
				// Runs on every modification, not only after a reset, so a stored binding whose
				// type no longer fits is cleared even when the types are unchanged.
				ValidateDataBindings( this, viewDataProperties, viewModelData, LogError );
			}		
		}
		
		/// <summary>
		/// Same guard order as the actions node. An unsupported view object only logs an error and
		/// still ends with SetAsDone, and no bindings are applied.
		/// </summary>
		protected override void OnExecuted()
		{
			//get view-model
			if( !viewModelPort.IsSet() || viewModelPort.GetValue() == null )
			{
				LogError( "View-model isn't assigned to valid object instance" );
				SetAsDone();
				return;
			}
			
			//get view
			if( !viewPort.IsSet() || viewPort.GetValue() == null )
			{
				LogError( "View isn't assigned to valid object instance" );
				SetAsDone();
				return;
			}
			
			ViewModel.ViewModel viewModel = viewModelPort.GetValue() as ViewModel.ViewModel;
			if( viewModel == null )
			{
				LogError( string.Format( "View-model is unsupported type {0}", viewModelPort.GetValue().GetType() ) );
				
				SetAsDone();
				return;
			}
			UnityEngine.Object viewInstance = viewPort.GetValue();
			
			//get or create view
			GameObject inspectedGameObject = null;
			// The view port accepts any UnityEngine.Object, but only GameObjects and
			// MonoBehaviours can host the View component.
			if( viewInstance is GameObject )
			{
				inspectedGameObject = (GameObject)viewInstance;
			}
			else if( viewInstance is MonoBehaviour )
			{
				inspectedGameObject = ((MonoBehaviour)viewInstance).gameObject;
			}
			else
			{
				string error = string.Format( "View {0} of type {1} is not supported", viewInstance, viewInstance.GetType() );
				LogError( error );
			}
			
			View.View view = null;
			if( inspectedGameObject != null )
			{
				view = GetOrCreateView( inspectedGameObject );
			}
			
			if( view != null )
			{
				//apply data bindings
				int numProperties = viewDataProperties.Length;
				for( int index = 0; index < numProperties; index++ )
				{
					PropertyInfo property = viewDataProperties[index];
					string field_name = PortFieldNameFromProperty( property );
					
					// Ports are looked up by field name instead of by index, so the lookup does
					// not depend on the order in which the ports were gathered.
					InputPort port = FindInputPort( field_name );
					if( !port.IsSet() )
						continue;
					
					string dataString = port.GetRawValue() as string;
					if( string.IsNullOrEmpty( dataString ) )
						continue;
						
					DataBindingStatic matchingData = GetDataMatchingString( dataString, viewModelData );
					if( matchingData != null )
					{
						// The binding targets viewInstance itself, which is either the GameObject
						// or the MonoBehaviour, together with the reflected property, and it is
						// added with the view-model's DataContext.
						DataBindingTarget dataBinding = new DataBindingTarget( matchingData, viewInstance, property );
						view.AddDataBinding( viewModel.DataContext, dataBinding );
					}
					else
					{
						string error = string.Format( "View-model {0} of type {1} doesn't have any data matching signature: {2}",
													  viewModel, viewModel.GetType(), dataString );
						LogError( error );
					}
				}
			}
			
			SetAsDone();
		}
		#endregion //script node
		
		#region private
		/// <summary>
		/// Returns the View already on the object or adds a new one that is hidden from the
		/// inspector.
		/// </summary>
		private static View.View GetOrCreateView( GameObject gameObject )
		{
			View.View view = gameObject.GetComponent<View.View>();
			if( view == null )
			{
				view = gameObject.AddComponent<View.View>();
				view.hideFlags = HideFlags.HideInInspector;
			}
			return view;
		}
		
		/// <summary>
		/// Keeps a view property only if at least one view-model data entry has exactly the same
		/// type, so subtypes do not match. For example, properties Text(string) and Tint(Color)
		/// with only string data leave just Text. The original order is preserved.
		/// </summary>
		private static PropertyInfo[] FilterMatchingProperties( PropertyInfo[] properties,
																DataBindingStatic[] availableData )
		{
			var matchingProperties = new List<PropertyInfo>();
			
			int dataCount = properties.Length;
			for(int dataIndex = 0; dataIndex < dataCount; dataIndex++)
			{
				var property = properties[dataIndex];
				bool hasMatchingData = false;
				
				int availableCount = availableData.Length;
				for( int availableIndex = 0; availableIndex < availableCount; availableIndex++ )
				{
					var data = availableData[availableIndex];
					hasMatchingData = data.DataType == property.PropertyType;
					if( hasMatchingData )
						break;
				}
				
				if( hasMatchingData )
				{
					matchingProperties.Add( property );
				}
			}

			return matchingProperties.ToArray();
		}
		
		private delegate void ErrorCallback( string error );
		
		/// <summary>
		/// Logs and clears a scene-reference assignment, then returns the assigned value's type, or
		/// null when the port is empty.
		/// </summary>
		private static Type GetConfiguredViewType( InputPort<UnityEngine.Object> viewPort,
												   ErrorCallback onError )
		{
			Type result = null;
			if( viewPort.IsSet() && viewPort.IsSceneRef )
			{
				string error = string.Format( "{0} => {1}: can't assingn view, scene reference not allowed.",
											   viewPort.GetValue(),
											   viewPort.DisplayName );
				onError( error );
				viewPort.ResetToOriginal();
			}
			
			//check for view
			if( viewPort.IsSet() )
			{
				Type type = viewPort.GetValueType();
				result = type;
			}
			else
			{
				result = null;
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns the assigned value's type, or null when the port is empty.
		/// </summary>
		private static Type GetConfiguredViewModelType( DynamicInputPort viewModelPort,
												   		ErrorCallback onError )
		{
			Type result = null;
			
			//check for view-model
			if( viewModelPort.IsSet() )
			{
				result = viewModelPort.GetValueType();
			}
			
			return result;
		}
		
		/// <summary>
		/// Compares each stored data string with the view-model data it resolves to. A match whose
		/// type differs from the view property is logged, and that port is reset. Unresolved
		/// strings are left unchanged.
		/// </summary>
		private static void ValidateDataBindings( ViewBindDataNode node,
												  PropertyInfo[] viewDataProperties,
												  DataBindingStatic[] viewModelData,
										 		  ErrorCallback onError )
		{
			int numProperties = viewDataProperties.Length;
			for( int index = 0; index < numProperties; index++ )
			{
				PropertyInfo property = viewDataProperties[index];
				string field_name = PortFieldNameFromProperty( property );
				
				InputPort port = node.FindInputPort( field_name );
				if( !port.IsSet() )
					continue;
					
				string dataString = port.GetRawValue() as string;
				DataBindingStatic matchingData = GetDataMatchingString( dataString, viewModelData );
				if( matchingData != null && matchingData.DataType != property.PropertyType )
				{
					string error = string.Format( "({0} => {1}: can't bind data, type mismatch {2} != {3}.",
													 matchingData.BindingName,
													 property.Name,
													 matchingData.DataType,
													 property.PropertyType );
					onError( error );
					
					port.ResetToOriginal();
				}
			}
		}
		
		private static ScriptNode.ExtraInputPort[] CreateInputPortsForProperties( PropertyInfo[] properties )
		{
			if( properties == null )
				return null;
			
			ScriptNode.ExtraInputPort[] results = new ScriptNode.ExtraInputPort[ properties.Length ];
			for( int index = 0; index < properties.Length; index++ )
			{
				string label = string.Format( "{0}", properties[index].Name );
				string doc = string.Format( "{0}({1})", properties[index].Name,
													    properties[index].PropertyType );
				string field_name = PortFieldNameFromProperty( properties[index] );
				
				InputPort<string> port = new InputPort<string>();
				results[index] = new ScriptNode.ExtraInputPort( port,
																label,
																doc,
																field_name,
																inputPortAttributes );
			}
			return results;
		}
		
		/// <summary>
		/// Finds the first entry whose serialized form equals the stored string exactly, using
		/// ordinal and case-sensitive comparison. It returns null for an empty string, a null array
		/// or no match.
		/// </summary>
		public static DataBindingStatic GetDataMatchingString( string dataString,
															   DataBindingStatic[] availableData )
		{
			if( string.IsNullOrEmpty( dataString ) || availableData == null )
				return null;
			
			DataBindingStatic result = null;
			for( int i = 0; i < availableData.Length; i++ )
			{
				string availableString = availableData[i].SerializeToString();
				if( string.Equals( dataString, availableString ) )
				{
					result = availableData[i];
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Gives the port field name for a property, for example data-Text for a property named
		/// Text. Creation and lookup must both use this method so that the names agree.
		/// </summary>
		public static string PortFieldNameFromProperty( PropertyInfo property )
		{
			return string.Format( "data-{0}", property.Name );
		}
		#endregion //private			
	}
	
	/// <summary>
	/// Script node to trigger graph execution on view event.
	/// </summary>
	[ScriptNode("Actions/MVVM/View/View Bind Event Trigger", "Trigger when event occur.")]
	internal sealed class ViewBindEventTriggerNode : ScriptAction, IViewInputType
	{
		public Type ViewType { get { return configuredViewType; } }
	
		#region script node
		[ScriptPort("view", "Bind to event owned by view.")]
		private InputPort<MonoBehaviour> viewPort = new InputPort<MonoBehaviour>();
		[ScriptPort("event", "Bind to event with name.")]
		[EventBindingPort]
		private InputPort<string> eventPort = new InputPort<string>();
		
		private Type configuredViewType = null;
		
		/// <summary>
		/// Records the view type after rejecting scene references. Unlike the other nodes, it
		/// rebuilds no ports, because the event is chosen by name through a single string port.
		/// </summary>
		protected override void OnModified()
		{
			if( viewPort.IsSet() && viewPort.IsSceneRef )
			{
				string error = string.Format( "{0} => {1}: can't assingn view, scene reference not allowed.",
											   viewPort.GetValue(),
											   viewPort.DisplayName );
				LogError( error );
				viewPort.ResetToOriginal();
			}
			
			//check if should reset any port and gather new ones
			bool needs_reset = false;
			
			//check for view
			if( viewPort.IsSet() )
			{
				Type type = viewPort.GetValueType();
				needs_reset = configuredViewType != type;
				configuredViewType = type;
			}
			else
			{
				needs_reset = configuredViewType != null;
				configuredViewType = null;
			}
		}
		
		/// <summary>
		/// Binds at most one event, the first declared event property whose name equals the port
		/// string exactly. If none matches, nothing is attached and no error is logged.
		/// </summary>
		protected override void OnExecuted()
		{
			//get view
			if( !viewPort.IsSet() )
			{
				LogError( "view not set." );
				SetAsDone();
				return;
			}
			MonoBehaviour view = viewPort.GetValue();
			if( view == null )
			{
				LogError( "view is null." );
				SetAsDone();
				return;
			}
			
			//get event
			if( !eventPort.IsSet() )
			{
				LogError( "event not set." );
				SetAsDone();
				return;
			}
			string event_name = eventPort.GetValue();
			if( string.IsNullOrEmpty( event_name ) )
			{
				LogError( "event null or empty." );
				SetAsDone();
				return;
			}
			
			Type view_type = view.GetType();
			PropertyInfo[] event_properties = ReflectionUtility.GetMemberEventProperties( view_type, includeAncestors: false );
			
			int num_events = event_properties != null ? event_properties.Length : 0;
			
			//get or create view
			View.View view_trigger = view.GetComponent<View.View>();
			// The View component is added before the name is searched, so it exists even when no
			// event matches. This one uses HideAndDontSave rather than HideInInspector.
			if( view_trigger == null )
			{
				view_trigger = view.gameObject.AddComponent<View.View>();
				view_trigger.hideFlags = HideFlags.HideAndDontSave;
			}
			
			//get global event queue
			View.View global = GlobalSceneView.GetOrCreateGlobalSceneView();
			ObservedEventQueue event_queue = ObservedEventQueue.GetEventQueue( global.gameObject );
			
			IActionRouter router = event_queue.GetActionRouterForScript( LinkedScript );
			
			for( int i = 0; i < num_events; i++ )
			{
				PropertyInfo info = event_properties[i];
				if( string.Equals( info.Name, event_name ) )
				{
					MethodInfo event_getter = info.GetGetMethod();
					if( event_getter != null )
					{
						UnityEventBase event_instance = (UnityEventBase)event_getter.Invoke( view, null );
						
						//initially link it to trigger sent to script node
						ActionEventTargetBase event_target = ActionEventTargetBase
													.CreateEventTarget( router,
																		info.Name,
																		event_instance );
						// The target is created with the event's own name as the action name, so
						// firing the event invokes the router action with that name.
						view_trigger.AttachEventTarget( event_target );
						
						// Stops after the first match, so only one event target is attached even
						// if later properties share the name.
						break;
					}
				}
			}
			SetAsDone();
		}
		#endregion //script node
	}
}

using System;

namespace MVVM.ScriptNodes.Attributes
{
	/// <summary>
	/// An attribute used for indicating that this port is used as the value of an event binding.
	/// </summary>
	public class EventBindingPortAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MVVM.ScriptNodes.Attributes.EventBindingPortAttribute"/> class.
		/// </summary>
		public EventBindingPortAttribute ()
		{
		}
	}
}

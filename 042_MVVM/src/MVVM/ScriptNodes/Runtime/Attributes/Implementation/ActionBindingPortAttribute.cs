using System;

namespace MVVM.ScriptNodes.Attributes
{
	/// <summary>
	/// An attribute used for indicating that this port is used as an action binding port.
	/// </summary>
	public class ActionBindingPortAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MVVM.ScriptNodes.Attributes.ActionBindingPortAttribute"/> class.
		/// </summary>
		public ActionBindingPortAttribute ()
		{
		}
	}
}

using System;

namespace MVVM.ScriptNodes.Attributes
{
	/// <summary>
	/// An attribute used for indicating that this field is used in the script editor as the value of data bindings.
	/// </summary>
	public class DataBindingPortAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MVVM.ScriptNodes.Attributes.DataBindingPortAttribute"/> class.
		/// </summary>
		public DataBindingPortAttribute ()
		{
		}
	}
}

using System;

namespace MVVM.ScriptNodes.Attributes
{
	/// <summary>
	/// An attribute used for indicating that this port is used as a configuration method port.
	/// </summary>
	public class ConfigurationMethodPortAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MVVM.ScriptNodes.Attributes.ConfigurationMethodPortAttribute"/> class.
		/// </summary>
		public ConfigurationMethodPortAttribute ()
		{
		}
	}
}

using System;

namespace CalmScript
{
	/// <summary>
	/// Marks a field holding an input or output port of a script node.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ScriptPortAttribute : Attribute
	{
		public ScriptPortAttribute(string name, string description)
		{
			Name = name;
			Description = description;
		}

		public string Name { get; private set; }

		public string Description { get; private set; }
	}
}

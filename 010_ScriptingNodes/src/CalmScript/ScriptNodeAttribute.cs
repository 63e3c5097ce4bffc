using System;

namespace CalmScript
{
	/// <summary>
	/// Describes a script node class: its menu path (the last segment is the node title) and description.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class ScriptNodeAttribute : Attribute
	{
		public ScriptNodeAttribute(string path, string description)
		{
			Path = path;
			Description = description;
		}

		public string Path { get; private set; }

		public string Description { get; private set; }

		/// <summary>
		/// Unity scripting reference page of the member the node wraps.
		/// </summary>
		public string UnityDocsFunction { get; set; }

		/// <summary>
		/// Full class name the node had before it was renamed; scripts naming it still load.
		/// </summary>
		public string OldClassFullName { get; set; }

		public ScriptNode.NodeFlags Flags { get; set; }
	}
}

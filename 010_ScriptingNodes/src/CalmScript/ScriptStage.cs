using System.Collections.Generic;
using System.Linq;

namespace CalmScript
{
	/// <summary>
	/// A stage of a script: the nodes that are initialized, and whose events occur, while the stage is active.
	/// </summary>
	public sealed class ScriptStage
	{
		private readonly List<ScriptNode> nodes = new List<ScriptNode>();

		internal ScriptStage(string name)
		{
			Name = name;
		}

		internal string Name { get; private set; }

		internal List<ScriptNode> Nodes { get { return nodes; } }

		/// <summary>
		/// The first node of the type in this stage, or null.
		/// </summary>
		public T FindNodeOfType<T>() where T : ScriptNode
		{
			return nodes.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// All nodes of the type in this stage.
		/// </summary>
		public T[] FindNodesOfType<T>() where T : ScriptNode
		{
			return nodes.OfType<T>().ToArray();
		}
	}
}

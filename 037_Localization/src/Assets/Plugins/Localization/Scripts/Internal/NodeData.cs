namespace Localization.Internal
{
	/// <summary>
	/// A parsed piece of text (a tag, a line break, a run of text or a group of them) in the text transformer.
	/// </summary>
	internal abstract class NodeData
	{
		/// <summary>
		/// Gets or sets the hierarchy holding this node.
		/// </summary>
		/// <value>The parent hierarchy, or null at the top.</value>
		public NodeHierarchy Parent { get; set; }
	}
}

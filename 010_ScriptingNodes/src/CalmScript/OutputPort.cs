using System;

namespace CalmScript
{
	/// <summary>
	/// Output of a script node: the value the node wrote when it last ran, read by the input ports linked to it.
	/// </summary>
	public abstract class OutputPort
	{
		internal ScriptNode Node { get; private set; }

		internal string FieldName { get; private set; }

		internal string Name { get; private set; }

		internal abstract Type ValueType { get; }

		internal abstract object RawValue { get; }

		/// <summary>
		/// Attaches the port to its node: a port field by its field name, or a port the node made when it was configured
		/// by its id.
		/// </summary>
		internal void Attach(ScriptNode node, string id, ScriptPortAttribute attribute)
		{
			Node = node;
			FieldName = id;
			Name = attribute.Name;
		}
	}

	public class OutputPort<T> : OutputPort
	{
		public T Value { get; set; }

		internal override Type ValueType { get { return typeof(T); } }

		internal override object RawValue { get { return Value; } }

		/// <summary>
		/// Clears the value: the port holds its type's default.
		/// </summary>
		public void ResetValue()
		{
			Value = default(T);
		}
	}
}

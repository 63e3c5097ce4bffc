using System;
using System.Reflection;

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

		internal void Attach(ScriptNode node, FieldInfo field, ScriptPortAttribute attribute)
		{
			Node = node;
			FieldName = field.Name;
			Name = attribute.Name;
		}
	}

	public class OutputPort<T> : OutputPort
	{
		public T Value { get; set; }

		internal override Type ValueType { get { return typeof(T); } }

		internal override object RawValue { get { return Value; } }
	}
}

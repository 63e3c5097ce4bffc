using System;

namespace CalmScript
{
	/// <summary>
	/// Output whose value type the node chooses when it is configured (<see cref="ChangeType"/>).
	/// </summary>
	public class DynamicOutputPort : OutputPort
	{
		private Type type = typeof(object);

		public DynamicOutputPort()
		{
		}

		public object Value { get; set; }

		internal override Type ValueType { get { return type; } }

		internal override object RawValue { get { return Value; } }

		public void ChangeType(Type type)
		{
			this.type = type ?? typeof(object);
		}
	}
}

using System;

namespace CalmScript
{
	/// <summary>
	/// Input whose value type the node chooses when it is configured (<see cref="ChangeType"/>). A constant is kept as
	/// its text and read as the current type.
	/// </summary>
	public class DynamicInputPort : InputPort
	{
		private Type type = typeof(object);
		private string constantText;

		public DynamicInputPort()
		{
		}

		internal override Type ValueType { get { return type; } }

		internal override bool HasSceneReference { get { return constantText != null && typeof(UnityEngine.Object).IsAssignableFrom(type); } }

		internal override object ConstantValue { get { return Link != null || HasSceneReference || constantText == null ? null : ScriptLoader.ParseConstant(type, constantText, TypeFilter); } }

		public void ChangeType(Type type)
		{
			this.type = type ?? typeof(object);
		}

		/// <summary>
		/// The value of the linked output port or the constant, as the current type.
		/// </summary>
		public object GetValue()
		{
			if (Link != null)
			{
				return ConvertLinkedValue(Link.RawValue);
			}

			if (HasSceneReference)
			{
				object sceneObject = Node.OwnerScript.FindSceneObject(constantText, type);
				if (sceneObject == null)
				{
					Node.LogError(string.Format("Port {0}: no scene object {1} with a {2}.", Name, constantText, type.Name));
				}

				return sceneObject;
			}

			return ConstantValue;
		}

		public override bool IsSet()
		{
			return Link != null || constantText != null;
		}

		public override Type GetValueType()
		{
			if (Link != null)
			{
				return Link.ValueType;
			}

			return constantText != null ? type : null;
		}

		public override object GetRawValue()
		{
			return GetValue();
		}

		internal override void SetConstant(string text)
		{
			constantText = text;
		}

		internal override void ClearConstant()
		{
			constantText = null;
		}
	}
}

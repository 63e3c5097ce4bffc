using System;
using System.Globalization;

namespace CalmScript
{
	/// <summary>
	/// Input of a script node: a constant set in the script, or a data link to another node's output port.
	/// </summary>
	public abstract class InputPort
	{
		private string fieldName;
		private ScriptPortAttribute info;
		private bool allowNull;
		private bool allowOnlyPositive;
		private OutputPort link;
		private TypeFilterAttribute typeFilter;
		private bool allowBindings = true;

		internal ScriptNode Node { get; private set; }

		internal string FieldName { get { return fieldName; } }

		internal string Name { get { return info.Name; } }

		internal OutputPort Link { get { return link; } set { link = value; } }

		internal abstract Type ValueType { get; }

		/// <summary>
		/// False when the port takes only a constant and no data link.
		/// </summary>
		public bool AllowBindings
		{
			get { return allowBindings; }
			set { allowBindings = value; }
		}

		/// <summary>
		/// True when a constant is set or the port is linked.
		/// </summary>
		public abstract bool IsSet();

		/// <summary>
		/// The type of the value the port gets: of the linked output, or of the constant; null when nothing is set.
		/// </summary>
		public abstract Type GetValueType();

		/// <summary>
		/// The port's value, untyped.
		/// </summary>
		public abstract object GetRawValue();

		internal TypeFilterAttribute TypeFilter { get { return typeFilter; } }

		/// <summary>
		/// Sets the constant from its text in the script definition.
		/// </summary>
		internal abstract void SetConstant(string text);

		/// <summary>
		/// The constant or default value, or null when the port is linked or names a scene object.
		/// </summary>
		internal abstract object ConstantValue { get; }

		internal abstract bool HasSceneReference { get; }

		/// <summary>
		/// Returns a warning about the port's setting, or null.
		/// </summary>
		internal string Evaluate()
		{
			if (link != null || HasSceneReference)
			{
				return null;
			}

			object value = ConstantValue;
			if (value == null && !allowNull && !ValueType.IsValueType)
			{
				return "No value is set.";
			}

			if (allowOnlyPositive && ScriptLoader.IsNumeric(ValueType) && Convert.ToDouble(value, CultureInfo.InvariantCulture) < 0)
			{
				return "The value must not be negative.";
			}

			return null;
		}

		/// <summary>
		/// Converts the value of a linked output port to the type of this port.
		/// </summary>
		internal object ConvertLinkedValue(object value)
		{
			if (value == null || ValueType.IsInstanceOfType(value))
			{
				return value;
			}

			if (ValueType == typeof(string))
			{
				return value.ToString();
			}

			if (ScriptLoader.IsNumeric(ValueType) && value is IConvertible)
			{
				return Convert.ChangeType(value, ValueType, CultureInfo.InvariantCulture);
			}

			Node.LogError(string.Format("Port {0} can't take a value of type {1}.", Name, value.GetType()));
			return null;
		}

		/// <summary>
		/// Attaches the port to its node: a port field by its field name and attributes, or a port the node made when it
		/// was configured, its attributes given as the field's would be.
		/// </summary>
		internal void Attach(ScriptNode node, string name, ScriptPortAttribute attribute, Attribute[] attributes)
		{
			Node = node;
			fieldName = name;
			info = attribute;
			allowNull = Array.Exists(attributes, a => a is AllowNullAttribute);
			allowOnlyPositive = Array.Exists(attributes, a => a is AllowOnlyPositiveAttribute);
			typeFilter = (TypeFilterAttribute)Array.Find(attributes, a => a is TypeFilterAttribute);
		}

		/// <summary>
		/// The port's name as the script editor shows it.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return info.Name;
			}
		}

		/// <summary>
		/// True when the constant names an object of the scene outside the object hosting the script, so the script
		/// depends on the scene around it.
		/// </summary>
		public bool IsSceneRef
		{
			get
			{
				return HasSceneReference && !Node.OwnerScript.HoldsObject(GetRawValue());
			}
		}

		/// <summary>
		/// Drops the port's constant and data link: it gets its default value again.
		/// </summary>
		public void ResetToOriginal()
		{
			link = null;
			ClearConstant();
		}

		internal virtual void ClearConstant()
		{
		}
	}

	public class InputPort<T> : InputPort
	{
		private readonly T defaultValue;
		private T constant;
		private bool hasConstant;
		private string scenePath;

		public InputPort()
		{
		}

		public InputPort(T defaultValue)
		{
			this.defaultValue = defaultValue;
		}

		internal override Type ValueType { get { return typeof(T); } }

		internal override object ConstantValue { get { return Link != null || scenePath != null ? null : (object)(hasConstant ? constant : defaultValue); } }

		internal override bool HasSceneReference { get { return scenePath != null; } }

		/// <summary>
		/// The value of the linked output port, the constant, or the default value.
		/// </summary>
		public T GetValue()
		{
			if (Link != null)
			{
				object value = ConvertLinkedValue(Link.RawValue);
				return value == null ? default(T) : (T)value;
			}

			if (scenePath != null)
			{
				object sceneObject = typeof(T).IsArray ? FindSceneObjects() : Node.OwnerScript.FindSceneObject(scenePath, typeof(T));
				if (sceneObject == null)
				{
					Node.LogError(string.Format("Port {0}: no scene object {1} with a {2}.", Name, scenePath, typeof(T).Name));
					return default(T);
				}

				return (T)sceneObject;
			}

			return hasConstant ? constant : defaultValue;
		}

		internal override void SetConstant(string text)
		{
			if (typeof(UnityEngine.Object).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(ScriptActor) || typeof(UnityEngine.Object).IsAssignableFrom(typeof(T).GetElementType()))
			{
				scenePath = text;
				return;
			}

			constant = (T)ScriptLoader.ParseConstant(typeof(T), text, TypeFilter);
			hasConstant = true;
		}

		public override bool IsSet()
		{
			return Link != null || scenePath != null || hasConstant;
		}

		public override Type GetValueType()
		{
			if (Link != null)
			{
				return Link.ValueType;
			}

			if (scenePath != null)
			{
				object sceneObject = Node.OwnerScript.FindSceneObject(scenePath, typeof(T));
				return sceneObject != null ? sceneObject.GetType() : typeof(T);
			}

			return hasConstant && constant != null ? constant.GetType() : null;
		}

		public override object GetRawValue()
		{
			return GetValue();
		}

		public static implicit operator T(InputPort<T> port)
		{
			return port.GetValue();
		}

		public override string ToString()
		{
			return Convert.ToString(GetValue(), CultureInfo.InvariantCulture);
		}

		internal override void ClearConstant()
		{
			constant = default(T);
			hasConstant = false;
			scenePath = null;
		}

		/// <summary>
		/// An array of scene objects, from a JSON array of their paths; null if one of them is not found.
		/// </summary>
		private object FindSceneObjects()
		{
			Type elementType = typeof(T).GetElementType();
			string[] paths = System.Text.Json.JsonSerializer.Deserialize<string[]>(scenePath);
			Array array = Array.CreateInstance(elementType, paths.Length);
			for (int i = 0; i < paths.Length; i++)
			{
				object sceneObject = Node.OwnerScript.FindSceneObject(paths[i], elementType);
				if (sceneObject == null)
				{
					return null;
				}

				array.SetValue(sceneObject, i);
			}

			return array;
		}
	}
}

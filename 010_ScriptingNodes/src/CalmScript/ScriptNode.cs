using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace CalmScript
{
	/// <summary>
	/// Base of every script node. A node belongs to a stage of a script; its ports are the fields marked with
	/// <see cref="ScriptPortAttribute"/> and the public port fields, found when the script is loaded.
	/// </summary>
	public abstract class ScriptNode
	{
		/// <summary>
		/// How the editor and the core treat a node class; set through <see cref="ScriptNodeAttribute.Flags"/>.
		/// </summary>
		[Flags]
		public enum NodeFlags
		{
			InitialFlags = 0,
			HideMainInspector = 1,
			Runtime = 2,
			CanBeUsedAsFlow = 4,
			RequiredEvent = 8,
			DisallowUserCreation = 16,
			CreateOutputWhenLinked = 32
		}

		private const BindingFlags PortFieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private readonly List<InputPort> inputs = new List<InputPort>();
		private readonly List<OutputPort> outputs = new List<OutputPort>();

		internal Script OwnerScript { get; private set; }

		internal ScriptStage Stage { get; private set; }

		internal string Id { get; private set; }

		internal string Title
		{
			get
			{
				ScriptNodeAttribute info = GetType().GetCustomAttribute<ScriptNodeAttribute>();
				return info != null ? info.Path.Substring(info.Path.LastIndexOf('/') + 1) : GetType().Name;
			}
		}

		/// <summary>
		/// Script initialization method: called with false once the script is loaded, with true when the node's stage
		/// becomes active.
		/// </summary>
		protected virtual void OnInit(bool stage)
		{
		}

		/// <summary>
		/// Called when the script node should exit and clean up any custom data: with true when the node's stage is
		/// left, with false when the script is unloaded.
		/// </summary>
		protected virtual void OnDeinit(bool stage)
		{
		}

		/// <summary>
		/// Called when the node's port settings and links have changed, and once after the script is loaded.
		/// </summary>
		protected virtual void OnModified()
		{
		}

		/// <summary>
		/// Called every frame for events, and for actions while they are running.
		/// </summary>
		public virtual void Update(float dt)
		{
		}

		/// <summary>
		/// Checks the node's settings; returns true with the port name (or null) and the text of the first warning.
		/// </summary>
		protected virtual bool EvaluateWarnings(out string errorParam, out string errorText)
		{
			foreach (InputPort port in inputs)
			{
				string warning = port.Evaluate();
				if (warning != null)
				{
					errorParam = port.Name;
					errorText = warning;
					return true;
				}
			}

			errorParam = null;
			errorText = null;
			return false;
		}

		protected internal void LogError(string message)
		{
			Debug.LogError(Describe(message));
		}

		protected void LogWarning(string message)
		{
			Debug.LogWarning(Describe(message));
		}

		private string Describe(string message)
		{
			string script = OwnerScript != null ? OwnerScript.Name : "(no script)";
			return string.Format("CalmScript {0}, node {1} ({2}): {3}", script, Id, Title, message);
		}

		internal void Attach(Script script, ScriptStage stage, string id)
		{
			OwnerScript = script;
			Stage = stage;
			Id = id;

			for (Type type = GetType(); type != typeof(ScriptNode); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(PortFieldFlags))
				{
					ScriptPortAttribute info = PortInfo(field);
					if (info == null)
					{
						continue;
					}

					object port = field.GetValue(this);
					if (port is InputPort)
					{
						((InputPort)port).Attach(this, field.Name, info, Attribute.GetCustomAttributes(field, true));
						inputs.Add((InputPort)port);
					}
					else if (port is OutputPort)
					{
						((OutputPort)port).Attach(this, field.Name, info);
						outputs.Add((OutputPort)port);
					}
					else
					{
						throw new FormatException(string.Format("{0}: port field {1} holds no port.", GetType().FullName, field.Name));
					}
				}
			}
		}

		/// <summary>
		/// Finds an input port by its field name, or else by its port name.
		/// </summary>
		internal InputPort FindInput(string name)
		{
			return inputs.FirstOrDefault(p => p.FieldName == name) ?? inputs.FirstOrDefault(p => p.Name == name);
		}

		/// <summary>
		/// Finds an output port by its field name, or else by its port name.
		/// </summary>
		internal OutputPort FindOutput(string name)
		{
			return outputs.FirstOrDefault(p => p.FieldName == name) ?? outputs.FirstOrDefault(p => p.Name == name);
		}

		internal void Init(bool stage)
		{
			Guard(() => OnInit(stage));
		}

		internal void Deinit(bool stage)
		{
			Guard(() => OnDeinit(stage));
		}

		internal void Modified()
		{
			Guard(OnModified);
		}

		internal void Tick(float dt)
		{
			Guard(() => Update(dt));
		}

		internal void Validate()
		{
			string param;
			string text;
			if (EvaluateWarnings(out param, out text))
			{
				LogWarning(param != null ? param + ": " + text : text);
			}
		}

		/// <summary>
		/// Runs a node method; an exception is logged, as the engine does for components, and does not stop the script.
		/// </summary>
		internal static bool Guard(Action call)
		{
			try
			{
				call();
				return true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}

		/// <summary>
		/// The names of the node's trigger ports, its flow outputs besides its own.
		/// </summary>
		internal IEnumerable<string> TriggerNames
		{
			get
			{
				return outputs.OfType<TriggerPort>().Select(p => p.Name);
			}
		}

		/// <summary>
		/// An input port a node makes when it is configured (see <see cref="GatherExtraInputPorts"/>); the script
		/// definition names it by its field name.
		/// </summary>
		public sealed class ExtraInputPort
		{
			public readonly InputPort port;
			internal readonly ScriptPortAttribute info;
			internal readonly string fieldName;
			internal readonly Attribute[] attributes;

			public ExtraInputPort(InputPort port, string label, string doc, string fieldName)
				: this(port, label, doc, fieldName, null)
			{
			}

			public ExtraInputPort(InputPort port, string label, string doc, string fieldName, Attribute[] attributes)
			{
				this.port = port;
				info = new ScriptPortAttribute(label, doc);
				this.fieldName = fieldName;
				this.attributes = attributes ?? new Attribute[0];
			}
		}

		/// <summary>
		/// An output port a node makes when it is configured (see <see cref="GatherExtraOutputPorts"/>); the script
		/// definition names it by its id.
		/// </summary>
		public sealed class ExtraOutputPort
		{
			public readonly OutputPort port;
			internal readonly ScriptPortAttribute info;
			internal readonly string id;

			public ExtraOutputPort(OutputPort port, string name, string desc, string id)
			{
				this.port = port;
				info = new ScriptPortAttribute(name, desc);
				this.id = id;
			}
		}

		private ExtraInputPort[] extraInputs = new ExtraInputPort[0];
		private ExtraOutputPort[] extraOutputs = new ExtraOutputPort[0];

		/// <summary>
		/// Constants and data links the script definition gives to ports the node makes when it is configured, by
		/// port name; each is handed to its port when <see cref="ResetPorts"/> makes it.
		/// </summary>
		internal readonly Dictionary<string, string> PendingConstants = new Dictionary<string, string>();
		internal readonly Dictionary<string, OutputPort> PendingLinks = new Dictionary<string, OutputPort>();

		/// <summary>
		/// The input ports the node's current configuration needs besides its port fields; called by
		/// <see cref="ResetPorts"/>.
		/// </summary>
		protected virtual ExtraInputPort[] GatherExtraInputPorts()
		{
			return null;
		}

		/// <summary>
		/// The output ports the node's current configuration needs besides its port fields; called by
		/// <see cref="ResetPorts"/>.
		/// </summary>
		protected virtual ExtraOutputPort[] GatherExtraOutputPorts()
		{
			return null;
		}

		/// <summary>
		/// Drops the node's extra ports and gathers them anew for its current configuration; a new port takes the
		/// constant or data link the script definition gives it.
		/// </summary>
		protected void ResetPorts()
		{
			foreach (ExtraInputPort extra in extraInputs)
			{
				inputs.Remove(extra.port);
			}

			foreach (ExtraOutputPort extra in extraOutputs)
			{
				outputs.Remove(extra.port);
			}

			extraInputs = GatherExtraInputPorts() ?? new ExtraInputPort[0];
			extraOutputs = GatherExtraOutputPorts() ?? new ExtraOutputPort[0];

			foreach (ExtraOutputPort extra in extraOutputs)
			{
				extra.port.Attach(this, extra.id, extra.info);
				outputs.Add(extra.port);
			}

			foreach (ExtraInputPort extra in extraInputs)
			{
				extra.port.Attach(this, extra.fieldName, extra.info, extra.attributes);
				inputs.Add(extra.port);

				string text;
				if (PendingConstants.TryGetValue(extra.fieldName, out text) || PendingConstants.TryGetValue(extra.info.Name, out text))
				{
					extra.port.SetConstant(text);
				}

				OutputPort link;
				if (PendingLinks.TryGetValue(extra.fieldName, out link) || PendingLinks.TryGetValue(extra.info.Name, out link))
				{
					ScriptLoader.Connect(link, extra.port);
				}
			}
		}

		/// <summary>
		/// Finds an input port, a port field or an extra port, by its field name; null if there is none.
		/// </summary>
		protected InputPort FindInputPort(string fieldName)
		{
			return inputs.FirstOrDefault(p => p.FieldName == fieldName);
		}

		/// <summary>
		/// The colour of the node in the script editor.
		/// </summary>
		public virtual Color BackgroundColor
		{
			get
			{
				return Color.white;
			}
		}

		/// <summary>
		/// The script the node belongs to.
		/// </summary>
		protected Script LinkedScript
		{
			get
			{
				return OwnerScript;
			}
		}

		/// <summary>
		/// The port attribute of a port field; a public port field without one is a port named by its field name, and the
		/// backing field of a port auto-property one named by the property.
		/// </summary>
		private static ScriptPortAttribute PortInfo(FieldInfo field)
		{
			ScriptPortAttribute info = field.GetCustomAttribute<ScriptPortAttribute>();
			bool isPort = typeof(InputPort).IsAssignableFrom(field.FieldType) || typeof(OutputPort).IsAssignableFrom(field.FieldType);
			if (info == null && isPort && field.IsPublic)
			{
				info = new ScriptPortAttribute(field.Name, string.Empty);
			}
			else if (info == null && isPort && field.Name.EndsWith(">k__BackingField"))
			{
				// A generated node's port is a public auto-property, named by the property.
				info = new ScriptPortAttribute(field.Name.Substring(1, field.Name.IndexOf('>') - 1), string.Empty);
			}

			return info;
		}
	}
}

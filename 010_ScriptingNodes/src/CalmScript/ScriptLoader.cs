// A script definition is a JSON text:
// {
//   "stages": [ "Main" ],                       optional, default one stage "Main"; the first stage is the active one
//   "nodes": [                                  nodes by full class name (or a ScriptNode OldClassFullName)
//     { "id": "activated", "type": "Screens.ScriptingNodes.ScreenActivatedEvent" },
//     { "id": "show", "type": "Screens.ScriptingNodes.ActivateScreenParameterAction", "stage": "Main",
//       "ports": { "screenID": "screen_Home" } }
//   ],
//   "flow": [                                   from a node's flow output to an action
//     { "from": "activated", "output": "occurred", "to": "show" }
//   ],
//   "data": [                                   from a node's output port to a node's input port
//     { "from": "activated", "output": "screenIDPort", "to": "show", "input": "parameter" }
//   ]
// }
// Flow outputs: "occurred" of an event, "done" of an action (SetAsDone), "true" and "false" of a branch action
// (ExecuteOnTrue, ExecuteOnFalse); "output" may be left out where the node has only one.
// Ports are named by field name, or by their ScriptPort name; the ports a node makes when it is configured (its extra
// ports, such as the parameters of a view model's configuration methods) by the field name or label it gives them.
// A port constant is text: a string as it is; a number,
// bool or char in invariant form; an enum by member name(s); a struct or class as JSON of its public and
// [SerializeField] fields, as JsonUtility reads it (e.g. {"x":1,"y":2}); an array as a JSON array of its elements
// (for a port of any array, a System.Array, an array of its values: ["red","blue"] a string[], [1,2] an int[]);
// a System.Type by its full name; a scene object by its path, under the object hosting the script first, then in the
// scene (for a component port, the component on that object; for a ScriptActor port, the script's actor of that object);
// "path (Class)" names that object's component of the class, as the Inspector shows a reference to a component.
// A JSON value that is not a string is taken as its JSON text. A type with a registered ScriptSerializationCodec is
// read by that codec.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace CalmScript
{
	/// <summary>
	/// Builds scripts from their definitions.
	/// </summary>
	internal static class ScriptLoader
	{
		private static Dictionary<string, Type> nodeTypes = new Dictionary<string, Type>();
		private static bool initialized;

		public static Script Load(string definition, string name, Component host)
		{
			InitializeScripting();
			var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument document = JsonDocument.Parse(definition, options))
			{
				JsonElement root = document.RootElement;
				var script = new Script(name, host);
				JsonElement stageNames;
				if (root.TryGetProperty("stages", out stageNames))
				{
					script.Stages.AddRange(stageNames.EnumerateArray().Select(s => new ScriptStage(s.GetString())));
				}

				if (script.Stages.Count == 0)
				{
					script.Stages.Add(new ScriptStage("Main"));
				}

				var nodes = new Dictionary<string, ScriptNode>();
				foreach (JsonElement entry in Elements(root, "nodes"))
				{
					ScriptNode node = CreateNode(script, entry);
					if (nodes.ContainsKey(node.Id))
					{
						throw new FormatException("Two nodes with id " + node.Id + ".");
					}

					nodes.Add(node.Id, node);
				}

				foreach (JsonElement link in Elements(root, "flow"))
				{
					ScriptNode from = Find(nodes, Text(link, "from"));
					ScriptAction to = Find(nodes, Text(link, "to")) as ScriptAction;
					if (to == null)
					{
						throw new FormatException("Flow link to " + Text(link, "to") + ": only actions take flow.");
					}

					string[] outputs = FlowOutputs(from).Concat(from.TriggerNames).ToArray();
					string output = OptionalText(link, "output") ?? (outputs.Length == 1 ? outputs[0] : null);
					if (!outputs.Contains(output))
					{
						throw new FormatException(string.Format("Flow link from {0}: no flow output {1} (it has {2}).", from.Id, output, string.Join(", ", outputs)));
					}

					script.AddFlowLink(from, output, to);
				}

				var links = Elements(root, "data").ToList();
				var dataLinks = links.Select(l => new KeyValuePair<ScriptNode, ScriptNode>(Find(nodes, Text(l, "from")), Find(nodes, Text(l, "to")))).ToList();

				// A node is configured after the nodes it takes data from, with its data links made: the ports it makes
				// when configured can follow the ports and values of those nodes.
				foreach (ScriptNode node in InDataOrder(script.AllNodes, dataLinks))
				{
					foreach (JsonElement link in links.Where(l => Find(nodes, Text(l, "to")) == node))
					{
						AddDataLink(nodes, link);
					}

					node.Modified();
					node.Validate();
				}

				foreach (ScriptNode node in script.AllNodes)
				{
					string missing = node.PendingConstants.Keys.Concat(node.PendingLinks.Keys).FirstOrDefault(p => node.FindInput(p) == null);
					if (missing != null)
					{
						throw new FormatException(string.Format("Node {0}: no input port {1}.", node.Id, missing));
					}
				}

				return script;
			}
		}

		private static ScriptNode CreateNode(Script script, JsonElement entry)
		{
			string id = Text(entry, "id");
			string typeName = Text(entry, "type");
			Type type = FindNodeType(typeName);
			if (type == null)
			{
				throw new FormatException(string.Format("Node {0}: no node class {1}.", id, typeName));
			}

			string stageName = OptionalText(entry, "stage");
			ScriptStage stage = stageName == null ? script.Stages[0] : script.Stages.FirstOrDefault(s => s.Name == stageName);
			if (stage == null)
			{
				throw new FormatException(string.Format("Node {0}: no stage {1}.", id, stageName));
			}

			var node = (ScriptNode)Activator.CreateInstance(type, true);
			node.Attach(script, stage, id);
			stage.Nodes.Add(node);

			JsonElement ports;
			if (entry.TryGetProperty("ports", out ports))
			{
				foreach (JsonProperty port in ports.EnumerateObject())
				{
					InputPort input = node.FindInput(port.Name);
					if (port.Value.ValueKind == JsonValueKind.Null)
					{
						continue;
					}

					string text = port.Value.ValueKind == JsonValueKind.String ? port.Value.GetString() : port.Value.GetRawText();
					if (input == null)
					{
						// A port the node makes when it is configured takes it then.
						node.PendingConstants[port.Name] = text;
						continue;
					}

					try
					{
						input.SetConstant(text);
					}
					catch (Exception e)
					{
						throw new FormatException(string.Format("Node {0}, port {1}: can't read {2} as {3}: {4}", id, port.Name, text, input.ValueType, e.Message));
					}
				}
			}

			return node;
		}

		private static void AddDataLink(Dictionary<string, ScriptNode> nodes, JsonElement link)
		{
			ScriptNode from = Find(nodes, Text(link, "from"));
			ScriptNode to = Find(nodes, Text(link, "to"));
			OutputPort output = from.FindOutput(Text(link, "output"));
			if (output == null)
			{
				throw new FormatException(string.Format("Data link {0}.{1} -> {2}.{3}: no such port.", from.Id, Text(link, "output"), to.Id, Text(link, "input")));
			}

			InputPort input = to.FindInput(Text(link, "input"));
			if (input == null)
			{
				// A port the node makes when it is configured is linked then.
				to.PendingLinks[Text(link, "input")] = output;
				return;
			}

			Connect(output, input);
		}

		/// <summary>
		/// Links an input port to an output port.
		/// </summary>
		internal static void Connect(OutputPort output, InputPort input)
		{
			if (!CanLink(output.ValueType, input.ValueType))
			{
				throw new FormatException(string.Format("Data link {0}.{1} -> {2}.{3}: a {4} can't go to a {5}.", output.Node.Id, output.FieldName, input.Node.Id, input.FieldName, output.ValueType, input.ValueType));
			}

			if (!input.AllowBindings)
			{
				throw new FormatException(string.Format("Data link {0}.{1} -> {2}.{3}: the input takes only a constant.", output.Node.Id, output.FieldName, input.Node.Id, input.FieldName));
			}

			input.Link = output;
		}

		private static string[] FlowOutputs(ScriptNode node)
		{
			if (node is ScriptEvent)
			{
				return new[] { ScriptEvent.Output };
			}

			if (node is BranchScriptAction)
			{
				return new[] { BranchScriptAction.TrueOutput, BranchScriptAction.FalseOutput };
			}

			return node is ScriptAction ? new[] { ScriptAction.DoneOutput } : new string[0];
		}

		private static Type FindNodeType(string name)
		{
			Type type;
			if (!nodeTypes.TryGetValue(name, out type))
			{
				// Assemblies may have been loaded since the last look.
				nodeTypes = FindNodeTypes();
				nodeTypes.TryGetValue(name, out type);
			}

			return type;
		}

		private static Dictionary<string, Type> FindNodeTypes()
		{
			var types = new Dictionary<string, Type>();
			Type[] nodeClasses = ScriptingTypes().Where(t => typeof(ScriptNode).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
			foreach (Type type in nodeClasses)
			{
				types[type.FullName] = type;
			}

			foreach (Type type in nodeClasses)
			{
				ScriptNodeAttribute info = type.GetCustomAttribute<ScriptNodeAttribute>();
				if (info != null && info.OldClassFullName != null && !types.ContainsKey(info.OldClassFullName))
				{
					types.Add(info.OldClassFullName, type);
				}
			}

			return types;
		}

		/// <summary>
		/// The types of the loaded assemblies that can use scripting: the core's and those of the assemblies referencing it.
		/// </summary>
		private static IEnumerable<Type> ScriptingTypes()
		{
			Assembly core = typeof(ScriptNode).Assembly;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly != core && !assembly.GetReferencedAssemblies().Any(r => r.FullName == core.FullName))
				{
					continue;
				}

				Type[] all;
				try
				{
					all = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					all = e.Types.Where(t => t != null).ToArray();
				}

				foreach (Type type in all)
				{
					yield return type;
				}
			}
		}

		private static bool CanLink(Type from, Type to)
		{
			return to.IsAssignableFrom(from) || from.IsAssignableFrom(to) || to == typeof(string) || (IsNumeric(from) && IsNumeric(to));
		}

		internal static bool IsNumeric(Type type)
		{
			return (type.IsPrimitive && type != typeof(bool) && type != typeof(char)) || type == typeof(decimal);
		}

		/// <summary>
		/// Reads a port constant from its text.
		/// </summary>
		internal static object ParseConstant(Type type, string text, TypeFilterAttribute filter = null)
		{
			if (type == typeof(string) || type == typeof(object))
			{
				return text;
			}

			ScriptSerializationCodec codec = ScriptSerializationCodec.Find(type);
			if (codec != null)
			{
				return codec.Deserialize(type, text);
			}

			if (type == typeof(Type))
			{
				Type named = FindType(text);
				if (named == null)
				{
					throw new FormatException("No type " + text + ".");
				}

				if (filter != null && !filter.Accepts(named))
				{
					throw new FormatException(string.Format("{0} is not a {1}{2}.", named, filter.SubclassType, filter.AllowArrayTypes ? "" : " (no arrays)"));
				}

				return named;
			}

			if (type == typeof(Array))
			{
				type = ArrayOfValues(text);
			}

			if (type.IsArray)
			{
				Type elementType = type.GetElementType();
				using (JsonDocument document = JsonDocument.Parse(text))
				{
					JsonElement[] elements = document.RootElement.EnumerateArray().ToArray();
					Array array = Array.CreateInstance(elementType, elements.Length);
					for (int i = 0; i < elements.Length; i++)
					{
						JsonElement element = elements[i];
						string elementText = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
						array.SetValue(element.ValueKind == JsonValueKind.Null ? null : ParseConstant(elementType, elementText, filter), i);
					}

					return array;
				}
			}

			if (type.IsEnum)
			{
				return Enum.Parse(type, text, true);
			}

			if (type.IsPrimitive || type == typeof(decimal))
			{
				return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			}

			object value = Activator.CreateInstance(type, true);
			JsonUtility.FromJsonOverwrite(text, value);
			return value;
		}

		/// <summary>
		/// The array type of a JSON array's values, for a port of any array: text, whole numbers (int), other numbers
		/// (float), or true and false.
		/// </summary>
		private static Type ArrayOfValues(string text)
		{
			using (JsonDocument document = JsonDocument.Parse(text))
			{
				JsonElement[] elements = document.RootElement.EnumerateArray().ToArray();
				if (elements.All(e => e.ValueKind == JsonValueKind.String))
				{
					return typeof(string[]);
				}

				if (elements.All(e => e.ValueKind == JsonValueKind.Number))
				{
					return elements.All(e => e.TryGetInt32(out _)) ? typeof(int[]) : typeof(float[]);
				}

				if (elements.All(e => e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False))
				{
					return typeof(bool[]);
				}

				throw new FormatException("An array of values takes text, numbers, or true and false.");
			}
		}

		/// <summary>
		/// Finds a type by its full name (or assembly-qualified name) in the loaded assemblies.
		/// </summary>
		private static Type FindType(string name)
		{
			Type type = Type.GetType(name);
			if (type != null)
			{
				return type;
			}

			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(name);
				if (type != null)
				{
					return type;
				}
			}

			return null;
		}

		/// <summary>
		/// Runs the static constructors of the [InitializeWithScript] classes, once, before the first script loads.
		/// </summary>
		private static void InitializeScripting()
		{
			if (initialized)
			{
				return;
			}

			initialized = true;
			foreach (Type type in ScriptingTypes().Where(t => t.IsDefined(typeof(InitializeWithScriptAttribute), false)))
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			}
		}

		/// <summary>
		/// The nodes in an order where every node comes after the nodes its data links come from.
		/// </summary>
		private static List<ScriptNode> InDataOrder(IEnumerable<ScriptNode> nodes, List<KeyValuePair<ScriptNode, ScriptNode>> links)
		{
			var ordered = new List<ScriptNode>();
			var visited = new HashSet<ScriptNode>();
			Action<ScriptNode> visit = null;
			visit = node =>
			{
				if (visited.Add(node))
				{
					foreach (KeyValuePair<ScriptNode, ScriptNode> link in links.Where(l => l.Value == node))
					{
						visit(link.Key);
					}

					ordered.Add(node);
				}
			};

			foreach (ScriptNode node in nodes)
			{
				visit(node);
			}

			return ordered;
		}

		private static IEnumerable<JsonElement> Elements(JsonElement root, string name)
		{
			JsonElement array;
			return root.TryGetProperty(name, out array) ? array.EnumerateArray() : Enumerable.Empty<JsonElement>();
		}

		private static string Text(JsonElement entry, string name)
		{
			string text = OptionalText(entry, name);
			if (text == null)
			{
				throw new FormatException(string.Format("{0} has no \"{1}\".", entry.GetRawText(), name));
			}

			return text;
		}

		private static string OptionalText(JsonElement entry, string name)
		{
			JsonElement value;
			return entry.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
		}

		private static ScriptNode Find(Dictionary<string, ScriptNode> nodes, string id)
		{
			ScriptNode node;
			if (!nodes.TryGetValue(id, out node))
			{
				throw new FormatException("No node with id " + id + ".");
			}

			return node;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalmScript
{
	/// <summary>
	/// A loaded script: its stages with their nodes, the flow links between nodes, and the executor running its flows.
	/// </summary>
	public sealed class Script
	{
		private static readonly ScriptAction[] NoTargets = new ScriptAction[0];

		private readonly List<ScriptStage> stages = new List<ScriptStage>();
		private readonly Dictionary<KeyValuePair<ScriptNode, string>, List<ScriptAction>> flowLinks = new Dictionary<KeyValuePair<ScriptNode, string>, List<ScriptAction>>();
		private readonly Component host;

		internal Script(string name, Component host)
		{
			Name = name;
			this.host = host;
			Executor = new ScriptExecutor(this);
		}

		internal string Name { get; private set; }

		/// <summary>
		/// True once the object hosting the script has been destroyed.
		/// </summary>
		internal bool IsHostDestroyed { get { return host == null; } }

		internal ScriptExecutor Executor { get; private set; }

		internal List<ScriptStage> Stages { get { return stages; } }

		/// <summary>
		/// The active stage, or null while the script is not running.
		/// </summary>
		public ScriptStage CurrentStage { get; private set; }

		/// <summary>
		/// Runs the flows of the events fired since the last tick now.
		/// </summary>
		public void ExecuteTriggers()
		{
			Executor.ExecuteTriggers();
		}

		internal IEnumerable<ScriptNode> AllNodes
		{
			get
			{
				return stages.SelectMany(s => s.Nodes);
			}
		}

		internal void AddFlowLink(ScriptNode from, string output, ScriptAction to)
		{
			var key = new KeyValuePair<ScriptNode, string>(from, output);
			List<ScriptAction> targets;
			if (!flowLinks.TryGetValue(key, out targets))
			{
				targets = new List<ScriptAction>();
				flowLinks.Add(key, targets);
			}

			targets.Add(to);
		}

		internal IEnumerable<ScriptAction> GetFlowTargets(ScriptNode from, string output)
		{
			List<ScriptAction> targets;
			return output != null && flowLinks.TryGetValue(new KeyValuePair<ScriptNode, string>(from, output), out targets) ? targets : (IEnumerable<ScriptAction>)NoTargets;
		}

		/// <summary>
		/// Initializes the nodes and activates the first stage.
		/// </summary>
		internal void Start()
		{
			ScriptManager.Add(this);
			foreach (ScriptNode node in AllNodes)
			{
				node.Init(false);
			}

			CurrentStage = stages[0];
			foreach (ScriptNode node in CurrentStage.Nodes)
			{
				node.Init(true);
			}
		}

		/// <summary>
		/// One frame: runs the flows fired since the last one, updates the running actions, then the stage's events.
		/// </summary>
		internal void Update(float dt)
		{
			if (CurrentStage == null)
			{
				return;
			}

			Executor.ExecuteTriggers();
			Executor.UpdateRunning(dt);
			foreach (ScriptNode node in CurrentStage.Nodes)
			{
				if (node is ScriptEvent)
				{
					node.Tick(dt);
				}
			}
		}

		/// <summary>
		/// Leaves the active stage and deinitializes the nodes.
		/// </summary>
		internal void Stop()
		{
			ScriptManager.Remove(this);
			if (CurrentStage == null)
			{
				return;
			}

			Executor.Clear();
			foreach (ScriptNode node in CurrentStage.Nodes)
			{
				node.Deinit(true);
			}

			CurrentStage = null;
			foreach (ScriptNode node in AllNodes)
			{
				node.Deinit(false);
			}
		}

		/// <summary>
		/// Finds the scene object a port constant names by its path: under the object hosting the script first, then
		/// in the scene. For a component type, the component of that type on the object. "path (Type)" names the
		/// object's component of that class, as the Inspector shows a reference to a component.
		/// </summary>
		internal object FindSceneObject(string path, Type type)
		{
			GameObject gameObject = FindGameObject(path);
			int open = path.LastIndexOf(" (", StringComparison.Ordinal);
			if (gameObject == null && open > 0 && path.EndsWith(")", StringComparison.Ordinal))
			{
				string className = path.Substring(open + 2, path.Length - open - 3);
				GameObject owner = FindGameObject(path.Substring(0, open));
				Component component = owner != null ? owner.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == className || c.GetType().FullName == className) : null;
				return type.IsInstanceOfType(component) ? component : null;
			}

			if (gameObject == null)
			{
				return null;
			}

			if (type == typeof(ScriptActor))
			{
				return ScriptActorLink.GetActor(gameObject, this);
			}

			if (typeof(Component).IsAssignableFrom(type))
			{
				Component component = gameObject.GetComponent(type);
				return component != null ? component : null;
			}

			return type.IsInstanceOfType(gameObject) ? gameObject : null;
		}

		private GameObject FindGameObject(string path)
		{
			Transform found = host != null ? host.transform.Find(path) : null;
			return found != null ? found.gameObject : GameObject.Find(path);
		}

		/// <summary>
		/// True when the object is the object hosting the script, or one of its children or their components.
		/// </summary>
		internal bool HoldsObject(object value)
		{
			GameObject gameObject = value as GameObject;
			Component component = value as Component;
			Transform transform = gameObject != null ? gameObject.transform : component != null ? component.transform : null;
			return host != null && transform != null && transform.IsChildOf(host.transform);
		}
	}
}

using System;
using UnityEngine;

namespace CalmScript
{
	/// <summary>
	/// Scene component that hosts a script: loads it from its definition asset when it awakes, runs it every frame
	/// and unloads it when destroyed.
	/// </summary>
	[AddComponentMenu("CalmScript/Script Component")]
	public class ScriptComponent : MonoBehaviour
	{
		[SerializeField]
		private TextAsset scriptAsset = null;

		private Script script;

		/// <summary>
		/// The running script, or null when there is none or it failed to load.
		/// </summary>
		public Script Script
		{
			get
			{
				return script;
			}
		}

		private void Awake()
		{
			if (scriptAsset == null)
			{
				Debug.LogWarningFormat("CalmScript: {0} has no script asset.", name);
				return;
			}

			try
			{
				script = ScriptLoader.Load(scriptAsset.text, string.IsNullOrEmpty(scriptAsset.name) ? name : scriptAsset.name, this);
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("CalmScript: can't load the script of {0}: {1}", name, e.Message);
				return;
			}

			script.Start();
		}

		private void Update()
		{
			if (script != null)
			{
				script.Update(Time.deltaTime);
			}
		}

		private void OnDestroy()
		{
			if (script != null)
			{
				script.Stop();
			}
		}
	}
}

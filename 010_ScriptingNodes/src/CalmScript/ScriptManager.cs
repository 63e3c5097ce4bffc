using System.Collections.Generic;

namespace CalmScript
{
	/// <summary>
	/// Keeps the running scripts, so that those whose host was destroyed without stopping them can be unloaded.
	/// </summary>
	public static class ScriptManager
	{
		private static readonly List<Script> runningScripts = new List<Script>();

		internal static void Add(Script script)
		{
			runningScripts.Add(script);
		}

		internal static void Remove(Script script)
		{
			runningScripts.Remove(script);
		}

		/// <summary>
		/// Stops the running scripts whose host object has been destroyed, deinitializing their nodes.
		/// </summary>
		public static void UnloadDestroyed()
		{
			for (int i = runningScripts.Count - 1; i >= 0; i--)
			{
				if (runningScripts[i].IsHostDestroyed)
				{
					runningScripts[i].Stop();
				}
			}
		}
	}
}

using System.Collections.Generic;

namespace CalmScript
{
	/// <summary>
	/// The events actors are sent by id: the extra events that node libraries add when scripting starts.
	/// </summary>
	public static class ScriptActorEvents
	{
		private static readonly List<string> names = new List<string>();

		/// <summary>
		/// Adds an actor event by its name and returns its id; a name added before keeps its id.
		/// </summary>
		public static int AddExtraEvent(string name)
		{
			lock (names)
			{
				int id = names.IndexOf(name);
				if (id == -1)
				{
					names.Add(name);
					id = names.Count - 1;
				}

				return id;
			}
		}

		internal static string GetName(int id)
		{
			lock (names)
			{
				return id >= 0 && id < names.Count ? names[id] : null;
			}
		}
	}
}

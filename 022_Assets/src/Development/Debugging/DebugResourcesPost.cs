using BackendAPI;
using UnityEngine;

namespace LearningLibrary
{
	/// <summary>
	/// Posts a failed content or resource download to the backend's logs, for looking into later.
	/// </summary>
	public static class DebugResourcesPost
	{
		public static void PostResourceDebugMessage(string name, object id, string errorID)
		{
			PostResourceDebugMessage(name, id, null, errorID);
		}

		public static void PostResourceDebugMessage(string name, object id, object fileID, string errorID)
		{
			string message = string.Format("Resource download failed: {0} (id: {1}, file: {2}, error: {3})", name, id, fileID, errorID);

			Session session = Session.DefaultSession;
			if (session == null || session.IsAccountSession == false)
			{
				Debug.LogWarningFormat("Not posting without an account session: {0}", message);
				return;
			}

			Logs.WriteLog(session, message);
		}
	}
}

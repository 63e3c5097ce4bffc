using Localization;


using Screens;

using AppSystem;

using UnityEngine;
using UnityEngine.UI;


namespace LearningLibrary
{
	/// <summary>
	/// The LL custom debug console.
	/// </summary>
	public class DebugConsole : MonoBehaviour
	{
		// A class to store log or exception messages for later displaying and scrolling.
		private class DebugMessage
		{
			public string condition = string.Empty;
			public string stackTrace = string.Empty;
			public LogType type = LogType.Log;

			public override string ToString()
			{
				return this.condition;
			}
		}
	}
}

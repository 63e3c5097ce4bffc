using System;

namespace CalmScript
{
	/// <summary>
	/// The class's static constructor runs when scripting starts, before the first script loads.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class InitializeWithScriptAttribute : Attribute
	{
	}
}

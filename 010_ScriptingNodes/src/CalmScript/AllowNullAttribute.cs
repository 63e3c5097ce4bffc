using System;

namespace CalmScript
{
	/// <summary>
	/// The input port may be left without a value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class AllowNullAttribute : Attribute
	{
	}
}

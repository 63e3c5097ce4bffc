using System;

namespace CalmScript
{
	/// <summary>
	/// The numeric input port must not hold a negative value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class AllowOnlyPositiveAttribute : Attribute
	{
	}
}

using System;

namespace CalmScript
{
	/// <summary>
	/// Limits the types a type port may be set to: subclasses of <see cref="SubclassType"/>, the type itself unless
	/// <see cref="IncludeSubclassType"/> is false, and array types only when <see cref="AllowArrayTypes"/> is set.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TypeFilterAttribute : Attribute
	{
		public TypeFilterAttribute()
		{
			SubclassType = typeof(object);
			IncludeSubclassType = true;
			AllowArrayTypes = true;
		}

		public Type SubclassType { get; set; }

		public bool IncludeSubclassType { get; set; }

		public bool AllowArrayTypes { get; set; }

		internal bool Accepts(Type type)
		{
			if (type.IsArray && !AllowArrayTypes)
			{
				return false;
			}

			return type == SubclassType ? IncludeSubclassType : SubclassType.IsAssignableFrom(type);
		}
	}
}

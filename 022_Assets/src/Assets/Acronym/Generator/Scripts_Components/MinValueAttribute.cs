using System;
using UnityEngine;

namespace Acronym
{
	/// <summary>
	/// The least value the inspector lets a number field take.
	/// </summary>
	[AttributeUsage( AttributeTargets.Field )]
	public class MinValueAttribute : PropertyAttribute
	{
		public readonly int min;

		public MinValueAttribute( int min )
		{
			this.min = min;
		}
	}
}

/*
 * Marker attribute with no data. The communication attributes derive from it, and their properties
 * carry it.
 */
using System;

namespace GaldeVio
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property, Inherited = false)]
	public class PreserveAttribute : Attribute
	{
		public PreserveAttribute()
		{}
	}
}

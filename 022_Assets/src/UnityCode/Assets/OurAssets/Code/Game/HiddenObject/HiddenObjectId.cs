/*
 * Serializable wrapper around a string identifier, which by default is a new GUID string.
 * Equality, hashing and ToString all go through Id, and Equals also matches a plain string equal
 * to Id.
 */
using System;
using UnityEngine;

namespace Acronym.HiddenObjectGame
{
	/// <summary>
	/// Hidden Object Group Identifier
	/// </summary>
	[Serializable]
	public class HiddenObjectId
	{
		[SerializeField]
		public string Id;

		public HiddenObjectId(string id)
		{
			Id = id;
		}

		public HiddenObjectId()
			: this(Guid.NewGuid())
		{
		}

		public HiddenObjectId(Guid guid)
			: this(guid.ToString())
		{
		}

		/// <summary>
		/// Replaces Id with a fresh GUID string, so this object no longer equals copies holding the
		/// old value.
		/// </summary>
		public void New()
		{
			Id = Guid.NewGuid().ToString();
		}

		public override bool Equals(object obj)
		{
			// Null is tested with ReferenceEquals here because the == operator reads Id from both
			// operands.
			var otherAsHiddenObjectId = obj as HiddenObjectId;
			if (!object.ReferenceEquals(otherAsHiddenObjectId, null))
				return this == otherAsHiddenObjectId;

			var otherAsString = obj as string;
			if (!object.ReferenceEquals(otherAsString, null))
				return Id == otherAsString;

			return false;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override string ToString()
		{
			return Id;
		}

		/// <summary>
		/// Lets a Guid be passed where an id is expected; the id is the Guid's default string form.
		/// </summary>
		public static implicit operator HiddenObjectId(Guid guid)
		{
			return new HiddenObjectId(guid);
		}

		public static bool operator ==(HiddenObjectId ho1, HiddenObjectId ho2)
		{
			return ho1.Id == ho2.Id;
		}

		public static bool operator !=(HiddenObjectId ho1, HiddenObjectId ho2)
		{
			return ho1.Id != ho2.Id;
		}
	}
}

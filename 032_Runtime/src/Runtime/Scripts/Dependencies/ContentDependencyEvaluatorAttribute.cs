/*
 * Tags a class with an optional media type and sub type. Both are nullable, so the Has properties
 * tell an unset value apart from the enum or int default. A class may carry the attribute more
 * than once.
 */
using System;
using LibraryContent.Database;
using UnityEngine.Scripting;

namespace LibraryContent.Dependencies
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class ContentDependencyEvaluatorAttribute : PreserveAttribute
	{
		private MediaType? mediaType;
		private int? mediaSubType;

		public bool HasMediaType
		{
			get { return mediaType.HasValue; }
		}

		public bool HasMediaSubType
		{
			get { return mediaSubType.HasValue; }
		}

		public MediaType MediaType
		{
			get { return mediaType.GetValueOrDefault(); }
			set { mediaType = value; }
		}

		public int MediaSubType
		{
			get { return mediaSubType.GetValueOrDefault(); }
			set { mediaSubType = value; }
		}

		public ActivityMediaSubType ActivityMediaSubType
		{
			get { return (ActivityMediaSubType)mediaSubType.GetValueOrDefault(); }
			// Setting this also fixes the media type to Activity.
			set
			{
				mediaType = MediaType.Activity;
				mediaSubType = (int)value;
			}
		}
	}
}

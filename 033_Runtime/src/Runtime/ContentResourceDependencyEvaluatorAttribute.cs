namespace LibraryContent.ResourceExtension
{
	using System;
	using Database;
	using UnityEngine.Scripting;

	/// <summary>Attribute class used to automatically register an "<see cref="IContentResourceDependencyEvaluator">IContentResourceDependencyEvaluator</see>" class during runtime setup.<br/>
	/// By providing extra registration arguments the evaluator can be registered for a media type or specific media sub type as well.<br/>
	/// <b>Note:</b> The type associated with this attribute should have a constructor without arguments in order to be constructed.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class ContentResourceDependencyEvaluatorAttribute : PreserveAttribute
	{
		private MediaType? mediaType;
		private int? mediaSubType;

		/// <summary>Gets if the media type has been specified?</summary>
		public bool HasMediaType
		{
			get { return mediaType != null; }
		}

		/// <summary>Gets if the media sub type has been specified?</summary>
		public bool HasMediaSubType
		{
			get { return mediaSubType != null; }
		}

		/// <summary>The media type to associate the evaluator to.</summary>
		public MediaType MediaType
		{
			get { return mediaType.GetValueOrDefault(); }
			set { mediaType = value; }
		}

		/// <summary>The media sub type to associate the evaluator to.</summary>
		public int MediaSubType
		{
			get { return mediaSubType.GetValueOrDefault(); }
			set { mediaSubType = value; }
		}

		/// <summary>The <see cref="ActivityMediaSubType">ActivityMediaSubType</see> value.</summary>
		public ActivityMediaSubType ActivityMediaSubType
		{
			get { return (ActivityMediaSubType) mediaSubType.GetValueOrDefault(); }
			set
			{
				mediaType = MediaType.Activity;
				mediaSubType = (int) value;
			}
		}
	}
}

using LibraryContent.Database;
using UnityEngine;

namespace LibraryContent
{
	/// <summary>
	/// A progression key that identifies content by course and index in course.
	/// </summary>
	[System.Serializable]
	public class ProgressionKey : System.IEquatable<ProgressionKey>
	{
		#region Private Members

		[SerializeField]
		[Tooltip("Course identifier.")]
		private string courseID;

		[SerializeField]
		[Tooltip("Content index in course.")]
		private int contentIndex;
		
		[SerializeField]
		[Tooltip("Content identifier.")]
		private string contentID;

		#endregion // Private Members

		#region Properties

		public string CourseID
		{
			get { return courseID; }
			set { courseID = value; }
		}

		public int ContentIndex
		{
			get { return contentIndex; }
			set { contentIndex = value; }
		}

		public string ContentID
		{
			get { return contentID; }
			set { contentID = value; }
		}

		#endregion // Properties

		#region Methods

		public bool Equals(ProgressionKey other)
		{
			if (string.IsNullOrEmpty(other.courseID) && string.IsNullOrEmpty(courseID)) {
				// assume that if there is no courseID, the ContentIndex should be ignored as well
				return string.Equals (other.contentID, contentID);
			}

			// Compare CourseID, ContentIndex and ContentID to know if equal or not
			return string.Equals(other.courseID, courseID) && string.Equals(other.contentID, contentID) && other.contentIndex == contentIndex;
		}

		public override bool Equals (object obj)
		{
			if (obj is ProgressionKey) {
				return Equals (obj as ProgressionKey); // use type-safe checked cast
			} else {
				return obj == (object)this;
			}
		}

		public override int GetHashCode ()
		{
			unchecked // Overflow is fine, just wrap
			{
				if (string.IsNullOrEmpty(courseID))
				{
					// Without a courseID only the contentID takes part in equality
					return contentID != null ? contentID.GetHashCode() : 0;
				}

				int hash = (int) 139;
				// Suitable nullity checks etc, of course :)
				hash = hash * 383 + (courseID != null ? courseID.GetHashCode() : 0);
				hash = hash * 383 + contentIndex.GetHashCode ();
				hash = hash * 383 + (contentID != null ? contentID.GetHashCode() : 0);
				return hash;
			}
		}

		#endregion // Methods
	}
}

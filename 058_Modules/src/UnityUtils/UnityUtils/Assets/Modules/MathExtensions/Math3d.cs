using UnityEngine;

namespace Utils.Unity.MathExtensions
{
	/// <summary>
	/// <para>Geometry helpers for points, lines and line segments in 3D space.</para>
	/// </summary>
	public static class Math3d
	{
		/// <summary>
		/// <para>Returns the point on the line segment from linePoint1 to linePoint2 that is closest to point.
		/// Points beyond either end are projected onto that end.</para>
		/// </summary>
		public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
		{
			Vector3 segment = linePoint2 - linePoint1;
			float lengthSquared = segment.sqrMagnitude;
			if (lengthSquared <= 0f)
				return linePoint1;

			float t = Vector3.Dot(point - linePoint1, segment) / lengthSquared;
			return linePoint1 + segment * Mathf.Clamp01(t);
		}
	}
}

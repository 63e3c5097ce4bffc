/*
 * Keeps the shared state of Catmull-Rom splines, which is control points, one time value per point
 * and cached segment lengths. The curve math, the time-aware Set and array repair are left to
 * subclasses. Point edits build a new array and hand it to Set(points), so whatever times that
 * overload assigns replace the old ones, and AddPoint and InsertPoint call RepairSpline first.
 * CalculateDistance fills lengths and totalDistance, which SetupTimesByDistance then reads to
 * respace the times. Drawing and closest-point search scale their sample counts by the number of
 * control points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Movement.Splines
{
	[Serializable]
	public abstract class CatmullRomBase : SplineBase
	{
		public override int PointCount => controlPoints.Length;

		public override IEnumerable<Vector3> Points => controlPoints;

		[SerializeField]
		protected Vector3[] controlPoints = null;

		/// <summary>
		/// Holds the spline parameter at each control point. The times rise from the first point to
		/// the last, as the segment search expects.
		/// </summary>
		[SerializeField]
		protected float[] times = null;

		/// <summary>
		/// Holds the arc length of each segment, written by CalculateDistance.
		/// </summary>
		[SerializeField]
		protected float[] lengths = null;

		/// <summary>
		/// Reset is virtual, so it is the most-derived override that runs here. A CameraCatmullRom
		/// therefore starts with its four default points and rotations.
		/// </summary>
		public CatmullRomBase() => Reset();

		public CatmullRomBase(Vector3[] points) => Set(points);

		public CatmullRomBase(Transform[] transformPoints, bool local) => Set(transformPoints, local);

		/// <summary>
		/// Returns 0 for an out-of-range index instead of throwing, as GetPoint returns the zero
		/// vector.
		/// </summary>
		public float GetTime(int index)
		{
			if (index >= 0 && index < times.Length)
			{
				return times[index];
			}
			else
			{
				return default;
			}
		}

		public override Vector3 GetPoint(int index)
		{
			if (index >= 0 && index < controlPoints.Length)
			{
				return controlPoints[index];
			}
			else
			{
				return default;
			}
		}

		public virtual void Set(Transform[] transformPoints, bool local)
		{
			if (transformPoints == null) { throw new ArgumentNullException("transformPoints", "The control points cannot be null."); }
			if (transformPoints.Length < 4) { throw new ArgumentException("The control points must be at least 4.", "transformPoints"); }

			var points = new Vector3[transformPoints.Length];
			for (int i = 0; i < transformPoints.Length; i++)
			{
				points[i] = local ? transformPoints[i].localPosition : transformPoints[i].position;
			}

			Set(points);
		}

		public abstract void Set(Vector3[] points);
		
		public abstract void Set(Vector3[] points, float[] times);
		
		public override void SetPoint(int index, Vector3 point)
		{
			if (index >= 0 && index < controlPoints.Length)
			{
				controlPoints[index] = point;
			}
		}

		public void SetTime(int index, float time)
		{
			if (index >= 0 && index < times.Length)
			{
				times[index] = time;
			}
		}

		public virtual void AddPoint(Vector3 point)
		{
			RepairSpline();

			var p = new List<Vector3>(controlPoints);
			p.Add(point);

			var newPoints = p.ToArray();

			Set(newPoints);
		}

		/// <summary>
		/// Index 0 or below inserts at the front, and an index at or past the end appends.
		/// </summary>
		public virtual void InsertPoint(int index, Vector3 point)
		{
			if (index < controlPoints.Length)
			{
				RepairSpline();

				var p = new List<Vector3>(controlPoints);
				if (index <= 0)
				{
					p.Insert(0, point);
				}
				else
				{
					p.Insert(index, point);
				}

				var newPoints = p.ToArray();

				Set(newPoints);
			}
			else
			{
				AddPoint(point);
			}
		}

		public virtual void RemovePoint(int index)
		{
			if (index >= 0 && index < controlPoints.Length)
			{
				var p = new List<Vector3>(controlPoints);

				p.RemoveAt(index);

				var newPoints = p.ToArray();

				Set(newPoints);
			}
		}
		
		protected abstract void RepairSpline();
		
		/// <summary>
		/// Each length entry is the full arc length of segment i, from u = 0 to 1, and their sum
		/// becomes totalDistance.
		/// </summary>
		public override void CalculateDistance(int samples)
		{
			float td = 0;

			for (int i = 0; i < lengths.Length; i++)
			{
				lengths[i] = SegmentArcLength(i, 0, 1);
				td += lengths[i];
			}

			totalDistance = td;
		}

		protected abstract float ArcLength(float t1, float t2);

		protected abstract float SegmentArcLength(int index, float u1, float u2);

		public override float DistanceBetweenTimes(float t1, float t2)
		{
			return ArcLength(t1, t2);
		}
		
		public override void DrawGizmos(Transform transform = null, float controlPointScale = 1f, int steps = 100)
		{
			if (controlPoints.Length < 4 || times.Length < 4)
			{
				return;
			}

			var scale = controlPointScale * GizmoSphereSize;
			// The step count is per control point, so 6 points at 100 steps draw 600 samples in
			// the base.
			var st = controlPoints.Length * steps;
			base.DrawGizmos(transform, controlPointScale, st);

			if (scale > 0)
			{
				if (transform != null)
				{
					for (int i = 0; i < controlPoints.Length; i++)
					{
						var pt = transform.TransformPoint(controlPoints[i]);
						Gizmos.DrawSphere(pt, scale);
					}
				}
				else
				{
					for (int i = 0; i < controlPoints.Length; i++)
					{
						Gizmos.DrawSphere(controlPoints[i], scale);
					}
				}
			}
		}

		public override void DrawGizmosWithIcons(string iconName, int selectedIndex = -1, string selectedIconName = null, Transform transform = null, int steps = 100)
		{
			if (controlPoints.Length < 4 || times.Length < 4)
			{
				return;
			}

			// The selected index gets selectedIconName and every other point gets iconName.
			var st = controlPoints.Length * steps;
			base.DrawGizmosWithIcons(iconName, selectedIndex, selectedIconName, transform, st);

			if (transform != null)
			{
				for (int i = 0; i < controlPoints.Length; i++)
				{
					var pt = transform.TransformPoint(controlPoints[i]);
					Gizmos.DrawIcon(pt, selectedIndex == i ? selectedIconName : iconName, false);
				}
			}
			else
			{
				for (int i = 0; i < controlPoints.Length; i++)
				{
					Gizmos.DrawIcon(controlPoints[i], selectedIndex == i ? selectedIconName : iconName, false);
				}
			}
		}
		
		public override float GetClosestT(Vector3 point, int samples)
		{
			// The sample count is scaled by point count here too, so samples means per control
			// point.
			int st = controlPoints.Length * samples;

			return base.GetClosestT(point, st);
		}

		/// <summary>
		/// Returns the start index of the segment containing t, 0 before the first time, and the
		/// last point index at or after the last time. With times 0, 0.333, 0.667, 1, t = 0.5 gives
		/// 1.
		/// </summary>
		public int GetIndexFromTime(float t)
		{
			//outside?
			if (t <= times[0]) return 0;
			if (t >= times[controlPoints.Length - 1]) return controlPoints.Length - 1;

			//find the data segment
			int seg = 0;
			for (; seg < controlPoints.Length - 1; seg++)
			{
				if (t <= times[seg + 1])
				{
					break;
				}
			}

			return seg;
		}

		/// <summary>
		/// Pins the ends to 0 and 1 and spaces the interior times evenly, so 4 points give 0,
		/// 0.333, 0.667, 1.
		/// </summary>
		public void SetupTimesByNormalize()
		{
			RepairSpline();
			times[0] = 0f;
			times[times.Length - 1] = 1f;

			for (int i = 1; i < times.Length - 1; i++)
			{
				times[i] = (float)i / (times.Length - 1);
			}
		}

		/// <summary>
		/// Interior times are running sums of length entries divided by totalDistance, with the
		/// ends pinned to 0 and 1. This needs lengths and totalDistance from an earlier
		/// CalculateDistance call.
		/// </summary>
		public void SetupTimesByDistance()
		{
			RepairSpline();

			times[0] = 0f;
			times[times.Length - 1] = 1f;

			float dis = 0;

			for (int i = 1; i < times.Length - 1; i++)
			{
				var normdist = lengths[i] / totalDistance;
				dis += normdist;
				times[i] = dis;
			}
		}
	}
}

/*
 * Extends an open Catmull-Rom spline with one rotation per control point, so a path carries
 * orientation as well as position. Every Set overload ends in Set(points, rotations, times), which
 * passes points and times to the base and keeps the rotations array beside them. Overloads given
 * no rotations fill in identity, and overloads given no times space the times evenly. Point edits
 * rebuild both arrays together after RepairSpline pads or trims the rotations to the point count.
 * EvaluateRotation runs the position curves over points pushed out along each rotation's forward
 * and up axes, then turns the result into a look rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Movement.Splines
{
	[Serializable]
	public class CameraCatmullRom : OpenCatmullRom
	{
		public override IEnumerable<Quaternion> Rotations => rotations;

		public override bool IncludesRotations => true;

		/// <summary>
		/// Parallel to controlPoints: rotations[i] belongs to controlPoints[i], and the edit
		/// methods keep the two arrays the same length.
		/// </summary>
		[SerializeField]
		protected Quaternion[] rotations = null;
		
		public CameraCatmullRom() { }

		public CameraCatmullRom(Vector3[] points, Quaternion[] rotations)
		{
			Set(points, rotations);
		}

		public CameraCatmullRom(Transform[] transformPoints, bool local)
			: base(transformPoints, local) { }

		/// <summary>
		/// Four points in the YZ plane, all facing +Z, give a fresh spline that meets the
		/// four-point minimum.
		/// </summary>
		public override void Reset()
		{
			var initialPoints = new Vector3[]
			{
				new Vector3(0, 0, 0),
				new Vector3(0, 1, 1),
				new Vector3(0, 1.5f, 2),
				new Vector3(0, 0, 3),
			};
			var initialRotations = new Quaternion[]
			{
				Quaternion.LookRotation(Vector3.forward),
				Quaternion.LookRotation(Vector3.forward),
				Quaternion.LookRotation(Vector3.forward),
				Quaternion.LookRotation(Vector3.forward),
			};

			Set(initialPoints, initialRotations);
			CalculateDistance();
		}
		
		/// <summary>
		/// An out-of-range index returns identity instead of throwing.
		/// </summary>
		public override Quaternion GetPointRotation(int index)
		{
			if (index >= 0 && index < rotations.Length)
			{
				return rotations[index];
			}
			else
			{
				return Quaternion.identity;
			}
		}

		/// <summary>
		/// Reads rotation as well as position from each transform, local or world to match, so the
		/// default-constructed base path built from transforms also keeps their orientation.
		/// </summary>
		public override void Set(Transform[] transformPoints, bool local)
		{
			if (transformPoints == null) { throw new ArgumentNullException("transformPoints", "The control points cannot be null."); }
			if (transformPoints.Length < 4) { throw new ArgumentException("The control points must be at least 4.", "transformPoints"); }

			var points = new Vector3[transformPoints.Length];
			var rots = new Quaternion[transformPoints.Length];
			for (int i = 0; i < transformPoints.Length; i++)
			{
				points[i] = local ? transformPoints[i].localPosition : transformPoints[i].position;
				rots[i] = local ? transformPoints[i].localRotation : transformPoints[i].rotation;
			}

			Set(points, rots);
		}

		
		/// <summary>
		/// Times are i/(n-1), so 5 points give 0, 0.25, 0.5, 0.75, 1. All rotations then become
		/// identity through Set(points, times).
		/// </summary>
		public override void Set(Vector3[] points)
		{
			var times = new float[points.Length];
			for (int i = 0; i < times.Length; i++)
			{
				times[i] = (float)i / (times.Length - 1);
			}

			Set(points, times);
		}

		public override void Set(Vector3[] points, float[] times)
		{
			if (points == null) { throw new ArgumentNullException("points", "The control points cannot be null."); }
			if (times == null) { throw new ArgumentNullException("times", "The control point times cannot be null."); }
			if (points.Length < 4) { throw new ArgumentException("The control points must be at least 4.", "points"); }
			if (times.Length != points.Length) { throw new ArgumentException("The control point times array must be the same length as the control point array.", "times"); }

			var rots = new Quaternion[points.Length];
			for (int i = 0; i < rots.Length; i++)
			{
				rots[i] = Quaternion.identity;
			}

			Set(points, rots, times);
		}

		/// <summary>
		/// Uses even time spacing, so any per-point times set earlier are replaced. The add, insert
		/// and remove methods all come through here.
		/// </summary>
		public void Set(Vector3[] points, Quaternion[] rotations)
		{
			if (points == null) { throw new ArgumentNullException("points", "The control points cannot be null."); }
			if (rotations == null) { throw new ArgumentNullException("rotations", "The rotations cannot be null."); }
			if (points.Length < 4) { throw new ArgumentException("The control points must be at least 4.", "points"); }
			if (points.Length != rotations.Length) { throw new ArgumentException("The rotations array must be the same length as the control point array.", "rotations"); }

			var times = new float[points.Length];
			for (int i = 0; i < times.Length; i++)
			{
				times[i] = (float)i / (times.Length - 1);
			}

			Set(points, rotations, times);
		}

		/// <summary>
		/// Checks only for nulls and matching lengths here and leaves the other point checks to
		/// base.Set. The caller's array is stored as it is, not copied, so later writes to it
		/// change the spline.
		/// </summary>
		public void Set(Vector3[] points, Quaternion[] rotations, float[] times)
		{
			if (points == null) { throw new ArgumentNullException("points", "The control points cannot be null."); }
			if (rotations == null) { throw new ArgumentNullException("rotations", "The rotations cannot be null."); }
			if (rotations.Length != points.Length) { throw new ArgumentException("The rotations array must be the same length as the control point array.", "rotations"); }

			base.Set(points, times);
			this.rotations = rotations;
		}

		public override void SetPointRotation(int index, Quaternion rotation)
		{
			if (index >= 0 && index < rotations.Length)
			{
				rotations[index] = rotation;
			}
		}

		public override void AddPoint(Vector3 point)
		{
			AddPoint(point, Quaternion.identity);
		}

		/// <summary>
		/// RepairSpline first brings rotations to the same length as controlPoints, so the appended
		/// point and rotation share one index.
		/// </summary>
		public void AddPoint(Vector3 point, Quaternion rotation)
		{
			RepairSpline();

			var ctrlPoints = new List<Vector3>(controlPoints);
			var rots = new List<Quaternion>(rotations);

			ctrlPoints.Add(point);
			rots.Add(rotation);

			var newPoints = ctrlPoints.ToArray();
			var newRots = rots.ToArray();

			Set(newPoints, newRots);
		}

		public override void InsertPoint(int index, Vector3 point)
		{
			InsertPoint(index, point, Quaternion.identity);
		}

		/// <summary>
		/// Any index at or past the end appends, and any index at or below 0 inserts at the front.
		/// </summary>
		public void InsertPoint(int index, Vector3 point, Quaternion rotation)
		{
			if (index < controlPoints.Length)
			{
				RepairSpline();

				var ctrlPoints = new List<Vector3>(controlPoints);
				var rots = new List<Quaternion>(rotations);

				if (index <= 0)
				{
					ctrlPoints.Insert(0, point);
					rots.Insert(0, rotation);
				}
				else
				{
					ctrlPoints.Insert(index, point);
					rots.Insert(index, rotation);
				}

				var newPoints = ctrlPoints.ToArray();
				var newRots = rots.ToArray();

				Set(newPoints, newRots);
			}
			else
			{
				AddPoint(point, rotation);
			}
		}

		/// <summary>
		/// Set throws ArgumentException when fewer than 4 points would remain. Out-of-range indices
		/// are ignored.
		/// </summary>
		public override void RemovePoint(int index)
		{
			if (index >= 0 && index < controlPoints.Length)
			{
				var ctrlPoints = new List<Vector3>(controlPoints);
				var rots = new List<Quaternion>(rotations);

				ctrlPoints.RemoveAt(index);
				rots.RemoveAt(index);

				var newPoints = ctrlPoints.ToArray();
				var newRots = rots.ToArray();

				Set(newPoints, newRots);
			}
		}

		/// <summary>
		/// Times at or beyond either end clamp to the first or last rotation. Within range, each
		/// rotation is found by evaluating the position curve plus two offset curves, and the
		/// direction from position to each offset point gives forward and up.
		/// </summary>
		public override Quaternion EvaluateRotation(float t)
		{
			//outside?
			if (t <= times[0]) return rotations[0];
			if (t >= times[rotations.Length - 1]) return rotations[rotations.Length - 1];

			//find the data segment
			int seg = 0;
			// Finds the first segment whose end time reaches t. With times 0, 0.333, 0.667, 1 and
			// t = 0.5, the loop stops at seg 1.
			for (; seg < rotations.Length - 1; seg++)
			{
				if (t <= times[seg + 1])
				{
					break;
				}
			}

			float t1 = times[seg];
			float t2 = times[seg + 1];
			// Gives the local parameter within the segment. For the example above, (0.5 - 0.333) /
			// 0.333 gives u = 0.5.
			float u = (t - t1) / (t2 - t1);

			// The first segment has no point before P0, so it uses a quadratic through P0, P1 and
			// P2. That curve starts at P0 when u = 0, reaches P1 when u = 1, and there has the
			// Catmull-Rom tangent (P2 - P0) / 2.
			if (seg == 0)
			{
				//position at the control points
				var P0 = controlPoints[0];
				var P1 = controlPoints[1];
				var P2 = controlPoints[2];

				//cached polynomial c
				var c2 = (P0 - 2 * P1 + P2);
				var c1 = (4 * P1 - 3 * P0 - P2);

				//output position
				var Pq1 = (P0 + 0.5f * u * (c1 + u * c2));

				//up offset points at the control points
				var uP0 = Vector3.up * 20;
				var uP1 = P0 + rotations[0] * uP0;
				var uP2 = P1 + rotations[1] * uP0;
				var uP3 = P2 + rotations[2] * uP0;

				//cached polynomial c
				var uc2 = (uP1 - 2 * uP2 + uP3);
				var uc1 = (4 * uP2 - 3 * uP1 - uP3);

				//output up offset point
				var uPq1 = (uP1 + 0.5f * u * (uc1 + u * uc2));
				var uq2 = (uPq1 - Pq1).normalized;

				//forward offset points at the control points
				var fwdP0 = Vector3.forward * 20;
				var fwdP1 = P0 + rotations[0] * fwdP0;
				var fwdP2 = P1 + rotations[1] * fwdP0;
				var fwdP3 = P2 + rotations[2] * fwdP0;

				//cached polynomial c
				var fwdc2 = (fwdP1 - 2 * fwdP2 + fwdP3);
				var fwdc1 = (4 * fwdP2 - 3 * fwdP1 - fwdP3);

				//output forward offset point
				var fwdPq1 = (fwdP1 + 0.5f * u * (fwdc1 + u * fwdc2));
				// The forward vector is left unnormalized, which LookRotation accepts because it
				// uses only direction.
				var q2 = fwdPq1 - Pq1;

				//output rotation
				return Quaternion.LookRotation(q2, uq2);
			}
			else if (seg >= rotations.Length - 1) return rotations[rotations.Length - 1];
			else if (seg == rotations.Length - 2)
			{
				// The last segment has no point after its end, so a quadratic runs from
				// controlPoints[id] at u = 0 to the final point at u = 1.
				int id = controlPoints.Length - 2;
				//position at the control points
				var P0 = controlPoints[id - 1];
				var P1 = controlPoints[id];
				var P2 = controlPoints[id + 1];

				//cached polynomial c
				var c2 = (P0 - 2 * P1 + P2);
				var c1 = (P2 - P0);

				//output position
				var Pq1 = controlPoints[id] + 0.5f * u * (c1 + u * c2);

				//up offset points at the control points
				var uP0 = Vector3.up * 20;
				var uP1 = P0 + rotations[id - 1] * uP0;
				var uP2 = P1 + rotations[id] * uP0;
				var uP3 = P2 + rotations[id + 1] * uP0;

				//cached polynomial c
				var uc2 = (uP1 - 2 * uP2 + uP3);
				var uc1 = (uP3 - uP1);

				//output up offset point
				var uPq1 = (uP2 + 0.5f * u * (uc1 + u * uc2));
				var uq2 = (uPq1 - Pq1).normalized;

				//forward offset points at the control points
				var fwdP0 = Vector3.forward * 20;
				var fwdP1 = P0 + rotations[id - 1] * fwdP0;
				var fwdP2 = P1 + rotations[id] * fwdP0;
				var fwdP3 = P2 + rotations[id + 1] * fwdP0;

				//cached polynomial c
				var fwdc2 = (fwdP1 - 2 * fwdP2 + fwdP3);
				var fwdc1 = (fwdP3 - fwdP1);

				//output forward offset point
				var fwdPq1 = (fwdP2 + 0.5f * u * (fwdc1 + u * fwdc2));
				var q2 = fwdPq1 - Pq1;

				//output rotation
				return Quaternion.LookRotation(q2, uq2);
			}
			else
			{
				//position at the control points
				var P0 = controlPoints[seg - 1];
				var P1 = controlPoints[seg + 0];
				var P2 = controlPoints[seg + 1];
				var P3 = controlPoints[seg + 2];

				//cached polynomial c
				var c3 = (3 * P1 - P0 - 3 * P2 + P3);
				var c2 = (2 * P0 - 5 * P1 + 4 * P2 - P3);
				var c1 = (P2 - P0);

				//output position
				var Pq1 = (P1 + 0.5f * u * (c1 + u * (c2 + u * c3)));

				//up offset points at the control points
				var uP0 = Vector3.up * 20;
				var uP1 = P0 + rotations[seg - 1] * uP0;
				var uP2 = P1 + rotations[seg] * uP0;
				var uP3 = P2 + rotations[seg + 1] * uP0;
				var uP4 = P3 + rotations[seg + 2] * uP0;

				//cached polynomial c
				var uc3 = (3 * uP2 - uP1 - 3 * uP3 + uP4);
				var uc2 = (2 * uP1 - 5 * uP2 + 4 * uP3 - uP4);
				var uc1 = (uP3 - uP1);

				//output up offset point
				var uPq1 = (uP2 + 0.5f * u * (uc1 + u * (uc2 + u * uc3)));
				var uq2 = (uPq1 - Pq1).normalized;

				//forward offset points at the control points
				var fwdP0 = Vector3.forward * 20;
				var fwdP1 = P0 + rotations[seg - 1] * fwdP0;
				var fwdP2 = P1 + rotations[seg] * fwdP0;
				var fwdP3 = P2 + rotations[seg + 1] * fwdP0;
				var fwdP4 = P3 + rotations[seg + 2] * fwdP0;

				//cached polynomial c
				var fwdc3 = (3 * fwdP2 - fwdP1 - 3 * fwdP3 + fwdP4);
				var fwdc2 = (2 * fwdP1 - 5 * fwdP2 + 4 * fwdP3 - fwdP4);
				var fwdc1 = (fwdP3 - fwdP1);

				//output forward offset point
				var fwdPq1 = (fwdP2 + 0.5f * u * (fwdc1 + u * (fwdc2 + u * fwdc3)));
				var q2 = fwdPq1 - Pq1;

				//output rotation
				return Quaternion.LookRotation(q2, uq2);
			}
		}

		public override void DrawGizmos(Transform transform = null, float controlPointScale = 1f, int steps = 100)
		{
			if (controlPoints.Length < 4 || rotations.Length < 4 || times.Length < 4)
			{
				return;
			}

			var scale = controlPointScale * GizmoSphereSize;
			// The step count is per control point, so the base draws controlPoints.Length × steps
			// samples.
			var st = controlPoints.Length * steps;
			base.DrawGizmos(transform, controlPointScale, st);

			if (scale > 0)
			{
				if (transform != null)
				{
					for (int i = 0; i < controlPoints.Length; i++)
					{
						var pt = transform.TransformPoint(controlPoints[i]);
						// Each control point also gets forward and up lines of length 1 from its
						// rotation, mapped through the transform when one is given.
						var f = transform.TransformDirection(rotations[i] * Vector3.forward);
						var u = transform.TransformDirection(rotations[i] * Vector3.up);
						Gizmos.DrawSphere(pt, scale);
						Gizmos.DrawLine(pt, pt + f);
						Gizmos.DrawLine(pt, pt + u);
					}
				}
				else
				{
					for (int i = 0; i < controlPoints.Length; i++)
					{
						var pt = controlPoints[i];
						var f = rotations[i] * Vector3.forward;
						var u = rotations[i] * Vector3.up;
						Gizmos.DrawSphere(pt, scale);
						Gizmos.DrawLine(pt, pt + f);
						Gizmos.DrawLine(pt, pt + u);
					}
				}
			}
		}
		
		/// <summary>
		/// After the base repair, pads missing rotations with the last existing one, or with
		/// identity if none exist. Extra rotations are dropped, so the two arrays line up by index
		/// again.
		/// </summary>
		protected override void RepairSpline()
		{
			base.RepairSpline();

			if (rotations.Length < controlPoints.Length)
			{
				var r = new Quaternion[controlPoints.Length];
				var lastrot = rotations.Length > 0 ? rotations[rotations.Length - 1] : Quaternion.identity;
				for (int i = 0; i < rotations.Length; i++)
				{
					r[i] = rotations[i];
				}
				for (int i = rotations.Length; i < controlPoints.Length; i++)
				{
					r[i] = lastrot;
				}
				rotations = r;
			}
			else if (rotations.Length > controlPoints.Length)
			{
				var r = new Quaternion[controlPoints.Length];
				for (int i = 0; i < controlPoints.Length; i++)
				{
					r[i] = rotations[i];
				}
				rotations = r;
			}
		}
	}
}

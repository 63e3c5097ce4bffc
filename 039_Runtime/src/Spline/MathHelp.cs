/*
 * Smooths a rotation toward a target by running Vector3.SmoothDamp on direction vectors scaled to
 * length 20 and rebuilding the result with Quaternion.LookRotation. The caller must keep each ref
 * velocity between calls, because SmoothDamp carries its momentum in it.
 */
using UnityEngine;

namespace Movement
{
	internal static class MathHelp
	{
		public static Quaternion QuaternionSmoothDamp(Quaternion current, Quaternion target, ref Vector3 currentVelocity, float smoothTime)
		{
			var currentDir = current * Vector3.forward * 20;
			var targetDir = target * Vector3.forward * 20;
			var smoothDir = Vector3.SmoothDamp(currentDir, targetDir, ref currentVelocity, smoothTime).normalized;

			return Quaternion.LookRotation(smoothDir);
		}

		/// <summary>
		/// Damps the up vector as well as forward, so roll follows the target. With only the
		/// forward vector, LookRotation would fall back to world up.
		/// </summary>
		public static Quaternion QuaternionSmoothDamp(Quaternion current, Quaternion target, ref Vector3 fwdVelocity, ref Vector3 upVelocity, float smoothTime)
		{
			var currentDir = current * Vector3.forward * 20;
			var targetDir = target * Vector3.forward * 20;
			var currentUpDir = current * Vector3.up * 20;
			var targetUpDir = target * Vector3.up * 20;
			var smoothDir = Vector3.SmoothDamp(currentDir, targetDir, ref fwdVelocity, smoothTime);
			var smoothUpDir = Vector3.SmoothDamp(currentUpDir, targetUpDir, ref upVelocity, smoothTime);

			return Quaternion.LookRotation(smoothDir.normalized, smoothUpDir.normalized);
		}
	}
}

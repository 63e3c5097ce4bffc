/*
 * Scrolls the main texture of this object's renderer every frame by moving its UV offset. It uses
 * a private copy of the material so that other renderers sharing the original material do not
 * scroll.
 */
namespace ApplicationUI
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Handle UV offset animation.
	/// </summary>
	[RequireComponent(typeof(Renderer))]
	internal class EffectUVAnimation : MonoBehaviour
	{
		[Range(0, 50)]
		[SerializeField]
		[Tooltip("Speed of UV animation (1/10 UV per second)")]
		private float animationSpeed = 1f;
		[Range(-1, 1)]
		[SerializeField]
		[Tooltip("X axis direction of UV animation.")]
		private int xDirection = 1;
		[Range(-1, 1)]
		[SerializeField]
		[Tooltip("Y axis direction of UV animation.")]
		private int yDirection = 1;
		private Renderer renderer = null;
		private float interpolationFactor = 0;
		private const float SpeedDenominator = 10f;
		private Material uvMaterial = null;
		private Vector2 offset = Vector2.zero;

		private void Start()
		{
			renderer = GetComponent<Renderer>();
			// The copy replaces the shared material on this renderer only. OnDestroy destroys it
			// so the runtime-created material does not outlive the object.
			uvMaterial = new Material(renderer.sharedMaterial);
			renderer.sharedMaterial = uvMaterial;
		}

		private void OnDestroy()
		{
			Destroy(uvMaterial);
			uvMaterial = null;
		}

		private void Update()
		{
			UpdateUVAnimation();
		}

		private void UpdateUVAnimation()
		{
			// A speed of zero leaves the offset wherever it last was.
			if (animationSpeed == 0)
			{
				return;
			}

			//step 1. 값계산.
			interpolationFactor += Time.deltaTime * (animationSpeed / SpeedDenominator);
			// Keeps the factor in [0, 1). At speed 1 it grows by 0.1 per second and wraps every 10
			// seconds. A direction of -1 makes that axis scroll the other way, and 0 holds that
			// axis at zero.
			interpolationFactor = Mathf.Repeat(interpolationFactor, 1);

			float aX = xDirection * interpolationFactor;
			float aY = yDirection * interpolationFactor;

			//step 2. UV offset 갱신.
			offset.Set(aX, aY);
			uvMaterial.SetTextureOffset("_MainTex", offset);
		}
	}
}

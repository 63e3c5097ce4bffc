/*
 * Animates one snowflake falling with a random drift and spin. Once it drops below the bottom edge
 * it is re-spawned at the top with fresh random values.
 */
using System;
using UnityEngine;

public class Snow : MonoBehaviour
{
	private void Start()
	{
		this.InitializeSnow();
	}

	private void Update()
	{
		base.transform.localPosition += this.speed;
		base.transform.Rotate(this.rotationSpeed);
		if (base.transform.localPosition.y < -520f)
		{
			base.transform.localPosition = new Vector3(UnityEngine.Random.Range(-840f, 840f), 550f, 0f);
			this.InitializeSnow();
		}
	}

	private void InitializeSnow()
	{
		this.rotationSpeed = new Vector3(0f, 0f, UnityEngine.Random.Range(1.2f, 2f));
		this.fallSpeed = UnityEngine.Random.Range(1f, 1.8f);
		this.fallAngle = -90f + UnityEngine.Random.Range(-10f, 10f);
		// Converts the angle into a per-frame step: an angle of -80 with speed 1.5 gives about
		// 0.26 right and 1.48 down.
		this.speed = new Vector3(Mathf.Cos(this.fallAngle * 3.1415927f / 180f) * this.fallSpeed, Mathf.Sin(this.fallAngle * 3.1415927f / 180f) * this.fallSpeed, 0f);
	}

	private float fallSpeed;

	private float fallAngle;

	private Vector3 rotationSpeed = Vector3.zero;

	private Vector3 speed = Vector3.zero;
}

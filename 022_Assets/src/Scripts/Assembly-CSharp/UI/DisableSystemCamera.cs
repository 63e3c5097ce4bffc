/*
 * Turns the application's system camera off while this object is enabled and back on when it is
 * disabled, skipping both steps when no application instance exists.
 */
using AppSystem;
using UnityEngine;

namespace ApplicationUI
{
	public class DisableSystemCamera : MonoBehaviour
	{
		private void OnEnable()
		{
			AppSystem.AppSystem application = AppSystem.AppSystem.Application;
			if (application != null)
			{
				application.ToggleSystemCamera(false);
			}
		}

		private void OnDisable()
		{
			AppSystem.AppSystem application = AppSystem.AppSystem.Application;
			if (application != null)
			{
				application.ToggleSystemCamera(true);
			}
		}
	}
}

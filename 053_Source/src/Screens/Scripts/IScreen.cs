/*
 * The contract the screen register stores and the screen components implement.
 */
using UnityEngine;

namespace Screens
{
	public interface IScreen
	{
		string ScreenID { get; }
		GameObject ScreenObject { get; }

		void OnActivate();
		void OnDeactivate();

		void OnScreenActivationParameter(object parameter);
	}
}

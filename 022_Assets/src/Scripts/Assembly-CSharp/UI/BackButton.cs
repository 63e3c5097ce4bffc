/*
 * Returns to the previous screen through ScreenManager.Global when the button is pressed.
 */
using Screens;
using UnityEngine;

namespace ApplicationUI
{
	public class BackButton : MonoBehaviour
	{
		public void OnBackButton()
		{
			ScreenManager.Global.SetPreviousScreen();
		}
	}
}

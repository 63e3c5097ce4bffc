/*
 * A screen component that shows and hides its screen object by setting it active or inactive.
 * Awake makes sure the object starts inactive, registers the screen under its ID with the global
 * manager and can make it the active screen at once. OnDestroy removes every register entry that
 * points to this instance.
 */
using UnityEngine;

namespace Screens
{
	[AddComponentMenu("Screens/Basic Screen")]
	internal class BasicScreen : MonoBehaviour, IScreen
	{
		[SerializeField]
		private string uniqueScreenID = "screen_GenericScreen";

		[SerializeField]
		private bool activateOnAwake = false;
		
		[SerializeField]
		private GameObject screenObject = null;

		private object activationParameter = null;

		public string ScreenID
		{
			get
			{
				return uniqueScreenID;
			}
		}

		public GameObject ScreenObject
		{
			get
			{
				return screenObject;
			}
		}

		public void OnActivate()
		{
			if (screenObject != null)
			{
				screenObject.SetActive(true);
			}
		}

		public void OnDeactivate()
		{
			if (screenObject != null)
			{
				screenObject.SetActive(false);
			}
		}

		public void OnScreenActivationParameter(object parameter)
		{
			activationParameter = parameter;
		}

		private void Awake()
		{
			// Forcing the object inactive means only a later OnActivate call makes it visible.
			if (screenObject != null && screenObject.activeInHierarchy)
			{
				Debug.LogWarningFormat(screenObject, "Screen object ({0}) was active during Awake. This can cause problems due to Awake/OnEnable race condition and is therefore discouraged.\n Screen Hierarchy: OnEnable -> Awake -> OnDisable -> OnEnable etc.", screenObject.name);
				screenObject.SetActive(false);
			}

			ScreenManager manager = ScreenManager.Global;
			// A duplicate ID is logged by the register and this instance is not stored.
			manager.Register.RegisterScreen(uniqueScreenID, this);

			if (activateOnAwake)
			{
				manager.SetActiveScreen(uniqueScreenID);
			}
		}

		private void OnDestroy()
		{
			ScreenRegister register = ScreenManager.Global.Register;
			register.UnregisterScreen(this);
		}
	}
}

/*
 * A screen component that shows and hides its screen object through two bool parameters on an
 * Animator instead of switching the object on and off. Awake finds the Animator on the screen
 * object, looks up the hashes of the "screens_Hide" and "screens_Show" parameters, then registers
 * this screen under its ID with the global manager's register and can ask the manager to make it
 * active. OnActivate and OnDeactivate set the two bools to opposite values, and OnDestroy removes
 * the registration.
 */
using UnityEngine;

namespace Screens
{
	[AddComponentMenu("Screens/Animated Screen")]
	internal class AnimatedScreen : MonoBehaviour, IScreen
	{
		[SerializeField]
		private string uniqueScreenID = "screen_AnimatedScreen";

		[SerializeField]
		private bool activateOnAwake = false;
		
		[SerializeField]
		private GameObject screenObject = null;

		private Animator screenAnimator = null;

		private int animatorHideHash = 0;
		private int animatorShowHash = 0;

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

		/// <summary>
		/// The early returns below come before registration, so a screen with no screen object or
		/// no Animator is never registered. Its later OnDestroy then finds no entry and removes
		/// nothing.
		/// </summary>
		private void Awake()
		{
			if (screenObject == null)
			{
				Debug.LogWarningFormat(this, "Screens: Screen {0} doesn't have any screenObject.", uniqueScreenID);
				return;
			}

			screenAnimator = screenObject.GetComponent<Animator>();
			if (screenAnimator == null)
			{
				Debug.LogWarningFormat(this, "Screens: Screen {0}'s screenObject doesn't have any animator attached.", uniqueScreenID);
				return;
			}

			// Get parameter hashes
			int length = screenAnimator.parameterCount;
			// A parameter that no name matches leaves its hash at the initial 0, and the checks
			// below treat that 0 as "not found".
			for (int i = 0; i < length; i++)
			{
				AnimatorControllerParameter parameter = screenAnimator.GetParameter(i);
				if (string.Equals("screens_Hide", parameter.name))
				{
					animatorHideHash = parameter.nameHash;
				}

				if (string.Equals("screens_Show", parameter.name))
				{
					animatorShowHash = parameter.nameHash;
				}
			}

			if (animatorHideHash == 0)
			{
				Debug.LogWarningFormat(this, "Screens: Screen {0}'s animator doesn't have parameter screens_Hide.", uniqueScreenID);
			}

			if (animatorShowHash == 0)
			{
				Debug.LogWarningFormat(this, "Screens: Screen {0}'s animator doesn't have parameter screens_Show.", uniqueScreenID);
			}

			// Registration happens only after the Animator checks, so only a registered screen can
			// be activated by the manager.
			ScreenRegister register = ScreenManager.Global.Register;
			register.RegisterScreen(uniqueScreenID, this);

			if (activateOnAwake)
			{
				ScreenManager.Global.SetActiveScreen(uniqueScreenID);
			}
		}

		public void OnActivate()
		{
			// Null when Awake returned early.
			if (screenAnimator == null)
			{
				return;
			}

			screenAnimator.SetBool(animatorHideHash, false);
			screenAnimator.SetBool(animatorShowHash, true);
		}

		public void OnDeactivate()
		{
			if (screenAnimator == null)
			{
				return;
			}

			screenAnimator.SetBool(animatorHideHash, true);
			screenAnimator.SetBool(animatorShowHash, false);
		}

		public void OnScreenActivationParameter(object parameter)
		{
			activationParameter = parameter;
		}

		private void OnDestroy()
		{
			ScreenRegister register = ScreenManager.Global.Register;
			register.UnregisterScreen(this);
		}
	}
}

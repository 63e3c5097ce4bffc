/*
 * Disables the Button on the same GameObject for a set time after each click, and re-enables it
 * once the time has passed. Start fixes the disable length. When forceDisableTime is false, it
 * uses the largest of MinimumDisableTime and every IDisableTime component's value. OnPointerClick
 * stores the re-enable moment, and Update compares it with Time.time each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Acronym
{
	public class ButtonDisabler : MonoBehaviour , IPointerClickHandler
	{
		private Button myButton;
		private float reactivateTime;
		public bool forceDisableTime;
		public float MinimumDisableTime;
		public float disableTime;

		// always looks for 1 button to use
		private void Start()
		{
			myButton = gameObject.GetComponent<Button>();
			disableTime = ( forceDisableTime ) ? disableTime : CalcTime();

		}

		/// <summary>
		/// Takes the largest value found, starting from the minimum. For example, with a minimum of
		/// 0.5 and components reporting 0.3 and 1.2, the result is 1.2.
		/// </summary>
		public float CalcTime()
		{
			var time = MinimumDisableTime;
			var monoArr = gameObject.GetComponents<MonoBehaviour>();
			
			foreach ( var mono in monoArr )
			{
				if ( mono is IDisableTime )
				{
					var timeToCompare = ( mono as IDisableTime ).GetDisableTime();
					if ( timeToCompare > time )
					{
						time = timeToCompare;
					}
				}
			}
			return time;
		}

		private void Update()
		{
			if ( myButton != null && !myButton.enabled )
			{
				if ( Time.time > reactivateTime )
				{
					myButton.enabled = true;
				}
			}
		}

		public void OnPointerClick( PointerEventData eventData )
		{
			if ( myButton == null )
			{
				return;
			}
			// The timer starts only while the button is enabled, so clicks during the disabled
			// period do not push the re-enable time further out.
			if ( myButton.enabled )
			{
				reactivateTime = Time.time + disableTime;
				myButton.enabled = false;
			}
		}
	}
}

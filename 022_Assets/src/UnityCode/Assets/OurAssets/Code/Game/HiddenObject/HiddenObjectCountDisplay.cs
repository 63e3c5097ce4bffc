/*
 * Shows a found count and a total in two optional texts, and replays an effect when either shown
 * value changes. Awake hides everything; each Set shows and fills the texts.
 */
using UnityEngine;
using UnityEngine.UI;
using HardCore.ServiceCore;

namespace Acronym.HiddenObjectGame
{
	public class HiddenObjectCountDisplay : MonoBehaviour
	{
		[SerializeField]
		Text numberDisplay;
		[SerializeField]
		Text totalDisplay;
		[SerializeField]
		EffectPlayer onUpdateVfx;

		public void Set(int number, int total)
		{
			var updateVfx = false;
			if (numberDisplay != null)
			{
				var textNumber = number.ToString();
				// A change counts only if the text was already shown, so the first Set after Awake
				// does not replay the effect.
				if (numberDisplay.enabled && textNumber != numberDisplay.text) updateVfx = true;
				numberDisplay.enabled = true;
				numberDisplay.text = textNumber;
			}
			if (totalDisplay != null)
			{
				var textTotal = total.ToString();
				if (totalDisplay.enabled && textTotal != totalDisplay.text) updateVfx = true;
				totalDisplay.enabled = true;
				totalDisplay.text = textTotal;
			}

			if (updateVfx && onUpdateVfx != null)
			{
				// Turning the object off and then on restarts it even when it is already active.
				onUpdateVfx.gameObject.SetActive(false);
				onUpdateVfx.gameObject.SetActive(true);
			}
		}

		void Awake()
		{
			if (numberDisplay != null)
				numberDisplay.enabled = false;
			if (totalDisplay != null)
				totalDisplay.enabled = false;
			if (onUpdateVfx != null)
				onUpdateVfx.gameObject.SetActive(false);
		}
	}
}

using UnityEngine;

namespace Acronym.HiddenObjectGame
{
	public enum HiddenObjectStatus {
		Hidden = 0,				// Hidden state
		Reveal = 1,				// Show state
		Fade = 2,				// Fade out state
		Found = 3,				// found before
	}

	public enum HiddenObjectFoundStyle {
		RemainOnScreen,			// When you find item, distractor items remain on screen
		FadeAndDisappear,		// When you find item, distractor items fade and disappear
	}

	public enum HiddenObjectCountDisplayStyle {
		OnWhenFoundThenFade,	// On, When you find item, Off
		AlwaysOn,				// Always on
	}

	public enum HiddenObjectCountDisplayRefresh {
		AfterReveal,			// Animating immediately when you find item
		AfterEffect,			// Animating after effect played
	}
}

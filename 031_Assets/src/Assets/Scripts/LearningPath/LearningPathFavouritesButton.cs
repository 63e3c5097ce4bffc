/*
 * On each enable, sets the favourites button's look: with a signed-in account and a positive
 * play-check preference it gets the first sprite and becomes clickable, otherwise the second
 * sprite and not clickable.
 */
using Accounts;
using LibraryProgression;
using UnityEngine.UI;
using UnityEngine;

namespace LearningPath
{
	/// <summary>
	/// Provides a Learning Path Favourites Button.
	/// </summary>
	public class LearningPathFavouritesButton : MonoBehaviour {

		#region Exposed To Editor

		/// <summary>
		/// favorites Button.
		/// </summary>
		[SerializeField]
		[Tooltip("favorites Button")]
		GameObject favoritesButton = null;
		/// <summary>
		/// favorites Button.
		/// </summary>
		[SerializeField]
		[Tooltip("favorites Button Images.")]
		Sprite[] favoritesButtonImage = null;

		#endregion

		#region Monobehaviour

		/// <summary>
		/// ContentPanelButton.PlayContent sets this preference to 1 when content is played with an
		/// account signed in.
		/// </summary>
		public const string PlayCheckKey = "ApplicationUI.PlayCheck";

		void OnEnable()
		{
			FavouriteInitialize ();
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// favouriteInitalize.
		/// </summary>
		void FavouriteInitialize()
		{
			// Quit early if any of these things are missing.
			if (this.favoritesButton == null)
			{
				Debug.LogWarning("favoritesButton is null");
				return;
			}
			// Both sprites are indexed below, so fewer than two leaves the button unchanged.
			if (this.favoritesButtonImage == null || this.favoritesButtonImage.Length < 2)
			{
				Debug.LogWarning("favoritesImage is null or empty");
				return;
			}

			AccountManager accountManager = AccountManager.Instance();
			if (accountManager == null)
			{
				Debug.LogWarning("accountManager is null");
				return;
			}

			// PlayerPrefs.GetInt returns 0 for a missing key, so before any content has been
			// played the button stays disabled.
			if (accountManager.Information.AccountInformation != null && PlayerPrefs.GetInt (PlayCheckKey) > 0)
			{
				favoritesButton.GetComponent<Image>().sprite = favoritesButtonImage[0];
				favoritesButton.GetComponent<Button>().interactable = true;
			}
			else
			{
				favoritesButton.GetComponent<Image>().sprite = favoritesButtonImage[1];
				favoritesButton.GetComponent<Button>().interactable = false;
			}
		}

		#endregion
	}
}

/*
 * Controls the favourites screen: page index 0 is an overview of all categories, and index n
 * selects categoryPages[n - 1]. SetCategoryPage notifies every category page and switches the
 * title and content animators. In Start, the favourites of the signed-in account's selected
 * profile are looked up. Category pages pull their lists from here through GetCategoryContents.
 */
using System;
using Favourites;
using Accounts;
using LibraryContent.Database;
using Profiles;
using Screens;
using UnityEngine;
using UnityEngine.UI;


namespace ApplicationUI
{
	public class FavouriteMenu : MonoBehaviour
    {
        [SerializeField][Tooltip("The title text.")]
        private Text titleText = null;

        [SerializeField][Tooltip("The title animator.")]
        private Animator titleAnimator = null;

        [SerializeField][Tooltip("The content animator.")]
        private Animator contentAnimator = null;

        [SerializeField][Tooltip("The category pages.")]
        private FavouriteCategoryPage[] categoryPages = null;
        private int pageIndex;        
        private ProfileFavourites profileFavourites;

        private void Start()
        {
            // -1 matches no valid index, so the following SetCategoryPage(0) is not skipped by the
            // same-page check. The overview only unloads page contents, so it runs correctly
            // before profileFavourites is set below.
            pageIndex = -1;
            SetCategoryPage(0);

            AccountManager accountManager = AccountManager.Instance();
            ProfilesManager profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
            // Without an account manager, account information, a profiles manager or a selected
            // profile, favourites stay null, and every category shows an empty list.
            if (accountManager != null && accountManager.Information.AccountInformation != null && profilesManager != null && profilesManager.Selection.HasSelectedProfile)
            {
                long accountID = accountManager.Information.AccountInformation.ID;
                int profileNumber = profilesManager.Selection.SelectedProfile;
                profileFavourites = FavouritesManager.GetProfileFavourites(accountID, profileNumber);
            }
            else
            {
                profileFavourites = null;
            }
        }

        public void GoBack()
        {
            // From the overview this returns to the previous screen; from any category it returns
            // to the overview.
            if (pageIndex == 0)
            {
                ScreenManager.Global.SetPreviousScreen();
            }
            else
            {
                SetCategoryPage(0);
            }
        }

        public void SetCategoryPage(int index)
        {
            // Valid indices run from 0 to categoryPages.Length inclusive, because index 0 is the
            // overview. With three pages, index 3 selects categoryPages[2] and index 4 throws.
            if (index < 0 || index > categoryPages.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // Reselecting the current page does nothing, so its contents are not rebuilt.
            if (pageIndex == index)
            {
                return;
            }

            pageIndex = index;

            if (index == 0)
            {
                titleAnimator.SetBool("bShow", false);
                contentAnimator.SetBool("show", false);

                for (int i = 0; i < categoryPages.Length; i++)
                {
                    categoryPages[i].OnOverviewPage();
                }
            }
            else
            {
                int categoryIndex = index - 1;
                FavouriteCategoryPage categoryPage = categoryPages[categoryIndex];
                titleText.text = categoryPage.Title;

                // The other pages are unselected before the chosen one is selected and loads its
                // contents.
                for (int i = 0; i < categoryPages.Length; i++)
                {
                    if (i != categoryIndex)
                    {
                        categoryPages[i].OnPageUnselected();
                    }
                }

                titleAnimator.SetBool("bShow", true);
                contentAnimator.SetBool("show", true);
                categoryPage.OnPageSelected();
            }
        }

        public Content[] GetCategoryContents(LibraryContent.Database.MediaType mediaType)
        {
            if (profileFavourites != null)
            {
                return profileFavourites.GetContents(mediaType);
            }
            else
            {
                return new Content[0];
            }
        }
    }
}

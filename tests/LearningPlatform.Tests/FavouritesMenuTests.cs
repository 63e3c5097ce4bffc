/*
 * Drives the favourites menu and the playback loading listeners inside a running app scene or an
 * account scene. Menu builds the menu by hand while its root is inactive: it adds each category
 * page with its character and mask positions, sets the menu's fields, and only then activates the
 * root, so the menu and its pages wake with everything set. The small helpers read private fields
 * back through Boot. The tests sign in, fill a profile's favourites, tap characters and contents,
 * and follow the app's states with RunUntil. The listener tests attach a listener to a playback
 * screen and watch its loading screen show and hide as a content is requested, loaded and exited.
 */
using System;
using System.IO;
using System.Linq;
using ApplicationUI;
using BackendAPI;
using Favourites;
using LibraryContent;
using LibraryContent.Database;
using Localization;
using Screens;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// 022's favourites menu and the playback screens' loading listeners, in the running app (AppScene): the menu as its
    /// scene holds it (title, animators, a category page per media type with its mask, character and content prefab),
    /// the listeners on the playback screens that the playback states show, each with its loading screen.
    /// </summary>
    [Collection("Engine")]
    public class FavouritesMenuTests
    {
        /// <summary>
        /// The order of the pages: songs, storybooks, then activities. A page's array index plus
        /// one is its character's pageIndex, so activities is page 3.
        /// </summary>
        static readonly (MediaType type, string title)[] Categories = { (MediaType.Song, "FAVOURITES_SONGS"), (MediaType.Storybook, "FAVOURITES_STORYBOOKS"), (MediaType.Activity, "FAVOURITES_ACTIVITIES") };

        /// <summary>The favourites menu with a category page per media type, each page's character pointing at its page (from 1).</summary>
        static FavouriteMenu Menu()
        {
            var root = new GameObject("Favourite Menu");
            // Kept inactive until every field is set, so the menu and its child pages do not wake
            // with empty fields.
            root.SetActive(false);
            var menu = root.AddComponent<FavouriteMenu>();
            // The content prefab a page copies for each favourite: an image button with a Name
            // text child, which Shown reads back.
            var prefab = new GameObject("Content", typeof(Image), typeof(Button));
            new GameObject("Name", typeof(Text)).transform.SetParent(prefab.transform);
            var pages = Categories.Select((c, i) =>
            {
                var page = new GameObject("Page " + c.type);
                page.transform.SetParent(root.transform);
                // Three mask positions per page, at x equal to the page's index and y of 0, 1 and
                // 2.
                Transform[] positions = Enumerable.Range(0, 3).Select(p => new GameObject("Mask " + p) { transform = { position = new Vector3(i, p, 0f) } }.transform).ToArray();
                var body = new GameObject("Character " + c.type, typeof(BoxCollider));
                // The character gets its menu, its collider, its page number counted from 1, a
                // base position, and a next position one unit up.
                var character = (FavouriteMenuCharacter)Boot.Add(body, typeof(FavouriteMenuCharacter), ("favouriteMenu", menu), ("collider", body.GetComponent<BoxCollider>()),
                    ("pageIndex", i + 1), ("basePosition", new GameObject("Base").transform), ("nextPosition", new GameObject("Next") { transform = { position = Vector3.up } }.transform));
                return (FavouriteCategoryPage)Boot.Add(page, typeof(FavouriteCategoryPage), ("favouriteMenu", menu), ("mediaType", c.type), ("maskTransform", new GameObject("Mask").transform),
                    ("maskPositions", positions), ("character", character), ("contentPrefab", prefab), ("titleTextID", c.title));
            }).ToArray();
            Boot.Set(menu, "titleText", new GameObject("Title", typeof(Text)).GetComponent<Text>());
            Boot.Set(menu, "titleAnimator", Animator("Title Animator", "bShow"));
            Boot.Set(menu, "contentAnimator", Animator("Content Animator", "show"));
            Boot.Set(menu, "categoryPages", pages);
            // Activating the root and running one frame lets the menu and its pages wake and start
            // before the test uses them.
            root.SetActive(true);
            Engine.Frame();
            return menu;
        }

        static Animator Animator(string name, string parameter)
        {
            Animator animator = new GameObject(name).AddComponent<Animator>();
            // The controller has the single bool parameter the menu sets while showing, starting
            // false.
            animator.runtimeAnimatorController = MapScene.Controller((parameter, false));
            return animator;
        }

        static FavouriteCategoryPage[] Pages(FavouriteMenu menu) { return Boot.Get<FavouriteCategoryPage[]>(menu, "categoryPages"); }

        static FavouriteMenuCharacter Character(FavouriteCategoryPage page) { return Boot.Get<FavouriteMenuCharacter>(page, "character"); }

        /// <summary>
        /// A character counts as tappable while its collider is enabled.
        /// </summary>
        static bool Interactive(FavouriteCategoryPage page) { return Boot.Get<Collider>(Character(page), "collider").enabled; }

        static string[] Shown(FavouriteCategoryPage page)
        {
            // The text of each child of the page, which means the content copies the page has
            // made.
            return page.transform.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text).ToArray();
        }

        [Fact]
        public void ACharacterOpensItsCategoryPageOfTheProfilesFavouritesAndAContentTappedThereIsPlayedByTheApp()
        {
            using (var app = new AppScene())
            {
                AppScene.RunUntil("ApplicationRunning");
                Configuration.InvokeCallbacksOnMainThread = false; // the test's own calls, answered on their threads
                BackendStandIn.Account(app.Server, "mia@example.com");
                Configuration.InvokeCallbacksOnMainThread = true;
                app.Accounts.Manager.Authentication.AuthenticatePassword("mia@example.com", "Pencil-Tree-42", null);
                // Signing in is answered over frames, so the test waits for the account
                // information before reading its ID.
                Assert.True(Boot.FramesUntil(() => app.Accounts.Manager.Information.AccountInformation != null));
                int profile = app.SelectedProfile();
                long account = app.Accounts.Manager.Information.AccountInformation.ID;
                // The cache is cleared and the profile's saved file deleted, so the favourites
                // hold only the three contents 1001 to 1003 added next.
                FavouritesManager.ClearCache();
                File.Delete(FavouritesManager.GetProfileFavouritesSavePath(account, profile));
                FavouritesManager.GetProfileFavourites(account, profile).AddContent(new[] { 1001, 1002, 1003 }.Select(Library.Db.GetContentByID));
                GameObject home = AppScene.Screen("screen_HomeMenu");
                AppScene.Screen("screen_Favourites");
                // The home screen is made active before favourites, so going back from the menu
                // returns to home.
                ScreenManager.Global.SetActiveScreen("screen_HomeMenu");
                ScreenManager.Global.SetActiveScreen("screen_Favourites");

                FavouriteMenu menu = Menu();
                FavouriteCategoryPage[] pages = Pages(menu);
                Assert.All(pages, p => Assert.True(Interactive(p))); // the overview: every character can be tapped
                ((IPointerClickHandler)Character(pages[2])).OnPointerClick(new PointerEventData(EventSystem.current));
                Assert.Equal("FAVOURITES_ACTIVITIES".LT(), Boot.Get<Text>(menu, "titleText").text);
                Assert.Equal((true, true), (Boot.Get<Animator>(menu, "titleAnimator").GetBool("bShow"), Boot.Get<Animator>(menu, "contentAnimator").GetBool("show")));
                Assert.Equal(new[] { "Trace A" }, Shown(pages[2])); // the activity, not the song or the book
                Assert.Equal(new[] { false, false, true }, pages.Select(Interactive));
                AudioScene.Seconds(1.6f); // the masks move: the page's to its shown place, the others' to the menu's
                // After 1.6 seconds the masks of the two other pages sit at y 2 and the open
                // page's mask sits at y 1.
                Assert.Equal(new[] { 2f, 2f, 1f }, pages.Select(p => Boot.Get<Transform>(p, "maskTransform").position.y));

                // Tapping the shown content's button starts playback; the playback state's content
                // is 1002, the favourite activity.
                pages[2].transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
                AppScene.RunUntil("ContentPlaybackState");
                Assert.Equal(1002, Boot.Get<LearningLibrary.ContentPlaybackState>(UnityEngine.Object.FindObjectOfType<LearningLibrary.ContentPlayback>(), "contentPlaybackState").Content.ID);
                // Exiting returns the app to the running state before the menu goes back.
                ContentPlaybackRequest.IssueContentExitRequest();
                AppScene.RunUntil("ApplicationRunning");

                menu.GoBack(); // back to the overview, then to the previous screen
                Engine.Frame();
                // The first GoBack empties the open page and makes every character tappable again;
                // the second shows the home screen.
                Assert.Empty(Shown(pages[2]));
                Assert.All(pages, p => Assert.True(Interactive(p)));
                menu.GoBack();
                Assert.True(home.activeSelf);
            }
        }

        [Fact]
        public void WithNoAccountSignedInEveryCategoryIsEmpty()
        {
            using (var accounts = new AccountScene())
            {
                // After a library restart, with a new profile selected and nobody signed in, the
                // songs page that SetCategoryPage(1) opens shows its title but no content.
                Library.Restart();
                accounts.Store.Selection.SelectProfile(accounts.Store.Listing.AddProfile());
                FavouriteMenu menu = Menu();
                menu.SetCategoryPage(1);
                Assert.Equal("FAVOURITES_SONGS".LT(), Boot.Get<Text>(menu, "titleText").text);
                Assert.Empty(Shown(Pages(menu)[0]));
            }
        }

        /// <summary>A playback screen's loading listener as the screen holds it, with the loading screen it shows, hidden.</summary>
        static LoadingScreen Listener(GameObject screen, Type listener)
        {
            LoadingScreen loading = AppScene.LoadingScreen();
            // The loading screen is hidden and put under the screen, then handed to the listener
            // both as its progress object and as its loading screen.
            loading.gameObject.SetActive(false);
            loading.transform.SetParent(screen.transform);
            Boot.Add(screen, listener, ("loadingScreenProgress", loading.gameObject), ("load", loading));
            return loading;
        }

        [Fact]
        public void TheExerciseAndVideoListenersShowTheLoadingScreenWithTheDownloadUntilTheContentHasLoadedAndALoadingErrorCancelsIt()
        {
            using (var app = new AppScene())
            {
                AppScene.RunUntil("ApplicationRunning");
                LoadingScreen exercise = Listener(AppScene.Screen("screen_ContentPlayback"), typeof(ExercisePlayback));
                LoadingScreen video = Listener(new GameObject("Video Playback"), typeof(VideoPlayback)); // in application_playback_video's scene

                ContentPlaybackRequest.IssueContentPlaybackRequest(1002);
                // Requesting content 1002 shows both loading screens, which the test waits for
                // over frames.
                Assert.True(Boot.FramesUntil(() => exercise.gameObject.activeSelf && video.gameObject.activeSelf)); // LoadingStarted
                AppScene.RunUntil("ContentPlaybackState");
                Assert.All(new[] { exercise, video }, loading =>
                {
                    Assert.False(Boot.Get<GameObject>(loading, "progressBar").activeSelf); // LoadingCount 1 of 1 and LoadingProgress 1: the bar makes way for a done text
                    Assert.True(Boot.Get<bool>(loading, "backEnabled")); // LoadingShowBack
                });
                ContentApplication.IsContentFinishedLoading = true; // the exercise's scene has loaded
                Engine.Frame();
                Assert.False(exercise.gameObject.activeSelf || video.gameObject.activeSelf); // LoadingFinished
                ContentPlaybackRequest.IssueContentExitRequest();
                AppScene.RunUntil("ApplicationRunning");

                app.Server.Dispose(); // gone before the backend check notices: the video's download fails
                ContentPlaybackRequest.IssueContentPlaybackRequest(1001);
                // The state change is still in progress when the exercise's loading screen
                // appears; the run that follows ends in ApplicationRunning instead of playback.
                Assert.True(Boot.FramesUntil(() => AppScene.States.StateChangeInProgress && exercise.gameObject.activeSelf));
                AppScene.RunUntil("ApplicationRunning"); // LoadingError: the exercise listener's loading screen cancels the change
            }
        }

        [Fact]
        public void TheStorybookListenerShowsItsLoadingScreenFromTheBooksLoadingUntilTheReaderHasOpenedIt()
        {
            using (var app = new AppScene())
            {
                AppScene.RunUntil("ApplicationRunning");
                var loading = new GameObject("Loading Screen");
                loading.SetActive(false);
                GameObject screen = AppScene.Screen("screen_StorybookPlayback");
                loading.transform.SetParent(screen.transform);
                // The storybook listener takes a plain object as its loading screen, hidden and
                // placed under the storybook screen.
                Boot.Add(screen, typeof(StorybookPlayback), ("loadingScreen", loading));
                try
                {
                    ContentPlaybackRequest.IssueContentPlaybackRequest(1003);
                    Assert.True(Boot.FramesUntil(() => loading.activeSelf)); // LoadingStarted
                    // The book scene has to be loaded before the test marks the content as
                    // finished loading.
                    Assert.True(Boot.FramesUntil(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("CommonBookScene").isLoaded));
                    ContentApplication.IsContentFinishedLoading = true; // the reader of the book scene has opened the book
                    AppScene.RunUntil("StorybookPlaybackState");
                    Engine.Frame();
                    Assert.False(loading.activeSelf); // LoadingFinished
                    ContentPlaybackRequest.IssueContentExitRequest();
                    AppScene.RunUntil("ApplicationRunning");
                }
                finally
                {
                    // The listener is taken out of the communicator by its name, so its
                    // registration does not outlast this test's app.
                    GaldeVio.Communicator.UnregisterUser(GaldeVio.Communicator.FindUserByName("StorybookPlayback")); // registered once in Awake, for the app's run
                }
            }
        }
    }
}

/*
 * Runs the home menu in the engine and checks its music, sleep messages, daily buttons, favourites
 * button, learning path buttons, carousel video and scripting nodes. Each test builds a fresh
 * HomeMenuScene. The scene subscribes to playback requests, starts the music player on a title
 * playlist and waits until it is audible, creates three screens and keeps the video objects. Each
 * test selects a profile before calling Open, and builds LevelSelect only after Open. Dispose
 * removes the subscription and deletes every favourites file recorded through NoFavourites. The
 * first test calls the menu's methods directly, the second checks the daily draw, and the third
 * drives the same methods through a node graph run on screen activation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApplicationUI;
using Audio;
using Favourites;
using LibraryContent;
using LibraryContent.Database;
using Screens;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// 022's home menu as its scene holds it, over the account screens' CommonUI and the backend stand-in: the bundled
    /// content database (its first course "Letters" has six contents that are neither songs nor app links), the music
    /// player playing another playlist, the home and level select screens, and the home menu with its daily button
    /// prefab, carousel video, thumbnail, video buttons and favourites button.
    /// </summary>
    sealed class HomeMenuScene : IDisposable
    {
        /// <summary>
        /// The second test compares this array with the drawn buttons' IDs after sorting them, so
        /// the values here must stay in ascending order.
        /// </summary>
        public static readonly int[] DailyChoices = { 1002, 1003, 1004, 1008, 1009, 1010 }; // Letters' contents, less the song (1001) and the app link (1011)
        public readonly AccountScreens Ui = new AccountScreens();
        /// <summary>
        /// Counts and reads the messages sent on this channel. After Open the first test expects
        /// messages 2 then 1, and the node test expects four in all after a second initialization.
        /// </summary>
        public readonly BusRecorder Sleep = new BusRecorder("test.home.sleep", "PreventSleep");
        /// <summary>
        /// Filled by the subscription made in the constructor, so a daily button click shows up
        /// here as the content it asked to play.
        /// </summary>
        public readonly List<Content> Played = new List<Content>();
        /// <summary>
        /// Handed to the menu in Open as "list". It differs from the music player's starting
        /// "Title" playlist, so Plays("Home") shows that the menu switched playlists.
        /// </summary>
        public readonly MusicPlayerPlaylist Playlist = AudioScene.Playlist(AudioScene.Clip("Home", 3f));
        public readonly MusicPlayer Music;
        /// <summary>
        /// Scroll is the carousel parent that Daily searches for buttons. Favourites carries the
        /// Button whose interactable flag shows whether the profile has favourites.
        /// </summary>
        public readonly GameObject Scroll = new GameObject("Scroll"), Favourites = new GameObject("Favourites", typeof(Image), typeof(Button));
        /// <summary>
        /// The Video RectTransform is the one the full-screen animation resizes and moves.
        /// Thumbnail is hidden while the video plays and shown again when it stops.
        /// </summary>
        public readonly GameObject Video = new GameObject("Video", typeof(RectTransform), typeof(VideoPlayer)), Thumbnail = new GameObject("Thumbnail", typeof(RectTransform));
        /// <summary>
        /// Index 0 is the play button and index 1 the full-screen button. The node test checks
        /// positions and sprites in that order.
        /// </summary>
        public readonly GameObject[] VideoButtons = { new GameObject("Play", typeof(Image)), new GameObject("Full Screen", typeof(Image)) };
        public readonly Dictionary<string, GameObject> Screens = new Dictionary<string, GameObject>();
        /// <summary>
        /// Stays null until Open assigns it.
        /// </summary>
        public HomeMenuFunction Home;
        /// <summary>
        /// Save paths of each favourites file touched through NoFavourites. Dispose deletes them so
        /// no profile's favourites carry over to the next test.
        /// </summary>
        readonly List<string> favourites = new List<string>();

        /// <summary>
        /// The order of steps matters. Settings and the favourites cache are reset first. The
        /// playback subscription exists before any click. The music player starts on its own
        /// "Title" playlist, and the constructor blocks until that clip plays, so a later switch to
        /// "Home" can be seen.
        /// </summary>
        public HomeMenuScene()
        {
            SettingsTests.Restarted();
            FavouritesManager.ClearCache();
            ContentPlaybackRequest.OnContentPlaybackRequest += Played.Add;
            AudioScene.Master(AudioScene.Mixer());
            Music = (MusicPlayer)Boot.Add(new GameObject("Music Player"), typeof(MusicPlayer), ("channel", "Music"), ("playlist", AudioScene.Playlist(AudioScene.Clip("Title", 3f))), ("crossFade", 0.5f));
            // With playOnAwake off, the video only starts when OnVideoPlay is called, so the tests
            // can assert its state.
            Video.GetComponent<VideoPlayer>().playOnAwake = false;
            Video.GetComponent<VideoPlayer>().clip = new VideoClip(640, 360, 300, 30);
            // Builds the three screens that tests switch between: the home screen, the level
            // select screen and the screen whose activation runs the node graph.
            foreach (string id in new[] { "screen_HomeMenu", "screen_LevelSelectMenu", "screen_Nodes" }) Screens[id] = AppScene.Screen(id);
            Assert.True(Boot.FramesUntil(() => Plays("Title")));
        }

        /// <summary>The home screen shown, and the home menu awake on it (or beside it, where a script finds it by its name).</summary>
        public HomeMenuFunction Open(bool onScreen = true)
        {
            // The home screen is made active before the menu is created, so the menu wakes on the
            // current screen.
            Show("screen_HomeMenu");
            // An inactive parent keeps the DailyButton template from waking while it serves only
            // as a prefab for the menu to copy.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var daily = new GameObject("Daily Button", typeof(Image), typeof(DailyButton));
            daily.transform.SetParent(prefabs.transform);
            // The "Title" Text child is where the first test finds each copy's label, which should
            // be the content's type name.
            new GameObject("Title", typeof(Text)).transform.SetParent(daily.transform);
            // Screen builds the menu and sets each named field to the value paired with it. The
            // video button array and the learning path button array are the ones that later tests
            // read back with Boot.Get.
            Home = AccountScreens.Screen<HomeMenuFunction>("Home Menu", ("list", Playlist), ("dailyButtonPrefab", daily), ("scrollObject", Scroll),
                ("scrollMask", new GameObject("Scroll Mask", typeof(RectTransform))), ("video", Video), ("thumbnail", Thumbnail), ("VideoControlButton", VideoButtons),
                ("favoritesButton", Favourites), ("curve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), ("ScreenAnimationTime", 0.25f),
                ("learningPathButton", new[] { new GameObject("Learning Path", typeof(Animator)) }));
            // The controller gives the animator a "hide" bool, so the node test can read
            // GetBool("hide") after the button group animation.
            Boot.Get<GameObject[]>(Home, "learningPathButton")[0].GetComponent<Animator>().runtimeAnimatorController = MapScene.Controller(("hide", true));
            // When onScreen is false, the menu stays off the home screen, and the node graph
            // reaches it only through its name "Home Menu".
            if (onScreen) Home.transform.SetParent(Screens["screen_HomeMenu"].transform);
            return Home;
        }

        /// <summary>The level select menu with its course button.</summary>
        public LevelSelect LevelSelect(bool onScreen = true)
        {
            var select = AccountScreens.Screen<LevelSelect>("Level Select");
            // Places the course button under the level select object so it lives and deactivates
            // with it.
            Boot.Get<CourseButton>(select, "courseButton").transform.SetParent(select.transform);
            if (onScreen) select.transform.SetParent(Screens["screen_LevelSelectMenu"].transform);
            return select;
        }

        /// <summary>
        /// Switches screens through the global ScreenManager and fails the test if the switch does
        /// not show up within the frames FramesUntil allows.
        /// </summary>
        public static void Show(string screen)
        {
            ScreenManager.Global.SetActiveScreen(screen);
            Assert.True(Boot.FramesUntil(() => ScreenManager.Global.CurrentActiveScreen?.ScreenID == screen));
        }

        /// <summary>The daily buttons the home menu made, in the carousel.</summary>
        public DailyButton[] Daily { get { return Scroll.GetComponentsInChildren<DailyButton>(); } }

        /// <summary>Whether the music player plays the clip, or any clip when none is named.</summary>
        public bool Plays(string clip = null) { return Music.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && (clip == null || s.clip.name == clip)); }

        /// <summary>A kid's profile on the logged-in account, selected, with no favourites yet; its account's id.</summary>
        public (long account, int profile) Kid()
        {
            // Makes the account, logs it in and selects its only profile. Single() fails if the
            // account does not hold exactly one profile.
            Ui.AccountMade("Mia");
            Ui.LogIn(1);
            int profile = Ui.Store.Listing.Profiles.Single();
            Ui.Store.Selection.SelectProfile(profile);
            long account = Ui.Accounts.Manager.Information.AccountInformation.ID;
            NoFavourites(account, profile);
            return (account, profile);
        }

        /// <summary>The profile's favourites, none kept from before, and none left after the test.</summary>
        public ProfileFavourites NoFavourites(long account, int profile)
        {
            // The path is recorded before the file is deleted, so Dispose also removes whatever
            // the test saves there later.
            favourites.Add(FavouritesManager.GetProfileFavouritesSavePath(account, profile));
            File.Delete(favourites.Last());
            // With the file gone, this returns an empty favourites list for the profile.
            return FavouritesManager.GetProfileFavourites(account, profile);
        }

        public void Dispose()
        {
            // The handler is removed first, so playback requests from a later test never reach
            // this scene's list.
            ContentPlaybackRequest.OnContentPlaybackRequest -= Played.Add;
            Sleep.Dispose();
            Ui.Dispose();
            // The cache is cleared before the files are deleted, so no cached favourites outlive
            // their files.
            FavouritesManager.ClearCache();
            favourites.ForEach(File.Delete);
        }
    }

    [Collection("Engine")]
    public class HomeMenuTests : IDisposable
    {
        readonly HomeMenuScene scene = new HomeMenuScene();

        public void Dispose()
        {
            scene.Dispose();
        }

        /// <summary>
        /// Walks one kid's session from start to end: waking the menu, its daily buttons, subject
        /// and course selection through the level select and back, then the carousel video's play,
        /// pause, full screen and end.
        /// </summary>
        [Fact]
        public void TheHomeMenuPlaysItsMusicAppliesSleepModeMakesSixDailyButtonsPlaysThemOpensALevelSelectThatSelectsTheCourseAndPlaysItsVideoFullScreen()
        {
            var (account, mia) = scene.Kid();
            HomeMenuFunction home = scene.Open();

            // Open swaps the music player to the menu's "Home" playlist. This waits frames until
            // that clip is heard.
            Assert.True(Boot.FramesUntil(() => scene.Plays("Home")));
            Assert.Equal(new object[] { 2, 1 }, scene.Sleep.Received.Select(r => r.message));
            Assert.Equal(1f, (float)scene.Sleep.Received[0].args[0]); // sleep mode off: the default timeout
            DailyButton[] daily = scene.Daily;
            Assert.Equal(6, daily.Length);
            foreach (DailyButton button in daily)
            {
                // Each button's image is the same sprite object the icon manager hands out
                // synchronously for its content.
                Assert.Same(ContentApplication.IconManager.GetIconSync(button.DailyButtonContent, out bool _), button.GetComponent<Image>().sprite);
                Assert.Equal(button.DailyButtonContent.TypeName, button.transform.Find("Title").GetComponent<Text>().text);
            }
            Assert.False(scene.Favourites.GetComponent<Button>().interactable); // no favourites yet

            // Any button would do. The request it raises must be the only one recorded, carrying
            // that button's content.
            daily[4].ClickDailyButton();
            Assert.Equal(new[] { daily[4].DailyButtonContent }, scene.Played);

            // The subject index is stored as a string in the selected profile's data.
            home.SelectSubject(2);
            Assert.Equal("2", scene.Ui.Store.Data.GetProfileData(mia).SelectedSubject);

            // The second learning path button: the level select menu, its course button on the second course.
            LevelSelect select = scene.LevelSelect();
            var course = Boot.Get<CourseButton>(select, "courseButton");
            // Index 1 is the second learning path button. It switches to the level select screen,
            // and the course selected later is stored as "12".
            home.OnClickLearningPathButton(1);
            Assert.True(Boot.FramesUntil(() => ScreenManager.Global.CurrentActiveScreen.ScreenID == "screen_LevelSelectMenu"));
            // One more frame after the screen switch lets the home menu deactivate before
            // isActiveAndEnabled is checked.
            Engine.Frame();
            Assert.False(home.isActiveAndEnabled);
            select.Initialize();
            course.SelectCourse();
            Assert.Equal("12", scene.Ui.Store.Data.GetProfileData(mia).SelectedCourse);
            FavouritesManager.GetProfileFavourites(account, mia).AddContent(1003);
            select.OnClose();
            Assert.True(Boot.FramesUntil(() => home.isActiveAndEnabled));
            Assert.True(scene.Favourites.GetComponent<Button>().interactable); // the favourite shows on the way back
            Assert.Equal(6, scene.Daily.Length); // made once

            // The carousel video plays, pausing the music, pauses, and goes full screen and back.
            VideoPlayer video = scene.Video.GetComponent<VideoPlayer>();
            // OnVideoPlay toggles playback. The first call plays and hides the thumbnail, and the
            // music then falls silent.
            home.OnVideoPlay();
            Assert.True(video.isPlaying);
            Assert.False(scene.Thumbnail.activeSelf);
            Assert.True(Boot.FramesUntil(() => !scene.Plays()));
            // The second call pauses and sets the state to Paused, and the "Home" music resumes.
            home.OnVideoPlay();
            Assert.Equal((false, HomeMenuFunction.VideoPlaybackState.Paused), (video.isPlaying, home.VideoStateValue));
            Assert.True(Boot.FramesUntil(() => scene.Plays("Home")));
            // PlayFullScreenAnimation also toggles. This call enlarges the video frame and
            // thumbnail to 1280 by 720 and turns the mask off. The next call returns the frame to
            // 600 by 340 at the origin and turns the mask back on.
            home.PlayFullScreenAnimation();
            Assert.True(Boot.FramesUntil(() => !home.FullScreenAnimation));
            RectTransform frame = (RectTransform)scene.Video.transform;
            Assert.Equal((new Vector2(1280f, 720f), new Vector3(-297f, 170f, 0f), true), (frame.sizeDelta, frame.localPosition, home.FullScreenValue));
            Assert.Equal(new Vector2(1280f, 720f), ((RectTransform)scene.Thumbnail.transform).sizeDelta);
            Assert.False(Boot.Get<Mask>(home, "videoMask").enabled);
            home.PlayFullScreenAnimation();
            Assert.True(Boot.FramesUntil(() => !home.FullScreenAnimation));
            Assert.Equal((new Vector2(600f, 340f), Vector3.zero, false), (frame.sizeDelta, frame.localPosition, home.FullScreenValue));
            Assert.True(Boot.Get<Mask>(home, "videoMask").enabled);
            home.OnVideoPlay(); // played to its end: stopped, and the music back
            // With the time set just before the clip ends, the menu is expected to reach Stop by
            // itself and bring back the "Home" music.
            video.time = 9.9;
            Assert.True(Boot.FramesUntil(() => home.VideoStateValue == HomeMenuFunction.VideoPlaybackState.Stop && scene.Plays("Home")));
        }

        /// <summary>
        /// Without an account, the menu still draws its daily buttons, and the favourites button
        /// stays off even when the local profile has a favourite.
        /// </summary>
        [Fact]
        public void TheDailyButtonsHoldEachOfTheFirstCoursesContentsOnceLeavingOutSongsAndAppLinksAndWithNoAccountTheFavouritesButtonIsOff()
        {
            // The local profile is added and selected without logging in, so its favourites are
            // saved under account 0.
            int local = scene.Ui.Store.Listing.AddProfile();
            scene.Ui.Store.Selection.SelectProfile(local);
            scene.NoFavourites(0, local).AddContent(1003); // a guest's, on no account

            scene.Open();

            Content[] chosen = scene.Daily.Select(b => b.DailyButtonContent).ToArray();
            // Sorting the drawn IDs makes the check independent of the random draw. It also fails
            // on a duplicate or a missing content.
            Assert.Equal(HomeMenuScene.DailyChoices, chosen.Select(c => c.ID).OrderBy(id => id)); // whatever the draws
            // The contents' grandparent must be the course with ID 11, the first course.
            Assert.All(chosen, c => Assert.Same(Library.Db.GetCourseByID(11), c.Parent.Parent));
            Assert.False(scene.Favourites.GetComponent<Button>().interactable);
            // Slot 1 of favoritesButtonImage is the sprite the button shows while it is off.
            Assert.Same(Boot.Get<Sprite[]>(scene.Home, "favoritesButtonImage")[1], scene.Favourites.GetComponent<Image>().sprite);
        }

        /// <summary>
        /// Drives the home menu and level select through scripting nodes. Each activation of the
        /// graph takes the branch chosen by the ButtonVideo value, and the first run ends by
        /// setting it to true.
        /// </summary>
        [Fact]
        public void TheHomeMenuAndLevelSelectNodesCallSetAndGetTheirScreens()
        {
            HomeMenuFunction home = scene.Open(onScreen: false);
            LevelSelect select = scene.LevelSelect(onScreen: false);
            var probe = new GameObject("Probe", typeof(Text));
            // The level select reads this preference, and index 1 resolves to course 12, as
            // checked at the end.
            PlayerPrefs.SetInt("LearningLibrary.UI.SelectedCourse", 1); // as the home menu's second learning path button left it
            // Home is the port fragment that names the menu object for every home menu node. N is
            // the namespace prefix, used on the type names that carry one.
            const string Home = "\"homeMenuFunction\": \"Home Menu\"", N = "ApplicationUI.HomeMenuFunction";
            // On the first activation, full? and buttonVideo? are both false, so the flow runs
            // from setFull through init and ends at setButtonVideo. The data link sends the read
            // video state into the probe Text. On the next activation, buttonVideo? is true, so
            // the flow runs unButtonVideo, thumbOn, fade, toFull, wait, levels and close.
            CalmScene.Host(@"{
                ""nodes"": [
                    { ""id"": ""activated"", ""type"": ""Screens.ScriptingNodes.ScreenActivatedEvent"" },
                    { ""id"": ""full?"", ""type"": ""HomeMenuFunctionGetFullScreenValue"", ""ports"": { " + Home + @" } },
                    { ""id"": ""buttonVideo?"", ""type"": ""HomeMenuFunctionGetButtonVideo"", ""ports"": { " + Home + @" } },
                    { ""id"": ""setFull"", ""type"": """ + N + @"SetFullScreenValue"", ""ports"": { " + Home + @", ""fullScreenValue"": true } },
                    { ""id"": ""full?2"", ""type"": ""HomeMenuFunctionGetFullScreenValue"", ""ports"": { " + Home + @" } },
                    { ""id"": ""playing"", ""type"": """ + N + @"SetVideoStateValue"", ""ports"": { " + Home + @", ""videoStateValue"": ""Playing"" } },
                    { ""id"": ""state"", ""type"": ""HomeMenuFunctionGetVideoStateValue"", ""ports"": { " + Home + @" } },
                    { ""id"": ""probe"", ""type"": ""CalmScript.TextSetText"", ""ports"": { ""text"": ""Probe"" } },
                    { ""id"": ""place"", ""type"": """ + N + @"CallSetButtonFullScreen"", ""ports"": { " + Home + @", ""playButtonPos"": { ""x"": 1, ""y"": 2, ""z"": 0 }, ""fullScreenButtonPos"": { ""x"": 3, ""y"": 4, ""z"": 0 } } },
                    { ""id"": ""playSprite"", ""type"": ""HomeMenuFunctionCallChangePlayButtonSprite"", ""ports"": { " + Home + @", ""sprite"": true } },
                    { ""id"": ""fullSprite"", ""type"": ""HomeMenuFunctionCallChangeFullScreenButtonSprite"", ""ports"": { " + Home + @", ""sprite"": false } },
                    { ""id"": ""thumbOff"", ""type"": """ + N + @"CallThumbnailSetActiveFalse"", ""ports"": { " + Home + @" } },
                    { ""id"": ""group"", ""type"": ""HomeMenuFunctionCallButtonGroupChangeAnimation"", ""ports"": { " + Home + @" } },
                    { ""id"": ""stop"", ""type"": """ + N + @"SetVideoStateValue"", ""ports"": { " + Home + @", ""videoStateValue"": ""Stop"" } },
                    { ""id"": ""unFull"", ""type"": """ + N + @"SetFullScreenValue"", ""ports"": { " + Home + @", ""fullScreenValue"": false } },
                    { ""id"": ""lock"", ""type"": """ + N + @"CallOnKidsLockPupupShow"", ""ports"": { " + Home + @" } },
                    { ""id"": ""init"", ""type"": """ + N + @"CallInitialize"", ""ports"": { " + Home + @" } },
                    { ""id"": ""setButtonVideo"", ""type"": """ + N + @"SetButtonVideo"", ""ports"": { " + Home + @", ""buttonVideo"": true } },
                    { ""id"": ""unButtonVideo"", ""type"": """ + N + @"SetButtonVideo"", ""ports"": { " + Home + @", ""buttonVideo"": false } },
                    { ""id"": ""thumbOn"", ""type"": """ + N + @"CallThumbnailSetActiveTrue"", ""ports"": { " + Home + @" } },
                    { ""id"": ""fade"", ""type"": ""HomeMenuFunctionCallDoVideoButtonAnimation"", ""ports"": { " + Home + @" } },
                    { ""id"": ""toFull"", ""type"": ""HomeMenuFunctionCallDoFullScreenAnimation"", ""ports"": { " + Home + @" } },
                    { ""id"": ""wait"", ""type"": """ + N + @"CallVideoButtonWait"", ""ports"": { " + Home + @" } },
                    { ""id"": ""levels"", ""type"": ""ApplicationUI.LevelSelectCallInitialize"", ""ports"": { ""levelSelect"": ""Level Select"" } },
                    { ""id"": ""close"", ""type"": ""ApplicationUI.LevelSelectCallOnClose"", ""ports"": { ""levelSelect"": ""Level Select"" } }
                ],
                ""flow"": [
                    { ""from"": ""activated"", ""to"": ""full?"" },
                    { ""from"": ""full?"", ""output"": ""false"", ""to"": ""buttonVideo?"" },
                    { ""from"": ""buttonVideo?"", ""output"": ""false"", ""to"": ""setFull"" },
                    { ""from"": ""setFull"", ""to"": ""full?2"" },
                    { ""from"": ""full?2"", ""output"": ""true"", ""to"": ""playing"" },
                    { ""from"": ""playing"", ""to"": ""state"" },
                    { ""from"": ""state"", ""to"": ""probe"" },
                    { ""from"": ""probe"", ""to"": ""place"" },
                    { ""from"": ""place"", ""to"": ""playSprite"" },
                    { ""from"": ""playSprite"", ""to"": ""fullSprite"" },
                    { ""from"": ""fullSprite"", ""to"": ""thumbOff"" },
                    { ""from"": ""thumbOff"", ""to"": ""group"" },
                    { ""from"": ""group"", ""to"": ""stop"" },
                    { ""from"": ""stop"", ""to"": ""unFull"" },
                    { ""from"": ""unFull"", ""to"": ""lock"" },
                    { ""from"": ""lock"", ""to"": ""init"" },
                    { ""from"": ""init"", ""to"": ""setButtonVideo"" },
                    { ""from"": ""buttonVideo?"", ""output"": ""true"", ""to"": ""unButtonVideo"" },
                    { ""from"": ""unButtonVideo"", ""to"": ""thumbOn"" },
                    { ""from"": ""thumbOn"", ""to"": ""fade"" },
                    { ""from"": ""fade"", ""to"": ""toFull"" },
                    { ""from"": ""toFull"", ""to"": ""wait"" },
                    { ""from"": ""wait"", ""to"": ""levels"" },
                    { ""from"": ""levels"", ""to"": ""close"" }
                ],
                ""data"": [ { ""from"": ""state"", ""output"": ""videoStateValue"", ""to"": ""probe"", ""input"": ""text_2"" } ]
            }");
            GameObject[] buttons = scene.VideoButtons;

            // First run: the values set and read back, the buttons placed and drawn, the thumbnail hidden, the learning
            // path buttons told to hide, the kids lock shown, the menu initialized again (the sleep mode applied again).
            CalmScene.Activate("screen_Nodes");
            Assert.Equal("Playing", probe.GetComponent<Text>().text);
            Assert.Equal((new Vector3(1f, 2f, 0f), new Vector3(3f, 4f, 0f)), (buttons[0].transform.localPosition, buttons[1].transform.localPosition));
            Assert.Same(Boot.Get<Sprite[]>(home, "playButton")[0], buttons[0].GetComponent<Image>().sprite);
            Assert.Same(Boot.Get<Sprite[]>(home, "fullScreenButton")[1], buttons[1].GetComponent<Image>().sprite);
            Assert.False(scene.Thumbnail.activeSelf);
            Assert.True(Boot.Get<GameObject[]>(home, "learningPathButton")[0].GetComponent<Animator>().GetBool("hide"));
            Assert.True(Boot.Get<GameObject>(home, "kidsLockGameObject").activeSelf);
            Assert.Equal(4, scene.Sleep.Received.Count);
            // Initializing again does not add daily buttons; there are still six.
            Assert.Equal(6, scene.Daily.Length);
            Assert.Equal((true, false, HomeMenuFunction.VideoPlaybackState.Stop), (home.ButtonVideo, home.FullScreenValue, home.VideoStateValue));

            // Second run: the thumbnail back (the video stopped), the video buttons faded out, the video full screen,
            // the buttons' wait started, the level select set to the chosen course and closed, back to the previous screen.
            CalmScene.Activate("screen_LevelSelectMenu");
            // Waits until the full-screen animation and the button fade have finished, and until
            // close has returned to screen_Nodes.
            Assert.True(Boot.FramesUntil(() => !home.FullScreenAnimation && !home.ButtonVideo && ScreenManager.Global.CurrentActiveScreen.ScreenID == "screen_Nodes"));
            Assert.True(scene.Thumbnail.activeSelf);
            Assert.False(buttons[0].activeSelf || buttons[1].activeSelf);
            Assert.Equal((true, new Vector2(1280f, 720f)), (home.FullScreenValue, ((RectTransform)scene.Video.transform).sizeDelta));
            // The wait node leaves a coroutine stored on the menu.
            Assert.NotNull(Boot.Get<System.Collections.IEnumerator>(home, "videoCoroutineControl"));
            Assert.Equal(12, Boot.Get<CourseButton>(select, "courseButton").CourseID);
        }
    }
}

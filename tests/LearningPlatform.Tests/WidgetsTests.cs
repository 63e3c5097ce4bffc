/*
 * Tests scene widgets by building their GameObjects, setting their private fields through Boot
 * helpers, and then driving touches, mouse input and engine frames while checking transforms,
 * flags, sounds and texts. Touch, Drag and Lift feed a single finger into Input and step frames,
 * and Playing lists the clips an AudioMaster's child sources are playing. Each test starts from a
 * fresh boot, a library restart or a new map scene. The tests that change a static event,
 * PlayerPrefs or environment variables undo the change before they finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ApplicationUI;
using Audio;
using CurlysWeather;
using LibraryContent;
using LibraryContent.Database;
using Screens;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Versioning;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>022's small UI widgets as their scenes hold them: swipe input and its page view, the freemium page
    /// navigation, click-to-play buttons, the back button, the system camera switch, the tutorial, the version popup,
    /// the two-layer stack, the toggles, and the animations of the menus.</summary>
    [Collection("Engine")]
    public class WidgetsTests
    {
        /// <summary>
        /// Replaces the touch list with one finger, id 0, in the given phase, then runs that many
        /// frames.
        /// </summary>
        static void Touch(Vector2 at, TouchPhase phase, int frames = 1)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = at, phase = phase });
            Engine.RunFrames(frames);
        }

        /// <summary>A finger put down at one point, moved to the other and held there for a few frames.</summary>
        static void Drag(Vector2 from, Vector2 to)
        {
            Touch(from, TouchPhase.Began);
            Touch(to, TouchPhase.Moved, 3);
        }

        static void Lift(Vector2 at)
        {
            Touch(at, TouchPhase.Ended);
            // Clears the touches after the Ended frame, so later frames see no finger at all.
            Input.SetTouches();
        }

        static AudioClip[] Playing(AudioMaster master)
        {
            // Keeps only the sources that are playing, in child order, and returns their clips.
            return master.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip).ToArray();
        }

        [Fact]
        public void ASwipeMovesThePagesSnappingToTheNearestAndTheFreemiumNavigationFollowsWithItsDotsAndButtons()
        {
            Boot.Fresh();
            // A swipeScaleX of 14 makes a full 1920-pixel screen width of drag worth 14 units.
            // Half the screen therefore gives 7, and 1920/14 pixels gives one unit.
            var input = (SwipeInput)Boot.Add(new GameObject("Swipe Input"), typeof(SwipeInput), ("swipeScaleX", 14f));
            // Three pages at 0, 10 and 20 units.
            var view = (SwipeMove)Boot.Add(new GameObject("Pages"), typeof(SwipeMove), ("swipeInput", input), ("pageLocations", new[] { 0f, 10f, 20f }));
            // NavigationPage is a private nested type, so the pages are built and filled by
            // reflection.
            Type pageType = typeof(FreemiumNavigation).GetNestedType("NavigationPage", BindingFlags.NonPublic);
            Array pages = Array.CreateInstance(pageType, 3);
            var dots = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                dots[i] = new GameObject("Dot " + i, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
                // The dots start 20 apart, at 0, 20 and 40.
                dots[i].transform.localPosition = new Vector3(20f * i, 0f, 0f);
                object page = Activator.CreateInstance(pageType, true);
                Boot.Set(page, "pageButton", dots[i]);
                Boot.Set(page, "isEnabled", i < 2); // the third page is for members
                pages.SetValue(page, i);
            }
            var navigation = AccountScreens.Screen<FreemiumNavigation>("Navigation", ("swipeMove", view), ("pages", pages));
            GameObject prev = Boot.Get<Button>(navigation, "prevButton").gameObject, next = Boot.Get<Button>(navigation, "nextButton").gameObject;
            Engine.Frame();

            Drag(new Vector2(1440f, 500f), new Vector2(480f, 500f)); // half the screen to the left: 7 units
            Assert.True(input.IsSwiping);
            // A leftward drag moves the view toward higher positions while the finger is still
            // down.
            Assert.Equal(7f, view.transform.localPosition.x, 3);
            Lift(new Vector2(480f, 500f));
            Engine.RunFrames(10);
            // Released at 7, the view is nearer the page at 10 than the one at 0, so it snaps to
            // index 1 within ten frames and the swipe ends.
            Assert.Equal((10f, 1, false), (view.transform.localPosition.x, view.PageIndex, input.IsSwiping));
            Assert.Equal((true, false), (prev.activeSelf, next.activeSelf)); // the next page is locked
            // Only the selected dot grows, to 1.2.
            Assert.Equal(new[] { 1f, 1.2f, 1f }, dots.Select(d => (float)Math.Round(d.transform.localScale.x, 3)));
            // Around the selected middle dot, the outer ones move 5 further out: 0 becomes -5 and
            // 40 becomes 45.
            Assert.Equal(new[] { -5f, 20f, 45f }, dots.Select(d => (float)Math.Round(d.transform.localPosition.x, 3)));

            navigation.SetPagePrev();
            Engine.RunFrames(10);
            // Back on the first page, the previous button hides and the next one shows, because
            // page 1 is enabled.
            Assert.Equal((0f, 0, false, true), (view.transform.localPosition.x, view.PageIndex, prev.activeSelf, next.activeSelf));
            Drag(new Vector2(960f, 500f), new Vector2(960f + 1920f / 14f, 500f)); // a unit before the first page: the edge gives half
            Assert.Equal(-0.5f, view.transform.localPosition.x, 3);
            Lift(new Vector2(960f + 1920f / 14f, 500f));
            Engine.RunFrames(5);
            // After the release past the edge, the view springs back to the first page within five
            // frames.
            Assert.Equal((0f, 0), (view.transform.localPosition.x, view.PageIndex));
        }

        [Fact]
        public void AClickOnAContentButtonRequestsItsPlaybackUnlessASwipeCancelsThePress()
        {
            Library.Restart();
            var played = new List<Content>();
            // Collects every requested content. The handler is removed in finally so later tests
            // don't append to this list.
            ContentPlaybackRequest.OnContentPlaybackRequest += played.Add;
            try
            {
                // The camera sits 10 units in front of the origin, where the button's 4 by 4
                // collider lies, so a press at the screen centre reaches the button.
                new GameObject("Main Camera", typeof(Camera)).transform.position = new Vector3(0f, 0f, -10f);
                // At a scale of 20, one unit is 96 of the 1920 pixels. A 50-pixel move is then
                // about 0.52 units and a 200-pixel move about 2.08.
                var input = (SwipeInput)Boot.Add(new GameObject("Swipe Input"), typeof(SwipeInput), ("swipeScaleX", 20f), ("swipeScaleY", 20f));
                var button = new GameObject("Content Button", typeof(BoxCollider), typeof(AudioSource), typeof(Animator));
                button.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
                var animator = button.GetComponent<Animator>();
                animator.runtimeAnimatorController = MapScene.Controller(("size_up", false));
                AudioClip click = AudioScene.Clip("click", 0.2f);
                Boot.Add(button, typeof(ClickPlayContent), ("contentID", 1001), ("clickableAnimator", animator), ("clickAudio", click), ("swipeInput", input));
                Vector2 centre = new Vector2(960f, 540f);
                // Sets the pointer position and held state, then runs two frames so the press or
                // release is seen.
                void Mouse(Vector2 at, bool held) { Input.SetMouse(at, held); Engine.RunFrames(2); }

                Mouse(centre, true);
                // Pressing the button raises its size_up flag.
                Assert.True(animator.GetBool("size_up"));
                Mouse(centre + new Vector2(50f, 0f), true); // a wobble of half a unit is no swipe
                Mouse(centre + new Vector2(50f, 0f), false);
                Assert.Equal(new[] { 1001 }, played.Select(c => c.ID));
                // The release plays the content once, drops size_up and plays the click clip on
                // the button's own AudioSource.
                Assert.Equal((false, true, click), (animator.GetBool("size_up"), button.GetComponent<AudioSource>().isPlaying, button.GetComponent<AudioSource>().clip));

                Mouse(centre, true);
                Mouse(centre + new Vector2(200f, 0f), true); // two units: a swipe
                Assert.True(input.IsSwiping);
                // Once the drag becomes a swipe, the press is cancelled and the button shrinks
                // back.
                Assert.False(animator.GetBool("size_up"));
                Mouse(centre + new Vector2(200f, 0f), false);
                // Releasing after a swipe requests nothing more, so the list still holds only the
                // first playback.
                Assert.Single(played);
            }
            finally
            {
                ContentPlaybackRequest.OnContentPlaybackRequest -= played.Add;
            }
        }

        [Fact]
        public void AScreenWithItsOwnCameraTurnsTheSystemCameraOffAndItsBackButtonReturnsToThePreviousScreen()
        {
            Boot.Fresh();
            // The app's own main camera, taken from its private field.
            GameObject systemCamera = Boot.Get<GameObject>(Boot.App(), "appMainCamera");
            AppScene.Screen("screen_HomeMenu");
            GameObject map = AppScene.Screen("screen_LearningPath");
            var back = new GameObject("Back Button", typeof(Image), typeof(Button), typeof(BackButton));
            back.transform.SetParent(map.transform);
            // A camera carrying DisableSystemCamera inside the map screen, so the system camera
            // should be off whenever that screen is active.
            new GameObject("Map Camera", typeof(Camera), typeof(DisableSystemCamera)).transform.SetParent(map.transform);
            ScreenManager.Global.SetActiveScreen("screen_HomeMenu");
            Assert.True(systemCamera.activeSelf);

            ScreenManager.Global.SetActiveScreen("screen_LearningPath");
            Assert.False(systemCamera.activeSelf);
            back.GetComponent<BackButton>().OnBackButton(); // the button's click
            // The back button returns to the screen that was active before the map.
            Assert.Equal("screen_HomeMenu", ScreenManager.Global.CurrentActiveScreen.ScreenID);
            Assert.False(map.activeSelf);
            // With the map screen inactive again, the system camera is back on.
            Assert.True(systemCamera.activeSelf);
        }

        [Fact]
        public void TheTutorialShowsUntilClosedWithNeverAgainTickedAndTheVersionPopupShowsTheBuildsVersion()
        {
            Boot.Fresh();
            const string key = "tutorial_home_menu";
            // Removing the key makes the first tutorial behave as if it had never been closed.
            PlayerPrefs.DeleteKey(key);
            // Builds a new Tutorial each time and runs a frame so its start-up reads the stored
            // key.
            Tutorial Show() { var t = AccountScreens.Screen<Tutorial>("Tutorial", ("keyValueName", key)); Engine.Frame(); return t; }

            Tutorial first = Show();
            Assert.True(first.gameObject.activeSelf);
            first.OnClose();
            // Closing without the never-again toggle stores "False", and the next tutorial still
            // shows.
            Assert.Equal((false, "False"), (first.gameObject.activeSelf, PlayerPrefs.GetString(key)));
            Tutorial second = Show(); // closed without ticking: shown again
            Assert.True(second.gameObject.activeSelf);
            Boot.Get<ToggleSound>(second, "toggle").isOn = true;
            second.OnNeverShowClose();
            // With the toggle on, OnNeverShowClose followed by OnClose stores "True", so the third
            // tutorial starts hidden with its toggle restored on.
            second.OnClose();
            Tutorial third = Show();
            Assert.Equal((false, true, "True"), (third.gameObject.activeSelf, Boot.Get<ToggleSound>(third, "toggle").isOn, PlayerPrefs.GetString(key)));
            // The key is removed so other tests start with no stored answer.
            PlayerPrefs.DeleteKey(key);

            // Version data is refreshed before the popup reads it.
            VersionInfo.Refresh();
            // Reads the popup's seven Text fields in this fixed order, which the expected arrays
            // follow.
            string[] Texts(VersionInfoPopup p) { return new[] { "unityVersionText", "revisionText", "releaseNameText", "versionText", "ciUsedText", "ciBuildNumberText", "versionCodeText" }.Select(f => Boot.Get<Text>(p, f).text).ToArray(); }
            var popup = AccountScreens.Screen<VersionInfoPopup>("Version Info");
            Engine.Frame();
            Assert.Equal(new[] { Application.unityVersion, "0", "", "1.0.0.0", "N/A", "", "N/A" }, Texts(popup));
            popup.Hide();
            // Hide and Show toggle the inner popupObject rather than the component's own object.
            Assert.False(Boot.Get<GameObject>(popup, "popupObject").activeSelf);
            popup.Show();
            Assert.True(Boot.Get<GameObject>(popup, "popupObject").activeSelf);
            // With the platform set to Android, the last field, the version code, gets a value
            // instead of "N/A". The variable is cleared in finally.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
            try
            {
                var android = AccountScreens.Screen<VersionInfoPopup>("Version Info");
                Engine.Frame();
                Assert.Equal("1", Texts(android)[6]); // Android's version code
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
            }
        }

        [Fact]
        public void TheTwoLayerStackMovesAProfileStepToItsDepthAndTogglesClickWithTheButtonSoundAndShowTheirState()
        {
            Boot.Fresh();
            // The master's child sources are what Playing inspects after the toggle click.
            AudioMaster master = AudioScene.Master(AudioScene.Mixer());
            AudioClip click = AudioScene.Clip("click", 0.2f);
            // The navigation helper holds the click clip, and CommonUI points to that helper. The
            // toggle click is then expected to play exactly that clip.
            Component helper = Boot.Add(new GameObject("Navigation"), typeof(ScreenNavigationHelper), ("audioClip", click));
            Boot.Add(new GameObject("CommonUI"), typeof(CommonUI), ("navigation", helper));
            GameObject[] depths = { new GameObject("Normal"), new GameObject("High"), new GameObject("Camera Front") };
            GameObject[] steps = { new GameObject("User Name"), new GameObject("Exam Level"), new GameObject("My Picture") };
            var stack = (TwoLayerObjectStack)Boot.Add(new GameObject("Profile Create"), typeof(TwoLayerObjectStack), ("depthGameObjectArray", depths), ("profileCreateStepArray", steps));
            // Given only two empty depths, this stack is expected to disable itself.
            var broken = (TwoLayerObjectStack)Boot.Add(new GameObject("Two Depths"), typeof(TwoLayerObjectStack), ("depthGameObjectArray", new GameObject[2]), ("profileCreateStepArray", steps));
            // The static instance is cleared so the new TogglePosChange registers as the one the
            // checks below reach.
            TogglePosChange.Instance = null;
            GameObject[] tabs = Enumerable.Range(0, 3).Select(i => new GameObject("Tab " + i, typeof(RectTransform))).ToArray();
            var tabsLayout = (TogglePosChange)Boot.Add(new GameObject("Tabs"), typeof(TogglePosChange), ("toggleObjects", tabs));
            var toggle = new GameObject("HD Video", typeof(Image), typeof(ToggleSound)).GetComponent<ToggleSound>();
            GameObject label = new GameObject("On Label");
            Image background = new GameObject("Background", typeof(Image)).GetComponent<Image>(), checkmark = new GameObject("Checkmark", typeof(Image)).GetComponent<Image>();
            Boot.Add(toggle.gameObject, typeof(ToggleObject), ("toggle", toggle), ("toggleObject", label), ("background", background), ("checkmark", checkmark));
            Engine.Frame();
            Transform[] Parents() { return steps.Select(s => s.transform.parent).ToArray(); }

            // Every profile step starts under the Normal depth.
            Assert.Equal(new[] { depths[0].transform, depths[0].transform, depths[0].transform }, Parents());
            stack.OnDepthHigh();
            // OnDepthHigh moves only the second step, Exam Level, to the High depth.
            Assert.Equal(new[] { depths[0].transform, depths[1].transform, depths[0].transform }, Parents());
            stack.OnCameraFrontDepth();
            // OnCameraFrontDepth moves My Picture to Camera Front and returns Exam Level to
            // Normal.
            Assert.Equal(new[] { depths[0].transform, depths[0].transform, depths[2].transform }, Parents());
            Assert.False(broken.enabled); // not three depths: it turns itself off

            // In the off state the label and checkmark are hidden and the background shows. The
            // click reverses all three.
            Assert.Equal((false, true, false), (label.activeSelf, background.gameObject.activeSelf, checkmark.gameObject.activeSelf));
            toggle.OnPointerClick(new PointerEventData(null));
            Engine.Frame();
            Assert.True(toggle.isOn);
            Assert.Equal(new[] { click }, Playing(master));
            Assert.Equal((true, false, true), (label.activeSelf, background.gameObject.activeSelf, checkmark.gameObject.activeSelf));

            Assert.Same(tabsLayout, TogglePosChange.Instance);
            TogglePosChange.Instance.ReScale(tabs[1]);
            // ReScale widens the chosen tab to 313 and sets the others to 175.
            Assert.Equal(new[] { 175f, 313f, 175f }, tabs.Select(t => ((RectTransform)t.transform).sizeDelta.x));
        }

        [Fact]
        public void TheMenusAnimationsMoveTheirObjectsAndTheLevelButtonMovesTheMapsLevelsAndAPopupHidesOnATouchOutside()
        {
            using (var scene = new MapScene())
            {
                scene.Open(11); // "Letters": two levels
                // The first flower slot is null, and the two levels use flowers 1 and 2.
                Sprite[] arrows = { WeatherScene.Art(), WeatherScene.Art() }, flowers = { null, WeatherScene.Art(), WeatherScene.Art() };
                var levels = AccountScreens.Screen<PathLevelButton>("Level Button", ("arrowSprites", arrows), ("levelSprite", flowers), ("levelTextColors", new[] { Color.white, Color.black }));
                Image[] arrowImages = Boot.Get<Image[]>(levels, "arrowImages"), flowerImages = Boot.Get<Image[]>(levels, "levelImages");
                Text[] numbers = Boot.Get<Text[]>(levels, "levelTexts");

                var canvas = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
                // Makes a canvas child with an Image at a screen position and a given size, so
                // touches can hit it.
                GameObject Ui(string name, Vector2 at, Vector2 size)
                {
                    var go = new GameObject(name, typeof(RectTransform), typeof(Image));
                    go.transform.SetParent(canvas.transform, false);
                    go.transform.position = at;
                    ((RectTransform)go.transform).sizeDelta = size;
                    return go;
                }
                GameObject popup = Ui("Keyword Popup", new Vector2(960f, 540f), new Vector2(400f, 300f)), opener = Ui("Keyword Button", new Vector2(100f, 100f), new Vector2(80f, 80f));
                // The opener is excepted, so a touch on it leaves the popup open.
                Boot.Add(popup, typeof(DeactivateActiveObjectWhenTouchedOutside), ("exceptObjects", new List<GameObject> { opener }));

                var glow = new GameObject("Glow", typeof(MeshRenderer));
                // A reference to the material assigned here. After a second, this one stays at
                // zero offset while the renderer's material moves, so the animation works on
                // another instance.
                Material shared = glow.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
                Boot.Add(glow, "ApplicationUI.EffectUVAnimation", ("animationSpeed", 2f), ("yDirection", 0));
                RawImage[] layers = { new GameObject("Sky", typeof(RawImage)).GetComponent<RawImage>(), new GameObject("Hills", typeof(RawImage)).GetComponent<RawImage>() };
                // Speed modifiers 1 and 2, so the second layer's UV x should stay twice the first.
                var parallax = (ParallaxLayerAnimation)Boot.Add(new GameObject("Parallax"), typeof(ParallaxLayerAnimation), ("backgroundImages", layers), ("layerSpeedModifier", new[] { 1f, 2f }));
                var press = new GameObject("Play Button").AddComponent<AnimationButton>();
                Transform cloud = new GameObject("Cloud", typeof(AnimationCloud)).transform, wave = new GameObject("Wave", typeof(Image), typeof(AnimationWave)).transform;
                Transform snow = new GameObject("Snowflake", typeof(Snow)).transform;
                // The snowflake starts at -510 and falls from there. Once below the view, it comes
                // back above 500.
                snow.localPosition = new Vector3(0f, -510f, 0f);
                Animator[] waving = Enumerable.Range(0, 2).Select(i => new GameObject("Weather Button " + i, typeof(RectTransform), typeof(Image), typeof(Button), typeof(Animator)).GetComponent<Animator>()).ToArray();
                foreach (Animator a in waving) a.runtimeAnimatorController = MapScene.Controller(("Wave", true));
                Boot.Add(new GameObject("Button Animation"), typeof(ButtonAnimation), ("uiButtons", waving.Select(a => (RectTransform)a.transform).ToArray()));
                var character = new GameObject("Bada", typeof(Animator));
                // Two states and three triggers. Only the Idle state's behaviour is marked as the
                // idle state.
                var controller = new RuntimeAnimatorController(new[] { "Idle", "Hello" }, new[] { "EyesBlink", "TriggerIdle2", "TriggerIdle3" }.Select(t => new AnimatorControllerParameter { name = t, type = AnimatorControllerParameterType.Trigger }).ToArray());
                Boot.Set(controller.AddStateMachineBehaviour<CharacterAnimationState>("Idle"), "isIdleState", true);
                controller.AddStateMachineBehaviour<CharacterAnimationState>("Hello");
                Animator bada = character.GetComponent<Animator>();
                bada.runtimeAnimatorController = controller;
                var animation = (CharacterAnimation)Boot.Add(character, typeof(CharacterAnimation), ("characterAnimator", bada), ("animationStatePaths", new[] { "Idle", "Hello" }),
                    ("blinkProbabilityBase", 1f), ("secondaryIdleFrequency", 1f));
                bada.Play(Animator.StringToHash("Idle"), 0);
                Engine.RunFrames(2);
                Assert.InRange(-510f - snow.localPosition.y, 1.9f, 3.6f); // falls about one to 1.8 units a frame
                Assert.True(waving[0].GetBool("Wave") && !waving[1].GetBool("Wave")); // the buttons wave in turn
                press.ButtonDown();
                // ButtonDown offsets the button by (-2, -2) and ButtonUp restores it.
                Assert.Equal(new Vector3(-2f, -2f, 0f), press.transform.localPosition);
                press.ButtonUp();
                Assert.Equal(Vector3.zero, press.transform.localPosition);
                float uv = glow.GetComponent<MeshRenderer>().sharedMaterial.GetTextureOffset("_MainTex").x;
                // The timed checks below read the state after this one-second advance.
                AudioScene.Seconds(1f);

                Assert.Equal(0.2f, glow.GetComponent<MeshRenderer>().sharedMaterial.GetTextureOffset("_MainTex").x - uv, 3); // 2/10 UV a second
                Assert.Equal(Vector2.zero, shared.GetTextureOffset("_MainTex"));
                // The sky layer moves more than 0.9 in that second, and the hills layer exactly
                // twice as far.
                Assert.True(layers[0].uvRect.x > 0.9f && Mathf.Abs(layers[1].uvRect.x - 2f * layers[0].uvRect.x) < 1e-4f);
                // Paused here; the sky offset read now must still hold after further frames.
                parallax.Paused = true;
                float sky = layers[0].uvRect.x;
                Assert.True(cloud.localPosition.x != 0f && cloud.localPosition.y == 0f && Mathf.Abs(cloud.localPosition.x) <= 200f);
                // Dividing the height by the animationPos amplitude gives the sine of the wave's
                // phase.
                float sin = wave.localPosition.y / Boot.Get<float>(wave.GetComponent<AnimationWave>(), "animationPos");
                Assert.Equal(-sin, wave.GetComponent<Image>().color.a, 3); // swaying about where they started; a rising wave fades
                Assert.True(snow.localPosition.y > 500f); // fallen out of the view: back at the top
                Assert.True(waving[1].GetBool("Wave"));
                Assert.True(bada.GetBool("EyesBlink") && (bada.GetBool("TriggerIdle2") || bada.GetBool("TriggerIdle3")));
                Assert.Equal("Base Layer: Idle", animation.AnimationStateDescription.Trim());
                bada.Play(Animator.StringToHash("Hello"), 0);
                Engine.Frame();
                float idleTimer = animation.SecondaryIdleTimer;
                Engine.RunFrames(5);
                // In the Hello state the character is not idle, so the secondary-idle timer stays
                // where it was.
                Assert.Equal((false, idleTimer), (animation.IsIdle, animation.SecondaryIdleTimer)); // not idle: no idle animations
                Assert.Equal(sky, layers[0].uvRect.x);

                // One more frame lets the level button refresh from the opened path.
                Engine.Frame();
                Assert.Equal(new[] { "1", "2" }, numbers.Select(t => t.text));
                Assert.Equal((arrows[1], arrows[0]), (arrowImages[0].sprite, arrowImages[1].sprite)); // back disabled, next enabled
                // Level 1 is selected, so its flower is 180 wide with a font size of 100, while
                // level 2 uses size 70.
                Assert.Equal((flowers[1], 180f, 100, flowers[2], 70), (flowerImages[0].sprite, flowerImages[0].GetComponent<RectTransform>().sizeDelta.x, numbers[0].fontSize, flowerImages[1].sprite, numbers[1].fontSize));
                levels.OnNext();
                // OnNext selects the second level, and the arrows and flowers swap accordingly.
                Assert.Equal(1, scene.Progression.SelectLevel);
                Assert.Equal((arrows[0], arrows[1], flowers[2], flowers[1]), (arrowImages[0].sprite, arrowImages[1].sprite, flowerImages[0].sprite, flowerImages[1].sprite));
                levels.OnMoveToLevel(0); // the first flower
                Assert.Equal(0, scene.Progression.SelectLevel);

                Lift(new Vector2(960f, 540f)); // on the popup
                Lift(new Vector2(100f, 100f)); // on its button
                // Touches on the popup itself and on its excepted opener both leave it open, while
                // a touch elsewhere hides it.
                Assert.True(popup.activeSelf);
                Lift(new Vector2(1700f, 900f));
                Assert.False(popup.activeSelf);
            }
        }
    }
}

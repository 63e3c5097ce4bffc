/*
 * Builds the storybook reader's scene in code and drives it through xunit tests that step the
 * engine's frames and simulated time. ReaderScene.Create wires each panel, button, page controller
 * and manager together through Boot, passing the references the scene would hold. Open then loads
 * the sample book from the bundle registered as bookResources, and Settle waits until the page in
 * view is ready. Each test opens the reader under a TestContentHost that asks for a page load
 * type, advances time with AudioScene.Seconds or Engine frames, and checks audio sources,
 * highlighted words, panels and the loader's page window. Close has to run after each test so the
 * host and bundles do not carry into the next one, and the shared Engine collection stops xunit
 * from running these tests in parallel.
 */
using System;
using System.IO;
using System.Linq;
using Acronym;
using Acronym.HiddenObjectGame;
using Acronym.MagicWand;
using HardCore.Unity;
using LibraryContent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>The objects of the storybook reader's scene (acro_commonbookscene), as the scene holds them.</summary>
    sealed class ReaderScene
    {
        /// <summary>
        /// Only the last segment of this path is used, as the name of the texture the wand's stamps
        /// are expected to draw.
        /// </summary>
        public const string Art = "assets/acronym/little_fox/art/";
        /// <summary>
        /// Given the three page controllers; it keeps a previous, current and next window over
        /// them.
        /// </summary>
        public BookLoader Loader;
        public BookUI UI;
        public BookAudio Audio;
        public Panel_ReadBook ReadBook;
        public Panel_Thumbnails Thumbnails;
        public Panel_Pause Pause;
        /// <summary>
        /// Previous, Next, Restart and WandButton are the buttons handed to Panel_ReadBook.
        /// MagicWand is the wand panel, which starts inactive.
        /// </summary>
        public GameObject Previous, Next, Restart, WandButton, MagicWand;
        /// <summary>
        /// Shows the current page number, for example "2" after one turn forward.
        /// </summary>
        public Text PageNumber;
        /// <summary>
        /// Holds the stamps list that the wand test reads through Boot.Get.
        /// </summary>
        public MagicWandStampRenderer Stamps;
        /// <summary>
        /// The count display on the canvas. Its first Text child is the number found and its second
        /// is the total.
        /// </summary>
        public HiddenObjectCountDisplay Count;
        /// <summary>
        /// Three controllers, one for each slot of the loader's page window.
        /// </summary>
        public BookPageController[] Controllers;

        /// <summary>
        /// RectTransform comes first in the component list so every UI object gets one. SetParent
        /// with worldPositionStays false keeps the local layout, and a null parent leaves the
        /// object at the root.
        /// </summary>
        public static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A sound as the inspector sets one: a clip of silence of the length.</summary>
        public static HardCoreAudioClip Sound(string name, float seconds)
        {
            // The clip is set straight onto the field, as the inspector would set it. The clip is
            // silence of the given length, so only its duration drives timing.
            var sound = new HardCoreAudioClip();
            Boot.Set(sound, "clip", AudioScene.Clip(name, seconds));
            return sound;
        }

        /// <summary>
        /// A named child object that carries a Text component.
        /// </summary>
        static Text Label(string name, Transform parent) { return Ui(name, parent, typeof(Text)).GetComponent<Text>(); }

        /// <summary>A fresh player, the reader's scene, and the sample book's bundle registered as "bookResources" (as
        /// StorybookPlaybackState registers a book's bundle) unless the app does it.</summary>
        public static ReaderScene Create(bool registerBundle = true)
        {
            // With false, Boot is not reset and no bundle is registered, so whatever state the
            // caller already set up is kept.
            if (registerBundle)
            {
                Boot.Fresh();
                // Unloads everything before adding, so the bookResources ID is never registered
                // twice across tests.
                AssetBundleManager.UnloadAllAssetBundles();
                AssetBundleManager.AddAssetBundle("bookResources", AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "BundledAssetFiles", "41_1.data")));
            }
            var s = new ReaderScene();
            // The event system and the page turn object are not stored in fields; the scene only
            // needs them to exist.
            new GameObject("EventSystem", typeof(EventSystem));
            s.Audio = new GameObject("Book Audio").AddComponent<BookAudio>();
            new GameObject("Page Turn").AddComponent<BookPageTurn>();
            var prefabs = new GameObject("Prefabs");
            // The Prefabs parent is inactive, so the templates under it (the trail, thumbnail and
            // found count) are inactive in the hierarchy and serve only as templates.
            prefabs.SetActive(false);

            Transform canvas = Ui("Book UI", null, typeof(Canvas)).transform;
            // A field name and value pair passed to each panel Boot adds, so every panel has an
            // empty textToRebuild array.
            var empty = ("textToRebuild", (object)new Text[0]);
            GameObject read = Ui("Read Book", canvas);
            // Read Book is wired while it is inactive. The buttons and panels under it are all
            // created before Panel_ReadBook is added to it.
            read.SetActive(false);
            // Each nav button gets an image, a Button and a position tween.
            GameObject Button(string name) { return Ui(name, read.transform, typeof(Image), typeof(Button), typeof(RectTweenPosition)); }
            s.Previous = Button("Previous");
            s.Next = Button("Next");
            // The size tween starts disabled. The read-to-me test expects it to be enabled once
            // the page has been read to its end, which highlights the next button.
            s.Next.AddComponent<RectTweenWidthHeight>().enabled = false;
            s.Restart = Button("Restart");
            s.WandButton = Button("Magic Wand Button");
            GameObject thumbnailButton = Button("Thumbnails Button");
            GameObject pageNumber = Ui("Page Number", read.transform, typeof(RectTweenPosition));
            s.PageNumber = Label("Text", pageNumber.transform);

            s.MagicWand = Ui("Magic Wand", read.transform);
            // Stays off until a test turns it on, as the wand button would.
            s.MagicWand.SetActive(false);
            // Touches are received here, and the trail for each finger shows up as a child of this
            // panel.
            var touchPanel = (Panel_MagicWand)Boot.Add(Ui("Touch Panel", s.MagicWand.transform), typeof(Panel_MagicWand), empty);
            GameObject trail = Ui("Trail", prefabs.transform, typeof(ParticleSystem));
            // The renderer is added before MagicWandInput because the input is given a reference
            // to it. Stamps are drawn under the Stamps child.
            s.Stamps = (MagicWandStampRenderer)Boot.Add(s.MagicWand, typeof(MagicWandStampRenderer), ("StampCanvas", Ui("Stamps", s.MagicWand.transform).transform));
            // The input is given the trail template, the touch panel and the renderer.
            Boot.Add(s.MagicWand, typeof(MagicWandInput), ("TouchEffect", trail), ("TouchPanel", touchPanel), ("Renderer", s.Stamps));
            s.MagicWand.AddComponent<MagicWandPresentation>();

            s.Pause = (Panel_Pause)Boot.Add(Ui("Pause", read.transform), typeof(Panel_Pause), empty);
            GameObject thumbnail = Ui("Thumbnail", prefabs.transform, typeof(Button));
            // The thumbnail template carries an image, a highlight and a page number label.
            Boot.Add(thumbnail, typeof(UIThumbnail), ("image", Ui("Image", thumbnail.transform, typeof(Image)).GetComponent<Image>()),
                ("highlight", Ui("Highlight", thumbnail.transform, typeof(Image)).GetComponent<Image>()), ("pageNumber", Label("Number", thumbnail.transform)));
            GameObject thumbnails = Ui("Thumbnails", read.transform);
            // Panel_Thumbnails is given the template and a Content parent. Its thumbnails list is
            // read by the page turn test.
            s.Thumbnails = (Panel_Thumbnails)Boot.Add(thumbnails, typeof(Panel_Thumbnails), empty, ("thumbnailPrefab", thumbnail.GetComponent<UIThumbnail>()),
                ("content", Ui("Content", thumbnails.transform).transform));
            // Added last under Read Book, after every object it refers to has been created.
            s.ReadBook = (Panel_ReadBook)Boot.Add(read, typeof(Panel_ReadBook), empty, ("previousButton", s.Previous), ("nextButton", s.Next),
                ("restartButton", s.Restart), ("magicWandButton", s.WandButton), ("thumbnailButton", thumbnailButton), ("pageNumberImage", pageNumber),
                ("pageNumberText", s.PageNumber), ("magicWand", s.MagicWand));
            // The loading panel is left active. Settle waits for it to go away once a page has
            // loaded.
            var loading = (Panel_Loading)Boot.Add(Ui("Loading", canvas), typeof(Panel_Loading), empty);
            GameObject interstitial = Ui("Interstitial", canvas);
            interstitial.SetActive(false);
            GameObject error = Ui("Error", canvas);
            error.SetActive(false);
            // BookUI holds the read, loading, interstitial and error panels. The interstitial and
            // error panels start inactive.
            s.UI = (BookUI)Boot.Add(canvas.gameObject, typeof(BookUI), ("readBookPanel", s.ReadBook), ("loadingPanel", loading),
                ("interstitialLoadPanel", Boot.Add(interstitial, typeof(Panel_InterstitialLoad), empty)),
                ("errorPanel", Boot.Add(error, typeof(Panel_Error), empty, ("titleText", Label("Title", error.transform)), ("errorText", Label("Error", error.transform)))));

            // Builds three controllers. Each has a camera with a zoomer, a 1024 by 768 canvas and
            // a background image.
            s.Controllers = Enumerable.Range(1, 3).Select(i =>
            {
                var controller = new GameObject("Page Controller " + i);
                Ui("Camera", controller.transform, typeof(Camera), typeof(BookCameraZoomer));
                Ui("Canvas", controller.transform, typeof(Canvas)).GetComponent<RectTransform>().sizeDelta = new Vector2(1024f, 768f);
                return (BookPageController)Boot.Add(controller, typeof(BookPageController), ("bgImage", Ui("Background", controller.transform, typeof(Image)).GetComponent<Image>()));
            }).ToArray();
            // The loader receives the controllers as a list, in order 1 to 3.
            s.Loader = (BookLoader)Boot.Add(new GameObject("Book Loader"), typeof(BookLoader), ("controllers", s.Controllers.ToList()));

            GameObject count = Ui("Found Count", canvas);
            // The count display shown on the canvas, with a number label and a total label.
            s.Count = (HiddenObjectCountDisplay)Boot.Add(count, typeof(HiddenObjectCountDisplay), ("numberDisplay", Label("Number", count.transform)), ("totalDisplay", Label("Total", count.transform)));
            GameObject found = Ui("Found", prefabs.transform, typeof(RectTweenPosition));
            // The found count floats up to (0, 60). The hidden object test sees it spawned on the
            // page and then removed.
            found.GetComponent<RectTweenPosition>().to = new Vector2(0f, 60f);
            Boot.Add(found, typeof(HiddenObjectCountDisplay), ("numberDisplay", Label("Number", found.transform)), ("totalDisplay", Label("Total", found.transform)));
            // The manager has two count-up clips, "one" and "two", which are played in turn as
            // objects are found on the two-object page. "found all" plays on the last find.
            Boot.Add(new GameObject("Hidden Objects"), typeof(HiddenObjectManager), ("Reveal", new HiddenObjectStartRevealData()),
                ("RevealLast", new HiddenObjectStartRevealData()), ("FoundAllClip", Sound("found all", 1f)), ("CountUpClips", new[] { Sound("one", 1f), Sound("two", 1f) }.ToList()),
                ("FoundCountPrefab", found.GetComponent<HiddenObjectCountDisplay>()), ("CurrentCountDisplay", s.Count));
            return s;
        }

        /// <summary>Opens the sample book as the scene's start does (its book asset at the bundle's fixed place) and runs
        /// until it has loaded.</summary>
        public void Open()
        {
            // The loader is given only the path "book". RunUntil must succeed within its limit of
            // 300, so a load that never finishes fails the test instead of hanging it.
            Loader.LoadBook(new ResourceReference { path = "book" });
            Assert.True(Engine.RunUntil(() => Loader.Initialized, 300));
        }

        /// <summary>
        /// Null once the reader has been exited.
        /// </summary>
        public BookPage Page { get { return Loader.CurrentPage; } }

        /// <summary>Runs until the page in view has loaded: its nav buttons enabled, the loading panel gone.</summary>
        public void Settle()
        {
            // Both conditions must hold together. The buttons being enabled while the loading
            // panel is still up is not treated as settled.
            Assert.True(Engine.RunUntil(() => ReadBook.NavButtonsEnabled && !UI.LoadingPanel.Active, 300));
        }

        /// <summary>
        /// Removes the "(Clone)" suffix that Unity adds to instantiated copies, so "page2(Clone)"
        /// becomes "page2".
        /// </summary>
        public string PageName { get { return Page.name.Replace("(Clone)", ""); } }

        /// <summary>The highlighted word buttons of the current page.</summary>
        public string[] Highlighted()
        {
            // A word counts as highlighted when its button image has an alpha above zero. A
            // button's name is its word.
            return Page.GetComponentsInChildren<UIWordButton>().Where(w => w.GetComponent<Image>().color.a > 0f).Select(w => w.name).ToArray();
        }
    }

    /// <summary>
    /// Every test shares the same engine state, so the collection runs them one at a time.
    /// </summary>
    [Collection("Engine")]
    public class StorybookReaderTests
    {
        /// <summary>The reader in a host asking for the page load type, the book open.</summary>
        static (ReaderScene, TestContentHost) Open(BookPageLoadTypes loadType, Book.ReadMode? mode = null)
        {
            ReaderScene reader = ReaderScene.Create();
            var host = new TestContentHost { BookPageLoadType = loadType };
            host.Set();
            // The mode is set after the host is set and before Open, so loading the book sees it.
            if (mode.HasValue) Book.Mode = mode.Value; // what the scene's mode choice does once the loader has woken
            reader.Open();
            return (reader, host);
        }

        /// <summary>The host gone and the book's bundle unloaded, as leaving the content does.</summary>
        static void Close()
        {
            TestContentHost.Unset();
            // Unloads the book's bundle so the next Create can register it again.
            AssetBundleManager.UnloadAllAssetBundles();
        }

        /// <summary>
        /// Both conditions are required: a source stopped on the named clip does not count.
        /// </summary>
        static bool Plays(AudioSource source, string clip) { return source.isPlaying && source.clip.name == clip; }

        /// <summary>
        /// Keeps the host's progress calls in the order they were made.
        /// </summary>
        static string[] Progress(TestContentHost host) { return host.Calls.Where(c => c.StartsWith("progress")).ToArray(); }

        [Fact]
        public void ReadToMeReadsEachSentenceWithItsWordHighlightsAndWordButtonsThenFadesOnATurnPausesAndExits()
        {
            var (reader, host) = Open(BookPageLoadTypes.TwoPages);
            try
            {
                // sentenceSource is read from a field through Boot.Get. Sentence audio plays here,
                // and word and effect sounds play on other sources.
                AudioSource sentence = Boot.Get<AudioSource>(reader.Audio, "sentenceSource");
                Assert.True(reader.ReadBook.IsReading);
                Assert.True(Plays(sentence, "page1_sentence1"));
                AudioScene.Seconds(0.4f); // the second word's time: 0.3 to 0.55
                Assert.Equal(new[] { "Fox" }, reader.Highlighted());
                // At 1.4 seconds the first sentence is over and the second is playing, with "is"
                // highlighted.
                AudioScene.Seconds(1f);
                Assert.True(Plays(sentence, "page1_sentence2"));
                Assert.Equal(new[] { "is" }, reader.Highlighted());

                // Clicking a word stops the sentence, plays that word's clip on another source and
                // highlights it.
                reader.Page.GetComponentsInChildren<UIWordButton>().First(w => w.name == "wakes").GetComponent<Button>().onClick.Invoke();
                Assert.False(sentence.isPlaying);
                Assert.Contains(reader.Audio.GetComponents<AudioSource>(), a => Plays(a, "wakes"));
                Assert.Contains("wakes", reader.Highlighted());

                reader.ReadBook.Restart(); // the restart button reads the page again from its first sentence
                Assert.True(Plays(sentence, "page1_sentence1"));
                // While paused, word clicks play nothing and the sentence does not move on.
                reader.ReadBook.Pause();
                Assert.True(reader.Pause.Active);
                reader.Page.GetComponentsInChildren<UIWordButton>()[0].GetComponent<Button>().onClick.Invoke();
                Assert.DoesNotContain(reader.Audio.GetComponents<AudioSource>(), a => a.isPlaying); // no word while paused
                AudioScene.Seconds(3f);
                Assert.Equal(("page1_sentence1", false), (sentence.clip.name, sentence.isPlaying)); // paused, not read on
                reader.Pause.Resume();
                // After resuming, 2.2 seconds is enough to finish the page.
                AudioScene.Seconds(2.2f);
                Assert.False(reader.ReadBook.IsReading); // read to its end: the next button is highlighted
                Assert.True(reader.Next.GetComponent<RectTweenWidthHeight>().enabled);

                // A three-second effect is still playing when it is checked half a second into the
                // turn.
                HardCoreAudioClip effect = ReaderScene.Sound("chime", 3f);
                reader.ReadBook.Restart();
                reader.Audio.PlayEffect(effect);
                reader.ReadBook.NextPage(); // the sentence and the effects fade out over the turn
                AudioScene.Seconds(0.5f);
                AudioSource chime = reader.Audio.GetComponents<AudioSource>().Single(a => a.clip == effect.Clip);
                // Half a second into the turn, both sources are still playing with their volumes
                // lowered.
                Assert.True(sentence.isPlaying && sentence.volume < 1f && chime.isPlaying && chime.volume < 1f);
                Assert.Empty(reader.Highlighted());
                // Three seconds after the turn, only the new page's first sentence is playing.
                AudioScene.Seconds(2.5f);
                Assert.DoesNotContain(reader.Audio.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name != "page2_sentence1");

                // The audio toggle is added at run time under Read Book. Each click flips the
                // mute.
                var toggle = (UIToggleAudio)Boot.Add(ReaderScene.Ui("Audio", reader.ReadBook.transform, typeof(Image)), typeof(UIToggleAudio));
                toggle.Button.onClick.Invoke();
                Assert.True(reader.Audio.IsMuted && sentence.mute);
                toggle.Button.onClick.Invoke();
                Assert.False(sentence.mute);

                reader.ReadBook.Pause();
                // Exiting from pause closes the pause panel. One frame later the page has been
                // removed and all audio has stopped.
                reader.Pause.Exit();
                Assert.False(reader.Pause.Active);
                Engine.Frame();
                Assert.Null(reader.Page);
                Assert.DoesNotContain(reader.Audio.GetComponents<AudioSource>(), a => a.isPlaying);
            }
            finally { Close(); }
        }

        [Fact]
        public void HiddenObjectsFoundAreRevealedAndCountedAgainstTheBooksCountWithTheirCutOutMesh()
        {
            var (reader, host) = Open(BookPageLoadTypes.TwoPages);
            try
            {
                // Jumps straight to a page by number instead of turning to it.
                Book.PageTurnMethod.LoadPage(2);
                reader.Settle();
                // Lets three more frames run before the cut-out mesh is read.
                Engine.RunFrames(3);
                Transform page = reader.Page.transform;
                Mesh cutOut = page.Find("Acorn").GetComponentInChildren<HardCoreCanvasMeshRenderer>().Mesh;
                Assert.Equal((5, 9), (cutOut.vertices.Length, cutOut.triangles.Length)); // the outline's five corners in three triangles
                Assert.Equal(new Vector2(0.5f, 1f), cutOut.uv[2]); // the top corner at the picture's top middle
                // The count display is hidden until the first object is found.
                Assert.False(reader.Count.gameObject.activeSelf);

                // A hidden object is found by clicking its separate button object.
                page.Find("Acorn (Button)").GetComponent<Button>().onClick.Invoke();
                Engine.Frame();
                var acorn = page.Find("Acorn").GetComponent<HiddenObject>();
                Assert.Equal(HiddenObjectStatus.Reveal, acorn.Status);
                Assert.True(reader.Count.gameObject.activeSelf);
                AudioScene.Seconds(0.6f); // revealed: the count floats up over it
                Assert.Equal(HiddenObjectStatus.Fade, acorn.Status);
                // After the reveal, the acorn's size is 120 by 120.
                Assert.Equal(new Vector2(120f, 120f), ((RectTransform)acorn.transform).sizeDelta);
                var found = page.GetComponentInChildren<HiddenObjectCountDisplay>();
                // The count spawned on the page shows one found out of two.
                Assert.Equal(new[] { "1", "2" }, found.GetComponentsInChildren<Text>().Select(t => t.text));
                Assert.Contains(reader.Audio.GetComponents<AudioSource>(), a => Plays(a, "one"));
                AudioScene.Seconds(1.2f);
                // By 1.8 seconds after the reveal, the floating count has gone and the canvas
                // count shows the same numbers.
                Assert.Null(page.GetComponentInChildren<HiddenObjectCountDisplay>());
                Assert.Equal(new[] { "1", "2" }, reader.Count.GetComponentsInChildren<Text>().Select(t => t.text));
                AudioScene.Seconds(3.5f);
                Assert.False(reader.Count.gameObject.activeSelf); // faded out after its delay

                page.Find("Mushroom (Button)").GetComponent<Button>().onClick.Invoke();
                // The acorn's button was removed when the acorn was found, so it cannot be found
                // twice.
                Assert.Null(page.Find("Acorn (Button)"));
                AudioScene.Seconds(0.6f);
                Assert.Contains(reader.Audio.GetComponents<AudioSource>(), a => Plays(a, "two"));
                // The second find plays "two" and also "found all", because it is the last object
                // on the page.
                Assert.Contains(reader.Audio.GetComponents<AudioSource>(), a => Plays(a, "found all"));
                AudioScene.Seconds(1.2f);
                Assert.Equal(new[] { "2", "2" }, reader.Count.GetComponentsInChildren<Text>().Select(t => t.text));
            }
            finally { Close(); }
        }

        [Fact]
        public void WithoutACountDisplayAHiddenObjectIsStillRevealed()
        {
            ReaderScene reader = ReaderScene.Create();
            // Cleared before the host is set and the book is opened.
            HiddenObjectManager.Instance.CurrentCountDisplay = null; // a book scene that shows no count
            new TestContentHost { BookPageLoadType = BookPageLoadTypes.TwoPages }.Set();
            try
            {
                reader.Open();
                Book.PageTurnMethod.LoadPage(2);
                reader.Settle();
                Engine.RunFrames(3);
                using (var log = new LogCapture())
                {
                    reader.Page.transform.Find("Acorn (Button)").GetComponent<Button>().onClick.Invoke();
                    AudioScene.Seconds(5f); // revealed, counted and faded
                    Assert.Equal(HiddenObjectStatus.Fade, reader.Page.transform.Find("Acorn").GetComponent<HiddenObject>().Status);
                    // LogCapture records the log during the find, and the test requires that no
                    // exception was logged.
                    Assert.Empty(log.Texts(LogType.Exception));
                }
            }
            finally { Close(); }
        }

        [Fact]
        public void AnAlwaysOnCountDisplayShowsOnceTheBookHasLoaded()
        {
            ReaderScene reader = ReaderScene.Create();
            // Set before Open, so the display is shown as soon as the book loads.
            HiddenObjectManager.Instance.CountDisplayStyle = HiddenObjectCountDisplayStyle.AlwaysOn;
            new TestContentHost { BookPageLoadType = BookPageLoadTypes.TwoPages }.Set();
            try
            {
                reader.Open();
                reader.Settle();
                Assert.True(reader.Count.gameObject.activeSelf);
                // Zero found out of the page's two.
                Assert.Equal(new[] { "0", "2" }, reader.Count.GetComponentsInChildren<Text>().Select(t => t.text));
            }
            finally { Close(); }
        }

        [Fact]
        public void TheMagicWandOfAWandPageDrawsTouchTrailsAsThePagesStamps()
        {
            var (reader, host) = Open(BookPageLoadTypes.TwoPages);
            try
            {
                // The wand button is shown only on pages that have a wand.
                Assert.False(reader.WandButton.activeSelf); // no wand on the first page
                reader.ReadBook.NextPage();
                reader.Settle();
                Assert.True(reader.WandButton.activeSelf);
                reader.MagicWand.SetActive(true); // what the wand button does

                // One finger, id 3, is down at (100, 100).
                Input.SetTouches(new Touch { fingerId = 3, position = new Vector2(100f, 100f) });
                Engine.Frame();
                Transform touchPanel = reader.MagicWand.transform.Find("Touch Panel");
                Assert.Equal(1, touchPanel.childCount); // the finger's trail
                // The same finger moves 50 pixels to the right.
                Input.SetTouches(new Touch { fingerId = 3, position = new Vector2(150f, 100f) });
                Engine.Frame();
                Assert.Equal(1 + 10, Boot.Get<System.Collections.Generic.List<RawImage>>(reader.Stamps, "stamps").Count); // 50 pixels in steps of the 4.8 pixel dead zone
                RawImage last = Boot.Get<System.Collections.Generic.List<RawImage>>(reader.Stamps, "stamps").Last();
                // The last stamp uses the star texture, with the colour and scale checked next,
                // and sits at the finger's position to within 0.1.
                Assert.Equal((ReaderScene.Art + "star").Split('/').Last(), last.texture.name);
                Assert.Equal((new Color(1f, 0.8f, 0.2f, 1f), new Vector3(2f, 2f, 2f)), (last.color, last.transform.localScale));
                Assert.True(Vector2.Distance(new Vector2(150f, 100f), last.rectTransform.anchoredPosition) < 0.1f);

                // With no touches the trail is removed.
                Input.SetTouches();
                Engine.Frame();
                Assert.Equal(0, touchPanel.childCount);
                // Turning back to a page without a wand turns the wand off, hides its button and
                // clears its stamps.
                reader.ReadBook.PreviousPage(); // a page without a wand takes it away
                reader.Settle();
                Assert.Equal((false, false, 0), (reader.MagicWand.activeSelf, reader.WandButton.activeSelf, Boot.Get<System.Collections.Generic.List<RawImage>>(reader.Stamps, "stamps").Count));
            }
            finally { Close(); }
        }

        [Fact]
        public void TheTeaserCurlsTheIdlePageAndLetsItFallBackAndAButtonDisablerHoldsAButtonForItsTime()
        {
            // Resets Boot with no bundle and no reader scene, since this test builds its own
            // objects.
            Boot.Fresh();
            var root = ReaderScene.Ui("Book", null);
            ((RectTransform)root.transform).sizeDelta = new Vector2(800f, 600f);
            RawImage Page(string name)
            {
                GameObject image = ReaderScene.Ui(name, root.transform, typeof(RawImage));
                image.SetActive(false);
                return image.GetComponent<RawImage>();
            }
            // The root is kept inactive while the components are added. Unity does not call their
            // Awake until the root is activated, so the pages and textures are already set by
            // then.
            root.SetActive(false);
            // Three 4 by 4 textures stand for the book's pages.
            var book = (PageCurl.Book)Boot.Add(root, typeof(PageCurl.Book), ("bookPages", new Texture[] { new Texture2D(4, 4), new Texture2D(4, 4), new Texture2D(4, 4) }),
                ("Left", Page("Left")), ("LeftNext", Page("Left Next")), ("Right", Page("Right")), ("RightNext", Page("Right Next")));
            var teaser = root.AddComponent<PageCurl.Teaser>();
            root.SetActive(true);

            // At 4.8 seconds of idling nothing has curled yet.
            AudioScene.Seconds(4.8f);
            Assert.False(book.IsPageDragging);
            AudioScene.Seconds(0.5f); // idle for five seconds: the right page's corner curls in
            // The teaser is the object that drives the drag.
            Assert.True(book.IsPageDragging && book.Conductor == (object)teaser);
            Assert.True(book.Right.isActiveAndEnabled && !book.Right.raycastTarget);
            Assert.Same(book.bookPages[0], book.Right.texture);
            AudioScene.Seconds(1.5f); // held, then released: it falls back, the page not turned
            // After the fall-back, dragging has stopped, nothing is active, the teaser has let go
            // and the book is still on page 0.
            Assert.Equal((false, false, null, 0), (book.IsPageDragging, book.IsActive, book.Conductor, book.currentPage));
            Assert.True(!book.Right.gameObject.activeSelf && book.Right.raycastTarget);

            // 3 equals the number of pages, so there is no page left to curl and 12 idle seconds
            // bring no tease.
            book.currentPage = 3; // the last page: nothing to curl
            AudioScene.Seconds(12f);
            Assert.False(book.IsActive);

            GameObject go = ReaderScene.Ui("Next", null, typeof(Image), typeof(Button));
            go.AddComponent<RectTweenPosition>();
            // The minimum disable time is 0.5 seconds.
            var disabler = (ButtonDisabler)Boot.Add(go, typeof(ButtonDisabler), ("MinimumDisableTime", 0.5f));
            // One frame runs before the click, so the disabler has started.
            Engine.Frame();
            // Called with null event data, as the handler does not need it here.
            disabler.OnPointerClick(null);
            Button button = go.GetComponent<Button>();
            Assert.False(button.enabled);
            // At 0.4 seconds the button is still disabled; at 0.6 it is enabled again.
            AudioScene.Seconds(0.4f);
            Assert.False(button.enabled);
            AudioScene.Seconds(0.2f);
            Assert.True(button.enabled);
        }

        [Fact]
        public void ThePageWindowFollowsTheHostsLoadTypeThreePagesKeepThePreviousAndTwoWithLoadLoadItBehindTheInterstitial()
        {
            // ThreePages keeps the previous page loaded.
            var (reader, host) = Open(BookPageLoadTypes.ThreePages);
            try
            {
                reader.ReadBook.NextPage();
                reader.Settle();
                // All three controllers hold pages, and none is free.
                Assert.Equal(new[] { "page1", "page2", "page3" }, Names(reader.Loader));
                Assert.DoesNotContain(reader.Controllers, c => c.Available);
                // The previous page is already loaded, so no loading panel appears.
                reader.ReadBook.PreviousPage(); // the kept previous page turns back over the current one
                Assert.False(reader.UI.LoadingPanel.Active);
                // Just before the turn-back duration ends, the old page is still current.
                AudioScene.Seconds(BookLoader.PageTurnBackDuration - 0.1f);
                Assert.Equal("page2", reader.PageName);
                reader.Settle();
                // Back on page1 there is no previous page, so the previous slot is empty.
                Assert.Equal(new[] { "-", "page1", "page2" }, Names(reader.Loader));
            }
            finally { Close(); }

            (reader, host) = Open(BookPageLoadTypes.TwoPagesWithLoad);
            try
            {
                reader.ReadBook.NextPage();
                reader.Settle();
                // TwoPagesWithLoad does not keep the previous page, so that slot is empty.
                Assert.Equal(new[] { "-", "page2", "page3" }, Names(reader.Loader));
                reader.ReadBook.PreviousPage();
                // Going back shows the interstitial while page1 loads, and then the page turns
                // back in.
                Assert.True(reader.UI.InterstitialLoadPanel.Active);
                Assert.True(Engine.RunUntil(() => !reader.UI.InterstitialLoadPanel.Active, 30)); // loaded: it turns back in
                reader.Settle();
                Assert.Equal(new[] { "-", "page1", "page2" }, Names(reader.Loader));
                // The host's progress calls, in the order the pages were shown.
                Assert.Equal(new[] { "progress 1/0", "progress 2/3", "progress 1/3" }, Progress(host));
            }
            finally { Close(); }
        }

        [Fact]
        public void ReadMyselfLeavesThePageUnreadAndARecordableBookTakesTheRecordingModesWithItsLock()
        {
            var (reader, host) = Open(BookPageLoadTypes.TwoPages, Book.ReadMode.ReadMyself);
            try
            {
                Assert.False(reader.ReadBook.IsReading);
                Assert.False(Boot.Get<AudioSource>(reader.Audio, "sentenceSource").isPlaying);
                // In read-myself mode the restart button is hidden.
                Assert.False(reader.Restart.activeSelf);
                reader.Page.GetComponentsInChildren<UIWordButton>()[0].GetComponent<Button>().onClick.Invoke();
                Assert.DoesNotContain(reader.Audio.GetComponents<AudioSource>(), a => a.isPlaying); // word buttons are for read-to-me
                reader.ReadBook.NextPage();
                reader.Settle();
                Assert.False(reader.ReadBook.IsReading);
                // Setting the lock does nothing while the book is not in a recording mode.
                reader.Loader.RecordModeLocked = true;
                Assert.False(reader.Loader.RecordModeLocked); // no lock outside the recording modes
            }
            finally { Close(); }

            // The recordings folder for this book. The first pass creates it at the end, so the
            // second pass can write into it.
            string recordings = Path.Combine(Application.persistentDataPath, "Recordings", "book");
            // The first pass runs without a recording and the second with one, and the chosen mode
            // depends on which.
            foreach (bool recorded in new[] { false, true })
            {
                // Close unloaded the bundle, so each pass calls Create to register it again.
                reader = ReaderScene.Create();
                // A file named after the first sentence counts as an existing recording for that
                // book.
                if (recorded) File.WriteAllText(Path.Combine(recordings, "page1_sentence1.wav"), "a recording");
                // The loaded asset is marked recordable before Open, so the loader picks a
                // recordable mode.
                AssetBundleManager.GetBundleByID("bookResources").LoadAsset<BookAsset>("WelveTro/book.asset").recordable = true;
                try
                {
                    reader.Open();
                    // An existing recording gives RecordableMixed; otherwise the mode is
                    // RecordableDefault.
                    Assert.Equal(recorded ? Book.ReadMode.RecordableMixed : Book.ReadMode.RecordableDefault, Book.Mode);
                    Assert.Equal(recorded, reader.Loader.AnyRecordingExists());
                    Assert.True(reader.ReadBook.IsReading);
                    reader.Loader.RecordModeLocked = true;
                    Assert.True(reader.Loader.RecordModeLocked);
                }
                finally { Close(); }
                // Created after the first pass and before the second pass writes its file.
                Directory.CreateDirectory(recordings);
            }
            // Removes the folder and the recording written in it.
            Directory.Delete(recordings, true);
        }

        [Fact]
        public void PagesTurnForwardAfterTheTurnBackBehindTheLoadingPanelAndToAThumbnailsPageWithinTheBooksBounds()
        {
            var (reader, host) = Open(BookPageLoadTypes.TwoPages);
            try
            {
                reader.ReadBook.NextPage();
                // Just before the forward-turn duration ends, page1 is still current.
                AudioScene.Seconds(BookLoader.PageTurnForwardDuration - 0.1f);
                Assert.Equal("page1", reader.PageName); // until the turn's time has passed
                reader.Settle();
                Assert.Equal(new[] { "-", "page2", "page3" }, Names(reader.Loader));
                // On page2 both nav buttons are shown and the page number reads "2".
                Assert.Equal((true, true, "2"), (reader.Previous.activeSelf, reader.Next.activeSelf, reader.PageNumber.text));

                Book.PageTurnMethod.NextPage();
                reader.Settle();
                Assert.Equal("page3", reader.PageName);
                Assert.False(reader.Next.activeSelf); // the last page
                // Turning forward from the last page leaves the index at 2, the third page
                // counting from zero.
                Book.PageTurnMethod.NextPage();
                Engine.RunFrames(3);
                Assert.Equal(2, reader.Loader.CurrentPageIndex);

                // With TwoPages nothing is kept behind, so going back shows the loading panel.
                reader.ReadBook.PreviousPage();
                Assert.True(reader.UI.LoadingPanel.Active);
                reader.Settle();
                Assert.Equal(new[] { "-", "page2", "page3" }, Names(reader.Loader));

                reader.Thumbnails.SetActive(true);
                // Clicking the first thumbnail goes to page1 and closes the thumbnails panel.
                Boot.Get<System.Collections.Generic.List<UIThumbnail>>(reader.Thumbnails, "thumbnails")[0].Button.onClick.Invoke();
                Assert.False(reader.Thumbnails.Active);
                reader.Settle();
                Assert.Equal(new[] { "-", "page1", "page2" }, Names(reader.Loader));
                Assert.False(reader.Loader.HasPreviousPage);
                // On the first page there is no previous page, so this call neither turns nor
                // shows the loading panel.
                Book.PageTurnMethod.PreviousPage();
                Assert.False(reader.UI.LoadingPanel.Active);

                // Every page shown adds one progress call, including the return to page1 through
                // the thumbnail.
                Assert.Equal(new[] { "progress 1/0", "progress 2/3", "progress 3/3", "progress 2/3", "progress 1/3" }, Progress(host));
            }
            finally { Close(); }
        }
        /// <summary>
        /// Lists the page names in the previous, current and next slots. A slot with no controller,
        /// or a controller holding no BookPage, gives "-".
        /// </summary>
        internal static string[] Names(BookLoader loader)
        {
            return new[] { loader.PreviousController, loader.CurrentController, loader.NextController }
                .Select(c => c == null ? "-" : c.GetComponentInChildren<BookPage>()?.name.Replace("(Clone)", "") ?? "-").ToArray();
        }
    }
}

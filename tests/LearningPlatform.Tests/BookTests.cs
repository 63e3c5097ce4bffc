/*
 * Integration tests for the picture book. BookScene builds what a test needs: a fresh player with
 * the sample book's asset bundle, the book's UI with private serialized fields written through
 * Boot before anything wakes, and helpers to run frames, feed touches and record which sound clips
 * start. Each BookTests instance resets the scene in its constructor and, in Dispose, clears the
 * loader's bundle and the touches, then unloads the bundle. The tests drive the book as a reader
 * would, by calls, touch, mouse or idling, and check which pages are loaded, which clips play,
 * when textures are destroyed and what raycasts hit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelveTro.Assets;
using WelveTro.Books;
using WelveTro.Narration;
using WelveTro.Pages;
using WelveTro.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace LearningPlatform.Tests
{
    /// <summary>The picture-book scene: the shipped sample book's bundle, the scene's AudioMaster, and the book's UI.</summary>
    static class BookScene
    {
        /// <summary>
        /// Prefix of the sample book's audio assets; tests append a clip name and ".wav".
        /// </summary>
        public const string Audio = "Assets/Books/Sample/Audio/";

        /// <summary>A fresh player (WelveTro's asset caches empty) with the AudioMaster, and the sample book's bundle as
        /// WelveTro's asset bundle.</summary>
        public static AssetBundle Reset()
        {
            Boot.Fresh();
            // Every static non-public field of the asset loader and the texture manager that holds
            // a dictionary is emptied, so assets cached or counted in an earlier test do not carry
            // over; fields of other types are passed over by the as-cast.
            foreach (Type type in new[] { typeof(AssetLoader), typeof(AssetLoader).Assembly.GetType("WelveTro.Assets.TextureManager") })
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                    (field.GetValue(null) as System.Collections.IDictionary)?.Clear();
            AudioScene.Master(AudioScene.Mixer());
            // The bundle is returned so the test class can unload it when the test ends.
            AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "BundledAssetFiles", "34_1.data"));
            AssetLoader.SetAssetBundle(bundle);
            return bundle;
        }

        /// <summary>
        /// The asset comes from the bundle, so it is destroyed along with the bundle's other loaded
        /// assets when Dispose unloads the bundle with true.
        /// </summary>
        public static BookAsset Asset(AssetBundle bundle) { return bundle.LoadAsset<BookAsset>("assets/books/sample/sample.asset"); }

        /// <summary>A UI object with the components, at the position under its parent, of the size.</summary>
        public static RectTransform Rect(string name, Transform parent, Vector2 position, Vector2 size, params Type[] components)
        {
            // RectTransform is listed first so the object is made with it instead of a plain
            // Transform, which makes the cast below hold.
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            var rect = (RectTransform)go.transform;
            // With worldPositionStays false, position and size are taken relative to the parent; a
            // null parent puts the object at the scene root.
            rect.SetParent(parent, false);
            rect.localPosition = position;
            rect.sizeDelta = size;
            return rect;
        }

        // A page renderer: a camera rendering a canvas that a page is put under.
        static object Renderer(string name)
        {
            var camera = new GameObject(name + " Camera", typeof(Camera)).GetComponent<Camera>();
            RectTransform canvas = Rect(name + " Canvas", null, Vector2.zero, new Vector2(1920f, 1080f), typeof(Canvas), typeof(CanvasScaler));
            // The canvas is drawn by the renderer's own camera rather than as an overlay.
            canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            canvas.GetComponent<Canvas>().worldCamera = camera;
            // PageRenderer is a non-public type nested in Book, so it is created by reflection and
            // its fields are filled by name.
            object renderer = Activator.CreateInstance(typeof(Book).GetNestedType("PageRenderer", BindingFlags.NonPublic));
            Boot.Set(renderer, "camera", camera);
            Boot.Set(renderer, "canvasScaler", canvas.GetComponent<CanvasScaler>());
            Boot.Set(renderer, "parent", canvas);
            return renderer;
        }

        /// <summary>The book filling a 1920x1080 overlay canvas, with its page renderers, its page-curl animator's images
        /// and a page turn region over each half; one frame has run.</summary>
        public static Book Create()
        {
            // No render mode is set here, so the canvas keeps Unity's default of screen-space
            // overlay.
            RectTransform canvas = Rect("Book Canvas", null, Vector2.zero, new Vector2(1920f, 1080f), typeof(Canvas));
            RectTransform root = Rect("Book", canvas, new Vector2(960f, 540f), new Vector2(1920f, 1080f));
            // The root stays inactive while components are added, so no component on it or on its
            // children wakes before every serialized field is set; Boot.Add restores only each
            // object's own active flag, and the children stay inactive in the hierarchy until the
            // root is activated.
            root.gameObject.SetActive(false);
            RectTransform pages = Rect("Pages", root, Vector2.zero, new Vector2(1920f, 1080f));
            // Each page-curl image is one half of the book, 960 by 1080.
            RawImage Image(string name) { return Rect(name, pages, Vector2.zero, new Vector2(960f, 1080f), typeof(RawImage)).GetComponent<RawImage>(); }
            var book = (Book)Boot.Add(root.gameObject, typeof(Book), ("pageParent", Rect("Page Store", root, Vector2.zero, new Vector2(1920f, 1080f))),
                ("currentPageRenderer", Renderer("Current Page")), ("transitionPageRenderer", Renderer("Transition Page")));
            Boot.Add(root.gameObject, typeof(BookAnimatorCurl), ("pagesParent", pages), ("clippingPlane", Rect("Clipping Plane", root, Vector2.zero, Vector2.zero)),
                ("nextPageClip", Rect("Next Page Clip", root, Vector2.zero, Vector2.zero)), ("shadowLeft", Rect("Shadow Left", root, Vector2.zero, Vector2.zero)),
                ("shadowRight", Rect("Shadow Right", root, Vector2.zero, Vector2.zero)), ("leftPageImage", Image("Left Page")), ("rightPageImage", Image("Right Page")),
                ("nextLeftPageImage", Image("Next Left Page")), ("nextRightPageImage", Image("Next Right Page")));
            // At x = -480 and +480, each 960-wide region covers one half of the 1920-wide book.
            Boot.Add(Rect("Left Region", root, new Vector2(-480f, 0f), new Vector2(960f, 1080f)).gameObject, typeof(BookPageTurnRegion), ("page", BookPageTurnRegion.PageSide.Left));
            Boot.Add(Rect("Right Region", root, new Vector2(480f, 0f), new Vector2(960f, 1080f)).gameObject, typeof(BookPageTurnRegion), ("page", BookPageTurnRegion.PageSide.Right));
            root.gameObject.SetActive(true);
            // One frame runs so the new components get past their first update before a test
            // drives them.
            Engine.Frame();
            return book;
        }

        /// <summary>
        /// The page list is a private field of Book, read by reflection.
        /// </summary>
        public static BookPage[] Pages(Book book) { return Boot.Get<BookPage[]>(book, "pages"); }

        /// <summary>
        /// One flag per page, in page order; tests compare it with the expected pattern of loaded
        /// neighbours.
        /// </summary>
        public static bool[] Loaded(Book book) { return Pages(book).Select(p => p.IsLoaded).ToArray(); }

        /// <summary>Runs frames while the condition holds (at most maxFrames), and lists each sound that started
        /// meanwhile: its clip, its place in the clip and the game time it started at.</summary>
        public static List<(string clip, float at, float time)> Listen(Func<bool> condition, int maxFrames = 600)
        {
            var heard = new List<(string, float, float)>();
            // Sources present before listening are counted as known, so only sources that appear
            // during these frames are listed; each source is listed at most once, and only if it
            // is playing in the frame it is first seen.
            var known = new HashSet<AudioSource>(Object.FindObjectsOfType<AudioSource>());
            // The condition is checked before each frame, so a condition already false gives an
            // empty list without running a frame.
            for (int i = 0; i < maxFrames && condition(); i++)
            {
                Engine.Frame();
                foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
                    if (known.Add(source) && source.isPlaying) heard.Add((source.clip.name, source.time, Time.time));
            }
            return heard;
        }

        public static string[] Clips(List<(string clip, float at, float time)> heard) { return heard.Select(h => h.clip).ToArray(); }

        /// <summary>One touch of the finger in the next frame, moved by delta since the last.</summary>
        public static void Touch(Vector2 position, Vector2 delta, TouchPhase phase)
        {
            // Tests end a touch with an Ended phase and then call Input.SetTouches() with no
            // arguments to leave no touches.
            Input.SetTouches(new Touch { fingerId = 1, position = position, deltaPosition = delta, deltaTime = Engine.FrameTime, phase = phase });
            Engine.Frame();
        }
    }

    [Collection("Engine")]
    public class BookTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can unload the bundle this test loaded.
        /// </summary>
        readonly AssetBundle bundle;

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts from a freshly reset
        /// scene.
        /// </summary>
        public BookTests()
        {
            bundle = BookScene.Reset();
        }

        public void Dispose()
        {
            // The loader lets go of the bundle before it is unloaded; unloading with true also
            // destroys the assets loaded from it.
            AssetLoader.SetAssetBundle(null);
            Input.SetTouches();
            bundle.Unload(true);
        }

        [Fact]
        public void BookLoadsItsPagesFromTheBundleTurnsKeepingTheNeighboursLoadedAndNarratesEachPage()
        {
            Book book = BookScene.Create();
            var narrator = book.GetComponent<Narrator>();
            book.Load(BookScene.Asset(bundle));

            // The sample book has four pages.
            Assert.Equal(4, book.PageCount);
            // On load only the current page and its next neighbour are loaded: pages 0 and 1.
            Assert.Equal(new[] { true, true, false, false }, BookScene.Loaded(book));
            // The first page's background is a 4 by 4 white texture named page1.
            var background = (Texture2D)BookScene.Pages(book)[0].GetComponent<RawImage>().texture;
            Assert.Equal((4, 4, "page1"), (background.width, background.height, background.name));
            Assert.Equal(Color.white, background.GetPixel(1, 1));
            Assert.NotNull(BookScene.Pages(book)[0].transform.Find("Sun").GetComponent<RawImage>().texture);
            // The current page is rendered into a texture the size of the renderer's 1920 by 1080
            // canvas.
            var rendered = (RenderTexture)book.GetCurrentTexture();
            Assert.Equal((1920, 1080, RenderTextureFormat.ARGB32), (rendered.width, rendered.height, rendered.format));
            Assert.True(narrator.IsReading);
            // Page one's narration plays its two sentence clips with the word clip "sun" started
            // between them.
            Assert.Equal(new[] { "page1_sentence1", "sun", "page1_sentence2" }, BookScene.Clips(BookScene.Listen(() => narrator.IsReading)));

            // With false the index is 1 at once, with no frame run; after NextPage(true) the test
            // has to wait frames before narration starts.
            book.NextPage(false);
            Assert.Equal(1, book.CurrentPageIndex);
            // Around page 1 its neighbours 0 and 2 are loaded too.
            Assert.Equal(new[] { true, true, true, false }, BookScene.Loaded(book));
            Assert.Equal(new[] { "page2_sentence1" }, BookScene.Clips(BookScene.Listen(() => narrator.IsReading)));

            book.NextPage(true);
            Assert.True(Engine.RunUntil(() => narrator.IsReading));
            // Moving to page 2 unloads page 0 and loads page 3.
            Assert.Equal(new[] { false, true, true, true }, BookScene.Loaded(book));
            // Unity's == reports a destroyed object as null while the C# reference is still held.
            Assert.True(background == null); // page 1's texture lost its only reference: destroyed
            Assert.Equal(new[] { "page3_sentence1" }, BookScene.Clips(BookScene.Listen(() => narrator.IsReading)));

            book.NextPage(true);
            // The second call is made on the last page, index 3.
            book.NextPage(true); // past the last page it stays there
            Engine.RunFrames(5);
            Assert.Equal(3, book.CurrentPageIndex);
            Assert.False(narrator.IsReading); // the last page has no text

            // Turning back from page 3 to page 2 keeps the same three pages loaded and restarts
            // page 3's narration.
            book.PreviousPage(true);
            Assert.True(Engine.RunUntil(() => narrator.IsReading));
            Assert.Equal(2, book.CurrentPageIndex);
            Assert.Equal(new[] { false, true, true, true }, BookScene.Loaded(book));
            Assert.Equal(new[] { "page3_sentence1" }, BookScene.Clips(BookScene.Listen(() => narrator.IsReading)));
            // RepeatNarration plays the current page's clips again.
            book.RepeatNarration();
            Assert.Equal(new[] { "page3_sentence1" }, BookScene.Clips(BookScene.Listen(() => narrator.IsReading)));
            // Back to page 1: page 3 is unloaded and page 0 loaded again.
            book.PreviousPage(false);
            Assert.Equal(new[] { true, true, true, false }, BookScene.Loaded(book));
            Assert.Equal(new[] { "page2_sentence1" }, BookScene.Clips(BookScene.Listen(() => narrator.IsReading)));

            // Unloading leaves the book with no pages.
            book.Unload();
            Assert.Equal(0, book.PageCount);
        }

        [Fact]
        public void AssetLinksLoadFromTheBundleOrResourcesAndKeepAnAssetWhileItIsReferenced()
        {
            // From the bundle: the same asset for each link, loaded at once or on the next frame.
            var chime = new AudioAssetLink(BookScene.Audio + "chime.wav", "");
            // Load returns the clip in the same call.
            AudioClip clip = chime.Load();
            Assert.Equal("chime", clip.name);
            // A second link to the same path gets the same clip object, not a second copy.
            Assert.Same(clip, new AudioAssetLink(BookScene.Audio + "chime.wav", "").Load());
            AssetLoadRequest<AudioClip> request = new AudioAssetLink(BookScene.Audio + "sun.wav", "").LoadAsync();
            // An asynchronous request is not done until a frame has run.
            Assert.False(request.IsDone);
            Engine.Frame();
            Assert.True(request.IsDone);
            Assert.Equal("sun", request.Asset.name);

            // Compressed textures: one texture for the links loading it, destroyed when the last one unloads it.
            var sun = new TextureAssetLink("Assets/Books/Sample/Art/sun.bytes", "");
            var sunAgain = new TextureAssetLink("Assets/Books/Sample/Art/sun.bytes", "");
            AssetLoadRequest<Texture2D> loading = sun.LoadAsync();
            // Two links to the same texture share one request object.
            Assert.Same(loading, sunAgain.LoadAsync());
            Engine.Frame();
            Texture2D texture = loading.Asset;
            Assert.Equal((4, 4, "sun"), (texture.width, texture.height, texture.name));
            // A synchronous Load after the request has finished returns the same texture.
            Assert.Same(texture, sun.Load());
            // sunAgain still holds the texture, so the frame after this unload does not destroy
            // it.
            sun.Unload();
            Engine.Frame();
            Assert.True(texture != null);
            // A link made while the texture is still held gets the same object.
            var sunThird = new TextureAssetLink("Assets/Books/Sample/Art/sun.bytes", "");
            Assert.Same(texture, sunThird.Load());
            sunAgain.Unload();
            // The texture is still readable while sunThird holds it.
            Assert.Equal(Color.white, texture.GetPixel(3, 3));
            // The last holder lets go, and after one frame the texture is destroyed.
            sunThird.Unload();
            Engine.Frame();
            Assert.True(texture == null);

            // From Resources, with no bundle set: counted the same way; once unloaded, a load reads the file anew.
            AssetLoader.SetAssetBundle(null);
            const string ResourceSound = "Assets/Resources/WelveTro/chime.wav";
            AudioAssetLink first = new AudioAssetLink(ResourceSound, ""), second = new AudioAssetLink(ResourceSound, "");
            AudioClip sound = first.Load();
            Assert.Equal("chime", sound.name);
            Assert.Same(sound, second.Load());
            // second still holds the clip, so third's asynchronous request has its asset at once,
            // with no frame run.
            first.Unload();
            var third = new AudioAssetLink(ResourceSound, "");
            Assert.Same(sound, third.LoadAsync().Asset);
            second.Unload();
            // Now no link holds the clip.
            third.Unload();
            var later = new AudioAssetLink(ResourceSound, "");
            AssetLoadRequest<AudioClip> reload = later.LoadAsync();
            Engine.Frame();
            // After every holder let go, the next load reads the file again and gives a new clip
            // object.
            Assert.NotSame(sound, reload.Asset);
            // The synchronous load then returns the clip the request loaded.
            Assert.Same(reload.Asset, later.Load());
            Texture2D cover = new TextureAssetLink("Assets/Resources/WelveTro/cover.bytes", "").Load();
            Assert.Equal((4, 4, "cover"), (cover.width, cover.height, cover.name));

            // A missing path gives null rather than throwing.
            Assert.Null(new AudioAssetLink("Assets/Resources/WelveTro/missing.wav", "").Load());
            Assert.Null(new AudioAssetLink(BookScene.Audio + "chime.wav", "").Load()); // outside Resources with no bundle
        }

        [Fact]
        public void BookLoaderLoadsItsBookWhenItStarts()
        {
            Book book = BookScene.Create();
            // The loader's book and asset fields are set before it wakes, as a scene would set
            // them.
            var loader = (BookLoader)Boot.Add(new GameObject("Book Loader"), typeof(BookLoader), ("book", book), ("bookAsset", BookScene.Asset(bundle)));
            Engine.Frame();
            // After one frame loading has begun but is not finished, so it spans frames.
            Assert.True(loader.IsLoading);
            // RunUntil returns whether the condition came to hold within its frames.
            Assert.True(Engine.RunUntil(() => !loader.IsLoading));
            Assert.Equal(4, book.PageCount);
            // The loader leaves the book in the same state as a direct Load: pages 0 and 1 loaded
            // and narration running.
            Assert.Equal(new[] { true, true, false, false }, BookScene.Loaded(book));
            Assert.Equal("page1", BookScene.Pages(book)[0].GetComponent<RawImage>().texture.name);
            Assert.True(book.GetComponent<Narrator>().IsReading);
        }

        [Fact]
        public void DraggingThePagesByTouchOrMouseCurlsThemOverAndTurnsThePage()
        {
            Book book = BookScene.Create();
            var curl = book.GetComponent<BookAnimatorCurl>();
            book.Load(BookScene.Asset(bundle));

            // A finger on the right page drags it leftwards across the book: the next page shows beneath as it curls.
            BookScene.Touch(new Vector2(1800f, 300f), Vector2.zero, TouchPhase.Began);
            BookScene.Touch(new Vector2(1700f, 300f), new Vector2(-100f, 0f), TouchPhase.Moved);
            Assert.True(curl.IsDragged);
            // While the page is dragged there is a transition texture showing the page beneath.
            Assert.NotNull(book.GetTransitionTexture());
            Transform clip = book.transform.Find("Clipping Plane");
            Assert.NotNull(clip.Find("Right Page")); // the turning page, under the clipping plane
            float before = clip.eulerAngles.z;
            // A large move changes the clipping plane's rotation, which is what curls the page.
            BookScene.Touch(new Vector2(900f, 350f), new Vector2(-800f, 50f), TouchPhase.Moved);
            Assert.NotEqual(before, clip.eulerAngles.z);
            // The release is made at x = 200, far across the book.
            BookScene.Touch(new Vector2(200f, 300f), new Vector2(-700f, -50f), TouchPhase.Moved);
            BookScene.Touch(new Vector2(200f, 300f), Vector2.zero, TouchPhase.Ended);
            // Touches are cleared after the Ended phase so nothing touches the book in later
            // frames.
            Input.SetTouches();
            Assert.False(curl.IsDragged);
            // After release the curl finishes by itself and lands on page 1.
            Assert.True(Engine.RunUntil(() => !curl.IsAnimating && book.CurrentPageIndex == 1));
            // The transition texture is released once the turn is done.
            Assert.Null(book.GetTransitionTexture());

            // A mouse drag of the left page rightwards turns back; one let go near where it started falls back.
            Input.SetMouse(new Vector2(200f, 300f), true);
            Engine.Frame();
            foreach (float x in new[] { 400f, 1000f, 1700f })
            {
                Input.SetMouse(new Vector2(x, 300f), true);
                Engine.Frame();
            }
            Assert.True(curl.IsDragged);
            // Releasing the button at x = 1700 ends the drag.
            Input.SetMouse(new Vector2(1700f, 300f), false);
            Engine.Frame();
            Assert.True(Engine.RunUntil(() => !curl.IsAnimating && book.CurrentPageIndex == 0));

            // A drag of only 150 pixels from the start is released.
            BookScene.Touch(new Vector2(1800f, 300f), Vector2.zero, TouchPhase.Began);
            BookScene.Touch(new Vector2(1700f, 300f), new Vector2(-100f, 0f), TouchPhase.Moved);
            BookScene.Touch(new Vector2(1650f, 300f), new Vector2(-50f, 0f), TouchPhase.Ended);
            Input.SetTouches();
            Assert.True(Engine.RunUntil(() => !curl.IsAnimating));
            // Two more frames run after the fall-back animation ends, to show the index still does
            // not change.
            Engine.RunFrames(2);
            Assert.Equal(0, book.CurrentPageIndex);
        }

        [Fact]
        public void AnIdleBookHintsAtTurningThePageOnceTheNarrationIsOver()
        {
            Book book = BookScene.Create();
            var curl = book.GetComponent<BookAnimatorCurl>();
            book.Load(BookScene.Asset(bundle));
            // The idle time is measured from the end of the narration.
            Engine.RunUntil(() => !book.GetComponent<Narrator>().IsReading);
            float idleFrom = Time.time;

            // Up to 400 frames are allowed for the hint to start.
            Assert.True(Engine.RunUntil(() => curl.IsAnimating, 400));
            // With precision 0 both values are rounded to whole numbers, so the hint must start
            // about six seconds after the narration ends.
            Assert.Equal(6f, Time.time - idleFrom, 0);
            Assert.NotNull(book.GetTransitionTexture());
            Assert.False(Engine.RunUntil(() => !curl.IsAnimating, 25)); // the hint lasts a second
            Assert.True(Engine.RunUntil(() => !curl.IsAnimating, 30));
            // One more frame runs after the hint ends; the page stays the same and the transition
            // texture is released.
            Engine.Frame();
            Assert.Equal(0, book.CurrentPageIndex);
            Assert.Null(book.GetTransitionTexture());
        }

        [Fact]
        public void ThePageRaycasterMapsAPointOnTheShownPageOntoThePageSoItsButtonsTakeClicks()
        {
            // The event system gives EventSystem.current for the pointer data and the clicks
            // below.
            new GameObject("EventSystem", typeof(EventSystem));
            var screen = new GameObject("Screen Canvas", typeof(RectTransform), typeof(Canvas));
            // As the hits below bear out, this view covers screen x 160 to 1760 and y 90 to 990, a
            // 1600 by 900 area.
            RectTransform proxy = BookScene.Rect("Book View", screen.transform, new Vector2(960f, 540f), new Vector2(1600f, 900f), typeof(RawImage));

            var camera = new GameObject("Page Camera", typeof(Camera)).GetComponent<Camera>();
            // The page camera renders into a 2048 by 1152 texture, so page positions run over that
            // size.
            camera.targetTexture = new RenderTexture(2048, 1152, 0);
            var page = new GameObject("Page Canvas", typeof(RectTransform), typeof(Canvas));
            page.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            page.GetComponent<Canvas>().worldCamera = camera;
            // The raycaster sits on the page canvas and maps points that fall on the proxy view.
            var raycaster = (BookPageRaycaster)Boot.Add(page, typeof(BookPageRaycaster), ("proxyArea", proxy));
            GameObject Graphic(string name, Vector2 position, Vector2 size, params Type[] components)
            {
                return BookScene.Rect(name, page.transform, position, size, components).gameObject;
            }
            // The background covers the whole 2048 by 1152 page, so any point on the view hits it.
            Graphic("Background", new Vector2(1024f, 576f), new Vector2(2048f, 1152f), typeof(RawImage));
            var button = Graphic("Button", new Vector2(1536f, 576f), new Vector2(200f, 200f), typeof(Image), typeof(Button)).GetComponent<Button>();
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);
            // A page image whose left half is clear: its hit test lets a point there through to the page beneath.
            var sun = Graphic("Sun", new Vector2(512f, 576f), new Vector2(200f, 200f), typeof(RawImage));
            var picture = new Texture2D(4, 4);
            // Only texel columns 2 and 3 are set white, so only the sun's right half is opaque.
            for (int x = 2; x < 4; x++) for (int y = 0; y < 4; y++) picture.SetPixel(x, y, Color.white);
            sun.GetComponent<RawImage>().texture = picture;
            Boot.Add(sun, typeof(BookPageImage), ("texture", new TextureAssetLink("Assets/Books/Sample/Art/sun.bytes", "")), ("alphaHitTestThreshold", 0.5f));
            // One frame lets the new components start before raycasting.
            Engine.Frame();

            string[] Hits(Vector2 point)
            {
                var results = new List<RaycastResult>();
                var data = new PointerEventData(EventSystem.current) { position = point };
                raycaster.Raycast(data, results);
                // The raycast must leave the event's position as the screen point it was given.
                Assert.Equal(point, data.position);
                return results.Select(r => r.gameObject.name).ToArray();
            }

            // Results come nearest first: the button above the background.
            Assert.Equal(new[] { "Button", "Background" }, Hits(new Vector2(1360f, 540f)));
            // Worked example: (1360 - 160) / 1600 = 0.75 and 0.75 * 2048 = 1536; (540 - 90) / 900
            // = 0.5 and 0.5 * 1152 = 576.
            Assert.Equal(new Vector2(1536f, 576f), raycaster.lastPointerPosition); // 3/4 across the view, halfway up: the page's pixel
            // 1660 maps to about x 1920 and 940 to about y 1088, outside the button's 1436 to 1636
            // by 476 to 676.
            Assert.Equal(new[] { "Background" }, Hits(new Vector2(1660f, 940f)));
            Assert.Empty(Hits(new Vector2(100f, 100f))); // beside the shown page
            // 599 maps to page x of about 562, three quarters across the sun's 412 to 612, which
            // falls in a set texel column.
            Assert.Equal(new[] { "Sun", "Background" }, Hits(new Vector2(599f, 540f))); // the sun's opaque half
            // 521 maps to page x of about 462, a quarter across the sun, which falls in an unset
            // column, so the hit goes through.
            Assert.Equal(new[] { "Background" }, Hits(new Vector2(521f, 540f)));

            EventSystem.current.PointerDown(new Vector2(1360f, 540f));
            // The release is 10 pixels from the press, still on the button, so it counts as a
            // click.
            EventSystem.current.PointerUp(new Vector2(1370f, 545f));
            EventSystem.current.PointerDown(new Vector2(1660f, 940f));
            EventSystem.current.PointerUp(new Vector2(1660f, 940f));
            // The press and release on the background alone add no click, so the count stays at
            // one.
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void TheNarratorPlaysEachWordAtItsTimeFromItsOwnClipOrClippedFromTheSentence()
        {
            AudioAssetLink Link(string clip) { return new AudioAssetLink(BookScene.Audio + clip + ".wav", ""); }
            // The second word has its own clip; the first word plays from the sentence clip
            // itself.
            var first = new NarratorSentence(Link("page1_sentence1"), new[] { new NarratorSentence.Word(0.2f, 0.4f), new NarratorSentence.Word(0.5f, 0.7f, Link("sun")) });
            var second = new NarratorSentence(Link("page2_sentence1"), new[] { new NarratorSentence.Word(0f, 0.3f) });
            var page = new GameObject("Page", typeof(BookPage)).GetComponent<BookPage>();
            var text = new GameObject("Text", typeof(BookPageText)).GetComponent<BookPageText>();
            text.Sentences = new[] { first, second };
            page.PageTexts = new[] { text };
            var narrator = new GameObject("Narrator", typeof(Narrator)).GetComponent<Narrator>();

            narrator.ReadPage(page);
            var heard = BookScene.Listen(() => narrator.IsReading);
            // Order of starts: the sentence clip, the word's own clip, then the next sentence's
            // clip.
            Assert.Equal(new[] { "page1_sentence1", "sun", "page2_sentence1" }, BookScene.Clips(heard));
            // The sentence clip starts at 0.2 s, its first word's start, while the word and the
            // next sentence start from 0.
            Assert.Equal(new[] { 0.2f, 0f, 0f }, heard.Select(h => (float)Math.Round(h.at, 3)));
            // The word clip starts about 0.5 - 0.2 = 0.3 s after the sentence clip; precision 1
            // rounds both to one decimal.
            Assert.Equal(0.3f, heard[1].time - heard[0].time, 1);
            // Each sentence's clip is unloaded once it has been read.
            Assert.True(first.AudioClip == null && second.AudioClip == null); // read and unloaded

            narrator.ReadPage(page);
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying)));
            // Stopping mid-read ends the reading at once and unloads the sentence clip.
            narrator.StopReading();
            Assert.False(narrator.IsReading);
            Assert.Null(first.AudioClip);
            // The playing sources are gone within three frames.
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<AudioSource>().Length == 0, 3));
            // Nothing starts playing in the next 30 frames.
            Assert.Empty(BookScene.Listen(() => true, 30));
        }
    }
}

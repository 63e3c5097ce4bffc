/*
 * Exercises the weather game through xUnit facts that build its scene in code instead of loading
 * one. WeatherScene.Build first clears the static game state left by earlier facts, then creates
 * the camera, canvas, character, ecco, effects and behaviour-tree initializer. Optional helpers
 * add the cloud UI, item prefabs and panels, and the facts add what they need before calling
 * Start, which adds the input blocking plane and runs the first frame. Facts then change the
 * weather through WeatherCenter or simulated clicks, taps and drags, advance frames, and assert on
 * the weather data, animator parameters, effects and UI. Dispose resets the engine and session
 * after each fact.
 */
using System;
using System.Linq;
using System.Reflection;
using BackendAPI;
using CurlysWeather;
using CurlysWeather.BehaviourTree;
using CurlysWeather.Parts;
using SolvoVex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Weather = CurlysWeather.Element.Weather;
using WindLevel = CurlysWeather.Element.WindLevel;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// Scene set-up of the Curly's Weather tests (022): the game scene's objects as it holds them. Curly (its animator
    /// on its first child, a hand body for what it carries, its equipment, drag and place), an ecco, the effects the
    /// scene holds (the filters, the thunder, two cloud effects; the others are Resources prefabs), the behaviour trees'
    /// initializer, a UI canvas with the input blocking plane on top, and the parts each job adds.
    /// </summary>
    sealed class WeatherScene
    {
        /// <summary>
        /// Filled by Build, except Plane, which stays null until Start runs; facts reach the
        /// scene's objects through these fields instead of searching by name.
        /// </summary>
        public GameObject Canvas, Character, Effects, Prefabs;
        public Animator Curly, Ecco;
        public BlockInputPlane Plane;

        /// <summary>
        /// Every entry in both arrays becomes a parameter of the controller given to both Curly and
        /// the ecco, so any parameter a fact reads with GetBool must appear in one of these lists.
        /// </summary>
        static readonly string[] Moods = { "IsGoDownWithParachute", "IsUsingItem", "IsGotItem", "IsDragging", "IsWind4", "IsWind3AndWet", "IsWind3", "IsFeelHot", "IsFeelBitterlyCold", "IsFeelCold", "IsWet", "IsSunny" };
        static readonly string[] Triggers = { "WeatherChanged", "Thundered", "Touched", "Sunny", "Rainy", "GotCloth", "GotItem", "StartTornado", "Wind4", "Wet", "FeelCold", "FeelHot" };

        public static WeatherScene Build()
        {
            // The reset calls come before any object is created, so the new scene's components
            // subscribe to a clean event state rather than to one left by the previous fact.
            Boot.Fresh();
            WeatherCenter.ResetEvents();
            // Every static non-public field of GlobalGameEvents whose type is a delegate is set to
            // null through reflection. This drops handlers that an earlier fact's objects
            // registered, so they do not run when this scene raises its events.
            foreach (FieldInfo f in typeof(GlobalGameEvents).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);

            var s = new WeatherScene();
            // The MainCamera tag lets Camera.main find this camera. Facts convert between world
            // and screen points through it, so its orthographic view from z -10 toward objects at
            // z 0 fixes where taps and drops land.
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.GetComponent<Camera>().orthographic = true;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            // Click and the drag helpers go through EventSystem.current, which exists only once an
            // EventSystem component is in the scene.
            new GameObject("EventSystem", typeof(EventSystem));
            s.Canvas = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
            // Item templates and the cloud prefab sit under this inactive object, so their
            // components do not run in the scene itself. The facts then look for their clones, for
            // example "Umbrella(Clone)".
            s.Prefabs = new GameObject("Prefabs");
            s.Prefabs.SetActive(false);

            // Each name is paired with false when it comes from Moods and true when it comes from
            // Triggers; MapScene.Controller receives the combined list.
            var moods = Moods.Select(m => (m, false)).Concat(Triggers.Select(t => (t, true))).ToArray(); // Bool parameters and triggers
            // The animator sits on the "Curly" child rather than on the Character root, which
            // holds the collider and the game components.
            s.Character = new GameObject("Character", typeof(BoxCollider));
            s.Curly = Child(s.Character, "Curly", typeof(Animator)).GetComponent<Animator>();
            s.Curly.runtimeAnimatorController = MapScene.Controller(moods);
            // The item fact checks that the kite's spring joint connects to this Rigidbody2D, and
            // that the kite's line starts at this object's position.
            Child(s.Character, "Hand", typeof(Rigidbody2D));
            // Boot.Add is called with a component type and pairs of field name and value. This
            // empty ItemObjectList is later replaced by the item fact with the real prefab list.
            Boot.Add(s.Character, typeof(EquipmentManager), ("loadedItems", ScriptableObject.CreateInstance<ItemObjectList>()));
            s.Character.AddComponent<CharacterDrag>();
            s.Character.AddComponent<CharacterSpecifyPosition>();
            // The "Eccos" parent, not the ecco itself, is what the behaviour-tree initializer
            // receives below.
            var eccos = new GameObject("Eccos");
            s.Ecco = Child(eccos, "Ecco", typeof(Animator)).GetComponent<Animator>();
            s.Ecco.runtimeAnimatorController = MapScene.Controller(moods);

            s.Effects = new GameObject("Effects");
            // There are six Filter renderers; the buttons fact reads the alpha of "Filter 1"
            // during snow and expects 0.5, the alphaSnow value given here.
            var filter = Child(s.Effects, "Filter");
            for (int i = 0; i < 6; i++) Child(filter, "Filter " + i, typeof(SpriteRenderer));
            Boot.Add(filter, typeof(FilterEffect), ("alphaRain", 0.4f), ("alphaSnow", 0.5f), ("alphaThunder", 0.6f), ("alphaBlizzard", 0.7f), ("alphaTyphoon", 0.8f));
            // The bolt and flash transforms and the Sound child's clip are wired into
            // ThunderEffect; the buttons fact waits for this Sound source to play after lightning.
            var thunder = Child(s.Effects, "THUNDER");
            GameObject bolt = Child(thunder, "Bolt", typeof(SpriteRenderer)), flash = Child(thunder, "Flash", typeof(SpriteRenderer));
            Child(thunder, "Sound", typeof(AudioSource)).GetComponent<AudioSource>().clip = AudioScene.Clip("Thunder", 1f);
            Boot.Add(thunder, typeof(ThunderEffect), ("thunder", bolt.transform), ("thunderLight", flash.transform), ("thunderTime", 0.5f));
            // Each cloud effect is a Rigidbody2D parent holding a Cloud child, with CloudEffect
            // added to the parent after the child exists.
            foreach (string name in new[] { "CLOUD1", "CLOUD2" })
            {
                var clouds = Child(s.Effects, name, typeof(Rigidbody2D));
                Child(clouds, "Cloud", typeof(Cloud));
                clouds.AddComponent<CloudEffect>();
            }
            // The buttons fact destroys this "Behaviour Tree" object by name to check that the
            // trees stop driving the animators.
            Boot.Add(new GameObject("Behaviour Tree"), typeof(BehaviourTreeInitializer), ("character", s.Character), ("eccos", eccos));
            return s;
        }

        /// <summary>The blocking plane over all the UI, and the start's input block; then the first frame.</summary>
        public void Start()
        {
            // The plane is centred at (960, 540) with a size of 1920 by 1080. It is created after
            // any UI a fact added before Start, which makes it the canvas's last child, drawn on
            // top of and hit before the other UI.
            Plane = Ui("Block Input Plane", new Vector2(960f, 540f), new Vector2(1920f, 1080f)).AddComponent<BlockInputPlane>();
            new GameObject("EventSystem Initializer", typeof(EventSystemInitializer));
            // One frame runs here, so the components added so far get their first update before a
            // fact sets the weather.
            Engine.Frame();
        }

        /// <summary>The weather the game starts from, as CurrentWeather starts it.</summary>
        public static void StartWeather(int weather, int temperature, int windLevel)
        {
            // Arguments go into WeatherData in the order weather, temperature, wind level. Facts
            // call this after Start, unlike WeatherCenter.SetWeather, which one fact uses
            // directly.
            WeatherCenter.InitializeWeather(new WeatherData(weather, temperature, windLevel));
        }

        /// <summary>The clouds' part: the cloud buttons (the special ones show their combination while disabled), the
        /// cloud counter of the rain cloud, the weather element manager with its cloud prefab, the text balloon, the
        /// weather name sign and the buttons' sounds.</summary>
        public WeatherElementManager Clouds()
        {
            // The three audio lists are created empty.
            var sounds = new GameObject("Button Sounds", typeof(AudioSource));
            Boot.Add(sounds, typeof(AudioPlayByButtons), ("windButtonAudioList", ScriptableObject.CreateInstance<AudioClipList>()),
                ("temperatureButtonAudioList", ScriptableObject.CreateInstance<AudioClipList>()), ("cloudButtonAudioList", ScriptableObject.CreateInstance<AudioClipList>()));
            // The buttons sit 100 pixels apart along y 1000, starting at x 100, so a click at one
            // button's position cannot land on another.
            float x = 100f;
            // The second value goes into each button's cloudCount. The three plain clouds get zero
            // and the special elements get 5, 6 and 7.
            foreach (var (name, count) in new[] { ("NormalCloud", 0), ("RainCloud", 0), ("SnowCloud", 0), ("Lightning", 5), ("Tornado", 6), ("Typhoon", 7) })
            {
                var button = Ui(name, new Vector2(x, 1000f), new Vector2(80f, 80f));
                x += 100f;
                button.AddComponent<Button>();
                button.AddComponent<AudioSource>();
                Boot.Add(button, typeof(ShowCombinationOfSpecialElement), ("cloudCount", count));
                button.AddComponent<DragWeatherElement>();
            }
            // Canvas.transform.Find("RainCloud") returns the RainCloud button, so the counter of
            // the same name nests under it. That nesting is what makes the
            // "RainCloud/RainCloud/Count" path the facts read.
            var counter = Ui("RainCloud", new Vector2(300f, 950f), new Vector2(20f, 20f), Canvas.transform.Find("RainCloud"));
            Ui("Count", new Vector2(300f, 950f), new Vector2(20f, 20f), counter.transform).AddComponent<Text>();
            counter.AddComponent<CloudCounter>();

            // The TextBalloon holder stays active while the bubble starts hidden; the facts expect
            // the bubble to become active when a combination is shown.
            var balloon = new GameObject("Text Balloon");
            var bubble = Ui("Balloon", new Vector2(960f, 800f), new Vector2(400f, 100f));
            bubble.SetActive(false);
            Boot.Add(balloon, typeof(TextBalloon), ("balloon", bubble), ("text", bubble.AddComponent<Text>()));
            // The sign gets Back and Name children before WeatherNameSign is added.
            var sign = Ui("Weather Name Sign", new Vector2(960f, 900f), new Vector2(300f, 60f));
            Ui("Back", new Vector2(960f, 900f), new Vector2(300f, 60f), sign.transform);
            Ui("Name", new Vector2(960f, 900f), new Vector2(300f, 60f), sign.transform).AddComponent<Text>();
            sign.AddComponent<WeatherNameSign>();

            // The cloud prefab lives under the inactive Prefabs object with a 2 by 1 unit box
            // collider, and Cloud gets a fadeSpeed of 2.
            var cloud = Child(Prefabs, "Cloud", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D));
            cloud.GetComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
            Boot.Add(cloud, typeof(Cloud), ("fadeSpeed", 2f));
            // One sprite serves all three cloud sprite arrays, so every cloud looks the same
            // whatever kind it is.
            Sprite[] art = { Art() };
            var clouds = new GameObject("Clouds", typeof(AudioSource));
            // The manager's children are the dropped clouds, which is why facts count clouds
            // through this object's childCount.
            clouds.transform.position = new Vector3(0f, 3f, 0f);
            // Special looks the buttons up by name, so it works only because the loop above has
            // already created them.
            Button Special(string name) { return Canvas.transform.Find(name).GetComponent<Button>(); }
            // The result of Boot.Add is cast to the manager type, which facts use to reach the
            // clouds it spawns.
            return (WeatherElementManager)Boot.Add(clouds, typeof(WeatherElementManager), ("cloudPrefab", cloud), ("lightningButton", Special("Lightning")),
                ("tornadoButton", Special("Tornado")), ("typhoonButton", Special("Typhoon")), ("normalCloudSprites", art), ("darkCloudSprites", art),
                ("whiteCloudSprites", art), ("createCloudAudio", AudioScene.Clip("Pop", 1f)), ("deleteCloudAudio", AudioScene.Clip("Puff", 1f)));
        }

        /// <summary>Waits for the weather name sign to finish: it blocks input meanwhile.</summary>
        public static void Signed()
        {
            // FramesUntil advances frames until the condition holds; Assert.True makes the fact
            // fail if the sign is still signing when it gives up.
            Assert.True(Boot.FramesUntil(() => !UnityEngine.Object.FindObjectOfType<WeatherNameSign>().IsSigning));
        }

        public GameObject Ui(string name, Vector2 screen, Vector2 size, Transform parent = null)
        {
            // Image is a Graphic, so adding one to every UI object lets the GraphicRaycaster hit
            // it. The plane's Image is also the one whose enabled state the buttons fact checks.
            var go = new GameObject(name, typeof(RectTransform));
            // With no parent given, the object goes on the canvas. Passing false keeps its local
            // values instead of preserving its world position.
            go.transform.SetParent(parent ?? Canvas.transform, false);
            // A new Canvas is Screen Space Overlay, where a UI object's world position equals its
            // screen pixel position. That is why Click can use transform.position as the pointer
            // point.
            go.transform.position = screen;
            ((RectTransform)go.transform).sizeDelta = size;
            go.AddComponent<Image>();
            return go;
        }

        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            // The components are added when the object is created, before it is parented; the
            // parenting keeps its local transform.
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// Each call makes a new 4 by 4 sprite with its pivot at the centre, so two calls never
        /// return the same object.
        /// </summary>
        public static Sprite Art() { return Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f)); }

        /// <summary>A click of a UI object through the EventSystem, as a tap.</summary>
        public static void Click(GameObject target)
        {
            // Down and up at the same point with no move in between, so the EventSystem treats it
            // as a click rather than a drag.
            EventSystem.current.PointerDown(target.transform.position);
            EventSystem.current.PointerUp(target.transform.position);
        }

        /// <summary>A touch of the screen point for a frame, then none.</summary>
        public static void Tap(Vector2 screen)
        {
            // The touch exists for exactly one frame; SetTouches with no arguments clears it, so
            // later frames see no touch at all.
            Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
            Engine.Frame();
            Input.SetTouches();
        }

        /// <summary>
        /// GameObject.Find returns only active objects, so the named effect must be active in the
        /// scene when this is called.
        /// </summary>
        public static bool Playing(string effect) { return GameObject.Find(effect).GetComponent<ParticleSystem>().isPlaying; }

        public static float Alpha(SpriteRenderer sprite)
        {
            // The alpha is read from the renderer's property block rather than its material, so it
            // reflects only values written through a block.
            var block = new MaterialPropertyBlock();
            sprite.GetPropertyBlock(block);
            return block.GetColor("_Color").a;
        }
    }

    /// <summary>
    /// xUnit creates a new instance for each fact and calls Dispose after it, so each fact starts
    /// with a reset engine and no default session.
    /// </summary>
    public class CurlysWeatherTests : IDisposable
    {
        public void Dispose()
        {
            Engine.Reset();
            Session.DefaultSession = null;
        }

        /// <summary>
        /// WeatherCenter is queried on every access, so each read after a change returns the
        /// current values.
        /// </summary>
        static WeatherData Now { get { return WeatherCenter.GetWeather(); } }

        [Fact]
        public void MetaDataLoadsEveryTableFromTheDatabase()
        {
            Boot.Fresh();
            Assert.True(new MetaData().Load());

            // Every type in the SolvoVex namespace whose name starts with MetaTable is treated as
            // a table; exactly 25 are expected. Single requires each table to have exactly one
            // public static field, which must hold a collection.
            Type[] tables = typeof(MetaData).Assembly.GetTypes().Where(t => t.Namespace == "SolvoVex" && t.Name.StartsWith("MetaTable")).ToArray();
            Assert.Equal(25, tables.Length);
            foreach (Type table in tables)
            {
                var rows = (System.Collections.ICollection)table.GetFields(BindingFlags.Static | BindingFlags.Public).Single().GetValue(null);
                Assert.True(rows.Count > 0, table.Name + " is empty");
            }

            // Id 304 resolves to "Rainy" with sprite list "photo_rain", the same id the
            // information panel fact loads its photos by. Id 399 returns null.
            Assert.Equal("Rainy", MetaTableWeatherInformation.GetInfo(304).WeatherName);
            Assert.Equal("photo_rain", MetaTableWeatherInformation.GetInfo(304).SpriteListId);
            Assert.Null(MetaTableWeatherInformation.GetInfo(399));
            Assert.Equal(403, MetaTableTemperatureWindChangePerWeather.GetInfo(308).WindConditionValue);
            Assert.Equal(306, MetaTableWeatherChange.GetInfo(1).ChangeWeather);
            // Only the entry count of the effect table is checked, through its deprecated
            // dictionary accessor.
            Assert.Equal(11, MetaTableEffect.DeprecatedGetDic().Count);
            Assert.Equal(new[] { 10 }, MetaTableContent.GetInfo(10).AssetFileMidList);
            Assert.True(MetaTableAssetFile.GetInfo(10).IsPlatformSpecific);
            // Loading leaves the development database file in Application.persistentDataPath.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "meta_data_development.db")));
        }

        [Fact]
        public void StartTakesTheCountrysWeatherFromTheBackendAndItsButtonReappliesIt()
        {
            using var server = BackendStandIn.Start();
            Session.DefaultSession = BackendStandIn.Account(server, "curly@example.com");
            var scene = WeatherScene.Build();
            // The "Today" button sits at the top right, away from the plane's centre;
            // CurrentWeather is added to it.
            GameObject today = scene.Ui("Today", new Vector2(1800f, 1000f), new Vector2(100f, 100f));
            today.AddComponent<Button>();
            today.AddComponent<CurrentWeather>();
            scene.Start();

            // light rain at 285.15 K, wind 45: rain, 12 °C, the second wind level; the trees and effects follow
            Assert.True(Boot.FramesUntil(() => Now.Weather == Weather.Raindrop.Value));
            // 285.15 K minus 273.15 gives the 12 °C expected here.
            Assert.Equal(12, Now.Temperature);
            Assert.Equal(WindLevel.Two.Value, Now.WindLevel);
            Assert.True(WeatherScene.Playing("RAIN"));
            Assert.True(scene.Curly.GetBool("IsWet"));

            // The weather is changed to Sun directly, and two frames pass before the "Today"
            // button is clicked.
            WeatherCenter.OnWeatherButtonClicked("weather", "Sun");
            Assert.Equal(Weather.Sun.Value, Now.Weather);
            Engine.RunFrames(2);
            // The click brings back the backend's raindrop weather, and the RAIN effect plays
            // again.
            WeatherScene.Click(today);
            Assert.Equal(Weather.Raindrop.Value, Now.Weather);
            Assert.True(WeatherScene.Playing("RAIN"));
        }

        [Fact]
        public void WithoutSessionOrBackendTheGameStartsFromItsDefaults()
        {
            Session account;
            // The account is created inside the using block, so its server is already gone when
            // the loop runs. The second pass therefore has a session with no backend to reach.
            using (var server = BackendStandIn.Start()) account = BackendStandIn.Account(server, "curly@example.com");
            foreach (Session session in new[] { null, account }) // no session; a session whose backend is gone
            {
                Session.DefaultSession = session;
                var scene = WeatherScene.Build();
                // The stored data is set to typhoon, 35 and the fourth wind level before Start.
                // The asserts then show the start replacing it with sun, 20 and wind one.
                Singleton<Data>.Instance().Set(new WeatherData(Weather.Typhoon.Value, 35, WindLevel.Four.Value));
                GameObject today = scene.Ui("Today", new Vector2(1800f, 1000f), new Vector2(100f, 100f));
                today.AddComponent<Button>();
                today.AddComponent<CurrentWeather>();
                scene.Start();
                Assert.True(Boot.FramesUntil(() => Now.Weather == Weather.Sun.Value));
                Assert.Equal(20, Now.Temperature);
                Assert.Equal(WindLevel.One.Value, Now.WindLevel);
                // CalmWeather's data stays null in both passes.
                Assert.Null(CalmWeather.CalmWeather.Data);
            }
        }

        [Fact]
        public void DroppedCloudsSetTheWeatherByTheirCountsAndTheMetaRulesEnableTheSpecialElements()
        {
            var scene = WeatherScene.Build();
            // The clouds' part is built before Start, so the plane ends up above its buttons.
            WeatherElementManager manager = scene.Clouds();
            scene.Start();
            // The fact starts from sun, 20 °C and wind one. The special buttons' states checked
            // below depend on this temperature and wind level.
            WeatherScene.StartWeather(Weather.Sun.Value, 20, WindLevel.One.Value);
            Transform ui = scene.Canvas.transform;
            Button lightning = ui.Find("Lightning").GetComponent<Button>(), tornado = ui.Find("Tornado").GetComponent<Button>();
            Text balloon = ui.Find("Balloon").GetComponent<Text>();
            // The weather is recorded right after each of the six rain-cloud clicks.
            int[] weathers = new int[6];
            for (int i = 0; i < 6; i++)
            {
                // Each click waits until the sign from the previous change is done.
                WeatherScene.Signed();
                // Each click on the RainCloud button adds one cloud under the manager, which ends
                // with six children.
                WeatherScene.Click(ui.Find("RainCloud").gameObject);
                weathers[i] = Now.Weather;
                if (i == 0)
                {
                    Assert.True(balloon.gameObject.activeSelf); // a combination with a rain cloud, the first highlighted
                    Assert.StartsWith("<sprite=3>", balloon.text);
                    Assert.EndsWith("= ?", balloon.text);
                }
            }
            // one cloud: still sunny; two and three: cloudy; four and more rain clouds: rain
            Assert.Equal(new[] { 301, 302, 303, 304, 304, 304 }, weathers);
            // The manager's children and the counter text both reach 6, one per click.
            Assert.Equal(6, manager.transform.childCount);
            Assert.Equal("6", ui.Find("RainCloud/RainCloud/Count").GetComponent<Text>().text);

            // lightning comes with five rain clouds above zero; a tornado needs six and wind of the third level
            Assert.True(lightning.interactable);
            // At wind one the tornado button stays disabled. Clicking it anyway fills the balloon
            // with its combination: six of one sprite, then two other sprites, then "= ?".
            Assert.False(tornado.interactable);
            WeatherScene.Click(tornado.gameObject);
            Assert.Equal(string.Concat(Enumerable.Repeat("<sprite=2> + ", 6)) + "<sprite=14> + <sprite=8> = ?", balloon.text);
            // Wind values are passed to OnWeatherButtonClicked as the level value's string;
            // raising the wind to level three enables the tornado.
            WeatherCenter.OnWeatherButtonClicked("wind", WindLevel.Three.Value.ToString());
            Assert.True(tornado.interactable);

            // a tap takes a cloud away
            WeatherScene.Signed();
            // Child 0 is the first cloud dropped. Its world position goes through the main camera
            // to get the screen point that is tapped.
            Transform cloud = manager.transform.GetChild(0);
            WeatherScene.Tap(Camera.main.WorldToScreenPoint(cloud.position));
            // The counter and the tornado button update at once. The cloud object only disappears
            // after more frames, so childCount is checked after waiting for that.
            Assert.Equal("5", ui.Find("RainCloud/RainCloud/Count").GetComponent<Text>().text);
            Assert.False(tornado.interactable);
            Assert.True(Boot.FramesUntil(() => cloud == null));
            Assert.Equal(5, manager.transform.childCount);
            // Five rain clouds still give rain, in line with the four-or-more rule recorded above.
            Assert.Equal(Weather.Raindrop.Value, Now.Weather);

            // the lightning button drops lightning
            WeatherScene.Click(lightning.gameObject);
            Assert.Equal(Weather.Lightning.Value, Now.Weather);
        }

        /// <summary>The items' prefabs: an umbrella, a kite on its string with its rope and a tail, a snowman prop.</summary>
        static ItemObjectList Items(WeatherScene scene)
        {
            // Each template gets an id, a fit position and an animation value: the umbrella goes
            // to the right hand with 1, and the kite item to the left hand with 2.
            var umbrella = WeatherScene.Child(scene.Prefabs, "Umbrella");
            Boot.Add(umbrella, typeof(ItemObject), ("id", "item_umbrella"), ("fitPosition", ItemArea.RHAND), ("animationIntParamValue", 1));
            var kiteItem = WeatherScene.Child(scene.Prefabs, "Kite Item");
            // The Kite child carries the physics: a Rigidbody2D, a SpringJoint2D and a
            // LineRenderer. The line gets two positions, which the item fact later expects to be
            // the hand and the kite.
            var kite = WeatherScene.Child(kiteItem, "Kite", typeof(Rigidbody2D), typeof(SpringJoint2D), typeof(LineRenderer));
            kite.transform.localPosition = new Vector3(2f, 3f, 0f);
            kite.GetComponent<LineRenderer>().positionCount = 2;
            // The rope and the red tail are separate LineRenderer children, each with a Rope
            // component; the item fact toggles and checks the "rope" one by name.
            WeatherScene.Child(kite, "rope", typeof(LineRenderer), typeof(Rope));
            WeatherScene.Child(kite, "tail_Red", typeof(LineRenderer), typeof(Rope));
            Boot.Add(kite, typeof(Kite), ("power", 2));
            Boot.Add(kiteItem, typeof(ItemObject), ("id", "item_kite"), ("fitPosition", ItemArea.LHAND), ("animationIntParamValue", 2));
            // The snowman is a PropObject rather than an ItemObject and has ItemSpecifyPosition;
            // in the item fact it is placed in the world by PlacementManager instead of being
            // equipped.
            var snowman = WeatherScene.Child(scene.Prefabs, "Snowman", typeof(ItemSpecifyPosition));
            WeatherScene.Child(snowman, "Art", typeof(SpriteRenderer));
            Boot.Add(snowman, typeof(PropObject), ("id", "prop_snowman"));

            // Each list entry is named by the id and holds a single prefab. The "list" field is
            // written through Boot.Set.
            var list = ScriptableObject.CreateInstance<ItemObjectList>();
            Boot.Set(list, "list", new[] { ("item_umbrella", umbrella), ("item_kite", kiteItem), ("prop_snowman", snowman) }
                .Select(e => new ItemObjectList.ItemObjects { name = e.Item1, Items = new[] { e.Item2 } }).ToList());
            return list;
        }

        [Fact]
        public void ItemsFittingTheWeatherAreEquippedOrPlacedAndRemovedWhenItNoLongerFits()
        {
            var scene = WeatherScene.Build();
            ItemObjectList items = Items(scene);
            // The empty list Build gave the EquipmentManager is replaced with these prefabs.
            Boot.Set(scene.Character.GetComponent<EquipmentManager>(), "loadedItems", items);
            var props = new GameObject("Props");
            Boot.Add(props, typeof(PlacementManager), ("loadedItems", items));

            // the inventory in its scroll view: an item's icon, to click or drag
            var icons = ScriptableObject.CreateInstance<ItemSpriteList>();
            // An icon sprite is made for each id that ItemTable.Find returns for sun, 20 °C and
            // wind one. A later step sets one of these sprites to null to test an empty icon.
            Boot.Set(icons, "list", ItemTable.Find(new WeatherData(Weather.Sun.Value, 20, WindLevel.One.Value)).Select(item => new ItemSpriteList.ItemSprite { name = item.Id, sprite = WeatherScene.Art() }).ToList());
            // The icon template is put under the inactive Prefabs object, so only the inventory's
            // copies take part in the UI.
            var icon = scene.Ui("Item", new Vector2(100f, 60f), new Vector2(80f, 80f), scene.Prefabs.transform);
            Boot.Add(icon, typeof(UiItem), ("image", icon.GetComponent<Image>()));
            icon.AddComponent<DragItem>();
            var scroll = scene.Ui("Scroll", new Vector2(300f, 60f), new Vector2(600f, 100f));
            scroll.AddComponent<ScrollRect>();
            var inventory = scene.Ui("Inventory", new Vector2(300f, 60f), new Vector2(600f, 100f), scroll.transform);
            // The inventory is placed under a ScrollRect and starts with an empty itemObjects
            // list.
            Boot.Add(inventory, typeof(Inventory), ("spriteList", icons), ("itemPrefab", icon), ("itemObjects", new System.Collections.Generic.List<GameObject>()));
            scene.Start();
            WeatherScene.StartWeather(Weather.Raindrop.Value, 15, WindLevel.One.Value);
            Engine.Frame(); // the list of the wind's change goes, that of the weather's stays

            // The eleven ids are expected in exactly this order for rain at 15 °C and wind one.
            UiItem[] listed = inventory.GetComponentsInChildren<UiItem>();
            Assert.Equal(new[] { "item_reset", "part_basic", "part_summerwear_set", "part_raincoat_set", "part_wintercoat_set", "prop_snowman",
                "prop_igloo", "prop_bonfire", "item_kite", "item_umbrella", "item_fishingrod" }, listed.Select(i => i.Item.Id));
            // Running a frame first lets the inventory rebuild its list after a weather change,
            // before its icons are placed and searched.
            GameObject Icon(string id) // the list is made anew at each change; its layout places the icons in a row
            {
                Engine.Frame();
                UiItem[] icons = inventory.GetComponentsInChildren<UiItem>();
                for (int i = 0; i < icons.Length; i++) icons[i].transform.position = new Vector2(60f + 100f * i, 60f);
                return icons.First(i => i.Item.Id == id).gameObject;
            }
            // The 40-pixel move goes past the EventSystem's default drag threshold of 10 pixels,
            // so dragging starts before the pointer moves to Curly's screen point and is released
            // there.
            void Drag(string id)
            {
                Vector2 from = Icon(id).transform.position, curly = Camera.main.WorldToScreenPoint(scene.Character.transform.position);
                EventSystem.current.PointerDown(from);
                EventSystem.current.PointerMove(from + new Vector2(0f, 40f));
                EventSystem.current.PointerMove(curly);
                EventSystem.current.PointerUp(curly);
                Engine.Frame();
            }

            // an umbrella in the rain: Curly holds it; the sun takes it away
            Drag("item_umbrella");
            // Curly's Character component tells whether an item is held, alongside the "IsGotItem"
            // animator flag.
            var curly = scene.Character.GetComponent<CurlysWeather.Character>();
            Assert.NotNull(scene.Character.transform.Find("Umbrella(Clone)"));
            Assert.True(curly.HasItem);
            Assert.True(scene.Curly.GetBool("IsGotItem"));
            // A single frame after the change to Sun is enough for the umbrella to be removed.
            WeatherCenter.OnWeatherButtonClicked("weather", "Sun");
            Engine.Frame();
            Assert.Null(scene.Character.transform.Find("Umbrella(Clone)"));
            Assert.False(curly.HasItem);

            // the kite flies on its string from Curly's hand, farther by the wind; the strongest wind takes it
            WeatherCenter.OnWeatherButtonClicked("wind", WindLevel.Two.Value.ToString());
            // The kite is dragged at wind level two, set just before.
            Drag("item_kite");
            Transform kite = scene.Character.transform.Find("Kite Item(Clone)/Kite");
            var spring = kite.GetComponent<SpringJoint2D>();
            // At wind two the spring is 4 long with frequency 2, and gravity scale is -0.4. A
            // negative gravity scale pushes the kite upward against the spring.
            Assert.Equal((4f, 2f, -0.4f), (spring.distance, spring.frequency, kite.GetComponent<Rigidbody2D>().gravityScale), new ApproximateTuple());
            // The spring's connected body is the character's Hand, which is what ties the kite to
            // Curly.
            Assert.Same(scene.Character.transform.Find("Hand").GetComponent<Rigidbody2D>(), spring.connectedBody);
            // While the kite flies, the loose "rope" child stays inactive.
            Assert.False(kite.Find("rope").gameObject.activeSelf);
            // One frame lets the line renderer update: point 0 is at the hand and point 1 at the
            // kite.
            Engine.Frame();
            var line = kite.GetComponent<LineRenderer>();
            Assert.Equal(scene.Character.transform.Find("Hand").position, line.GetPosition(0));
            Assert.Equal(kite.position, line.GetPosition(1));
            WeatherCenter.OnWeatherButtonClicked("wind", WindLevel.Three.Value.ToString());
            // At wind level three the distance is 6, checked with no frame after the change.
            Assert.Equal(6f, spring.distance);
            WeatherCenter.OnWeatherButtonClicked("wind", WindLevel.Four.Value.ToString());
            // At wind level four the rope shows, the spring is disabled, and the kite object is
            // destroyed within later frames.
            Assert.True(kite.Find("rope").gameObject.activeSelf);
            Assert.False(spring.enabled);
            Assert.True(Boot.FramesUntil(() => kite == null));

            // a snowman below zero stands on the ground; warmth melts it away
            WeatherCenter.OnWeatherButtonClicked("temperature", "-5");
            // The snowman is placed with a click rather than a drag, at -5 °C.
            WeatherScene.Click(Icon("prop_snowman"));
            Engine.Frame();
            PropObject placed = props.GetComponentInChildren<PropObject>();
            Assert.Equal("prop_snowman", placed.Item.Id);
            Assert.InRange(placed.transform.position.y, -3.2f, -2f);
            WeatherCenter.OnWeatherButtonClicked("temperature", "10");
            // Raising the temperature to 10 °C removes the placed snowman within later frames.
            Assert.True(Boot.FramesUntil(() => placed == null));

            // an item whose icon is empty still takes its place in the list, and goes with the list at the next change
            icons.FindByName("item_reset").sprite = null;
            // The temperature goes to 15 °C and back to 10 °C. After a frame the inventory holds
            // one child for each item ItemTable.Find returns for the current weather.
            WeatherCenter.OnWeatherButtonClicked("temperature", "15");
            WeatherCenter.OnWeatherButtonClicked("temperature", "10");
            Engine.Frame();
            Assert.Equal(ItemTable.Find(WeatherCenter.GetWeather()).Count, inventory.transform.childCount);
        }

        sealed class ApproximateTuple : System.Collections.Generic.IEqualityComparer<(float, float, float)>
        {
            /// <summary>
            /// Each component is compared with Mathf.Approximately, so floats read back from
            /// physics components can equal the literal values.
            /// </summary>
            public bool Equals((float, float, float) a, (float, float, float) b) { return Mathf.Approximately(a.Item1, b.Item1) && Mathf.Approximately(a.Item2, b.Item2) && Mathf.Approximately(a.Item3, b.Item3); }
            /// <summary>
            /// A constant hash sends every comparison to Equals, because approximately equal tuples
            /// could otherwise hash differently.
            /// </summary>
            public int GetHashCode((float, float, float) t) { return 0; }
        }

        [Fact]
        public void TheInformationPanelTellsTheWeatherFromTheMetaDataAndTheTutorialClicksAndDrags()
        {
            var scene = WeatherScene.Build();
            WeatherElementManager clouds = scene.Clouds();
            var narration = ScriptableObject.CreateInstance<AudioClipList>();
            // The clip names matter: the panel is expected to pick the one named
            // "Narration_Raindrop" for rain.
            Boot.Set(narration, "clips", new System.Collections.Generic.List<AudioClip> { AudioScene.Clip("Narration_Sun", 1f), AudioScene.Clip("Narration_Raindrop", 1f) });
            var photos = ScriptableObject.CreateInstance<ItemSpriteArrayList>();
            // The "photo_rain" entry matches the sprite list id of weather 304 in the meta data.
            // Its two sprites are expected, in order, as the shown photos.
            Boot.Set(photos, "list", new System.Collections.Generic.List<ItemSpriteArrayList.ItemSprites> { new ItemSpriteArrayList.ItemSprites { name = "photo_rain", sprites = new[] { WeatherScene.Art(), WeatherScene.Art() } } });
            // The Name text must be the panel's first child, because the asserts read it with
            // GetChild(0).
            var panel = scene.Ui("Information", new Vector2(960f, 540f), new Vector2(600f, 400f));
            scene.Ui("Name", new Vector2(960f, 700f), new Vector2(600f, 50f), panel.transform).AddComponent<Text>();
            var plain = scene.Ui("Plain", new Vector2(960f, 600f), new Vector2(600f, 100f), panel.transform);
            scene.Ui("Text", new Vector2(960f, 600f), new Vector2(600f, 100f), plain.transform).AddComponent<Text>();
            // Photos has a RectTransform but no Image, so the only Images found under it are the
            // photos the panel adds.
            var photo = new GameObject("Photos", typeof(RectTransform));
            photo.transform.SetParent(panel.transform, false);
            panel.AddComponent<AudioSource>();
            Boot.Add(panel, typeof(WeatherInformationPanel), ("narrationClipList", narration), ("weatherImageArrayList", photos), ("photoContent", photo.transform));

            // the tutorial: a click on the rain button of the weather menu, then a rain cloud dragged to the sky
            var menu = scene.Ui("Weather Menu", new Vector2(960f, 200f), new Vector2(400f, 100f));
            var rain = scene.Ui("Raindrop", new Vector2(960f, 200f), new Vector2(80f, 80f), menu.transform);
            rain.AddComponent<Button>();
            // A TouchedButton takes a kind and a value, here "weather" and "Raindrop", the name
            // the first tutorial step looks for.
            Boot.Add(rain, typeof(TouchedButton), ("kind_big", "weather"), ("kind_middle", "Raindrop"));
            // The drop position is given in screen pixels; the final assert turns it into world
            // space with ScreenToWorldPoint.
            var sky = new GameObject("Drop Position").transform;
            sky.position = new Vector3(1400f, 900f, 0f);
            // The step type is a private nested class of TutorialStarter, reached by reflection
            // and created with Activator, where true allows its non-public constructor.
            Type step = typeof(TutorialStarter).GetNestedType("PointerEventData", BindingFlags.NonPublic);
            object Step(string name, float time, bool drag)
            {
                object s = Activator.CreateInstance(step, true);
                // Every step shares the same drop position and a dragging time of 0.3, and finds
                // its target by name.
                foreach (var (field, value) in new (string, object)[] { ("objectName", name), ("findObjectByName", true), ("pointerDownTime", time), ("isDragging", drag), ("draggingTime", 0.3f), ("dropPosition", sky) })
                    Boot.Set(s, field, value);
                return s;
            }
            // The array is created with the nested type as its element type so it fits the
            // starter's eventDataList field, which an object array would not.
            Array steps = Array.CreateInstance(step, 2);
            steps.SetValue(Step("Raindrop", 0.1f, false), 0);
            steps.SetValue(Step("RainCloud", 2.5f, true), 1);
            // Start and the starting weather come before the tutorial is added, so its steps act
            // on a running scene.
            scene.Start();
            WeatherScene.StartWeather(Weather.Sun.Value, 20, WindLevel.One.Value);
            Boot.Add(new GameObject("Tutorial"), typeof(TutorialStarter), ("pointerImage", scene.Ui("Pointer", new Vector2(0f, 0f), new Vector2(40f, 40f)).GetComponent<Image>()), ("eventDataList", steps));

            // The tutorial's click on the Raindrop button changes the weather to raindrop.
            Assert.True(Boot.FramesUntil(() => Now.Weather == Weather.Raindrop.Value));
            Assert.Equal("Rainy", panel.transform.GetChild(0).GetComponent<Text>().text);
            Assert.Equal("Drops of water fall from the clouds.\nTake an umbrella!", plain.GetComponentInChildren<Text>().text);
            // Color32 (130, 200, 255, 255) converts to a Color by dividing each channel by 255,
            // and that is compared with the name text's color.
            Assert.Equal((Color)new Color32(130, 200, 255, 255), panel.transform.GetChild(0).GetComponent<Text>().color);
            Assert.Equal("Narration_Raindrop", panel.GetComponent<AudioSource>().clip.name);
            Image[] shown = photo.GetComponentsInChildren<Image>();
            Assert.Equal(photos.FindSpriteLIstByName("photo_rain"), shown.Select(i => i.sprite));
            var information = panel.GetComponent<WeatherInformationPanel>();
            // Setting IsOpen starts the narration clip chosen for the weather.
            information.IsOpen = true;
            Assert.True(panel.GetComponent<AudioSource>().isPlaying);

            // rain brought its four clouds; the dragged rain cloud floats where it was dropped (a cloud sways a unit at most)
            Assert.Equal(4, clouds.transform.childCount);
            // Rain brings four clouds first; the cloud dragged by the tutorial becomes the fifth
            // child, index 4.
            Assert.True(Boot.FramesUntil(() => clouds.transform.childCount == 5));
            // Only the horizontal offset from the drop point is checked, and it may be up to one
            // unit either way.
            Assert.InRange(clouds.transform.GetChild(4).position.x - Camera.main.ScreenToWorldPoint(sky.position).x, -1f, 1f);
        }

        [Fact]
        public void ConditionsMatchTheirRangesAndItemsTheirWeather()
        {
            // Both zero conditions exclude 0 itself, and the All range stops at 40, so 41 fails.
            Assert.True(TemperatureCondition.BelowZero.IsMatched(-1) && !TemperatureCondition.BelowZero.IsMatched(0));
            Assert.True(TemperatureCondition.AboveZero.IsMatched(1) && !TemperatureCondition.AboveZero.IsMatched(0));
            Assert.True(TemperatureCondition.All.IsMatched(40) && !TemperatureCondition.All.IsMatched(41));
            Assert.True(WindLevelCondition.BelowFour.IsMatched(403) && !WindLevelCondition.BelowFour.IsMatched(404));
            // A range from 404 down to 401 matches nothing, not even 402, which lies between its
            // ends.
            Assert.False(new WindLevelCondition(404, 401).IsMatched(402)); // a reversed range matches no level
            Assert.True(WeatherCondition.GetByElement(Weather.All).IsMatched(Weather.Typhoon.Value));
            Assert.Equal(305, WeatherCondition.GetByValue("Lightning").id);
            // An element condition also matches the lowercase name string "raindrop".
            Assert.True(WeatherCondition.GetByElement(Weather.Raindrop).IsMatched("raindrop"));

            // Single requires exactly one umbrella among the items found for sun, 20 °C and 401.
            Item umbrella = ItemTable.Find(new WeatherData(Weather.Sun.Value, 20, 401)).Single(i => i.Id == "item_umbrella");
            // The umbrella matches lightning at -20 °C and 403, but not rain at 20 °C and 404, nor
            // sun.
            Assert.True(umbrella.Condition.IsMatched(new WeatherData(Weather.Lightning.Value, -20, 403)));
            Assert.False(umbrella.Condition.IsMatched(new WeatherData(Weather.Raindrop.Value, 20, 404)));
            Assert.False(umbrella.Condition.IsMatched(new WeatherData(Weather.Sun.Value, 20, 401)));
            // IsCondtionMatchWithCurrentWeather reads the stored data, which is set to rain, 5 °C
            // and 402.
            Singleton<Data>.Instance().Set(new WeatherData(Weather.Raindrop.Value, 5, 402));
            Assert.True(umbrella.IsCondtionMatchWithCurrentWeather());
            // A Condition built with no arguments matches even typhoon at -20 °C and 404.
            Assert.True(new Condition().IsMatched(new WeatherData(Weather.Typhoon.Value, -20, 404)));
        }

        [Fact]
        public void TheStateMachineStartsOnItsFirstUseAndFollowsTheWindLevel()
        {
            var scene = WeatherScene.Build();
            // The Animator on the "Item" child under Curly must exist before Start.
            WeatherScene.Child(scene.Curly.gameObject, "Item", typeof(Animator)); // the states take Curly's item animator
            scene.Start();
            using (var log = new LogCapture())
            {
                CurlysWeather.State.StateMachine.ChangeState(new CurlysWeather.State.MaxWindLevelState());
                Engine.RunFrames(3);
                WeatherCenter.WindLevelChanged(WindLevel.Four.Value, WindLevel.One.Value);
                Engine.RunFrames(3);
                // Only log lines containing " state " are compared. The first ChangeState call
                // enters Sunny and Normal before Max, and the wind change then leaves Max for
                // Normal.
                Assert.Equal(new[] { "Sunny state enter.", "Normal wind level state enter.", "Normal wind level state exit.", "Max wind level state enter.",
                    "Max wind level state exit.", "Normal wind level state enter." }, log.Texts(LogType.Log).Where(t => t.Contains(" state ")));
            }
        }

        [Fact]
        public void CheckConditionComparesThePreviousOrTheNewValueByTheMetaOperators()
        {
            // Comparing 5 with 5 under operator codes 1 to 7 holds only for codes 2, 4 and 5.
            var expected = new[] { (1, false), (2, true), (3, false), (4, true), (5, true), (6, false), (7, false) };
            Assert.Equal(expected, expected.Select(e => (e.Item1, SolvoVex.Math.CompareWithOperator(5, e.Item1, 5))));

            // Set stores sun, and the Weather assignment then changes only the weather to
            // raindrop, leaving both a previous and a new value for the checks.
            Singleton<Data>.Instance().Set(new WeatherData(Weather.Sun.Value, 10, 401));
            Singleton<Data>.Instance().Weather = Weather.Raindrop.Value; // the previous weather is sunny, the new rainy
            // With operator 5, which holds for equal values, the true flag matches the previous
            // sun and the false flag matches the new raindrop, but sun does not match the new
            // value.
            Assert.True(new CheckCondition(3, 5, Weather.Sun.Value, true).Run());
            Assert.True(new CheckCondition(3, 5, Weather.Raindrop.Value, false).Run());
            Assert.False(new CheckCondition(3, 5, Weather.Sun.Value, false).Run());
            Assert.True(new CheckCondition(0, 0, 0, true).Run());    // whatever, as a current condition only
            Assert.False(new CheckCondition(0, 0, 0, false).Run());
            // The current temperature is 10, which value 10 with operator 2 matches. Operator 3
            // with 50, outside -20 to 40, fails.
            Assert.True(new CheckCondition(4, 1, 99, false).Run());  // whatever temperature
            Assert.False(new CheckCondition(4, 3, 50, false).Run()); // out of -20..40
            Assert.True(new CheckCondition(4, 2, 10, false).Run());
            Assert.True(new CheckCondition(5, 1, 499, false).Run()); // whatever wind
            // The stored wind is 401, so operator 5 with 405 fails. Type 7 is not handled and
            // fails.
            Assert.False(new CheckCondition(5, 5, 405, false).Run());
            Assert.False(new CheckCondition(7, 5, 1, false).Run());  // no such type
        }

        [Fact]
        public void CompositesRunTheirChildrenAsTheirKindAsks()
        {
            // The list records which leaves ran and in what order.
            var ran = new System.Collections.Generic.List<string>();
            IRunnable Leaf(string name, bool result) { return new LambdaAction(() => { ran.Add(name); return result; }); }
            var board = new Blackboard(new Clock());

            // The sequencer stops at the first failing child, so "c" never runs and the result is
            // false.
            Assert.False(new Sequencer(board).AddChild(Leaf("a", true)).AddChild(Leaf("b", false)).AddChild(Leaf("c", true)).Run());
            // The selector stops at the first success, so "f" never runs; a selector whose only
            // child fails returns false.
            Assert.True(new Selector(board).AddChild(Leaf("d", false)).AddChild(Leaf("e", true)).AddChild(Leaf("f", true)).Run());
            Assert.False(new Selector(board).AddChild(Leaf("g", false)).Run());
            // The looper runs every child and returns true even though all of them fail.
            Assert.True(new Looper(board).AddChild(Leaf("h", false)).AddChild(Leaf("i", false)).Run());
            // The inverter returns the opposite of its child's true.
            Assert.False(new Inverter(board).SetChild(Leaf("j", true)).Run());
            Assert.Equal(new[] { "a", "b", "d", "e", "g", "h", "i", "j" }, ran);
        }

        [Fact]
        public void MetaRowsOfAGroupAllMatterAndOnlyTheFirstMatchingWeatherChangeApplies()
        {
            WeatherScene.Build().Start();
            // Rain asked for at -5 °C with wind three becomes snowflake.
            WeatherScene.StartWeather(Weather.Raindrop.Value, -5, WindLevel.Three.Value); // rain below zero is snow
            Assert.Equal(Weather.Snowflake.Value, Now.Weather);
            // At -5 °C the LEAF effect stays off even with wind three; at 5 °C it plays.
            Assert.False(WeatherScene.Playing("LEAF")); // windy, but not above zero: its group's rows all must match
            WeatherCenter.OnWeatherButtonClicked("temperature", "5");
            Assert.Equal(Weather.Raindrop.Value, Now.Weather);
            Assert.True(WeatherScene.Playing("LEAF"));
            // RAIN plays both for rain and, after the next change, for lightning.
            Assert.True(WeatherScene.Playing("RAIN"));   // rain plays for either of its groups: rain or lightning
            WeatherCenter.OnWeatherButtonClicked("weather", "Lightning");
            Assert.True(WeatherScene.Playing("RAIN"));

            // a blizzard at 5 °C and the second wind level: "above zero, rain" comes before "calm, snow"
            WeatherCenter.SetWeather(new WeatherData(Weather.Blizzard.Value, -15, WindLevel.Four.Value));
            // Starting from a blizzard at -15 °C and wind four, lowering the wind to level two
            // gives snowflake.
            WeatherCenter.OnWeatherButtonClicked("wind", WindLevel.Two.Value.ToString());
            Assert.Equal(Weather.Snowflake.Value, Now.Weather);
            WeatherCenter.SetWeather(new WeatherData(Weather.Blizzard.Value, -15, WindLevel.Two.Value));
            // From a blizzard at -15 °C and wind two, raising the temperature to 5 °C gives
            // raindrop.
            WeatherCenter.OnWeatherButtonClicked("temperature", "5");
            Assert.Equal(Weather.Raindrop.Value, Now.Weather);
        }

        [Fact]
        public void CombosHighlightTheFloatingCloudsAndCloseWhenFull()
        {
            // Clouds are matched by object name, so three bare objects named like cloud buttons
            // are enough.
            var clouds = new[] { "RainCloud", "RainCloud", "SnowCloud" }.Select(n => new GameObject(n)).ToList();
            var combo = new CurlysWeather.Combination.Combo(new CurlysWeather.Combination.Element("RainCloud"), new CurlysWeather.Combination.Element("RainCloud"), new CurlysWeather.Combination.Element("SnowCloud"));
            // The first two rain clouds count as part of the combination, while the snow cloud
            // alone does not, and six objects, more than its three elements, do not either.
            Assert.True(combo.Contains(clouds.Take(2).ToList()));
            Assert.False(combo.Contains(new[] { clouds[2] }.ToList()));
            Assert.False(combo.Contains(clouds.Concat(clouds).ToList()));

            var holder = new GameObject("Text Balloon");
            var bubble = new GameObject("Balloon", typeof(RectTransform));
            bubble.SetActive(false);
            // A standalone TextBalloon with a hidden bubble, built the same way as in Clouds.
            var balloon = (TextBalloon)Boot.Add(holder, typeof(TextBalloon), ("balloon", bubble), ("text", bubble.AddComponent<Text>()));
            // Count 2 shows the three-element combination with "= ?" and opens the bubble; count
            // 3, all elements, closes it.
            combo.UpdateAndDraw(2, balloon);
            Assert.Equal("<sprite=3> + <sprite=3> + <sprite=4> = ?", bubble.GetComponent<Text>().text);
            Assert.True(bubble.activeSelf);
            combo.UpdateAndDraw(3, balloon);
            Assert.False(bubble.activeSelf);
            // No combination is found for a snow, normal and rain cloud.
            Assert.Null(CurlysWeather.Combination.ComboLookup.FindComboRandomly(new[] { "SnowCloud", "NormalCloud", "RainCloud" }.Select(n => new GameObject(n)).ToList()));
        }

        [Fact]
        public void ButtonsAndTheSliderChangeTheWeatherAndTheTreesSwitchEffectsAnimatorsFiltersAndSounds()
        {
            var scene = WeatherScene.Build();
            var panel = scene.Ui("Weather Panel", new Vector2(960f, 100f), new Vector2(600f, 100f));
            // Each button is named by its value and placed in the panel, with a TouchedButton of
            // that kind and value.
            GameObject Button(string kind, string value, float x)
            {
                var go = scene.Ui(value, new Vector2(x, 100f), new Vector2(80f, 80f), panel.transform);
                go.AddComponent<Button>();
                Boot.Add(go, typeof(TouchedButton), ("kind_big", kind), ("kind_middle", value));
                return go;
            }
            // The wind value is "404", the fourth wind level.
            GameObject snow = Button("weather", "Snowflake", 700f), lightning = Button("weather", "Lightning", 800f), wind4 = Button("wind", "404", 900f);

            // the temperature slider's panel: the slider, and its °C/°F toggles' group (two images)
            var sliderPanel = scene.Ui("Slider Panel", new Vector2(960f, 540f), new Vector2(400f, 400f));
            var sliderObject = scene.Ui("Slider", new Vector2(960f, 540f), new Vector2(300f, 40f), sliderPanel.transform);
            var slider = sliderObject.AddComponent<Slider>();
            // The slider's range matches the -20 to 40 °C range.
            slider.minValue = -20f;
            slider.maxValue = 40f;
            var toggles = scene.Ui("Toggles", new Vector2(960f, 700f), new Vector2(200f, 50f), sliderPanel.transform);
            scene.Ui("On", new Vector2(900f, 700f), new Vector2(50f, 50f), toggles.transform);
            scene.Ui("Off", new Vector2(1000f, 700f), new Vector2(50f, 50f), toggles.transform);
            Toggle celsius = new GameObject("C").AddComponent<Toggle>(), fahrenheit = new GameObject("F").AddComponent<Toggle>();
            // The object is inactive while TouchedSlider is added, so its Awake runs only after
            // Boot.Add has set the kind and toggles, when the object is activated again.
            sliderObject.SetActive(false);
            Boot.Add(sliderObject, typeof(TouchedSlider), ("kind_big", "temperature"), ("toggleCelsius", celsius), ("toggleFahrenheit", fahrenheit));
            sliderObject.SetActive(true);

            var windSounds = new GameObject("Wind Sounds");
            // The wind sound children are created in the order 2, 3, 4, each looping the same
            // clip.
            foreach (int level in new[] { 2, 3, 4 })
            {
                var source = WeatherScene.Child(windSounds, "Wind " + level, typeof(AudioSource)).GetComponent<AudioSource>();
                source.clip = AudioScene.Clip("Wind", 1f);
                source.loop = true;
            }
            windSounds.AddComponent<WindSoundEffect>();

            // day and night: the sky, the sun and moon beside it, the house's light
            var world = new GameObject("World");
            // The sun stands at (3, 3) and the moon starts at (-6, -2); at night the moon is
            // expected near the sun's spot.
            WeatherScene.Child(world, "Sun").transform.position = new Vector3(3f, 3f, 0f);
            var moon = WeatherScene.Child(world, "Moon", typeof(SpriteRenderer));
            moon.transform.position = new Vector3(-6f, -2f, 0f);
            // The light sits under World/Base/House and is expected to become active at night.
            var light = WeatherScene.Child(WeatherScene.Child(WeatherScene.Child(world, "Base"), "House"), "House_Light");
            var sky = WeatherScene.Child(world, "Sky", typeof(SpriteRenderer));
            // Each call creates three new sky-layer renderers, so the night and sunset arrays
            // never share renderers.
            SpriteRenderer[] Sprites() { return Enumerable.Range(0, 3).Select(i => WeatherScene.Child(world, "Sky Layer", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).ToArray(); }
            // The moon gets four sprites.
            Boot.Add(sky, typeof(DayNightChangeEffect), ("nightSprite", Sprites()), ("sunsetSprite", Sprites()), ("moonImage", Enumerable.Range(0, 4).Select(i => WeatherScene.Art()).ToArray()));
            scene.Start();
            WeatherScene.StartWeather(Weather.Sun.Value, 20, WindLevel.One.Value);
            // After the first weather the plane's Image is disabled, so clicks reach the buttons.
            Assert.False(scene.Plane.GetComponent<Image>().enabled); // the first weather lets input through

            // snow on a warm day: the meta data makes it -5 °C; snow plays alone; Curly and the ecco feel cold
            WeatherScene.Click(snow);
            // Snow on a 20 °C day sets the temperature to -5 °C and keeps wind one.
            Assert.Equal((Weather.Snowflake.Value, -5, WindLevel.One.Value), (Now.Weather, Now.Temperature, Now.WindLevel));
            Assert.True(WeatherScene.Playing("SNOWFLAKE"));
            Assert.False(WeatherScene.Playing("RAIN"));
            Assert.True(scene.Curly.GetBool("IsFeelCold") && scene.Ecco.GetBool("IsFeelCold"));
            // The slider component reports the new -5 °C.
            Assert.Equal(-5, sliderObject.GetComponent<TouchedSlider>().SliderValue);
            var snowFilter = scene.Effects.transform.Find("Filter/Filter 1").GetComponent<SpriteRenderer>();
            Engine.RunFrames(40);
            // After 40 frames the snow filter's alpha has reached 0.5, checked to three decimals.
            Assert.Equal(0.5f, WeatherScene.Alpha(snowFilter), 3);

            // 50 °F on the slider is 10 °C: above zero the snow turns to rain
            sliderPanel.SetActive(true);
            // Switching to Fahrenheit shows -5 °C as -5 × 9 / 5 + 32 = 23.
            fahrenheit.isOn = true;
            Assert.Equal(23f, slider.value, 3);
            // 50 °F is (50 − 32) × 5 / 9 = 10 °C; clicking the slider applies it and closes its
            // panel.
            slider.value = 50f;
            WeatherScene.Click(sliderObject);
            Assert.Equal((Weather.Raindrop.Value, 10), (Now.Weather, Now.Temperature));
            Assert.False(sliderPanel.activeSelf);
            Assert.True(WeatherScene.Playing("RAIN"));
            Assert.False(WeatherScene.Playing("SNOWFLAKE"));
            Assert.True(scene.Curly.GetBool("IsWet"));
            Assert.False(scene.Curly.GetBool("IsFeelCold"));

            // the strongest wind: leaves blow (windy and above zero), its sound plays, Curly braces for it
            void Open() // the menu closes a second after a choice; the game opens it again
            {
                // Open waits until the panel has closed, then opens it again and runs a frame.
                Assert.True(Boot.FramesUntil(() => !panel.activeSelf));
                panel.SetActive(true);
                Engine.Frame();
            }
            Open();
            WeatherScene.Click(wind4);
            Assert.Equal(WindLevel.Four.Value, Now.WindLevel);
            Assert.True(WeatherScene.Playing("LEAF"));
            // The sources come in child order Wind 2, 3, 4, so only the level-four source plays.
            Assert.Equal(new[] { false, false, true }, windSounds.GetComponentsInChildren<AudioSource>().Select(a => a.isPlaying));
            Assert.True(scene.Curly.GetBool("IsWind4"));
            // At the strongest wind the "IsWet" flag is off.
            Assert.False(scene.Curly.GetBool("IsWet"));

            // lightning: rain and thunder; each stroke sounds and startles Curly
            Open();
            WeatherScene.Click(lightning);
            Assert.True(WeatherScene.Playing("RAIN"));
            var thunderSound = scene.Effects.transform.Find("THUNDER/Sound").GetComponent<AudioSource>();
            // The thunder sound and Curly's "Thundered" flag each come on within later frames.
            Assert.True(Boot.FramesUntil(() => thunderSound.isPlaying));
            Assert.True(Boot.FramesUntil(() => scene.Curly.GetBool("Thundered")));

            // night: the moon rises where the sun was, the house lights up
            WeatherCenter.DayNightChanged(false);
            // After the change to night the house light turns on within later frames.
            Assert.True(Boot.FramesUntil(() => light.activeSelf));
            // The moon ends within 0.3 units of the sun's spot at (3, 3).
            Assert.True(Vector2.Distance(moon.transform.position, new Vector2(3f, 3f)) <= 0.3f);

            // leaving the game: the trees shut down with the scene, and a later change reaches none of their animators
            UnityEngine.Object.Destroy(GameObject.Find("Behaviour Tree"));
            Engine.Frame();
            // WeatherChanged is cleared on both animators first, so a value still set from earlier
            // cannot pass the check.
            scene.Curly.SetBool("WeatherChanged", false);
            scene.Ecco.SetBool("WeatherChanged", false);
            WeatherCenter.WeatherChanged(Now.Weather, Weather.Sun.Value);
            // Neither animator's WeatherChanged is set after the later change.
            Assert.False(scene.Curly.GetBool("WeatherChanged") || scene.Ecco.GetBool("WeatherChanged"));
        }
    }
}

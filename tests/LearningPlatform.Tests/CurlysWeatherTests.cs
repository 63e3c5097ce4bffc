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
        public GameObject Canvas, Character, Effects, Prefabs;
        public Animator Curly, Ecco;
        public BlockInputPlane Plane;

        static readonly string[] Moods = { "IsGoDownWithParachute", "IsUsingItem", "IsGotItem", "IsDragging", "IsWind4", "IsWind3AndWet", "IsWind3", "IsFeelHot", "IsFeelBitterlyCold", "IsFeelCold", "IsWet", "IsSunny" };
        static readonly string[] Triggers = { "WeatherChanged", "Thundered", "Touched", "Sunny", "Rainy", "GotCloth", "GotItem", "StartTornado", "Wind4", "Wet", "FeelCold", "FeelHot" };

        public static WeatherScene Build(ItemObjectList items = null)
        {
            Boot.Fresh();
            WeatherCenter.ResetEvents();
            foreach (FieldInfo f in typeof(GlobalGameEvents).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);

            var s = new WeatherScene();
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.GetComponent<Camera>().orthographic = true;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            new GameObject("EventSystem", typeof(EventSystem));
            s.Canvas = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
            s.Prefabs = new GameObject("Prefabs");
            s.Prefabs.SetActive(false);

            s.Character = new GameObject("Character", typeof(BoxCollider));
            s.Curly = Child(s.Character, "Curly", typeof(Animator)).GetComponent<Animator>();
            s.Curly.runtimeAnimatorController = Controller();
            Child(s.Character, "Hand", typeof(Rigidbody2D));
            Boot.Add(s.Character, typeof(EquipmentManager), ("loadedItems", items ?? ScriptableObject.CreateInstance<ItemObjectList>()));
            s.Character.AddComponent<CharacterDrag>();
            s.Character.AddComponent<CharacterSpecifyPosition>();
            var eccos = new GameObject("Eccos");
            s.Ecco = Child(eccos, "Ecco", typeof(Animator)).GetComponent<Animator>();
            s.Ecco.runtimeAnimatorController = Controller();

            s.Effects = new GameObject("Effects");
            var filter = Child(s.Effects, "Filter");
            for (int i = 0; i < 6; i++) Child(filter, "Filter " + i, typeof(SpriteRenderer));
            Boot.Add(filter, typeof(FilterEffect), ("alphaRain", 0.4f), ("alphaSnow", 0.5f), ("alphaThunder", 0.6f), ("alphaBlizzard", 0.7f), ("alphaTyphoon", 0.8f));
            var thunder = Child(s.Effects, "THUNDER");
            GameObject bolt = Child(thunder, "Bolt", typeof(SpriteRenderer)), flash = Child(thunder, "Flash", typeof(SpriteRenderer));
            Child(thunder, "Sound", typeof(AudioSource)).GetComponent<AudioSource>().clip = Clip("Thunder");
            Boot.Add(thunder, typeof(ThunderEffect), ("thunder", bolt.transform), ("thunderLight", flash.transform), ("thunderTime", 0.5f));
            foreach (string name in new[] { "CLOUD1", "CLOUD2" })
            {
                var clouds = Child(s.Effects, name, typeof(Rigidbody2D));
                Child(clouds, "Cloud", typeof(Cloud));
                clouds.AddComponent<CloudEffect>();
            }
            Boot.Add(new GameObject("Behaviour Tree"), typeof(BehaviourTreeInitializer), ("character", s.Character), ("eccos", eccos));
            return s;
        }

        /// <summary>The blocking plane over all the UI, and the start's input block; then the first frame.</summary>
        public void Start()
        {
            Plane = Ui("Block Input Plane", new Vector2(960f, 540f), new Vector2(1920f, 1080f)).AddComponent<BlockInputPlane>();
            new GameObject("EventSystem Initializer", typeof(EventSystemInitializer));
            Engine.Frame();
        }

        /// <summary>The weather the game starts from, as CurrentWeather starts it.</summary>
        public static void StartWeather(int weather, int temperature, int windLevel)
        {
            WeatherCenter.InitializeWeather(new WeatherData(weather, temperature, windLevel));
        }

        public GameObject Ui(string name, Vector2 screen, Vector2 size, Transform parent = null)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent ?? Canvas.transform, false);
            go.transform.position = screen;
            ((RectTransform)go.transform).sizeDelta = size;
            go.AddComponent<Image>();
            return go;
        }

        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

        public static Sprite Art() { return Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f)); }

        static RuntimeAnimatorController Controller()
        {
            return new RuntimeAnimatorController(Moods.Select(m => new AnimatorControllerParameter { name = m })
                .Concat(Triggers.Select(t => new AnimatorControllerParameter { name = t, type = AnimatorControllerParameterType.Trigger })).ToArray());
        }

        /// <summary>A click of a UI object through the EventSystem, as a tap.</summary>
        public static void Click(GameObject target)
        {
            EventSystem.current.PointerDown(target.transform.position);
            EventSystem.current.PointerUp(target.transform.position);
        }

        /// <summary>A touch of the screen point for a frame, then none.</summary>
        public static void Tap(Vector2 screen)
        {
            Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
            Engine.Frame();
            Input.SetTouches();
        }

        public static bool Playing(string effect) { return GameObject.Find(effect).GetComponent<ParticleSystem>().isPlaying; }

        public static float Alpha(SpriteRenderer sprite)
        {
            var block = new MaterialPropertyBlock();
            sprite.GetPropertyBlock(block);
            return block.GetColor("_Color").a;
        }
    }

    public class CurlysWeatherTests : IDisposable
    {
        public void Dispose()
        {
            Engine.Reset();
            Session.DefaultSession = null;
        }

        static WeatherData Now { get { return WeatherCenter.GetWeather(); } }

        [Fact]
        public void MetaDataLoadsEveryTableFromTheDatabase()
        {
            Boot.Fresh();
            Assert.True(new MetaData().Load());

            Type[] tables = typeof(MetaData).Assembly.GetTypes().Where(t => t.Namespace == "SolvoVex" && t.Name.StartsWith("MetaTable")).ToArray();
            Assert.Equal(25, tables.Length);
            foreach (Type table in tables)
            {
                var rows = (System.Collections.ICollection)table.GetFields(BindingFlags.Static | BindingFlags.Public).Single().GetValue(null);
                Assert.True(rows.Count > 0, table.Name + " is empty");
            }

            Assert.Equal("Rainy", MetaTableWeatherInformation.GetInfo(304).WeatherName);
            Assert.Equal("photo_rain", MetaTableWeatherInformation.GetInfo(304).SpriteListId);
            Assert.Null(MetaTableWeatherInformation.GetInfo(399));
            Assert.Equal(403, MetaTableTemperatureWindChangePerWeather.GetInfo(308).WindConditionValue);
            Assert.Equal(306, MetaTableWeatherChange.GetInfo(1).ChangeWeather);
            Assert.Equal(11, MetaTableEffect.DeprecatedGetDic().Count);
            Assert.Equal(new[] { 10 }, MetaTableContent.GetInfo(10).AssetFileMidList);
            Assert.True(MetaTableAssetFile.GetInfo(10).IsPlatformSpecific);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "meta_data_development.db")));
        }

        [Fact]
        public void StartTakesTheCountrysWeatherFromTheBackendAndItsButtonReappliesIt()
        {
            using var server = BackendStandIn.Start();
            Session.DefaultSession = BackendStandIn.Account(server, "curly@example.com");
            var scene = WeatherScene.Build();
            GameObject today = scene.Ui("Today", new Vector2(1800f, 1000f), new Vector2(100f, 100f));
            today.AddComponent<Button>();
            today.AddComponent<CurrentWeather>();
            scene.Start();

            // light rain at 285.15 K, wind 45: rain, 12 °C, the second wind level; the trees and effects follow
            Assert.True(Boot.FramesUntil(() => Now.Weather == Weather.Raindrop.Value));
            Assert.Equal(12, Now.Temperature);
            Assert.Equal(WindLevel.Two.Value, Now.WindLevel);
            Assert.True(WeatherScene.Playing("RAIN"));
            Assert.True(scene.Curly.GetBool("IsWet"));

            WeatherCenter.OnWeatherButtonClicked("weather", "Sun");
            Assert.Equal(Weather.Sun.Value, Now.Weather);
            Engine.RunFrames(2);
            WeatherScene.Click(today);
            Assert.Equal(Weather.Raindrop.Value, Now.Weather);
            Assert.True(WeatherScene.Playing("RAIN"));
        }

        [Fact]
        public void WithoutSessionOrBackendTheGameStartsFromItsDefaults()
        {
            Session account;
            using (var server = BackendStandIn.Start()) account = BackendStandIn.Account(server, "curly@example.com");
            foreach (Session session in new[] { null, account }) // no session; a session whose backend is gone
            {
                Session.DefaultSession = session;
                var scene = WeatherScene.Build();
                Singleton<Data>.Instance().Set(new WeatherData(Weather.Typhoon.Value, 35, WindLevel.Four.Value));
                GameObject today = scene.Ui("Today", new Vector2(1800f, 1000f), new Vector2(100f, 100f));
                today.AddComponent<Button>();
                today.AddComponent<CurrentWeather>();
                scene.Start();
                Assert.True(Boot.FramesUntil(() => Now.Weather == Weather.Sun.Value));
                Assert.Equal(20, Now.Temperature);
                Assert.Equal(WindLevel.One.Value, Now.WindLevel);
                Assert.Null(CalmWeather.CalmWeather.Data);
            }
        }

        [Fact]
        public void ButtonsAndTheSliderChangeTheWeatherAndTheTreesSwitchEffectsAnimatorsFiltersAndSounds()
        {
            var scene = WeatherScene.Build();
            var panel = scene.Ui("Weather Panel", new Vector2(960f, 100f), new Vector2(600f, 100f));
            GameObject Button(string kind, string value, float x)
            {
                var go = scene.Ui(value, new Vector2(x, 100f), new Vector2(80f, 80f), panel.transform);
                go.AddComponent<Button>();
                Boot.Add(go, typeof(TouchedButton), ("kind_big", kind), ("kind_middle", value));
                return go;
            }
            GameObject snow = Button("weather", "Snowflake", 700f), lightning = Button("weather", "Lightning", 800f), wind4 = Button("wind", "404", 900f);

            // the temperature slider's panel: the slider, and its °C/°F toggles' group (two images)
            var sliderPanel = scene.Ui("Slider Panel", new Vector2(960f, 540f), new Vector2(400f, 400f));
            var sliderObject = scene.Ui("Slider", new Vector2(960f, 540f), new Vector2(300f, 40f), sliderPanel.transform);
            var slider = sliderObject.AddComponent<Slider>();
            slider.minValue = -20f;
            slider.maxValue = 40f;
            var toggles = scene.Ui("Toggles", new Vector2(960f, 700f), new Vector2(200f, 50f), sliderPanel.transform);
            scene.Ui("On", new Vector2(900f, 700f), new Vector2(50f, 50f), toggles.transform);
            scene.Ui("Off", new Vector2(1000f, 700f), new Vector2(50f, 50f), toggles.transform);
            Toggle celsius = new GameObject("C").AddComponent<Toggle>(), fahrenheit = new GameObject("F").AddComponent<Toggle>();
            sliderObject.SetActive(false);
            Boot.Add(sliderObject, typeof(TouchedSlider), ("kind_big", "temperature"), ("toggleCelsius", celsius), ("toggleFahrenheit", fahrenheit));
            sliderObject.SetActive(true);

            var windSounds = new GameObject("Wind Sounds");
            foreach (int level in new[] { 2, 3, 4 })
            {
                var source = WeatherScene.Child(windSounds, "Wind " + level, typeof(AudioSource)).GetComponent<AudioSource>();
                source.clip = WeatherScene.Clip("Wind");
                source.loop = true;
            }
            windSounds.AddComponent<WindSoundEffect>();

            // day and night: the sky, the sun and moon beside it, the house's light
            var world = new GameObject("World");
            WeatherScene.Child(world, "Sun").transform.position = new Vector3(3f, 3f, 0f);
            var moon = WeatherScene.Child(world, "Moon", typeof(SpriteRenderer));
            moon.transform.position = new Vector3(-6f, -2f, 0f);
            var light = WeatherScene.Child(WeatherScene.Child(WeatherScene.Child(world, "Base"), "House"), "House_Light");
            var sky = WeatherScene.Child(world, "Sky", typeof(SpriteRenderer));
            SpriteRenderer[] Sprites() { return Enumerable.Range(0, 3).Select(i => WeatherScene.Child(world, "Sky Layer", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).ToArray(); }
            Boot.Add(sky, typeof(DayNightChangeEffect), ("nightSprite", Sprites()), ("sunsetSprite", Sprites()), ("moonImage", Enumerable.Range(0, 4).Select(i => WeatherScene.Art()).ToArray()));
            scene.Start();
            WeatherScene.StartWeather(Weather.Sun.Value, 20, WindLevel.One.Value);
            Assert.False(scene.Plane.GetComponent<Image>().enabled); // the first weather lets input through

            // snow on a warm day: the meta data makes it -5 °C; snow plays alone; Curly and the ecco feel cold
            WeatherScene.Click(snow);
            Assert.Equal((Weather.Snowflake.Value, -5, WindLevel.One.Value), (Now.Weather, Now.Temperature, Now.WindLevel));
            Assert.True(WeatherScene.Playing("SNOWFLAKE"));
            Assert.False(WeatherScene.Playing("RAIN"));
            Assert.True(scene.Curly.GetBool("IsFeelCold") && scene.Ecco.GetBool("IsFeelCold"));
            Assert.Equal(-5, sliderObject.GetComponent<TouchedSlider>().SliderValue);
            var snowFilter = scene.Effects.transform.Find("Filter/Filter 1").GetComponent<SpriteRenderer>();
            Engine.RunFrames(40);
            Assert.Equal(0.5f, WeatherScene.Alpha(snowFilter), 3);

            // 50 °F on the slider is 10 °C: above zero the snow turns to rain
            sliderPanel.SetActive(true);
            fahrenheit.isOn = true;
            Assert.Equal(23f, slider.value, 3);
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
                Assert.True(Boot.FramesUntil(() => !panel.activeSelf));
                panel.SetActive(true);
                Engine.Frame();
            }
            Open();
            WeatherScene.Click(wind4);
            Assert.Equal(WindLevel.Four.Value, Now.WindLevel);
            Assert.True(WeatherScene.Playing("LEAF"));
            Assert.Equal(new[] { false, false, true }, windSounds.GetComponentsInChildren<AudioSource>().Select(a => a.isPlaying));
            Assert.True(scene.Curly.GetBool("IsWind4"));
            Assert.False(scene.Curly.GetBool("IsWet"));

            // lightning: rain and thunder; each stroke sounds and startles Curly
            Open();
            WeatherScene.Click(lightning);
            Assert.True(WeatherScene.Playing("RAIN"));
            var thunderSound = scene.Effects.transform.Find("THUNDER/Sound").GetComponent<AudioSource>();
            Assert.True(Boot.FramesUntil(() => thunderSound.isPlaying));
            Assert.True(Boot.FramesUntil(() => scene.Curly.GetBool("Thundered")));

            // night: the moon rises where the sun was, the house lights up
            WeatherCenter.DayNightChanged(false);
            Assert.True(Boot.FramesUntil(() => light.activeSelf));
            Assert.True(Vector2.Distance(moon.transform.position, new Vector2(3f, 3f)) <= 0.3f);
        }
    }
}

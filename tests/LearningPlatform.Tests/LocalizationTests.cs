/*
 * Tests localization: choosing, saving and falling back between languages, looking up texts with
 * format arguments and line breaks, reversing right-to-left text and shaping Arabic letters and
 * digits, and checking that localized components and script nodes follow a language change. A
 * fresh boot runs for each test in the constructor. UseTestTexts writes language files into a
 * temporary folder and points UNITY_RESOURCES_PATH at it; tests that skip it use the shipped
 * texts. Dispose clears that variable, resets to English and deletes the folder.
 */
using System;
using System.IO;
using CalmScript;
using Localization;
using Localization.Behaviours;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Texts = Localization.Localization;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class LocalizationTests : IDisposable
    {
        /// <summary>
        /// Title is the TITLE text written into localization-ar.txt. Lookups return it as is, while
        /// UI text shows TitleShown.
        /// </summary>
        const string Title = "صباح الخير";
        // The title as a right-to-left text shows it: reversed, its letters in their joined forms.
        const string TitleShown = "ﺮﻴﺨﻟا حاﺒﺻ";

        /// <summary>
        /// Each test instance gets its own folder; the Guid "N" format is 32 hex digits with no
        /// hyphens.
        /// </summary>
        readonly string resources = Path.Combine(Path.GetTempPath(), "localization-" + Guid.NewGuid().ToString("N"));

        public LocalizationTests()
        {
            Boot.Fresh();
        }

        public void Dispose()
        {
            // The variable is cleared before English is set again, so English reloads from the
            // shipped texts and not from the folder about to be deleted.
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
            LanguageLoader.SetLanguage("en");
            if (Directory.Exists(resources)) Directory.Delete(resources, true);
        }

        /// <summary>Points Resources at language files holding the tests' texts.</summary>
        void UseTestTexts()
        {
            Directory.CreateDirectory(Path.Combine(resources, "Localization"));
            // Each file starts with code|name|flag|flag, then KEY|text lines. In LINES, \\n stays
            // a literal backslash-n until LT is asked to convert it. Per the tests below, the
            // first flag marks right-to-left and the second marks Arabic-Indic digits.
            File.WriteAllText(Path.Combine(resources, "Localization", "localization-en.txt"),
                "en|English|false|false\nTITLE|Good morning\nSTARS|{0} has {1} stars\nLINES|{0}:\\nfirst line\\nsecond line\n");
            File.WriteAllText(Path.Combine(resources, "Localization", "localization-ar.txt"),
                "ar|العربية|true|true\nTITLE|" + Title + "\nWRAP|واحد اثنان ثلاثة اربعة\nLONG|مرحبااااااااااااااااا صديقي\n");
            // Farsi has only its header line, so it sets direction and digits but has no texts.
            File.WriteAllText(Path.Combine(resources, "Localization", "localization-fa.txt"), "fa|Farsi|true|false\n");
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", resources);
        }

        [Fact]
        public void SetLanguageLoadsTheShippedTextsRaisesLanguageLoadedAndKeepsTheChoice()
        {
            int loaded = 0;
            LocalizationCallback count = () => loaded++;
            Texts.LanguageLoaded += count;
            try
            {
                // "AR" is accepted and stored as "ar". The loaded count reaching 1 shows
                // LanguageLoaded fired once.
                Assert.True(LanguageLoader.SetLanguage("AR"));
                Assert.Equal(("ar", "ar", "العربية", true, 1), (LanguageLoader.CurrentLanguage, Texts.CurrentLanguageCode, Texts.CurrentLanguageName, Texts.IsRTL(), loaded));
                // Reloading the saved preferences shows the choice survives a restart.
                PlayerPrefs.Reload(); // as a restarted player, from the saved file
                Assert.Equal("ar", LanguageLoader.GetDefaultLanguage());

                // An unknown code: no texts are loaded, the last choice stays saved.
                Assert.False(LanguageLoader.SetLanguage("xx"));
                // A failed load still raises LanguageLoaded, leaves no current code and no
                // right-to-left, and LT falls back to the key in braces.
                Assert.Equal((null, false, "{ar}", "ar", 2), (Texts.CurrentLanguageCode, Texts.IsRTL(), Texts.LT("ar"), LanguageLoader.GetDefaultLanguage(), loaded));
            }
            finally
            {
                Texts.LanguageLoaded -= count;
            }
        }

        [Fact]
        public void WithoutASavedChoiceTheSystemLanguageOrTheDefaultIsTaken()
        {
            PlayerPrefs.DeleteKey("SetLang");
            // With no saved choice, the system language is returned, upper-cased.
            Assert.Equal("EN", LanguageLoader.GetDefaultLanguage()); // the system language, English here

            LanguageLoader.SetLanguage("ar");
            // An empty code selects English and saves "en" as the choice.
            Assert.True(LanguageLoader.SetLanguage(""));
            Assert.Equal(("en", "English", "en"), (LanguageLoader.CurrentLanguage, Texts.CurrentLanguageName, PlayerPrefs.GetString("SetLang")));

            // At the start, a saved language that has no texts gives way to the default one.
            LanguageLoader.SetLanguage("ar");
            PlayerPrefs.SetString("SetLang", "xx");
            // Rerunning the Localization start with "xx" saved must fall back to English.
            Library.Rerun(typeof(Texts)); // the start of a restarted player
            Assert.Equal(("en", "English"), (Texts.CurrentLanguageCode, Texts.CurrentLanguageName));
        }

        [Fact]
        public void LTLooksUpTextsWithArgumentsAndLineBreaks()
        {
            UseTestTexts();
            LanguageLoader.SetLanguage("en");

            Assert.Equal("Good morning", Texts.LT("TITLE"));
            Assert.Equal("{0} has {1} stars", Texts.LT("STARS"));
            // Arguments fill {0} and {1} in order.
            Assert.Equal("Mia has 3 stars", Texts.LT("STARS", false, "Mia", 3));
            Assert.Equal("{0}:\\nfirst line\\nsecond line", Texts.LT("LINES"));
            // The true argument turns each literal \n into a real line break.
            Assert.Equal("{0}:\nfirst line\nsecond line", Texts.LT("LINES", true));
            Assert.Equal("Mia:\nfirst line\nsecond line", Texts.LT("LINES", true, "Mia"));
            // A missing key gives the key in braces, even when arguments are passed.
            Assert.Equal(("{NOPE}", "{NOPE}"), (Texts.LT("NOPE"), Texts.LT("NOPE", true, "Mia")));
        }

        [Fact]
        public void RightToLeftTextIsFlippedAroundItsTagsAndLinesAndItsDigitsFollowTheLanguage()
        {
            UseTestTexts();
            LanguageLoader.SetLanguage("ar");
            Assert.True(Texts.IsRTL());

            // Runs are reversed within each line, Arabic runs read backwards, tags stay around their text.
            string shown = Texts.ConvertToRTL("مرحبا Ali <b>نجمة</b> 12\nسطر ثاني");
            Assert.Equal(" 12<b>ةمجن</b> Ali ابحرم\nيناث رطس", shown);
            Assert.Equal(" b<a ", Texts.ConvertToRTL("a < b")); // a lone '<' is text, not a tag

            // Under "ar", the digits 12 come out as Arabic-Indic digits and the letters take their
            // joined forms.
            Assert.Equal("ﺔﻤﺠﻧ ١٢ ﻚﻳﺩﻟ", Texts.ConvertArabic(Texts.ConvertToRTL("لديك 12 نجمة")));
            LanguageLoader.SetLanguage("fa"); // right to left, with Western digits
            Assert.Equal("ﺔﻤﺠﻧ 12 ﻚﻳﺩﻟ", Texts.ConvertArabic(Texts.ConvertToRTL("لديك 12 نجمة")));
        }

        [Fact]
        public void LocalizedComponentsFollowTheLanguage()
        {
            UseTestTexts();
            LanguageLoader.SetLanguage("en");
            // Picture names the texture, not the sprite, so the sprites are compared by reference.
            Sprite english = Picture("english"), arabic = Picture("arabic"), plain = Picture("plain");

            var title = new GameObject("Title");
            Text text = title.AddComponent<Text>();
            text.font = new Font("Arial");
            text.alignment = TextAnchor.UpperLeft;
            // Components are added by type name, with their serialized fields set by name, as a
            // scene would set them.
            Boot.Add(title, "Localization.Behaviours.LocalizedUIText", ("sourceText", "TITLE"));

            var flag = new GameObject("Flag");
            SpriteRenderer renderer = flag.AddComponent<SpriteRenderer>();
            Boot.Add(flag, "Localization.Behaviours.LocalizedSprite", ("sprites", Sprites("LocalizedSprite", ("en", english), ("ar", arabic))), ("defaultSprite", plain));

            var button = new GameObject("Button");
            Image image = button.AddComponent<Image>();
            // The image has no English entry, so in English it shows the default "plain" sprite.
            Boot.Add(button, "Localization.Behaviours.LocalizedUIImage", ("sprites", Sprites("LocalizedUIImage", ("ar", arabic))), ("defaultSprite", plain));

            // LocalizedText is not a component. Its Text is the looked-up string without
            // right-to-left conversion (Title, not TitleShown).
            var helper = new LocalizedText("TITLE");

            // Two frames let the new components start and apply the current language.
            Engine.RunFrames(2);
            Assert.Equal(("Good morning", TextAnchor.UpperLeft, english, plain, "Good morning"), (text.text, text.alignment, renderer.sprite, image.sprite, helper.Text));

            LanguageLoader.SetLanguage("ar");
            Engine.RunFrames(1);
            // In Arabic, the UI text is converted and aligned right, and both sprite holders
            // switch to the arabic entry.
            Assert.Equal((TitleShown, TextAnchor.UpperRight, arabic, arabic, Title), (text.text, text.alignment, renderer.sprite, image.sprite, helper.Text));

            LanguageLoader.SetLanguage("en");
            Engine.RunFrames(1);
            // Going back to English restores the upper-left alignment and the default sprite on
            // the image.
            Assert.Equal(("Good morning", TextAnchor.UpperLeft, english, plain, "Good morning"), (text.text, text.alignment, renderer.sprite, image.sprite, helper.Text));
        }

        [Fact]
        public void RightToLeftUITextWrapsAtWordsWithinItsWidth()
        {
            UseTestTexts();
            LanguageLoader.SetLanguage("ar");
            var label = new GameObject("Label");
            Text text = label.AddComponent<Text>();
            text.font = new Font("Arial");
            text.rectTransform.sizeDelta = new Vector2(100f, 40f); // 14 characters of 7 at size 14
            // The cast succeeds because LocalizedUIText derives from LocalizedTextBehaviour.
            var localized = (LocalizedTextBehaviour)Boot.Add(label, "Localization.Behaviours.LocalizedUIText", ("sourceText", "WRAP"));
            Engine.RunFrames(1);

            // Lines follow the reading order, each flipped on its own, no word split.
            Assert.Equal(" ناﻨﺛا ﺪﺣاﻭ\nﺔﻌﺑﺭا ﺔﺛاﻠﺛ", text.text);

            // Where no break leaves a line within the width, the line is left whole.
            localized.SourceText = "LONG";
            Assert.Equal("ﻲﻘﻳﺩﺻ اااااااااااااااااﺒﺣﺭﻣ", text.text);
        }

        [Fact]
        public void LocalizationNodesRunInAScript()
        {
            UseTestTexts();
            LanguageLoader.SetLanguage("en");
            CalmScene.AddScreen("screen_A");
            RecordAction.Values.Clear();
            string[] steps = { "LocalizationGetCurrentLanguage", "LocalizationGetDefaultLanguage", "LocalizationGetRTL", "LocalizationLocalizeText" };
            string[] outputs = { "languageCode", "languageCode", "isRtl", "localizedString" };
            string record = typeof(RecordAction).FullName;
            // On activation, the script sets the language to "ar" and records that node's result.
            // It then runs four query nodes, recording each output. A separate LanguageChanged
            // event records the code it carries.
            var script = new ScriptDefinition()
                .Then("activated", "Screens.ScriptingNodes.ScreenActivatedEvent")
                .Then("set", "Localization.Nodes.LocalizationSetLanguage", ScriptDefinition.Ports("languageCode", "ar"))
                .Then("rs", record).Data("set", "rs", "value")
                .Node("changed", "Localization.Nodes.LocalizationLanguageChanged").Tails("changed");
            for (int i = 0; i < steps.Length; i++)
            {
                // Only LocalizeText (i == 3) needs a stringID port; the other nodes take none.
                script.Then("n" + i, "Localization.Nodes." + steps[i], i == 3 ? ScriptDefinition.Ports("stringID", "TITLE") : null)
                    .Then("r" + i, record).Data("n" + i, "r" + i, "value", outputs[i]);
            }
            script.Then("rc", record).Data("changed", "rc", "value", "languageCode");
            CalmScene.Host(script.ToString());

            CalmScene.Activate("screen_A");

            // Expected in recording order: set succeeded, current code, saved default,
            // right-to-left, the converted title, then the LanguageChanged code.
            Assert.Equal(new object[] { true, "ar", "ar", true, TitleShown, "ar" }, RecordAction.Values);
        }

        static Sprite Picture(string name)
        {
            return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
        }

        /// <summary>The behaviour's serialized LocalSprite array, as the scene holds it.</summary>
        static Array Sprites(string behaviour, params (string locale, Sprite sprite)[] entries)
        {
            // The "+" reaches the nested LocalSprite type through reflection; true makes a wrong
            // name throw instead of returning null.
            Type type = typeof(LocalizedTextBehaviour).Assembly.GetType("Localization.Behaviours." + behaviour + "+LocalSprite", true);
            Array array = Array.CreateInstance(type, entries.Length);
            for (int i = 0; i < entries.Length; i++)
            {
                // The true argument allows a non-public parameterless constructor.
                object entry = Activator.CreateInstance(type, true);
                Boot.Set(entry, "locale", entries[i].locale);
                Boot.Set(entry, "sprite", entries[i].sprite);
                array.SetValue(entry, i);
            }
            return array;
        }
    }
}

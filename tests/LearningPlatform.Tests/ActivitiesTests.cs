/*
 * Runs the learning activities and their shared rules as xunit tests inside a stepped Unity
 * engine, one frame at a time. ActivityScene builds what every activity needs: it resets
 * resources, sets a test host and applies the content's own startup parameters, then makes the
 * camera, canvas, loading screen and an inactive prefab holder. Each test class builds its
 * activity's prefabs on top of that and wires a game manager with Boot.Add, which takes field
 * names and values. The test then drives input with Drag and polls with Seconds, which turns a
 * time limit into a frame budget, until the expected step, sound or finish report shows. Build
 * must come before an activity's Scene, and any extra Parameter calls go after Build so that they
 * follow the content's own parameters.
 */
using System;
using System.Linq;
using Audio;
using LibraryContent;
using ResourceManager;
using ResourceManager.Rules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// Scene set-up of the activities (022): a fresh player with the content's startup parameters set as its playback
    /// sets them (the content's own parameters), a host that hears the content's reports, the AudioMaster, an
    /// orthographic main camera looking at the canvas's middle over the 1920x1080 screen (a world point is so many pixels
    /// from the middle of the screen, as the camera canvas's scale makes it), the
    /// EventSystem, the "Canvas" and the loading screen the content app hides; prefabs under an inactive holder.
    /// </summary>
    sealed class ActivityScene
    {
        /// <summary>
        /// The host the content reports to; Finishes reads its Calls and unsets it once the finish
        /// has come.
        /// </summary>
        public TestContentHost Host;
        /// <summary>
        /// Set by Objects; Loading's first child is the background the tests expect the content to
        /// hide once it has loaded.
        /// </summary>
        public GameObject Camera, Canvas, Prefabs, Loading;

        /// <summary>
        /// Resources are reset first and the host is set before the content's parameters are
        /// applied and the audio master is made; the scene's objects come last, so an activity's
        /// Scene always finds them in place.
        /// </summary>
        public static ActivityScene Build(int contentID)
        {
            ResourceScene.Reset();
            var s = new ActivityScene { Host = new TestContentHost() };
            s.Host.Set();
            // The content found by its ID applies its own startup parameters; a test's later
            // Parameter calls add to these rather than replacing them.
            Library.Db.GetContentByID(contentID).ApplyParameters();
            AudioScene.Master(AudioScene.Mixer());
            s.Objects();
            return s;
        }

        /// <summary>The scene's own objects: its camera, EventSystem, canvas, the loading screen and the prefabs.</summary>
        public ActivityScene Objects()
        {
            // An alias, so the field sets below read the same as in Build; Objects is also called
            // alone on a bare instance when a loaded app scene supplies the host.
            var s = this;
            // The MainCamera tag is what Camera.main looks up.
            s.Camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            s.Camera.GetComponent<Camera>().orthographic = true;
            // An orthographic size is half the view's height in world units, so 540 gives a view
            // 1080 units tall: one world unit is one pixel of the 1080-pixel-high screen, and the
            // view's middle sits at world (0,0).
            s.Camera.GetComponent<Camera>().orthographicSize = 540f;
            // The camera sits at z -100, in front of a canvas at z 0; Match moves it further back
            // to -1000 but keeps x and y at zero, so Drag's pixel conversion still holds.
            s.Camera.transform.position = new Vector3(0f, 0f, -100f);
            // UI pointer events such as the drags below only reach components while an EventSystem
            // is in the scene.
            new GameObject("EventSystem", typeof(EventSystem));
            s.Canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            ((RectTransform)s.Canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            // The loading screen and its Background child; the tests check that child's activeSelf
            // to see whether the content hid it.
            s.Loading = new GameObject("WaitUntilLoaded(Clone)");
            WeatherScene.Child(s.Loading, "Background");
            s.Prefabs = new GameObject("Prefabs");
            // Objects under this inactive holder stay inactive in the hierarchy, so their
            // components don't start as scene objects; they only serve as prefabs handed to the
            // game managers.
            s.Prefabs.SetActive(false);
            return s;
        }

        /// <summary>
        /// Makes a UI object with the given components under the parent's transform.
        /// </summary>
        public GameObject Ui(string name, GameObject parent, params Type[] components) { return ReaderScene.Ui(name, parent.transform, components); }

        /// <summary>A legacy Animation holding clips of the given names, a second long each.</summary>
        public static Animation Clips(GameObject go, params string[] names)
        {
            // An existing Animation is reused, so Match's object gets its named clip added to one
            // component and can take it as the default clip.
            var animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            // Each clip is registered under its own name, which is the name the games play and the
            // tests query with IsPlaying.
            foreach (string name in names) animation.AddClip(new AnimationClip(name, 1f), name);
            return animation;
        }

        /// <summary>The clips the AudioMaster's sources play now.</summary>
        public static string[] Playing()
        {
            // Only sources that are playing and have a clip count; the names are compared with
            // resource names such as "intro" or "sun".
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.clip != null).Select(a => a.clip.name).ToArray();
        }

        /// <summary>Runs frames until the clip plays (so many seconds at most).</summary>
        public static bool Plays(string clip, float seconds = 10f)
        {
            // Polls Playing once a frame until the clip shows up or the budget runs out.
            return Seconds(() => Playing().Contains(clip), seconds);
        }

        /// <summary>The mouse pressed over a world point, dragged to another over some frames and let go there.</summary>
        public static void Drag(Vector3 fromPoint, Vector3 toPoint)
        {
            // A world point becomes screen pixels by adding the screen's middle, since the camera
            // centres world (0,0) at one pixel per unit; for example, world (0,276) becomes pixel
            // (960,816).
            Vector2 from = (Vector2)fromPoint + new Vector2(960f, 540f), to = (Vector2)toPoint + new Vector2(960f, 540f);
            // The press is held for two frames before moving, so it registers at the start point.
            Input.SetMouse(from, true);
            Engine.RunFrames(2);
            // i/5 runs 0.2, 0.4 ... 1.0, so the last step lands exactly on the target; from
            // (960,540) to (1260,540) the mouse goes 1020, 1080, 1140, 1200, 1260.
            for (int i = 1; i <= 5; i++)
            {
                Input.SetMouse(Vector2.Lerp(from, to, i / 5f), true);
                Engine.Frame();
            }
            // The mouse rests on the target for two frames before the release, and runs two more
            // frames after it, so the drop has been handled before the caller asserts.
            Engine.RunFrames(2);
            Input.SetMouse(to, false);
            Engine.RunFrames(2);
        }

        /// <summary>The content reports its finish within so many seconds, and not before; then the host goes.</summary>
        public void Finishes(float seconds)
        {
            // The finish must not have been reported before the test's last action, which makes
            // "not before" part of the check.
            Assert.DoesNotContain("finished", Host.Calls);
            Assert.True(Seconds(() => Host.Calls.Contains("finished"), seconds));
            TestContentHost.Unset();
        }

        /// <summary>
        /// Converts seconds into a frame budget for Engine.RunUntil, rounded to whole frames; with
        /// a frame time of 0.02 s, for example, 1 second gives 50 frames. The result is RunUntil's,
        /// which the tests assert is true.
        /// </summary>
        public static bool Seconds(Func<bool> condition, float seconds)
        {
            return Engine.RunUntil(condition, Mathf.RoundToInt(seconds / Engine.FrameTime));
        }
    }

    /// <summary>
    /// Test classes in the same xunit collection never run in parallel with each other, so the
    /// engine state they share isn't touched by two tests at once.
    /// </summary>
    [Collection("Engine")]
    public class IntroduceSightwordTests
    {
        /// <summary>The Introduce Sightword scene: its camera, the canvas's parents for the background, words, sentences
        /// and effects, the cartoon character Bada and its text box, and the game manager with its prefabs (the word
        /// with its letters and reset button, the sentence with its parts, the effects).</summary>
        static IntroduceSightword.IntroduceSightwordGameManager Scene(ActivityScene s, out Material back)
        {
            // The four parents are made directly under the canvas; the sentences' parent is moved
            // 300 units (pixels) below the middle.
            GameObject backgrounds = s.Ui("Backgrounds", s.Canvas), words = s.Ui("Words", s.Canvas), sentences = s.Ui("Sentences", s.Canvas), effects = s.Ui("Effects", s.Canvas);
            sentences.transform.localPosition = new Vector3(0f, -300f, 0f);

            var letter = s.Ui("Letter", s.Prefabs, typeof(Text), typeof(CalmUI.UITextOutline));
            letter.GetComponent<Text>().fontSize = 65;
            // Boot.Add adds the component and sets the named fields on it, here the letter's
            // animation time and an empty curve.
            Boot.Add(letter, typeof(IntroduceSightword.IntroduceSightwordLetter), ("animationTime", 0.3f), ("animationCurve", new AnimationCurve()));
            ActivityScene.Clips(letter, "TextSizeUp");
            var reset = s.Ui("Reset", s.Prefabs, typeof(Image), typeof(Button));
            // The word carries a 2D box collider and rigidbody for the drag into its sentence; its
            // collider starts disabled on the prefab.
            var word = s.Ui("Sightword", s.Prefabs, typeof(Text), typeof(CalmUI.UITextOutline), typeof(BoxCollider2D), typeof(Rigidbody2D));
            ((RectTransform)word.transform).sizeDelta = new Vector2(200f, 100f);
            word.GetComponent<BoxCollider2D>().enabled = false;
            // The word prefab is given the letter prefab and the reset button it uses.
            Boot.Add(word, typeof(IntroduceSightword.IntroduceSightwordWord), ("letters", letter), ("resetButtonObject", reset));
            ActivityScene.Clips(word, "TextAlarm", "TextSizeUp");
            var part = s.Ui("Sentence Part", s.Prefabs, typeof(Text), typeof(CalmUI.UITextOutline));
            part.GetComponent<Text>().fontSize = 40;
            ActivityScene.Clips(part, "SizeDown");
            var sentence = s.Ui("Sentence", s.Prefabs);
            Boot.Add(sentence, typeof(IntroduceSightword.IntroduceSightwordSentence), ("sentenceObj", part));
            ActivityScene.Clips(sentence, "TextSizeUp");
            var effect = s.Ui("Effect", s.Prefabs, typeof(Image));
            Boot.Add(effect, typeof(IntroduceSightword.IntroduceEffect), ("distanceCurve", new AnimationCurve()), ("alphaCurve", new AnimationCurve()), ("scaleCurve", new AnimationCurve()));

            // Bada and the text box start inactive.
            var bada = new GameObject("Bada", typeof(Animator));
            bada.SetActive(false);
            var textBox = new GameObject("TextBox");
            WeatherScene.Child(textBox, "Text", typeof(TextMesh));
            ActivityScene.Clips(textBox, "TextBoxSize");
            textBox.SetActive(false);
            // A separate copy of the default UI material, handed back through out so the test can
            // check that the game put the background picture on it.
            back = new Material(Graphic.defaultGraphicMaterial);
            // The game manager takes the same effect prefab nine times over as its effect array.
            return (IntroduceSightword.IntroduceSightwordGameManager)Boot.Add(new GameObject("Game Manager"), typeof(IntroduceSightword.IntroduceSightwordGameManager),
                ("cameraGameobject", s.Camera), ("backgroundImageParent", backgrounds), ("sightwordParent", words), ("sightword", word),
                ("sentenceParent", sentences), ("sentence", sentence), ("effect", Enumerable.Repeat(effect, 9).ToArray()), ("effectTransform", effects.transform),
                ("bada", bada), ("textBox", textBox), ("back", back));
        }

        [Fact]
        public void TheChildSpellsTheWordAndDragsItIntoItsSentence()
        {
            // Content 1202's own parameters come first; the added answers below give the activity
            // another word and sentence.
            var s = ActivityScene.Build(1202);
            ActivityRulesTests.Parameter("contentanswers", new[] { "sun", "The sun is hot." }); // a second word: the one with sounds, which a sightword waits out
            var game = Scene(s, out Material back);
            // One frame lets the game manager start and fill its word and sentence lists.
            Engine.Frame();

            // The manager's lists are read by field name.
            var words = Boot.Get<System.Collections.Generic.List<IntroduceSightword.IntroduceSightwordWord>>(game, "sightwords").ToArray();
            var sentences = Boot.Get<System.Collections.Generic.List<IntroduceSightword.IntroduceSightwordSentence>>(game, "sentences").ToArray();
            var word = words[0];
            var sentence = sentences[0];
            Assert.Equal("sun", word.GetComponent<Text>().text); // the content's word, and its sentence in parts
            Assert.True(ActivityScene.Plays("intro")); // all preloaded: the stage is made and the intro plays
            Assert.NotNull(back.mainTexture); // the random background's picture
            // The loading screen's background has been hidden by the content.
            Assert.False(s.Loading.transform.GetChild(0).gameObject.activeSelf);
            // The host is told that loading has finished within a second.
            Assert.True(ActivityScene.Seconds(() => s.Host.IsContentFinishedLoading, 1f));

            Assert.True(ActivityScene.Plays("sun", 10f)); // the word comes in and says itself
            Assert.True(ActivityScene.Seconds(() => !game.IsLockLayout, 15f)); // Bada's introduction is over
            // Touching the word moves it from step 0 to step 1, which shows its letters.
            word.TouchSightword();
            Assert.True(ActivityScene.Seconds(() => word.Step == 1, 1f));
            var letters = word.GetComponentsInChildren<IntroduceSightword.IntroduceSightwordLetter>();
            Assert.Equal(new[] { "s", "u", "n" }, letters.Select(l => l.Letter));
            letters[1].TouchLetter(); // out of turn: it shakes and counts nothing
            letters[0].TouchLetter();
            // The right first letter says its sound at once.
            Assert.True(ActivityScene.Plays("s", 0.2f));
            letters[1].TouchLetter();
            letters[2].TouchLetter();
            // The last letter in order moves the word to step 2 on the same frame, with no frames
            // run in between.
            Assert.Equal(2, word.Step);
            Assert.True(ActivityScene.Seconds(() => word.Step == 3, 6f)); // said twice, then the sentence shows

            // The one text of the sentence that holds the word is its slot.
            Text slot = sentence.GetComponentsInChildren<Text>().Single(t => t.text.Contains("sun"));
            ActivityScene.Drag(word.transform.position, slot.transform.position + new Vector3(300f, 0f, 0f)); // let go elsewhere: it goes back
            // After the missed drop the word is back at step 3, ready to be dragged again.
            Assert.True(ActivityScene.Seconds(() => word.Step == 3, 6f));
            ActivityScene.Drag(word.transform.position, slot.transform.position);
            Assert.True(ActivityScene.Seconds(() => slot.text == "sun", 6f)); // in its slot, the word fills it
            Assert.True(ActivityScene.Plays("the_sun_is_hot", 3f));

            Assert.True(ActivityScene.Seconds(() => !game.IsLockLayout, 10f)); // the sentence said twice: the second word's turn
            // The second word and sentence take their turn once the layout is unlocked.
            word = words[1];
            sentence = sentences[1];
            word.TouchSightword();
            Assert.True(ActivityScene.Seconds(() => word.Step == 1, 1f));
            // The letters are touched in child order, which is their spelling order, as the first
            // word's letters showed.
            foreach (var letter in word.GetComponentsInChildren<IntroduceSightword.IntroduceSightwordLetter>()) letter.TouchLetter();
            Assert.True(ActivityScene.Seconds(() => word.Step == 3, 6f));
            slot = sentence.GetComponentsInChildren<Text>().Single(t => t.text.Contains("sun"));
            Assert.Equal("<color=#7e8283>sun</color>", slot.text); // the second sentence has its own slot
            ActivityScene.Drag(word.transform.position, slot.transform.position);
            Assert.True(ActivityScene.Seconds(() => slot.text == "sun", 6f));
            // The finish has to come within 15 seconds of the last drop.
            s.Finishes(15f);
        }
    }

    [Collection("Engine")]
    public class IntroduceTests
    {
        /// <summary>The Introduce scene: the game manager over the canvas with its background pattern, the UI and its box,
        /// the boxes' parent and its prefabs: the stage (its background parent and frame, the card with its front and
        /// back, the text board with the word and the sentence), a box and the touch effect.</summary>
        static Introduce.IntroduceGameManager Scene(ActivityScene s)
        {
            // The stage prefab holds the background, text background, card and text board;
            // IntroduceStage is added to it below.
            var stage = s.Ui("Stage", s.Prefabs);
            s.Ui("BackgroundParent", stage);
            var background = s.Ui("Background", stage);
            ActivityScene.Clips(background, "BackClear");
            var textBack = s.Ui("TextBackground", stage);
            ActivityScene.Clips(textBack, "TextBack0", "TextBack1");
            var frame = s.Ui("Frame", s.Prefabs, typeof(Image));

            var card = s.Ui("Card", stage);
            ActivityScene.Clips(card, "CardIdle", "CardClear");
            var cardBack = s.Ui("Card Back", card, typeof(Image));
            s.Ui("Picture", cardBack);
            var cardFront = s.Ui("Card Front", card, typeof(Image), typeof(Button));
            // The card front fades out with CardAlpha0 when the card is touched; its Button is
            // what the child taps.
            ActivityScene.Clips(cardFront, "CardAlpha0");

            var text = s.Ui("Text", stage);
            // The dragged word has its own 2D collider and rigidbody.
            var word = s.Ui("Word", text, typeof(Text), typeof(CalmUI.UITextOutline), typeof(BoxCollider2D), typeof(Rigidbody2D));
            word.GetComponent<Text>().fontSize = 80;
            ActivityScene.Clips(word, "TextSizeUp");
            var sentence = s.Ui("Sentence", text);
            ActivityScene.Clips(sentence, "TextSizeUp", "TextClear");
            // A sentence word prefab; the sentence is split into these parts.
            var part = s.Ui("Sentence Word", s.Prefabs, typeof(Text), typeof(CalmUI.UITextOutline));
            part.GetComponent<Text>().fontSize = 60;
            ActivityScene.Clips(part, "TextSizeUp");

            // The stage manager gets an empty array of effect sounds.
            var manager = (Introduce.IntroduceStage)Boot.Add(stage, typeof(Introduce.IntroduceStage), ("background", background), ("TextBackground", textBack),
                ("cardParent", cardBack.transform), ("frame", frame), ("effectSound", new AudioClip[0]));
            var textManager = (Introduce.IntroduceText)Boot.Add(text, typeof(Introduce.IntroduceText), ("word", word.GetComponent<Text>()), ("sentence", sentence),
                ("sentenceWord", part), ("stageManager", manager));
            Boot.Add(word, typeof(Introduce.IntroduceWord), ("textManager", textManager));
            var cardManager = (Introduce.IntroduceCard)Boot.Add(card, typeof(Introduce.IntroduceCard), ("cardBack", cardBack), ("cardFront", cardFront), ("stageManager", manager));
            // The card and text managers take the stage as their stageManager, so they are made
            // after it and only then set back on it, closing the circle of references.
            Boot.Set(manager, "cardManager", cardManager);
            Boot.Set(manager, "textManager", textManager);

            // The box prefab and the touch effect prefab are handed to the game manager; the UI
            // box sits on the canvas.
            var box = s.Ui("Box", s.Prefabs, typeof(Image));
            ActivityScene.Clips(box, "BoxImageChange");
            var effect = s.Ui("Effect", s.Prefabs, typeof(Image), typeof(Introduce.IntroduceEffect));
            var ui = s.Ui("UI", s.Canvas);
            var uiBox = s.Ui("UI Box", ui, typeof(Image), typeof(Button));
            ActivityScene.Clips(uiBox, "BoxAlpha0", "BoxAlpha1", "BoxImageChange2");
            var pattern = s.Ui("Background Pattern", s.Canvas, typeof(Image));
            // The background pattern list holds a single 4x4 sprite.
            return (Introduce.IntroduceGameManager)Boot.Add(new GameObject("Game Manager"), typeof(Introduce.IntroduceGameManager), ("gameStage", stage),
                ("box", box), ("ui", ui), ("uiBox", uiBox), ("boxParent", s.Ui("Boxes", ui).transform), ("effect", effect), ("canvas", s.Canvas.transform),
                ("BackgrpundPatternList", new[] { Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), Vector2.zero) }),
                ("BackgrpundPattern", pattern.GetComponent<Image>()));
        }

        [Fact]
        public void TheCardFlipsAndTheWordIsDraggedIntoTheHighlightedSentence()
        {
            // Content 1203's parameters give the first stage; the added type and answers make a
            // second stage of type number.
            var s = ActivityScene.Build(1203);
            ActivityRulesTests.Parameter("contenttype", "number");
            ActivityRulesTests.Parameter("contentanswers", new[] { "3", "I see 3 little pigs." }); // a second stage, a number
            var game = Scene(s);
            Engine.Frame();

            var stage = UnityEngine.Object.FindObjectOfType<Introduce.IntroduceStage>();
            // The first stage's data comes from the content: a keyword, its word and its sentence.
            Assert.Equal(("keyword", "sun", "The sun is hot."), (stage.StageData.parameterType, stage.StageData.parameterWord, stage.StageData.parameterSentence));
            Assert.True(ActivityScene.Plays("intro"));
            // The stage starts at step 1, waiting for the card.
            Assert.Equal(1, stage.Step);
            Assert.Equal(new[] { "sunny_day" }, stage.BackgroundParent.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.sprite.name)); // the sentence's picture
            Assert.Equal(new[] { "sun" }, stage.ImageParent.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.sprite.name)); // the word's picture on the card
            Assert.True(ActivityScene.Seconds(() => s.Host.IsContentFinishedLoading, 1f));
            var word = stage.GetComponentInChildren<Introduce.IntroduceWord>();
            Text slot = stage.GetComponentsInChildren<Text>().Single(t => t != word.GetComponent<Text>() && t.text.Contains("sun"));
            Assert.Equal("<color=#FFFFFF>sun</color>", slot.text); // the sentence in parts, "The ", "sun", " is ", "hot."
            Assert.Equal(new Color(0.101f, 0.345f, 0.592f, 1f), slot.GetComponent<CalmUI.UITextOutline>().effectColor); // the target word highlighted

            // The drop onto the slot does nothing at step 1.
            ActivityScene.Drag(word.transform.position, slot.transform.position); // before the card is flipped the word stays
            // (0,276,0) is the word's place on the text board, where it returns after any missed
            // drop.
            Assert.Equal(new Vector3(0f, 276f, 0f), word.transform.localPosition);
            var card = stage.GetComponentInChildren<Introduce.IntroduceCard>();
            // Touching the card moves the stage to step 2 at once.
            card.CardTouch();
            Assert.Equal(2, stage.Step);
            Assert.True(card.transform.Find("Card Front").GetComponent<Animation>().IsPlaying("CardAlpha0"));
            // The front's Button has been removed, so the card can't be touched a second time.
            Assert.Null(card.transform.Find("Card Front").GetComponent<Button>());
            stage.GetComponentInChildren<Introduce.IntroduceText>().PlayWordSound(); // the card's flip animation ends: the word says itself
            Assert.True(ActivityScene.Plays("sun", 3f));
            // Once the word has said itself the stage reaches step 3 and the word can be dragged.
            Assert.True(ActivityScene.Seconds(() => stage.Step == 3, 5f));

            ActivityScene.Drag(word.transform.position, slot.transform.position + new Vector3(0f, 300f, 0f)); // let go elsewhere: back to its place
            Assert.True(ActivityScene.Seconds(() => word.transform.localPosition == new Vector3(0f, 276f, 0f), 3f));
            Assert.Equal(3, stage.Step);
            ActivityScene.Drag(word.transform.position, slot.transform.position);
            // A drop on the slot fills it and moves the stage to step 4.
            Assert.True(ActivityScene.Seconds(() => stage.Step == 4, 3f));
            Assert.Equal("sun", slot.text);
            // The slot's outline goes from the highlight colour back to white.
            Assert.Equal(Color.white, slot.GetComponent<CalmUI.UITextOutline>().effectColor);
            Assert.True(ActivityScene.Plays("the_sun_is_hot", 3f));
            // BoxAlpha1 playing on the UI box means the box is showing and can be touched.
            Assert.True(ActivityScene.Seconds(() => Boot.Get<GameObject>(game, "uiBox").GetComponent<Animation>().IsPlaying("BoxAlpha1"), 5f));
            // Touching the box moves the stage to step 5 and brings in the next one.
            game.TouchBox();
            Assert.Equal(5, stage.Step);
            Assert.True(ActivityScene.Plays("tryagain", 5f)); // the next stage comes in

            // The second stage, read from the manager's stage array by field name.
            stage = Boot.Get<Introduce.IntroduceStage[]>(game, "stageObjects")[1];
            // The new stage has slid into the middle of the canvas.
            Assert.True(ActivityScene.Seconds(() => stage.transform.localPosition == Vector3.zero, 5f));
            word = stage.GetComponentInChildren<Introduce.IntroduceWord>();
            // The slot is found by its digit; the sentence splits as the comment below shows.
            slot = stage.GetComponentsInChildren<Text>().Single(t => t != word.GetComponent<Text>() && t.text.Contains("3"));
            Assert.Equal("<color=#FFFFFF>3</color>", slot.text); // "I ", "see ", "3", " little ", "pigs."
            Assert.Equal(new Color(0.101f, 0.345f, 0.592f, 1f), slot.GetComponent<CalmUI.UITextOutline>().effectColor);
            stage.GetComponentInChildren<Introduce.IntroduceCard>().CardTouch();
            stage.GetComponentInChildren<Introduce.IntroduceText>().PlayWordSound();
            Assert.True(ActivityScene.Seconds(() => stage.Step == 3, 5f));
            ActivityScene.Drag(word.transform.position, slot.transform.position);
            Assert.True(ActivityScene.Seconds(() => stage.Step == 4, 3f));
            Assert.Equal("3", slot.text);
            Assert.True(ActivityScene.Seconds(() => Boot.Get<GameObject>(game, "uiBox").GetComponent<Animation>().IsPlaying("BoxAlpha1"), 5f));
            game.TouchBox();
            // After the last stage the box leads to the closing sound.
            Assert.True(ActivityScene.Plays("thanks", 5f));
            s.Finishes(5f);
        }
    }

    [Collection("Engine")]
    public class MatchTests
    {
        /// <summary>The Match scene: the game manager with the targets' and pieces' parents, the object that plays its
        /// animation at the end, and the prefabs: a target (its camera, frame, size animation and trigger box) and a
        /// piece (a raw image of the target camera's view, its frame, a box and a rigidbody).</summary>
        static Match.MatchGameManager Scene(ActivityScene s)
        {
            // The main camera is moved back to z -1000 for this scene.
            s.Camera.transform.position = new Vector3(0f, 0f, -1000f);
            // Each target has its own camera and a trigger box 120 by 120 by 200.
            var target = s.Ui("Target", s.Prefabs, typeof(Camera), typeof(BoxCollider));
            target.GetComponent<BoxCollider>().size = new Vector3(120f, 120f, 200f);
            target.GetComponent<BoxCollider>().isTrigger = true;
            ActivityScene.Clips(target, "TargetSize");
            Boot.Add(target, typeof(Match.MatchTarget), ("frame", s.Ui("Frame", target, typeof(Image)).GetComponent<Image>()));
            // Each piece shows a raw image, with a collider of its own.
            var piece = s.Ui("Piece", s.Prefabs, typeof(RawImage), typeof(BoxCollider), typeof(Rigidbody));
            piece.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 10f);
            // A kinematic rigidbody lets the piece's collider raise trigger events against the
            // targets without physics moving it.
            piece.GetComponent<Rigidbody>().isKinematic = true;
            Boot.Add(piece, typeof(Match.MatchPiece), ("frame", s.Ui("Frame", piece, typeof(Image)).GetComponent<Image>()));
            var obj = new GameObject("Object");
            // The Object clip becomes the Animation's default clip, so a plain Play() with no name
            // plays it.
            ActivityScene.Clips(obj, "Object").clip = obj.GetComponent<Animation>()["Object"].clip;
            // The targets' and pieces' parents are made under the canvas.
            return (Match.MatchGameManager)Boot.Add(new GameObject("Game Manager"), typeof(Match.MatchGameManager), ("targets", target), ("pieces", piece),
                ("obj", obj), ("targetPerant", s.Ui("Targets", s.Canvas).transform), ("piecePerant", s.Ui("Pieces", s.Canvas).transform));
        }

        [Fact]
        public void APieceDroppedOnItsTargetMatchesAndOnTheOtherGoesBack()
        {
            // The whole app runs here: the content is requested through it, and it is disposed of
            // at the end.
            using (var app = new AppScene())
            {
                // The app has to be running before a playback request is issued; the request then
                // switches it to content playback.
                AppScene.RunUntil("ApplicationRunning");
                ContentPlaybackRequest.IssueContentPlaybackRequest(1204); // downloads and loads the scene bundle
                AppScene.RunUntil("ContentPlaybackState");
                Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Assets/Game/Match/Match.unity").isLoaded);
                // Only the objects are made, with no Build: the running app supplies the content's
                // loading and finish handling, so ContentApplication is checked instead of a test
                // host.
                var s = new ActivityScene().Objects(); // as the loaded scene holds them
                var game = Scene(s);
                Engine.RunFrames(2);
                Assert.True(ContentApplication.IsContentFinishedLoading);
                Assert.False(s.Loading.transform.GetChild(0).gameObject.activeSelf);
                // The manager's targets and pieces, read by field name.
                var targets = Boot.Get<Match.MatchTarget[]>(game, "target");
                var pieces = Boot.Get<Match.MatchPiece[]>(game, "piece");
                Assert.Equal(2, targets.Length);
                for (int i = 0; i < 2; i++)
                {
                    // Each target camera renders into a 256 by 256 texture, and the matching piece
                    // shows that same texture.
                    RenderTexture view = targets[i].GetCamera.targetTexture; // each piece shows its target camera's view
                    Assert.Same(view, pieces[i].GetComponent<RawImage>().texture);
                    Assert.Equal((256, 256), (view.width, view.height));
                }

                Vector3 start = pieces[0].transform.localPosition;
                // Right after the drop on the wrong target the piece is still over 100 units from
                // its start; within 5 seconds it is back within 0.1.
                ActivityScene.Drag(pieces[0].transform.position, targets[1].transform.position); // on the other target
                Assert.True(Vector3.Distance(pieces[0].transform.localPosition, start) > 100f);
                Assert.True(ActivityScene.Seconds(() => Vector3.Distance(pieces[0].transform.localPosition, start) < 0.1f, 5f));
                // Thirty more frames show that the wrong drop destroyed neither the piece nor any
                // target.
                Engine.RunFrames(30);
                Assert.True(pieces[0] != null && targets[0] != null && targets[1] != null);

                ActivityScene.Drag(pieces[0].transform.position, targets[0].transform.position);
                // A destroyed Unity object compares equal to null, which is how "both go" is seen.
                Assert.True(ActivityScene.Seconds(() => pieces[0] == null && targets[0] == null, 5f)); // matched: both go
                Assert.True(targets[1] != null);
                ActivityScene.Drag(pieces[1].transform.position, targets[1].transform.position);
                Assert.True(ActivityScene.Seconds(() => pieces[1] == null && targets[1] == null, 5f));
                // Once every pair has matched, the object plays its Object animation.
                Assert.True(ActivityScene.Seconds(() => Boot.Get<GameObject>(game, "obj").GetComponent<Animation>().IsPlaying("Object"), 1f));
                // The app is still in content playback until the finish report takes it back to
                // running.
                Assert.Equal("ContentPlaybackState", AppScene.State);
                AppScene.RunUntil("ApplicationRunning"); // the finish reported exits the content
            }
        }
    }

    [Collection("Engine")]
    public class IdleAnimationAndFpsCounterTests
    {
        /// <summary>
        /// xunit makes a new instance for each test, so each test starts from Boot.Fresh.
        /// </summary>
        public IdleAnimationAndFpsCounterTests() { Boot.Fresh(); }

        /// <summary>
        /// Each character's controller has the triggers IdleTrigger and Blink and the float
        /// IdleBlend.
        /// </summary>
        static Animator Character(string name)
        {
            var animator = new GameObject(name, typeof(Animator)).GetComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController(new[] { "IdleTrigger", "Blink" }
                .Select(t => new AnimatorControllerParameter { name = t, type = AnimatorControllerParameterType.Trigger })
                .Append(new AnimatorControllerParameter { name = "IdleBlend", type = AnimatorControllerParameterType.Float }).ToArray());
            return animator;
        }

        [Fact]
        public void IdleAnimationsPlayTheAlternativeIdleAndBlinkOnTime()
        {
            Animator trigger = Character("Trigger"), blend = Character("Blend"), never = Character("Never"), blinking = Character("Blinking");
            // A period of 1 second with a chance of 1 makes the alternative idle certain at every
            // period; the blend character uses the blend tree for 0.5 s, the never character has a
            // chance of 0, and the blinker's interval is fixed at 2 seconds.
            Boot.Add(trigger.gameObject, typeof(Exercise.CharacterIdleAnimation), ("characterAnimator", trigger), ("idleEvaluatePeriod", 1f), ("idleAlternativeChance", 1f));
            Boot.Add(blend.gameObject, typeof(Exercise.CharacterIdleAnimation), ("characterAnimator", blend), ("useBlendTree", true), ("idleEvaluatePeriod", 1f),
                ("idleAlternativeChance", 1f), ("idleBlendTime", 0.5f));
            Boot.Add(never.gameObject, typeof(Exercise.CharacterIdleAnimation), ("characterAnimator", never), ("idleEvaluatePeriod", 1f), ("idleAlternativeChance", 0f));
            Boot.Add(blinking.gameObject, typeof(Exercises.CharacterBlink), ("animator", blinking), ("blinkIntervalLow", 2f), ("blinkIntervalHigh", 2f));

            // At 0.9 s no period has passed yet.
            AudioScene.Seconds(0.9f);
            Assert.False(trigger.GetBool("IdleTrigger"));
            Assert.Equal(0f, blend.GetFloat("IdleBlend"));
            // At 1.1 s one period has passed: the trigger character's trigger is set, and the
            // blend character has the blend at 1 and no trigger.
            AudioScene.Seconds(0.2f); // a period passed: the alternative idle, by trigger or blend
            Assert.True(trigger.GetBool("IdleTrigger"));
            Assert.Equal(1f, blend.GetFloat("IdleBlend"));
            Assert.False(blend.GetBool("IdleTrigger"));
            // At 1.6 s the 0.5 s blend is over and IdleBlend is back at 0; the blink, due at 2 s,
            // has not come yet.
            AudioScene.Seconds(0.5f); // the blend's time is over
            Assert.Equal(0f, blend.GetFloat("IdleBlend"));
            Assert.False(blinking.GetBool("Blink"));
            // At 2.1 s the 2-second blink interval has passed.
            AudioScene.Seconds(0.5f);
            Assert.True(blinking.GetBool("Blink"));
            // At 4.1 s four periods have passed with a chance of 0, and the trigger was never set.
            AudioScene.Seconds(2f);
            Assert.False(never.GetBool("IdleTrigger")); // no chance, no alternative
        }

        [Fact]
        public void FpsCountersShowTheFrameRateTheySet()
        {
            // Other values are set first, so the assert below shows what the counters themselves
            // set.
            Application.targetFrameRate = -1;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            var text = new GameObject("FPS", typeof(RectTransform), typeof(Text), typeof(FPSCounter)).GetComponent<Text>();
            var development = new GameObject("Development FPS", typeof(RectTransform), typeof(Text));
            Boot.Add(development, typeof(UnityStandardAssets.Utility.FPSCounter), ("onlyDevelopment", true));
            // Adding the counters has already set 60 frames a second, no vsync, no anti-aliasing
            // and a screen that never sleeps.
            Assert.Equal((60, 0, 0, SleepTimeout.NeverSleep), (Application.targetFrameRate, QualitySettings.vSyncCount, QualitySettings.antiAliasing, Screen.sleepTimeout));

            Assert.True(Boot.FramesUntil(() => !string.IsNullOrEmpty(text.text))); // half a second of real time
            // The text gives the measured rate, the resolution and the target frame rate.
            Assert.Matches(@"^\d+ FPS, .+ Resolution, 60 frame rate\.$", text.text);
            Assert.True(development.activeSelf); // a development build shows it
            Assert.True(Boot.FramesUntil(() => !string.IsNullOrEmpty(development.GetComponent<Text>().text)));
        }
    }

    [Collection("Engine")]
    public class ActivityRulesTests
    {
        /// <summary>
        /// Each test starts with fresh resources and no startup parameters, so it sees the defaults
        /// first.
        /// </summary>
        public ActivityRulesTests()
        {
            ResourceScene.Reset();
            ContentApplication.ContentStartupParameters.ClearAllStartupParameters();
        }

        /// <summary>
        /// Adds one typed startup parameter under the key; the other activity tests use it to add
        /// answers after Build.
        /// </summary>
        internal static void Parameter<T>(string key, T value) { ContentApplication.ContentStartupParameters.AddStartupParameter(new GenericStartupParameter<T>(key, value), false); }

        [Fact]
        public void StartupParametersGiveWordAndSentencePairsOrTheDefaults()
        {
            // Both functions read the parameters again on every call, so each assert sees the
            // parameters added so far.
            Func<(string, string)[]> sightword = () => IntroduceSightword.IntroduceSightwordStartupParameters.CreateStageDataFromParameters().Select(d => (d.ParameterWord, d.ParameterSentence)).ToArray();
            Func<(string, string, string)[]> introduce = () => Introduce.IntroduceStartupParameters.CreateStageDataFromParameters().Select(d => (d.parameterType, d.parameterWord, d.parameterSentence)).ToArray();
            // With no parameters both activities fall back to the same two default pairs.
            Assert.Equal(new[] { ("curly", "curly"), ("Four", "Four little sheep.") }, sightword());
            Assert.Equal(new[] { ("keyword", "curly", "curly"), ("number", "Four", "Four little sheep.") }, introduce());

            Parameter("contentanswers", new[] { "sun", "The sun is hot.", "4" }); // an array, then a string: in order; a word alone is its own sentence
            Parameter("contentanswers", "moon");
            Parameter("contentanswers", 7); // neither a string nor strings: not an answer
            // The answers are flattened in order and paired off: "sun" and its sentence, then "4"
            // and "moon"; the 7 adds nothing.
            Assert.Equal(new[] { ("sun", "The sun is hot."), ("4", "moon") }, sightword());
            Assert.Equal(new[] { ("keyword", "sun", "The sun is hot."), ("keyword", "4", "moon") }, introduce()); // no type: keyword
            Parameter("contenttype", "color");
            Assert.Equal(new[] { "color", "color" }, introduce().Select(d => d.Item1)); // the last type for the stages after it
            Parameter("contentanswers", "tree");
            // "tree" starts a third pair with nothing after it, so it is its own sentence.
            Assert.Equal(("tree", "tree"), sightword()[2]);
        }

        [Fact]
        public void StageDataTagsTheirResources()
        {
            var keyword = new Introduce.IntroduceStageData("keyword", "sun", "The sun, is \"hot\"!");
            // The sentence tag keeps only its letters: "The sun, is \"hot\"!" becomes
            // "Thesunishot"; a keyword's background is tagged by its sentence, a number's by
            // "random".
            Assert.Equal(new[] { "Thesunishot", "background" }, keyword.GetBackgroundTags());
            Assert.Equal(new[] { "sun", "keyword", "introduce" }, keyword.GetImageTags());
            Assert.Equal(new[] { "Thesunishot", "introduce", "sentence" }, keyword.GetSentenceSoundTags());
            var number = new Introduce.IntroduceStageData("number", "4", "Four little sheep.");
            Assert.Equal(new[] { "random", "background" }, number.GetBackgroundTags());
            // The digit "4" is tagged by its name, "four".
            Assert.Equal(new[] { "four", "number", "introduce" }, number.GetImageTags()); // a digit by its name
            Assert.Equal(new[] { "four", "introduce", "word" }, number.GetWordSoundTags());
            var sightword = new IntroduceSightword.IntroduceSightwordStageData("ice cream", "I like ice-cream.");
            // The space is dropped from "ice cream" and the hyphen from "ice-cream".
            Assert.Equal(new[] { "icecream", "introduce", "word" }, sightword.GetWordSoundTags());
            Assert.Equal(new[] { "Ilikeicecream", "introduce", "sentence" }, sightword.GetSentenceSoundTags());
            // Letters are counted in the word without its space, "icecream": index 3 is "c", and
            // index 8 is past its eight letters, so the result is null.
            Assert.Equal(new[] { "c", "introduce", "word" }, sightword.GetLetterSoundTags(3));
            Assert.Null(sightword.GetLetterSoundTags(8));

            // The tags find the content's resources; the activities' path rules pick one resource by its path.
            Func<Type, string[], string[]> names = (type, tags) => ResourceScene.Names(ResourceDatabase.GetResources(type, ResourceScene.Tags(tags)));
            // Each tag list, looked up through the resource database, finds exactly one resource
            // by name.
            Assert.Equal(new[] { "sunny_day" }, names(typeof(Sprite), new Introduce.IntroduceStageData("keyword", "sun", "The sun is hot.").GetBackgroundTags()));
            Assert.Equal(new[] { "meadow" }, names(typeof(Sprite), number.GetBackgroundTags()));
            Assert.Equal(new[] { "the_sun_is_hot" }, names(typeof(AudioClip), new IntroduceSightword.IntroduceSightwordStageData("sun", "The sun is hot.").GetSentenceSoundTags()));
            Assert.Equal(new[] { "intro" }, names(typeof(AudioClip), new Introduce.IntroducePreloader().GetIntroSoundTags()));
            Assert.Empty(names(typeof(Sprite), new Introduce.IntroducePreloader().GetIntroSoundTags())); // sounds only
            // Each of the three path rule types finds the same letter sound by its full asset
            // path.
            foreach (ResourceRuleTypes byPath in new[] { ResourceRuleTypes.RESOURCE_PATH, ResourceRuleTypes.Path, ResourceRuleTypes.AnimalName })
                Assert.Equal(new[] { "s" }, ResourceScene.Names(ResourceDatabase.GetResources(typeof(AudioClip), ResourceScene.Rule(byPath, "Assets/Resources/Activities/Letters/s.mp3"))));
        }
    }
}

/*
 * Builds a QuickClips scene in code and drives it through the main menu, the listen menu and the
 * question panel, checking how clips are bought with keys, played with their questions and
 * rewarded. QuickClipsScene sets each component's serialized fields by name through Boot.Add and
 * keeps the button and box templates under an inactive object. It loads the user data, questions
 * and contents from Resources and then runs one frame. Its helpers find a content button by its
 * title text, read lock marks and quest-box checks, and answer a question by the example label
 * that shows the answer.
 */
using System;
using System.Linq;
using QuickClips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// The QuickClips scene as it holds its parts, on a canvas: the main menu (the clip list with its big and small
    /// content button prefabs, the key count) and the listen menu (the video panel with its video, loading, question
    /// and reward panels, and the quest list with its box prefab), each panel with its animator; the UI control; the
    /// data loaders holding the shipped Resources assets, loaded as the scene starts them (the user's data first). A
    /// frame has run.
    /// </summary>
    sealed class QuickClipsScene
    {
        /// <summary>
        /// Parents of the big and small content buttons, and the quest list whose children, made
        /// from the box template, hold the quest labels and check marks.
        /// </summary>
        public readonly Transform Big, Small, QuestList;
        public readonly Text Keys, QuestionText, AnswerSheet, AnswerBox;
        /// <summary>
        /// The three example labels in the order they sit under the question panel; IsRightAnswer
        /// is given an index into this array.
        /// </summary>
        public readonly Text[] Examples;
        public readonly RectTransform Blank;
        /// <summary>
        /// The tests read these animators' parameters to tell which menu shows and when the reward
        /// panel opens.
        /// </summary>
        public readonly Animator MainMenu, ListenMenu, Reward;
        public readonly ClipListing Clips;
        public readonly ListenManager Listen;
        public readonly VideoPanel Video;
        public readonly QuestionPanel Question;

        public QuickClipsScene()
        {
            Boot.Fresh();
            new GameObject("EventSystem", typeof(EventSystem));
            var prefabs = new GameObject("Prefabs");
            // Inactive, so the content button and quest box templates built under it stay hidden
            // and get no Update calls while the listing and quest panel use them.
            prefabs.SetActive(false);
            RectTransform canvas = BookScene.Rect("Canvas", null, Vector2.zero, new Vector2(1920f, 1080f), typeof(Canvas), typeof(GraphicRaycaster));

            // The flag in each pair is passed to Animated as its trigger value, so Visible is made
            // with false and the panels' show and hide are made with true.
            MainMenu = Animated("MainMenu", canvas, ("Visible", false), ("AnimationDebugVisible", false));
            RectTransform content = BookScene.Rect("Content", MainMenu.transform, Vector2.zero, Vector2.zero);
            Big = BookScene.Rect("Big", content, new Vector2(400f, 800f), Vector2.zero);
            Small = BookScene.Rect("Small", content, new Vector2(300f, 350f), Vector2.zero);
            // The big and small buttons come from two templates of the same builder, 700 by 300
            // and 450 by 300.
            Clips = (ClipListing)Boot.Add(MainMenu.gameObject, typeof(ClipListing), ("bigParent", Big), ("smallParent", Small),
                ("bigButton", ContentButton(prefabs, new Vector2(700f, 300f))), ("smallButton", ContentButton(prefabs, new Vector2(450f, 300f))));
            Keys = Label("Keys", MainMenu.transform);
            // Keys is the label the tests read for the user's key count, such as "0" right after a
            // purchase.
            Boot.Add(MainMenu.gameObject, typeof(KeyManager), ("keyTexts", new[] { Keys }));

            ListenMenu = Animated("ListenMenu", canvas, ("Visible", false));
            RectTransform panel = BookScene.Rect("VideoPanel", ListenMenu.transform, Vector2.zero, Vector2.zero);
            VideoPlayer player = MvvmScene.Player("Video", null);
            // Passing false keeps the player's local layout instead of its world position when it
            // joins the video panel.
            player.transform.SetParent(panel, false);
            player.gameObject.AddComponent<AudioSource>();
            // The loading panel starts inactive.
            BookScene.Rect("LoadingPanel", panel, Vector2.zero, Vector2.zero).gameObject.SetActive(false);
            Animator question = Animated("QuestionPanel", panel, ("show", true), ("hide", true));
            QuestionText = Label("Question", question.transform);
            // Each example label is a Text named "Text" under its own Example0, Example1 or
            // Example2 rect.
            Examples = Enumerable.Range(0, 3).Select(i => Label("Text", BookScene.Rect("Example" + i, question.transform, Vector2.zero, Vector2.zero))).ToArray();
            AnswerSheet = Label("AnswerSheet", question.transform);
            AnswerBox = Label("AnswerBox", question.transform);
            Blank = BookScene.Rect("Blank", question.transform, Vector2.zero, Vector2.zero);
            // Blank is the empty-image marker whose anchoredPosition.y the question test checks as
            // 0, -35 or 35.
            Question = (QuestionPanel)Boot.Add(question.gameObject, typeof(QuestionPanel), ("questionText", QuestionText), ("examples", Examples),
                ("answerSheetText", AnswerSheet), ("answerBoxText", AnswerBox), ("emptyImagesPosition", Blank));
            Reward = Animated("RewardPanel", panel, ("show", true), ("hide", true));
            Boot.Add(Reward.gameObject, typeof(RewardPanel), ("keyText", Label("Keys", Reward.transform)));
            Video = (VideoPanel)Boot.Add(panel.gameObject, typeof(VideoPanel), ("vp", player), ("introClips", new VideoClip(320, 180, 60, 30)));
            // Quest box template: a label for the quest word and a Check child whose activeSelf
            // Checked reads.
            RectTransform box = BookScene.Rect("Box", prefabs.transform, Vector2.zero, Vector2.zero);
            Label("Label", box);
            BookScene.Rect("Check", box, Vector2.zero, Vector2.zero);
            QuestList = BookScene.Rect("QuestList", ListenMenu.transform, Vector2.zero, Vector2.zero);
            var questList = (QuestListPanel)Boot.Add(QuestList.gameObject, typeof(QuestListPanel), ("boxPrefab", box.gameObject));

            // UIControl sits on its own object and gets both menu animators, so it can show one
            // menu and hide the other.
            var control = (UIControl)Boot.Add(new GameObject("UIControl"), typeof(UIControl), ("mainMenuAnimator", MainMenu), ("listenMenuAnimator", ListenMenu));
            Listen = (ListenManager)Boot.Add(ListenMenu.gameObject, typeof(ListenManager), ("uiControl", control), ("videoPanel", Video),
                ("questionPanel", Question), ("questListPanel", questList));

            // Loaded in this order: user data, then questions, then contents.
            var data = new GameObject("Data");
            ((UserDataLoader)Boot.Add(data, typeof(UserDataLoader), ("userData", Resources.Load<UserData>("QuickClips/UserData")))).LoadData();
            ((QuestionTableLoader)Boot.Add(data, typeof(QuestionTableLoader), ("questionTable", Resources.Load<QuestionTable>("QuickClips/Questions")))).LoadData();
            ((ContentObjectLoader)Boot.Add(data, typeof(ContentObjectLoader), ("contentList", Resources.Load<ContentObjectList>("QuickClips/Contents")))).LoadData();
            // The tests read the content buttons right after construction, so they must exist once
            // this frame has run.
            Engine.Frame();
        }

        static Text Label(string name, Transform parent)
        {
            // A zero-size rect carrying a Text, for every label in the scene.
            return BookScene.Rect(name, parent, Vector2.zero, Vector2.zero, typeof(Text)).GetComponent<Text>();
        }

        static Animator Animated(string name, Transform parent, params (string name, bool trigger)[] parameters)
        {
            // The controller from MapScene.Controller carries only the parameters named here, so a
            // test can only read those.
            var animator = BookScene.Rect(name, parent, Vector2.zero, Vector2.zero, typeof(Animator)).GetComponent<Animator>();
            animator.runtimeAnimatorController = MapScene.Controller(parameters);
            return animator;
        }

        // A content button prefab: its image taking the clicks, the title, the keys it costs and the lock mark.
        static GameObject ContentButton(GameObject prefabs, Vector2 size)
        {
            RectTransform button = BookScene.Rect("Content Button", prefabs.transform, Vector2.zero, size, typeof(Image));
            GameObject locked = BookScene.Rect("Lock", button, Vector2.zero, Vector2.zero).gameObject;
            Boot.Add(button.gameObject, typeof(ContentButton), ("titleText", Label("Title", button)), ("clipImage", button.GetComponent<Image>()),
                ("keyText", Label("Keys", button)), ("lockObject", locked));
            return button.gameObject;
        }

        public string[] Titles(Transform parent)
        {
            // Titles come in child order, which is the listing order the tests compare.
            return Enumerable.Range(0, parent.childCount).Select(i => Boot.Get<Text>(parent.GetChild(i).GetComponent<ContentButton>(), "titleText").text).ToArray();
        }

        ContentButton Button(string title)
        {
            // FindObjectsOfType skips inactive objects by default, so the templates under the
            // inactive Prefabs object are never found; Single throws if no live button, or more
            // than one, carries the title.
            return Object.FindObjectsOfType<ContentButton>().Single(b => Boot.Get<Text>(b, "titleText").text == title);
        }

        public bool Locked(string title)
        {
            // True while the button's lock mark is active.
            return Boot.Get<GameObject>(Button(title), "lockObject").activeSelf;
        }

        /// <summary>Taps the content's button on the screen.</summary>
        public void Click(string title) { WeatherScene.Click(Button(title).gameObject); }

        /// <summary>Runs until the video stops for a question, and chooses the example showing the answer, as its button does.</summary>
        public bool Answer(string answer)
        {
            // Fails the test if the listen state doesn't reach QUESTION within the limit.
            Assert.True(Engine.RunUntil(() => Listen.Listen_State == ListenManager.ListenState.QUESTION, 300));
            // FindIndex gives -1 when no example shows the answer, and that -1 is what
            // IsRightAnswer receives.
            return Question.IsRightAnswer(Array.FindIndex(Examples, e => e.text == answer));
        }

        public bool Checked(int box)
        {
            // The box index counts the quest list's children in order; the test expects box 0 for
            // "hello" and box 1 for "friend".
            return QuestList.GetChild(box).Find("Check").gameObject.activeSelf;
        }
    }

    [Collection("Engine")]
    public class QuickClipsTests
    {
        [Fact]
        public void AContentBoughtForAKeyStopsAtEachTimeStampForItsQuestionAndGrantsItsRewardKeysAtTheEnd()
        {
            var scene = new QuickClipsScene();
            // The contents in order: the marked one, the unlocked one not played yet, then the locked ones by their keys.
            Assert.Equal(new[] { "Hello Song", "Colors Song" }, scene.Titles(scene.Big));
            Assert.Equal(new[] { "The Busy Ant", "On the Farm", "Rainy Day" }, scene.Titles(scene.Small));
            // At start, Hello Song is locked and Colors Song is not.
            Assert.True(scene.Locked("Hello Song"));
            Assert.False(scene.Locked("Colors Song"));

            scene.Click("Hello Song"); // for the user's one key
            // The user's one key goes into Hello Song, leaving 0.
            Assert.Equal("0", scene.Keys.text);
            Assert.False(scene.Locked("Hello Song"));
            Assert.True(scene.ListenMenu.GetBool("Visible"));
            Assert.False(scene.MainMenu.GetBool("Visible"));
            // The quest list is filled one frame after the listen menu opens.
            Engine.Frame();
            Assert.Equal(new[] { "hello", "friend" }, Enumerable.Range(0, 2).Select(i => scene.QuestList.GetChild(i).GetComponentInChildren<Text>().text));
            Assert.False(scene.Checked(0));

            VideoPlayer video = scene.Video.Video_Player;
            // The answer is chosen while the video is stopped at the first question; "goodbye" is
            // a wrong example.
            Assert.False(scene.Answer("goodbye"));
            Assert.InRange(video.time, 1.5, 1.6); // stopped at the question's time stamp
            Assert.Equal("What does Pip say?", scene.QuestionText.text);
            // Sorted because the question shuffles where its examples go.
            Assert.Equal(new[] { "goodbye", "hello", "thank you" }, scene.Examples.Select(e => e.text).OrderBy(t => t));
            AudioScene.Seconds(1f);
            Assert.False(video.isPlaying); // a wrong answer leaves the question

            // The same first question, answered right this time; the answer box then shows the
            // chosen word.
            Assert.True(scene.Answer("hello"));
            Assert.Equal("hello", scene.AnswerBox.text);
            // Play resumes after a right answer, and the first quest box is checked.
            Assert.True(Engine.RunUntil(() => video.isPlaying, 100)); // three seconds on
            Assert.True(scene.Checked(0));
            Assert.False(scene.Checked(1));

            // The second stop comes near 3.5 seconds and is answered right.
            Assert.True(scene.Answer("friend"));
            Assert.InRange(video.time, 3.5, 3.6);
            Assert.Equal("Who does Pip meet?", scene.QuestionText.text);
            // Waits for the reward panel's show to be set when the clip reaches its end time.
            Assert.True(Engine.RunUntil(() => scene.Reward.GetBool("show"), 300)); // at the end time
            Assert.Equal(2, scene.Listen.CorrectCount);
            Assert.True(scene.Checked(1));
            // From 0 after the purchase, the user's usable keys reach 2 once the reward is
            // granted, and the main menu shows "2".
            Assert.Equal(2, ContentDataBase.userData.KeyData.AbleKeys);
            Assert.True(Engine.RunUntil(() => scene.MainMenu.GetBool("Visible"), 100));
            Assert.False(scene.ListenMenu.GetBool("Visible"));
            Assert.Equal("2", scene.Keys.text);
        }

        [Fact]
        public void KeysBuyALockedContentOneAtATimeNoneLeftRefusesItAndAResetLocksEverythingWithTenKeys()
        {
            var scene = new QuickClipsScene();
            scene.Click("On the Farm"); // costs two keys; the user has one
            // The one key goes into On the Farm, which is recorded as 1 used key but stays locked
            // because it costs two; the listen menu stays hidden.
            Assert.Equal("0", scene.Keys.text);
            Assert.True(scene.Locked("On the Farm"));
            Assert.Equal(1, ContentDataBase.userData.FindContentByID("farm").UsedKeys);
            Assert.False(scene.ListenMenu.GetBool("Visible"));

            // With no keys left, clicking The Busy Ant logs "No key left" and changes nothing.
            using (var log = new LogCapture())
            {
                scene.Click("The Busy Ant");
                Assert.True(log.Has("No key left"));
            }
            Assert.True(scene.Locked("The Busy Ant"));
            Assert.Equal(0, ContentDataBase.userData.FindContentByID("ant").UsedKeys);
            Assert.False(scene.ListenMenu.GetBool("Visible"));

            // The reset gives the user ten keys and locks every content, Colors Song included; one
            // frame lets the labels update.
            scene.Clips.ResetButtons();
            Engine.Frame();
            Assert.Equal("10", scene.Keys.text);
            Assert.Equal(new[] { "Hello Song", "Colors Song" }, scene.Titles(scene.Big));
            Assert.True(new[] { "Hello Song", "Colors Song", "The Busy Ant", "On the Farm", "Rainy Day" }.All(scene.Locked));
            // The reset also clears the keys already spent on On the Farm.
            Assert.Equal(0, ContentDataBase.userData.FindContentByID("farm").UsedKeys); // the user's contents start anew

            // The first click spends one of two needed keys and opens nothing; the second unlocks
            // it, 10 minus 2 leaves 8, and playback starts.
            scene.Click("On the Farm");
            Assert.False(scene.ListenMenu.GetBool("Visible"));
            scene.Click("On the Farm");
            Assert.False(scene.Locked("On the Farm"));
            Assert.Equal("8", scene.Keys.text);
            Assert.True(scene.ListenMenu.GetBool("Visible"));
            Assert.Equal(ListenManager.ListenState.PLAYING, scene.Listen.Listen_State);
        }

        [Fact]
        public void RewardKeysComeOnlyAtTheEndOfAContentsFirstPlay()
        {
            var scene = new QuickClipsScene();
            // Plays Colors Song twice, answering its one question right each time and waiting for
            // the main menu to return.
            for (int play = 0; play < 2; play++)
            {
                scene.Click("Colors Song"); // unlocked: plays for no key
                Assert.True(scene.Answer("red"));
                Assert.True(Engine.RunUntil(() => scene.MainMenu.GetBool("Visible") && !scene.ListenMenu.GetBool("Visible"), 300));
                Assert.Equal("2", scene.Keys.text); // one key of its own, one reward key, the first time only
            }
            // Both plays are counted.
            Assert.Equal(2, ContentDataBase.userData.FindContentByID("colors").PlayTimes);
        }

        [Fact]
        public void TheQuestionShufflesItsAnswersKeepsTrackOfTheRightOneAndPlacesTheBlankOnItsLine()
        {
            var scene = new QuickClipsScene();
            Question hello = ContentDataBase.FindQuestDataByID("hello");
            var places = new bool[3];
            // If the shuffle is uniform, one given place is missed in all 30 rounds with chance
            // (2/3)^30, about 5 in a million, so every place should turn up.
            for (int i = 0; i < 30; i++)
            {
                scene.Question.ShowQuestion(hello.Quests[0]);
                int right = Array.FindIndex(scene.Examples, e => e.text == "hello");
                places[right] = true;
                // The two other indices, taken modulo 3, are wrong wherever the right answer
                // lands.
                Assert.False(scene.Question.IsRightAnswer((right + 1) % 3));
                Assert.False(scene.Question.IsRightAnswer((right + 2) % 3));
            }
            Assert.All(places, Assert.True); // the right answer comes in every place
            Assert.Equal(", my friend!", scene.AnswerSheet.text);
            Assert.Equal(0f, scene.Blank.anchoredPosition.y); // one line: the blank in the middle

            scene.Question.ShowQuestion(hello.Quests[1]);
            // A sheet broken by "\n" spans two lines, and the blank sits on the line that holds
            // it.
            Assert.Equal("Hello, my\n!", scene.AnswerSheet.text);
            Assert.Equal(-35f, scene.Blank.anchoredPosition.y); // on the second line
            scene.Question.ShowQuestion(ContentDataBase.FindQuestDataByID("colors").Quests[0]);
            Assert.Equal(35f, scene.Blank.anchoredPosition.y); // on the first

            // A right answer counts toward CorrectCount even when it is shown straight through
            // ShowQuestion with no video playing.
            Assert.True(scene.Question.IsRightAnswer(Array.FindIndex(scene.Examples, e => e.text == "red")));
            Assert.Equal("red", scene.AnswerBox.text);
            Assert.Equal(1, scene.Listen.CorrectCount);
        }
    }
}

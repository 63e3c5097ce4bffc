/*
 * Builds a learning-path map scene in code and drives it frame by frame. The tests check how the
 * map loads a course level, locks and unlocks its node buttons, follows profile, account and
 * synchronisation changes, moves its camera and plays content. MapScene's constructor restarts the
 * library, clears profile records and builds the camera, UI and map prefabs once. A test then
 * signs in or not, calls Open to add the loader and progression, and reads Buttons and States,
 * which are recomputed from Progression on every access. Reshow reloads the map after progression
 * or account changes, and Dispose resets the static state the scene touched so the next test
 * starts from the same globals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Audio;
using BackendAPI;
using InputModule;
using LearningPath;
using LibraryContent;
using LibraryContent.Database;
using LibraryProgression;
using Localization;
using Profiles;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Account = BackendServer.Account;

namespace LearningPlatform.Tests
{
    /// <summary>
    /// The learning-path map scene (031) as it holds its parts: an orthographic camera looking down on the map, with
    /// its controller and drag; the UI (helper, content panel, purchase popup, keyword popup, button effect); the map
    /// configuration's prefabs, one a level of the course "Letters" (two node buttons, then an exam button) and one
    /// for any level of "Numbers"; the scene's AudioMaster; accounts and profiles on the backend stand-in, and the
    /// library content.
    /// </summary>
    sealed class MapScene : IDisposable
    {
        public readonly AccountScene Accounts = new AccountScene();
        public readonly Camera Camera;
        public readonly LearningPathHelper Helper;
        public readonly ContentPanel Panel;
        public readonly PurchasePopupPanel Purchase;
        public readonly GameObject PurchasePanel;
        public readonly ButtonPopup Keywords;
        public readonly ButtonEffect Effect;
        public readonly AudioMaster Audio;
        /// <summary>
        /// The clip given to ButtonEffect as its click sound; Sounds(Click) finds the AudioMaster
        /// sources currently playing it.
        /// </summary>
        public readonly AudioClip Click = AudioScene.Clip("click", 0.5f);
        public readonly LearningPathCameraController CameraController;
        /// <summary>
        /// Holds the three map entries set at the end of the constructor; each Open passes this
        /// same asset to its new MapDataLoader.
        /// </summary>
        public readonly MapDataConfiguration Configuration = ScriptableObject.CreateInstance<MapDataConfiguration>();
        /// <summary>
        /// Map, Loader and Progression stay null until Open runs, and ProfileId stays 0 until
        /// SignIn, so tests that read them call those first.
        /// </summary>
        public GameObject Map;
        public MapDataLoader Loader;
        public LearningPathProgression Progression;
        public int ProfileId;
        /// <summary>
        /// Inactive parent of every map prefab and of the content button prefab, so none of them
        /// runs in the scene until it is cloned.
        /// </summary>
        readonly GameObject prefabs;
        /// <summary>
        /// Every content the playback request event reports while the scene lives, in order of
        /// arrival; Played exposes it read-only.
        /// </summary>
        readonly List<Content> played = new List<Content>();

        public MapScene()
        {
            Library.Restart();
            ProfileRecords.Clear();
            LanguageLoader.SetLanguage("en");
            // Removed again in Dispose; a scene left undisposed would keep adding to this list
            // during later tests.
            ContentPlaybackRequest.OnContentPlaybackRequest += played.Add;
            prefabs = new GameObject("Prefabs"); // after the fresh player, which would take it out of the scene
            prefabs.SetActive(false);
            // The PhysicsRaycaster lets pointer events hit the nodes' box colliders, and the
            // MainCamera tag makes this camera Camera.main.
            Camera = new GameObject("Main Camera", typeof(Camera), typeof(PhysicsRaycaster)) { tag = "MainCamera" }.GetComponent<Camera>();
            Camera.orthographic = true;
            // Twenty units up and pitched 90 degrees, the orthographic camera looks straight down,
            // so screen x and y run along world x and z.
            Camera.transform.position = new Vector3(0f, 20f, 0f);
            Camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            Audio = AudioScene.Master(AudioScene.Mixer());

            var cameraObject = new GameObject("Learning Path Camera");
            // A straight line from (0,0) to (1,1) with slope 1 at both ends, used for movement and
            // for size interpolation alike.
            var linear = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
            // The three camera components go on one object in dependency order: the controller
            // takes this camera, and the drag takes the controller, so each must exist before the
            // next one is added.
            var pathCamera = (LearningPathCamera)Boot.Add(cameraObject, typeof(LearningPathCamera), ("cameraInstance", Camera),
                ("movementMask", new Vector3(1f, 0f, 1f)), ("movementCurve", linear), ("sizeInterpolationCurve", linear),
                ("sizeMagnitudeCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f))),
                ("cameraMovementBounds", new Bounds(Vector3.zero, new Vector3(40f, 0f, 20f))));
            // A one-second move time; the camera test waits 1.5 seconds so that a move has
            // finished before it checks the position.
            CameraController = (LearningPathCameraController)Boot.Add(cameraObject, typeof(LearningPathCameraController), ("learningPathCamera", pathCamera), ("moveToTargetTime", 1f));
            Boot.Add(cameraObject, typeof(LearningPathCameraDrag), ("worldViewCamera", Camera), ("cameraController", CameraController));

            var ui = new GameObject("Learning Path UI");
            GameObject panel = Child(ui, "Content Panel");
            // Show becomes a Bool and HideImmediately a Trigger, because Controller makes a
            // Trigger only where the flag is true.
            panel.AddComponent<Animator>().runtimeAnimatorController = Controller(("Show", false), ("HideImmediately", true));
            // Built under the inactive prefabs object; the panel is given it as the prefab for its
            // content buttons, and Names reads each clone's Name text.
            GameObject contentButton = Child(prefabs, "Content Button");
            Boot.Add(contentButton, typeof(ContentPanelButton), ("contentIcon", Child(contentButton, "Icon").AddComponent<Image>()),
                ("contentText", Child(contentButton, "Name").AddComponent<Text>()), ("completedIndicator", Child(contentButton, "Done")));
            Panel = (ContentPanel)Boot.Add(panel, typeof(ContentPanel), ("contentButtonPrefab", contentButton),
                ("contentButtonContainer", Child(panel, "Buttons").transform), ("contentNumberText", Child(panel, "Number").AddComponent<Text>()));

            GameObject purchase = Child(ui, "Purchase Popup");
            PurchasePanel = Child(purchase, "Panel");
            // Starts inactive; the tests take this panel's activeSelf as the sign that the
            // purchase popup is open.
            PurchasePanel.SetActive(false);
            Purchase = (PurchasePopupPanel)Boot.Add(purchase, typeof(PurchasePopupPanel), ("popupPanel", PurchasePanel),
                ("titleText", Child(PurchasePanel, "Title").AddComponent<Text>()), ("substanceText", Child(PurchasePanel, "Text").AddComponent<Text>()));

            GameObject keywords = Child(ui, "Keyword Popup");
            // Both pointer sides get the same layout: an animator with show and hidden triggers, a
            // Position child and three keyword text meshes; the keyword test reads Keyword0 to
            // Keyword2 under Pointer_down.
            foreach (string pointer in new[] { "Pointer_up", "Pointer_down" })
            {
                GameObject side = Child(keywords, pointer);
                side.AddComponent<Animator>().runtimeAnimatorController = Controller(("show", true), ("hidden", true));
                Child(side, "Position");
                // AddComponent<TextMesh> returns the text mesh, and its gameObject then takes the
                // MeshRenderer, so both sit on the same Keyword object.
                for (int i = 0; i < 3; i++) Child(side, "Keyword" + i).AddComponent<TextMesh>().gameObject.AddComponent<MeshRenderer>();
            }
            Keywords = keywords.AddComponent<ButtonPopup>();

            GameObject effect = Child(ui, "Button Effect");
            // The Behind and Click children are the objects whose positions the effect test
            // compares with the selected node.
            Effect = (ButtonEffect)Boot.Add(effect, typeof(ButtonEffect), ("behindEffect", Child(effect, "Behind").AddComponent<ParticleSystem>()),
                ("clickEffect", Child(effect, "Click").AddComponent<ParticleSystem>()), ("clickSound", Click));
            // Added last, once the panel, popup, keyword popup, effect and camera controller it is
            // given all exist.
            Helper = (LearningPathHelper)Boot.Add(ui, typeof(LearningPathHelper), ("contentsPanel", Panel), ("buttonsEffect", Effect),
                ("popupPanel", Purchase), ("popupKeyword", Keywords), ("cameraController", CameraController));

            // Course 11 has level 0 (two nodes) and level 1 (an exam); course 12's single entry
            // has level index -1 and one node. All three prefabs are built under the inactive
            // prefabs object.
            Configuration.MapData = new[] { Entry(11, 0, NodesMap("Letters Level 1", 2)), Entry(11, 1, ExamMap("Letters Level 2")), Entry(12, -1, NodesMap("Numbers", 1)) };
            // One frame runs before the constructor returns, so the components added above have
            // run before any test step.
            Engine.Frame();
        }

        public ProfilesManager Store { get { return Accounts.Store; } }

        /// <summary>
        /// Read through the logged-in manager, so it has a meaning only after SignIn.
        /// </summary>
        public long AccountId { get { return Accounts.Manager.Information.AccountInformation.ID; } }

        /// <summary>
        /// Looked up by account and profile on every access, so it follows a later SignIn or a
        /// change of ProfileId.
        /// </summary>
        public ProfileProgression ProfileProgression { get { return ProgressionManager.GetProfileProgression(AccountId, ProfileId); } }

        public IEnumerable<Content> Played { get { return played; } }

        /// <summary>The node buttons of the map's loaded level, in order.</summary>
        public ILearningPathButton[] Buttons { get { return Progression.PathSegments.SelectMany(s => s.Buttons).ToArray(); } }

        /// <summary>
        /// Built from Buttons on each call, so it shows the currently loaded level; for example
        /// [Unlocked, Locked] means node 0 is open and node 1 is closed.
        /// </summary>
        public ButtonState[] States { get { return Buttons.Select(b => b.ButtonState).ToArray(); } }

        /// <summary>The map as the scene holds it, showing the default course unless the profile selected another.</summary>
        public void Open(int defaultCourse = 12)
        {
            // Created inactive, so its components get their field values through Boot.Add before
            // Unity enables them; SetActive(true) then starts them with those values in place.
            Map = new GameObject("Learning Path Map");
            Map.SetActive(false);
            // With the default of 12 and no selected course, the Numbers map loads; a profile's
            // selected course takes precedence, as the first test shows.
            Loader = (MapDataLoader)Boot.Add(Map, typeof(MapDataLoader), ("defaultCourse", defaultCourse), ("configuration", Configuration), ("contentPanel", Panel));
            Progression = (LearningPathProgression)Boot.Add(Child(Map, "Progression"), typeof(LearningPathProgression), ("cameraController", CameraController));
            Map.SetActive(true);
            // Two frames run before Open returns; tests read Buttons and States only after that.
            Engine.RunFrames(2);
        }

        /// <summary>The map comes back into view, as after a content played.</summary>
        public void Reshow()
        {
            // Turning the map off and on again makes its components go through disable and enable
            // once more; the tests use this to make the map pick up new progression or account
            // state.
            Map.SetActive(false);
            Map.SetActive(true);
            Engine.RunFrames(2);
        }

        /// <summary>Registers an account with a profile on the backend, sets its state there and logs in: the profile is selected.</summary>
        public Account SignIn(string email, string course = "11", Action<Account> state = null)
        {
            // Registers the account on the server, then creates the profile with that session and
            // keeps its ID, which ProfileProgression and the cheat test rely on.
            Session device = BackendStandIn.Account(Accounts.Server, email);
            ProfileId = BackendStandIn.Done(UserProfiles.CreateProfile(device, "Ada", 2019, UserProfiles.Gender.Female, 2)).Response.ID;
            Account account = Accounts.Server.State.FindAccount(email);
            // The optional callback edits the server's account record, for example a subscription
            // expiry, before login, so the login sees the edited state.
            state?.Invoke(account);
            Accounts.Login(email);
            // The course is stored as a string ID, "11" by default, so the next load shows Letters
            // instead of the default course 12.
            Store.Data.SetSelectedCourse(ProfileId, course);
            return account;
        }

        /// <summary>The account's subscription and courses reloaded from the backend, as the app does.</summary>
        public void ReloadAccount()
        {
            // Each reload hands its completion callback to Calls.Of, and the test fails unless
            // both report ok; the subscription reloads first, then the courses.
            Assert.True(Calls.Of(done => Accounts.Manager.ReloadSubscriptionInformation(done)).ok);
            Assert.True(Calls.Of(done => Accounts.Manager.ReloadCoursesInformation(done)).ok);
        }

        /// <summary>A tap on the screen where the object is.</summary>
        public void Tap(Component target)
        {
            // Down and up at the same world position make a tap, not a drag.
            InputScene.Down(target.transform.position);
            InputScene.Up(target.transform.position);
        }

        public AudioSource[] Sounds(AudioClip clip)
        {
            // Only sources that are both assigned this clip and playing count, so an empty array
            // means the sound is not playing right now.
            return Audio.GetComponentsInChildren<AudioSource>().Where(s => s.clip == clip && s.isPlaying).ToArray();
        }

        public void Dispose()
        {
            // Every step here resets global state that outlives the scene: the playback event
            // handler, the recently started content, the favourites' PlayerPrefs key, leftover
            // touches, the accounts and the profile records.
            ContentPlaybackRequest.OnContentPlaybackRequest -= played.Add;
            LearningPathContentInformation.ResetRecentlyStartedContent();
            PlayerPrefs.DeleteKey(LearningPathFavouritesButton.PlayCheckKey);
            // Called with no touches, it clears anything Drag or a failed test left behind.
            Input.SetTouches();
            Accounts.Dispose();
            ProfileRecords.Clear();
        }

        /// <summary>A map entry of the configuration asset, its fields as the scene's asset holds them.</summary>
        static MapData Entry(int courseID, int levelIndex, GameObject mapPrefab)
        {
            var data = new MapData();
            Boot.Set(data, "courseID", courseID);
            Boot.Set(data, "levelIndex", levelIndex);
            Boot.Set(data, "mapPrefab", mapPrefab);
            return data;
        }

        /// <summary>
        /// Builds the hierarchy name → Path → Node i and returns the named root, so a loaded clone
        /// is found as, for example, "Letters Level 1(Clone)".
        /// </summary>
        GameObject NodesMap(string name, int count)
        {
            GameObject segment = Segment(name);
            for (int i = 0; i < count; i++)
            {
                // Worked positions: i = 0 lies at (-4, 0, 0) and i = 1 at (4, 0, 2). The animator
                // gets unlocked and current as Bools and clicked as a Trigger.
                GameObject node = Node("Node " + i, new Vector3(-4f + 8f * i, 0f, 2f * i), segment, ("unlocked", false), ("current", false), ("clicked", true));
                Boot.Add(node, typeof(LearningPathButton), ("animator", node.GetComponent<Animator>()));
            }
            // The segment's parent is the named root that Segment created under the prefabs.
            return segment.transform.parent.gameObject;
        }

        GameObject ExamMap(string name)
        {
            // The exam sits at (0, 0, 1) with current as a Bool and pressed as a Trigger. Its Done
            // child starts inactive; the cheat test expects it to become active.
            GameObject exam = Node("Exam", new Vector3(0f, 0f, 1f), Segment(name), ("current", false), ("pressed", true));
            GameObject done = Child(exam, "Done");
            done.SetActive(false);
            Boot.Add(exam, typeof(LearningExamButton), ("completedIndicator", done));
            // Exam → Path → named root: two parents up is the object the configuration entry
            // points to.
            return exam.transform.parent.parent.gameObject;
        }

        GameObject Segment(string name)
        {
            // Child(prefabs, name) is the map root, and its Path child carries the LearningPath
            // component.
            GameObject segment = Child(Child(prefabs, name), "Path");
            segment.AddComponent<LearningPath.LearningPath>();
            return segment;
        }

        // A 3D button: a box that the pointer hits, a unit mesh, its animator and a Pressable.
        static GameObject Node(string name, Vector3 position, GameObject parent, params (string name, bool trigger)[] parameters)
        {
            GameObject node = Child(parent, name);
            node.transform.position = position;
            // A 2 by 1 by 2 box around each node, which is what a tap's raycast from the overhead
            // camera hits.
            node.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
            // An empty mesh with unit bounds, enough to give the renderer a size without any
            // vertices.
            node.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
            node.AddComponent<MeshRenderer>();
            node.AddComponent<Animator>().runtimeAnimatorController = Controller(parameters);
            node.AddComponent<Pressable>();
            return node;
        }

        /// <summary>
        /// Each (name, trigger) pair becomes one parameter, a Trigger when the flag is true and a
        /// Bool otherwise; the nodes, the content panel and the keyword sides all use it.
        /// </summary>
        internal static RuntimeAnimatorController Controller(params (string name, bool trigger)[] parameters)
        {
            return new RuntimeAnimatorController(parameters.Select(p => new AnimatorControllerParameter
            {
                name = p.name,
                type = p.trigger ? AnimatorControllerParameterType.Trigger : AnimatorControllerParameterType.Bool
            }).ToArray());
        }

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            // With worldPositionStays false, the child keeps its local values and so starts at its
            // parent's origin.
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }

    /// <summary>
    /// The xUnit collection keeps these tests from running in parallel with the other "Engine"
    /// tests, since they all share static engine and library state.
    /// </summary>
    [Collection("Engine")]
    public class LearningPathMapTests
    {
        [Fact]
        public void MapDataLoaderLoadsTheSelectedProfilesCourseOrTheDefaultWithItsLevels()
        {
            using (var scene = new MapScene())
            using (var log = new LogCapture())
            {
                // Nobody is signed in, so there is no selected course and the default 12 loads:
                // the Numbers map with one node.
                scene.Open();
                Assert.Equal(12, scene.Progression.Course.ID);
                Assert.NotNull(scene.Map.transform.Find("Numbers(Clone)"));
                Assert.Equal(1005, scene.Buttons.Single().Content.Single().ID);

                scene.SignIn("lea@example.com");
                scene.Loader.enabled = false; // the map shown again: the profile's course
                scene.Loader.enabled = true;
                Engine.RunFrames(2);
                Assert.Equal(11, scene.Progression.Course.ID);
                Assert.Null(scene.Map.transform.Find("Numbers(Clone)"));
                Assert.NotNull(scene.Map.transform.Find("Letters Level 1(Clone)"));
                // Letters level 1 has two nodes: the first holds contents 1001 and 1002, the
                // second 1003.
                Assert.Equal(new[] { "1001,1002", "1003" }, scene.Buttons.Select(b => string.Join(",", b.Content.Select(c => c.ID))));
                // Tuples are (LearningPathIndex, NodeIndex, NodeIndexInCourse, CourseID): both
                // nodes lie in learning path 0, at indices 0 and 1 both in the path and in the
                // course.
                Assert.Equal(new[] { (0, 0, 0, 11), (0, 1, 1, 11) }, scene.Buttons.Select(b => (b.LearningPathIndex, b.NodeIndex, b.NodeIndexInCourse, b.CourseID)));

                // Loads course 11 at level index 1, the exam map, directly and without reopening
                // the map.
                scene.Loader.LoadCourse(11, 1);
                Engine.Frame();
                Assert.NotNull(scene.Map.transform.Find("Letters Level 2(Clone)"));
                Assert.IsType<LearningExamButton>(scene.Buttons.Single());

                // There is neither a configuration entry nor a course 13; the test checks only
                // that both lookups log their failure.
                scene.Loader.LoadCourse(13, 0);
                Assert.True(log.Has("Couldn't find map data for course: 13, 0"));
                Assert.True(log.Has("Couldn't find course with ID: 13"));
            }
        }

        [Fact]
        public void NodesUnlockByProgressionAndLaterLevelsOnlyWithAValidSubscriptionOrCourseElseThePurchasePopupOpens()
        {
            using (var scene = new MapScene())
            {
                // Signing in before Open makes the map open on the profile's course, Letters.
                Account account = scene.SignIn("ben@example.com");
                scene.Open();
                Assert.Equal(new[] { ButtonState.Unlocked, ButtonState.Locked }, scene.States); // the first node is free

                // Both contents of node 0 are recorded; after Reshow the course progression points
                // to node 1, and both nodes are unlocked.
                scene.ProfileProgression.AddProgression(11, 0, 0, 1001);
                scene.ProfileProgression.AddProgression(11, 0, 0, 1002);
                scene.Reshow();
                Assert.Equal(1, scene.ProfileProgression.GetCourseProgression(11).NodeIndex); // the node's contents done: the next node
                Assert.Equal(new[] { ButtonState.Unlocked, ButtonState.Unlocked }, scene.States);
                Animator second = ((Component)scene.Buttons[1]).GetComponent<Animator>();
                Assert.True(second.GetBool("unlocked"));
                Assert.False(scene.PurchasePanel.activeSelf);

                // The first level done: the next needs a subscription or the course, which a free account has not.
                scene.ProfileProgression.AddProgression(11, 0, 1, 1003);
                // Content 1003 finishes node 1, the last node of level 0, so the progression
                // selects level 1, which a free account cannot open.
                scene.Reshow();
                Assert.Equal(1, scene.Progression.SelectLevel);
                Assert.Equal(new[] { ButtonState.Locked }, scene.States);
                Assert.True(scene.PurchasePanel.activeSelf);
                Assert.Equal("Unlock the next levels", scene.PurchasePanel.transform.Find("Title").GetComponent<Text>().text);
                Assert.Equal("Ask a grown-up to subscribe or to buy this course.", scene.PurchasePanel.transform.Find("Text").GetComponent<Text>().text);

                // The cases change the same account in order, so each one starts from the last:
                // valid subscription → unlocked; expired subscription → locked; course 11 bought
                // with the expired subscription → unlocked; course 11 removed → locked; course 11
                // expired → locked.
                var cases = new (string what, Action<Account> set, ButtonState state)[]
                {
                    ("subscribed", a => a.StandardExpiry = DateTime.UtcNow.AddDays(10), ButtonState.Unlocked),
                    ("subscription expired", a => a.StandardExpiry = DateTime.UtcNow.AddMinutes(-1), ButtonState.Locked),
                    ("course bought", a => a.PurchasedCourses["11"] = DateTime.UtcNow.AddDays(5), ButtonState.Unlocked),
                    ("another course bought", a => a.PurchasedCourses.Remove("11"), ButtonState.Locked),
                    ("course expired", a => a.PurchasedCourses["11"] = DateTime.UtcNow.AddMinutes(-5), ButtonState.Locked),
                };
                foreach (var c in cases)
                {
                    // Closes the popup first, so activeSelf afterwards reflects only the current
                    // case.
                    scene.Purchase.ClosePopup();
                    c.set(account);
                    // Course 12 is bought in every case, so only course 11's own purchase or a
                    // valid subscription can unlock its level.
                    account.PurchasedCourses["12"] = DateTime.UtcNow.AddDays(5);
                    scene.ReloadAccount();
                    scene.Reshow();
                    // c.what names the failing case in the assertion message.
                    Assert.True(c.state == scene.States.Single(), c.what);
                    Assert.True(scene.PurchasePanel.activeSelf == (c.state == ButtonState.Locked), c.what);
                }
            }
        }

        [Fact]
        public void ProgressionMovesToTheNextPreviousOrAnyLevelLoadingItsMap()
        {
            using (var scene = new MapScene())
            {
                // A subscription valid for ten days, so level 1 of Letters is open.
                scene.SignIn("kai@example.com", state: a => a.StandardExpiry = DateTime.UtcNow.AddDays(10));
                scene.ProfileProgression.AddProgression(11, 1, 0);
                scene.Open();
                // Tuples are (SelectLevel, CanMoveNextLevel, CanMovePreviousLevel); level 1 is the
                // last of the two Letters entries, so there is no next level.
                Assert.Equal((1, false, true), (scene.Progression.SelectLevel, scene.Progression.CanMoveNextLevel, scene.Progression.CanMovePreviousLevel));
                Assert.Equal(new[] { ButtonState.Unlocked }, scene.States);

                scene.Progression.MovePreviousLevel();
                Engine.Frame();
                Assert.Equal((0, true, false), (scene.Progression.SelectLevel, scene.Progression.CanMoveNextLevel, scene.Progression.CanMovePreviousLevel));
                Assert.NotNull(scene.Map.transform.Find("Letters Level 1(Clone)"));
                Assert.Null(scene.Map.transform.Find("Letters Level 2(Clone)"));
                Assert.Equal(new[] { ButtonState.Unlocked, ButtonState.Unlocked }, scene.States);
                scene.Progression.MovePreviousLevel(); // none before the first
                Assert.Equal(0, scene.Progression.SelectLevel);

                // Back at level 1, whose only button is the exam with content 1004.
                scene.Progression.MoveNextLevel();
                Engine.Frame();
                Assert.Equal(1, scene.Progression.SelectLevel);
                Assert.Equal(1004, scene.Buttons.Single().Content.Single().ID);
                // MoveToLevel jumps straight to level 0; its second node holds 1003.
                scene.Progression.MoveToLevel(0);
                Engine.Frame();
                Assert.Equal(new[] { 1003 }, scene.Buttons[1].Content.Select(c => c.ID));
            }
        }

        [Fact]
        public void ProgressionLoaderReloadsOnAProfileOrAccountChangeAndAfterAFullSynchronisation()
        {
            using (var scene = new MapScene())
            {
                scene.SignIn("ida@example.com");
                int first = scene.ProfileId;
                // Progression at node 1 of level 0 leaves both nodes unlocked.
                scene.ProfileProgression.AddProgression(11, 0, 1);
                scene.Open();
                Assert.Equal(new[] { ButtonState.Unlocked, ButtonState.Unlocked }, scene.States);

                // A fresh profile has no progression for course 11, so only the first node stays
                // open.
                int guest = scene.Store.Listing.AddProfile();
                scene.Store.Selection.SelectProfile(guest);
                Engine.Frame();
                Assert.Equal(new[] { ButtonState.Unlocked, ButtonState.Locked }, scene.States);

                // Another device reported the first profile's progress; the app synchronises the progression.
                scene.Store.Selection.SelectProfile(first);
                Engine.Frame();
                ProfileProgression progression = scene.ProfileProgression;
                // Records progress for the first profile on the server, at level 1, node 0,
                // content 1004. The local progression does not know about it until a
                // synchronisation.
                BackendStandIn.Done(UserProgresses.UpdateProgress(Session.DefaultSession, first, DateTime.Now, 11, 1, 0, 1004, 1));
                progression.IsSynchronizationEnabled = true;
                // Waits until a full synchronisation has finished, which shows as
                // LastFullSynchronizeDate leaving DateTime.MinValue.
                BackendStandIn.Until(() => progression.LastFullSynchronizeDate > DateTime.MinValue);
                Engine.Frame();
                Assert.Equal(1, scene.Progression.SelectLevel);

                scene.Accounts.Manager.Authentication.Deauthenticate(); // no account: the progression kept without one
                // With no account, the progression is kept under account ID 0 for the selected
                // profile, or for profile 0 if none is selected; progress at node 1 of level 0
                // unlocks both nodes.
                ProgressionManager.GetProfileProgression(0, scene.Store.Selection.HasSelectedProfile ? scene.Store.Selection.SelectedProfile : 0).AddProgression(11, 0, 1);
                Engine.Frame();
                Assert.Equal(0, scene.Progression.SelectLevel);
                Assert.Equal(new[] { ButtonState.Unlocked, ButtonState.Unlocked }, scene.States);
            }
        }

        [Fact]
        public void ButtonsShowKeywordsContentsWithCompletedMarksPlayContentAndEnableFavourites()
        {
            using (var scene = new MapScene())
            {
                scene.SignIn("uma@example.com");
                scene.ProfileProgression.AddProgression(11, 0, 1);
                scene.Open();
                Transform contents = scene.Panel.transform.Find("Buttons");
                Assert.Equal(new[] { "Storybook" }, Names(contents)); // the highest unlocked node is selected
                // The number is shown one-based: node index 1 displays "2", and node 0 later
                // displays "1".
                Assert.Equal("2", scene.Panel.transform.Find("Number").GetComponent<Text>().text);
                Assert.False(contents.GetChild(0).Find("Done").gameObject.activeSelf);

                var first = (LearningPathButton)scene.Buttons[0];
                // The tap sets the node's clicked trigger and opens the keyword popup on its
                // Pointer_down side with the node's three keywords.
                scene.Tap(first);
                Assert.True(first.GetComponent<Animator>().GetBool("clicked"));
                Transform pointer = scene.Keywords.transform.Find("Pointer_down");
                Assert.True(pointer.gameObject.activeSelf);
                Assert.Equal(new[] { "apple", "red", "round" }, Enumerable.Range(0, 3).Select(i => pointer.Find("Keyword" + i).GetComponent<TextMesh>().text));

                first.AnimatorPressedEvent(); // the click animation's event: the node is selected
                Engine.Frame();
                Assert.Equal(new[] { "Song", "Tracing" }, Names(contents));
                Assert.Equal("1", scene.Panel.transform.Find("Number").GetComponent<Text>().text);
                // Node 0 lies before the progression's node 1, and each of its two contents shows
                // its completed mark.
                Assert.True(contents.Cast<Transform>().All(b => b.Find("Done").gameObject.activeSelf));

                GameObject favourites = new GameObject("Favourites", typeof(Image), typeof(Button));
                var sprites = new[] { Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero), Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero) };
                // Built after the scene has loaded, with its button and a pair of sprites.
                var favouritesButton = (LearningPathFavouritesButton)Boot.Add(new GameObject("Favourites Button"), typeof(LearningPathFavouritesButton), ("favoritesButton", favourites), ("favoritesButtonImage", sprites));
                Assert.False(favourites.GetComponent<Button>().interactable); // nothing played yet
                // Plays the panel's second content, 1002; it is reported to Played and becomes
                // RecentlyStartedContent.
                contents.GetChild(1).GetComponent<ContentPanelButton>().PlayContent();
                Assert.Equal(1002, scene.Played.Single().ID);
                Assert.Equal(1002, LearningPathContentInformation.RecentlyStartedContent.ID);
                // Toggling the component makes it go through enable again, so it reads the
                // recently started content once more.
                favouritesButton.enabled = false;
                favouritesButton.enabled = true;
                Assert.True(favourites.GetComponent<Button>().interactable);
                Assert.Same(sprites[0], favourites.GetComponent<Image>().sprite);
            }
        }

        [Fact]
        public void ButtonEffectPlaysItsClickSoundThroughTheAudioMasterAndMovesOverTheSelectedButton()
        {
            using (var scene = new MapScene())
            {
                // Nobody is signed in, so the Numbers map loads with its single node at (-4, 0,
                // 0).
                scene.Open();
                var node = (Component)scene.Buttons.Single();
                // Exactly one source plays the click clip, and it is routed to the mixer's Master
                // group.
                AudioSource click = scene.Sounds(scene.Click).Single();
                Assert.Equal("Master", click.outputAudioMixerGroup.name);
                // The click effect sits 0.1 above the selected node and the behind effect 0.1
                // below it.
                Assert.Equal(node.transform.position + new Vector3(0f, 0.1f, 0f), scene.Effect.transform.Find("Click").position);
                Assert.Equal(node.transform.position - new Vector3(0f, 0.1f, 0f), scene.Effect.transform.Find("Behind").position);
            }
        }

        [Fact]
        public void CameraPansToTheSelectedButtonFollowsADragAndReturns()
        {
            using (var scene = new MapScene())
            {
                scene.Open();
                // 1.5 seconds is longer than the controller's one-second move, so by then the
                // camera stands over the node at (-4, 20, 0).
                AudioScene.Seconds(1.5f);
                var node = (Component)scene.Buttons.Single();
                InputScene.Near(new Vector3(node.transform.position.x, 20f, node.transform.position.z), scene.Camera.transform.position);

                Drag(new Vector2(960f, 540f), new Vector2(1160f, 540f)); // 200 pixels: 200 / 1920 * 2 * 5 * 16 / 9 world units
                // 200 / 1920 × 2 × 5 × 16 / 9 ≈ 1.8519: the finger moves right, and the camera
                // moves the same distance in the opposite direction, to x = -5.8519.
                InputScene.Near(new Vector3(-4f - 1.8519f, 20f, 0f), scene.Camera.transform.position);

                AudioScene.Seconds(4.5f); // the drag's reset time, then the move back
                // After the wait, the camera is back over the selected node at x = -4.
                InputScene.Near(new Vector3(-4f, 20f, 0f), scene.Camera.transform.position);
            }
        }

        [Fact]
        public void CheatUnlocksTheCourseTheExamButtonStartsItsPlaybackAndTheContentIsRemembered()
        {
            using (var scene = new MapScene())
            {
                // A valid subscription, so the level the cheat moves to is not locked.
                scene.SignIn("eli@example.com", state: a => a.StandardExpiry = DateTime.UtcNow.AddDays(10));
                scene.Open();
                // The cheat reads the same profile, account and course that the scene set up.
                Assert.Equal((scene.ProfileId, scene.AccountId), (LearningPathCheat.GetSelectedProfile(), LearningPathCheat.GetAccountID()));
                Assert.Same(scene.Progression.Course, LearningPathCheat.GetCurrentCourse());

                LearningPathCheat.UnlockCourse(LearningPathCheat.GetAccountID(), LearningPathCheat.GetSelectedProfile(), LearningPathCheat.GetCurrentCourse());
                Engine.Frame();
                // Letters has two learning paths, indices 0 and 1, so the unlocked course's
                // progression stands at index 2, past both.
                Assert.Equal(2, scene.ProfileProgression.GetCourseProgression(11).LearningPathIndex);
                // The map now shows the exam level, whose single button is the exam.
                var exam = (LearningExamButton)scene.Buttons.Single();
                Assert.Equal((ButtonState.Unlocked, "Letter Quiz"), (exam.ButtonState, exam.name));
                Assert.True(exam.transform.Find("Done").gameObject.activeSelf);

                // The tap only sets the pressed trigger; playback starts from the animation event
                // that follows.
                scene.Tap(exam);
                Assert.True(exam.GetComponent<Animator>().GetBool("pressed"));
                exam.AnimatorPressedEvent(); // the press animation's event
                Assert.Equal(1004, scene.Played.Single().ID);
                Assert.Same(scene.Played.Single(), LearningPathContentInformation.RecentlyStartedContent);
                Assert.Equal(2, ContentApplication.ContentStartupParameters.GetStartupParameters("path").Single().GetIntValue());
                // Dispose also resets it; here the test checks that the reset clears it.
                LearningPathContentInformation.ResetRecentlyStartedContent();
                Assert.Null(LearningPathContentInformation.RecentlyStartedContent);
            }
        }

        /// <summary>
        /// Each content button's Name text, in the order of the panel's children.
        /// </summary>
        static string[] Names(Transform contents)
        {
            return contents.Cast<Transform>().Select(b => b.Find("Name").GetComponent<Text>().text).ToArray();
        }

        /// <summary>
        /// One finger goes through Began, Moved, Stationary and Ended, with one frame per phase so
        /// the drag sees each of them, and then all touches are cleared for a last frame.
        /// </summary>
        static void Drag(Vector2 from, Vector2 to)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = from, phase = TouchPhase.Began });
            Engine.Frame();
            Input.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Moved });
            Engine.Frame();
            Input.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Stationary });
            Engine.Frame();
            Input.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Ended });
            Engine.Frame();
            Input.SetTouches();
            Engine.Frame();
        }
    }
}

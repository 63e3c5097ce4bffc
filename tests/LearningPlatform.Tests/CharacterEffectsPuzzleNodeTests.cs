/*
 * Runs the character, effects and puzzle scripting nodes through NodeChain, which is given node
 * ids with type names and port name, value pairs, a list of outputs to record, and then run. Port
 * values name scene objects such as "Ball" or "Panel", so each test first builds those objects by
 * name and then asserts on their component state after the run. Recorded outputs are read from
 * RecordAction.Values in the order of the Record calls. Every test begins from a reset CalmScene
 * with one screen.
 */
using Character;
using Effects;
using Effects.Background;
using Effects.Sign;
using Puzzle;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>The character (013), effects (015) and puzzle (050) nodes in hosted scripts, run on a screen's activation.</summary>
    [Collection("Engine")]
    public class CharacterEffectsPuzzleNodeTests
    {
        /// <summary>
        /// Each test gets a fresh CalmScene with the single screen "screen_A".
        /// </summary>
        public CharacterEffectsPuzzleNodeTests()
        {
            CalmScene.Reset();
            CalmScene.AddScreen("screen_A");
        }

        [Fact]
        public void CharacterNodesDriveTheCharacter()
        {
            const string Nodes = "Character.ScriptingNodes.";
            // The character stands at z = 1, which shifts both the hand average and the carry
            // position asserted below.
            GameObject character = CharacterScene.Character("Character", new Vector3(0f, 0f, 1f));
            LookAt lookAt = (LookAt)Boot.Add(character, typeof(LookAt), ("animatorStates", new[] { "Idle" }));
            // Greeting is the listed response, so the response node's trigger is expected to be
            // set.
            Boot.Add(character, typeof(ResponseListener), ("responses", new[] { new Response { responseType = ResponseType.Greeting } }));
            Transform hand = new GameObject("Hand").transform;
            hand.parent = character.transform;
            // With the character at (0, 0, 1), this hand sits at (0, 1, 1) in the world; it serves
            // as both hands, so that is also their average.
            hand.localPosition = new Vector3(0f, 1f, 0f);
            var carry = (Carry)Boot.Add(character, typeof(Carry), ("animatorStates", new string[0]), ("leftHand", hand), ("rightHand", hand));
            var lipNoise = (LipNoise)Boot.Add(character, typeof(LipNoise));
            // The noise target sits under the character, so the lip-noise node collects exactly
            // one target.
            Boot.Add(hand.gameObject, typeof(NoiseTarget));
            // The weight 0.3 is what the poi node reports as the previous weight before it sets
            // 0.9.
            PointOfInterest ball = CharacterScene.Poi("Ball", new Vector3(0f, 0f, 3f), 0.3f);
            ball.gameObject.AddComponent<Pickup>();
            // The box is a pickup the character only shows interest in, so it is expected to stay
            // unowned.
            var box = (Pickup)Boot.Add(new GameObject("Box"), typeof(Pickup));

            new NodeChain()
                .Node("poi", Nodes + "UpdatePointOfInterestScriptAction", "targetObject", "Ball", "newWeight", 0.9, "overridePersonality", true)
                .Node("users", Nodes + "Actions.SetPointOfInterestAllowedUsersScriptAction", "targetPointOfInterest", "Ball", "charactersToAdd", new[] { "Character" })
                .Node("response", Nodes + "Actions.TriggerCharacterResponseScriptAction", "targetCharacter", "Character", "responseType", "Greeting")
                .Node("offset", Nodes + "Actions.SetPickupOffsetScriptAction", "targetPickup", "Ball", "localOffset", new { x = 0.2, y = 0.1, z = 0 })
                .Node("interest", Nodes + "Actions.PickupInterestScriptAction", "targetCharacter", "Character", "targetPickup", "Box")
                .Node("pickup", Nodes + "Actions.TriggerPickupScriptAction", "targetCharacter", "Character", "targetPickup", "Ball")
                .Node("hands", Nodes + "Actions.GetHandAverageScriptAction", "targetCharacter", "Character")
                .Node("carry", Nodes + "Actions.GetCharacterCarryPosition", "targetCharacter", "Character")
                .Node("lips", Nodes + "Actions.LipNoiseCollectTargetsScriptAction", "characterRoot", "Character")
                .Record("poi", "previousWeight").Record("hands", "handAverage").Record("carry", "carryPosition")
                .Run();

            // Values follow the Record order: previous weight, hand average, carry position.
            Assert.Equal(0.3f, (float)RecordAction.Values[0]);
            InputScene.Near(new Vector3(0f, 1f, 1f), (Vector3)RecordAction.Values[1], 1e-4f);
            // The carry position is (0, 0.4, 0.25) away from the character at (0, 0, 1).
            InputScene.Near(new Vector3(0f, 0.4f, 1.25f), (Vector3)RecordAction.Values[2], 1e-4f);
            Assert.Equal(0.9f, ball.CurrentWeight);
            Assert.True(ball.OverridePersonality);
            // Only Character is added to the allowed users, so the count is one and the LookAt on
            // it is allowed.
            Assert.Equal(1, ball.UserCount);
            Assert.True(ball.IsAllowed(lookAt));
            Assert.True(character.GetComponent<Animator>().GetBool("Greeting"));
            var ballPickup = ball.GetComponent<Pickup>();
            Assert.Equal(new Vector3(0.2f, 0.1f, 0f), ballPickup.Offset);
            Assert.Same(ballPickup, carry.CurrentPickup);
            // Triggering the pickup on Ball leaves the ball's Pickup held by the Carry and
            // parented to the character.
            Assert.True(ballPickup.IsParentedTo(character.transform));
            Assert.False(box.Owned);
            Assert.Single(Boot.Get<NoiseTarget[]>(lipNoise, "noiseTargets"));
        }

        [Fact]
        public void EffectsNodesSetSignOutlineTextAndBackground()
        {
            const string Nodes = "Effects.ScriptingNodes.";
            // Sets up the graphics and a main camera before the sign and background components are
            // added.
            EffectsScene.Gfx();
            Camera camera = EffectsScene.MainCamera();
            var sign = (Sign)Boot.Add(new GameObject("Sign"), typeof(Sign));
            var panel = new GameObject("Panel");
            var title = new GameObject("Title");
            title.transform.parent = panel.transform;
            title.AddComponent<TextMesh>();
            // The outline nodes are given "Panel", while the TextMesh and OutlineTextMesh live on
            // its child "Title", which the asserts then read.
            title.AddComponent<OutlineTextMesh>();
            var background = (BackgroundGradient)Boot.Add(new GameObject("Background"), typeof(BackgroundGradient));

            new NodeChain()
                .Node("settings", Nodes + "SignCallSettingsUpdate", "sign", "Sign", "spaceMin", new { x = 1, y = 0 })
                .Node("colors", Nodes + "SignCallSettingsUpdateColors", "sign", "Sign", "textColor", new { r = 1, g = 0, b = 0, a = 1 })
                .Node("text", Nodes + "SignCallSettingsUpdateText", "sign", "Sign", "text", "Hello")
                .Node("look", Nodes + "SignSetIsLookingAtCamera", "sign", "Sign", "isLookingAtCamera", false)
                .Node("material", Nodes + "SignGetSignImageMaterial", "sign", "Sign")
                .Node("setText", Nodes + "OutlineTextMeshSetTextMeshText", "textObject", "Panel", "textMeshText", "Hi")
                .Node("colorSet", Nodes + "OutlineTextMeshCallTextMeshColorSet", "textObject", "Panel")
                .Node("getText", Nodes + "OutlineTextMeshGetTextMeshText", "textObject", "Panel")
                .Node("background", "Effects.Background.BackgroundGradientSetBackground", "backgroundGradient", "Background", "background", "Evening")
                .Record("material").Record("getText")
                .Run();

            Assert.Equal(1f, sign.transform.Find("__board").localScale.x, 4);
            Assert.Equal("Hello", sign.transform.Find("__text").GetComponent<TextMesh>().text);
            Assert.Equal(Color.red, sign.transform.Find("__text").GetComponent<TextMesh>().color);
            // Turning the camera and running a frame shows whether the sign follows it; the look
            // node switched that off.
            camera.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
            Engine.RunFrames(1);
            Assert.Equal(Quaternion.identity, sign.transform.rotation); // no longer turned to the camera
            // Values hold the sign material first and the outline text second.
            Assert.Same(sign.SignImageMaterial, RecordAction.Values[0]);
            Assert.Equal("Hi", RecordAction.Values[1]);
            // Colour values expected on the title's text and its outline after the colorSet node.
            Assert.Equal((Color)new Color32(26, 88, 151, 255), title.GetComponent<TextMesh>().color);
            Assert.Equal(Color.white, title.transform.Find("__outline").GetComponent<TextMesh>().color);
            // The "Evening" background is checked through the first vertex colour of the generated
            // gradient mesh.
            Assert.Equal((Color)new Color32(92, 60, 140, 255), background.transform.Find("__gradient").GetComponent<MeshFilter>().sharedMesh.colors[0]);
        }

        [Fact]
        public void PuzzleNodesSetUpAndCheckThePuzzle()
        {
            const string Nodes = "Puzzle.ScriptingNodes.";
            // PuzzleScene supplies the objects the ports name, such as the factory, pieces,
            // clusters and images.
            var scene = new PuzzleScene();

            new NodeChain()
                .Node("binaries", Nodes + "PuzzleFactoryCallPuzzleBinariesReference", "puzzleFactory", "Puzzle", "binariesObject", "Binaries")
                .Node("collider", Nodes + "PuzzleFactorySetColliderSize", "puzzleFactory", "Puzzle", "colliderSize", new { x = 0.5, y = 0.1, z = 0.5 })
                .Node("setup", Nodes + "PuzzleFactoryCallPuzzleSetupPieces", "puzzleFactory", "Puzzle", "piecesIn", new[] { "Piece 1", "Piece 2", "Piece 3", "Piece 4" }, "clusterIn", "Clusters")
                .Node("wait", typeof(WaitFramesAction).FullName, "frames", 8)
                .Node("created", Nodes + "PuzzleFactoryGetAreMeshesCreated", "puzzleFactory", "Puzzle")
                .Node("apply", Nodes + "PuzzleFactoryCallPuzzleImageApply", "puzzleFactory", "Puzzle", "imageObject", "Images", "imageId", 1)
                .Node("destination", Nodes + "PieceDataSetPieceDestination", "pieceData", "__PuzzlePiece_01", "pieceDestination", new { x = 5, y = 0, z = 0 })
                .Node("clusters", Nodes + "TypeDataGetClusters", "typeData", "Clusters/Clusters Data")
                .Node("complete", Nodes + "PuzzleLogicCallPuzzleCompleteCheck", "puzzleLogic", "Puzzle")
                .Node("finished", Nodes + "PuzzleLogicGetIsPuzzleFinished", "puzzleLogic", "Puzzle")
                .Record("created").Record("clusters").Record("complete").Record("finished")
                .Run(12);

            // Recorded in order: meshes created, the clusters, the complete check and the finished
            // flag.
            Assert.Equal(true, RecordAction.Values[0]);
            Assert.Equal(new[] { scene.Cluster }, RecordAction.Values[1]);
            Assert.Equal(false, RecordAction.Values[2]);
            Assert.Equal(false, RecordAction.Values[3]);
            // The collider size reaches the last of the four pieces too.
            Assert.Equal(new Vector3(0.5f, 0.1f, 0.5f), scene.Pieces[3].GetComponent<BoxCollider>().size);
            Assert.Same(scene.Image, scene.Pieces[0].GetComponent<MeshRenderer>().material.mainTexture);
            Assert.Equal(new Vector3(5f, 0f, 0f), scene.Pieces[0].GetComponent<PieceData>().PieceDestination);
            // After setup the factory holds a generated "__tray" child.
            Assert.NotNull(scene.Factory.transform.Find("__tray"));
        }
    }
}

/*
 * Drives the character components in an in-process engine. The tests cover points of interest
 * chosen by weight, distance, lifetime and allowed characters; look-at with a reaction delay and
 * smoothing; responses filtered by list and animator state; carrying pickups; lip noise following
 * audio loudness; animator state randomisers; and the character manager merging skinned parts into
 * one mesh, with an optional fur shell mesh. CharacterScene builds the GameObjects the tests need,
 * and Boot.Add attaches components with serialized fields given as name/value pairs. Each test
 * starts from Boot.Fresh in the constructor and advances time with Engine.RunFrames. The frame
 * counts in the timing asserts depend on the engine's frame length.
 */
using System;
using System.Linq;
using Character;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>Scene set-up of the character tests: characters and points of interest as their prefabs hold them.</summary>
    static class CharacterScene
    {
        /// <summary>
        /// The Idle state hash used by every Play call here.
        /// </summary>
        public static readonly int Idle = Animator.StringToHash("Idle");

        /// <summary>The characters' animator controller: a trigger for each response and the idle sub-state.</summary>
        public static RuntimeAnimatorController Controller()
        {
            // Builds one trigger per ResponseType name, so each response sets the parameter of the
            // same name, plus the int IdleSubState that the sub-state randomiser writes.
            return new RuntimeAnimatorController(Enum.GetNames(typeof(ResponseType))
                .Select(n => new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Trigger })
                .Append(new AnimatorControllerParameter { name = "IdleSubState", type = AnimatorControllerParameterType.Int }).ToArray());
        }

        /// <summary>A character whose Animator starts in its Idle state.</summary>
        public static GameObject Character(string name, Vector3 position)
        {
            var character = new GameObject(name);
            character.transform.position = position;
            var animator = character.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller();
            // Starting in Idle matters because the look-at components here only act in their
            // listed animator states.
            animator.Play(Idle, 0, 0f);
            return character;
        }

        public static T Poi<T>(string name, Vector3 position, float weight, float lifeTime = 0f, float fadeTime = 0f) where T : PointOfInterest
        {
            var poi = new GameObject(name);
            poi.transform.position = position;
            // Boot.Add sets the three serialized fields and returns the component, which is cast
            // to the requested POI type.
            return (T)Boot.Add(poi, typeof(T), ("weight", weight), ("lifeTime", lifeTime), ("fadeTime", fadeTime));
        }

        public static PointOfInterest Poi(string name, Vector3 position, float weight, float lifeTime = 0f, float fadeTime = 0f)
        {
            return Poi<PointOfInterest>(name, position, weight, lifeTime, fadeTime);
        }

        /// <summary>
        /// A character's source prefab: a rig Bip001 > Pelvis > (Spine, Tail) and two parts skinned to it, Body (a quad
        /// on Pelvis and Spine) and Hat (a triangle on Spine), each in its own slot of a two-slot atlas.
        /// </summary>
        public static GameObject Source()
        {
            var source = new GameObject("Source");
            var animator = source.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller();
            // The merged character is later expected to share this avatar.
            animator.avatar = new Avatar();
            Transform root = Child(source.transform, "Bip001"), pelvis = Child(root, "Bip001 Pelvis");
            Transform spine = Child(pelvis, "Bip001 Spine");
            Child(pelvis, "Bip001 Tail");
            // Body has 4 vertices and 2 triangles on Pelvis and Spine. Hat has 3 vertices and 1
            // triangle on Spine only. Together that makes 7 vertices, the count the merged mesh is
            // checked against.
            Part(source.transform, "Body", new Vector2(1, 1), new[] { pelvis, spine }, 4, new[] { 0, 1, 2, 0, 2, 3 });
            Part(source.transform, "Hat", new Vector2(2, 1), new[] { spine }, 3, new[] { 0, 1, 2 });
            return source;
        }

        static Transform Child(Transform parent, string name)
        {
            var child = new GameObject(name);
            child.transform.parent = parent;
            return child.transform;
        }

        static void Part(Transform source, string name, Vector2 atlasOffset, Transform[] bones, int vertexCount, int[] triangles)
        {
            Transform part = Child(source, name);
            // Vertex indices 0..vertexCount-1, from which each vertex attribute below is built.
            int[] range = Enumerable.Range(0, vertexCount).ToArray();
            var renderer = part.gameObject.AddComponent<SkinnedMeshRenderer>();
            renderer.bones = bones;
            renderer.sharedMesh = new Mesh
            {
                vertices = range.Select(i => new Vector3(i, atlasOffset.x, 0f)).ToArray(),
                normals = range.Select(i => Vector3.back).ToArray(),
                uv = range.Select(i => new Vector2(i % 2, i / 2)).ToArray(),
                boneWeights = range.Select(i => new BoneWeight { boneIndex0 = bones.Length - 1, weight0 = 1f }).ToArray(),
                bindposes = bones.Select((b, i) => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f, m13 = -i - atlasOffset.x }).ToArray(),
                triangles = triangles,
            };
            // Both parts share a two-by-one atlas. Body uses offset (1,1) and Hat uses (2,1),
            // which are one slot apart.
            Boot.Add(part.gameObject, typeof(CharacterPart), ("atlasSlots", new Vector2(2, 1)), ("atlasOffset", atlasOffset));
        }
    }

    [Collection("Engine")]
    public class CharacterTests
    {
        public CharacterTests()
        {
            // xUnit creates a new instance per test, so every test begins from Boot.Fresh.
            Boot.Fresh();
        }

        static LookAt AddLookAt(GameObject character, params string[] states)
        {
            // The POIs and look-at only act while the animator is in one of the given states.
            return (LookAt)Boot.Add(character, typeof(LookAt), ("animatorStates", states));
        }

        [Fact]
        public void PointOfInterestPriorityExpiryAndUsers()
        {
            LookAt viewer = AddLookAt(CharacterScene.Character("Viewer", Vector3.zero), "Idle");
            LookAt other = AddLookAt(CharacterScene.Character("Other", Vector3.zero), "Idle");
            PointOfInterest far = CharacterScene.Poi("Far", new Vector3(0f, 0f, 10f), 0.8f);
            PointOfInterest near = CharacterScene.Poi("Near", new Vector3(0f, 0f, 2f), 0.5f);
            POIController controller = POIController.Instance;

            // Far outweighs Near, 0.8 against 0.5, so distance does not decide here.
            Assert.Same(far, controller.GetPriorityPOI(Vector3.zero)); // the heavier one
            // Near now ties Far's weight of 0.8 with a life time and fade time of 1, and on a tie
            // the nearer POI wins.
            near.ForceValues(0.8f, 1f, 1f);
            Assert.Same(near, controller.GetPriorityPOI(Vector3.zero)); // as heavy, and nearer

            // 31 frames end the life and 15 more reach half the fade, where 0.8 has faded to 0.4.
            // The check holds to one decimal.
            Engine.RunFrames(31 + 15); // its life time, then half its fade time
            Assert.Equal(0.4f, near.CurrentWeight, 1);
            Engine.RunFrames(16);
            Assert.Equal(0f, near.CurrentWeight);
            Assert.Same(far, controller.GetPriorityPOI(Vector3.zero));

            // Far is now allowed only for Other. Viewer finds nothing because Near is at weight 0,
            // while a query without a character still gets Far later on.
            far.AddAllowedCharacter(other);
            Assert.Null(controller.GetPriorityPOI(Vector3.zero, viewer));
            Assert.Same(far, controller.GetPriorityPOI(Vector3.zero, other));

            // Both start at weight 0, so only clicking or dragging makes them count.
            var clickable = CharacterScene.Poi<PointOfInterestClickable>("Clickable", new Vector3(0f, 0f, 20f), 0f);
            var draggable = CharacterScene.Poi<PointOfInterestDraggable>("Draggable", new Vector3(0f, 0f, 30f), 0f);
            Assert.True(clickable.OverridePersonality);
            ((IPointerClickHandler)clickable).OnPointerClick(new PointerEventData(null));
            Assert.Same(clickable, controller.GetPriorityPOI(Vector3.zero)); // weight 1 for half a second
            // 17 frames take the click's half second back to weight 0.
            Engine.RunFrames(17);
            Assert.Equal(0f, clickable.CurrentWeight);
            ((IBeginDragHandler)draggable).OnBeginDrag(new PointerEventData(null));
            // A drag keeps priority until it ends, after which Far leads again.
            Assert.Same(draggable, controller.GetPriorityPOI(Vector3.zero));
            ((IEndDragHandler)draggable).OnEndDrag(new PointerEventData(null));
            Assert.Same(far, controller.GetPriorityPOI(Vector3.zero));

            far.gameObject.SetActive(false);
            // An inactive POI is not counted, and no other POI has weight left.
            Assert.Null(controller.GetPriorityPOI(Vector3.zero));
        }

        [Fact]
        public void PersonalityLookAtReactsLateAndSmoothly()
        {
            GameObject character = CharacterScene.Character("Character", Vector3.zero);
            // The reaction delay is 0.5 and the animation drag is 0.2.
            Boot.Add(character, typeof(Personality), ("reactionDelay", 0.5f), ("animationDrag", 0.2f));
            Boot.Add(character, typeof(PersonalityLookAt), ("animatorStates", new[] { "Idle" }));
            Boot.Add(character, typeof(ResponseListener), ("responses", new[] { new Response { responseType = ResponseType.NewTarget }, new Response { responseType = ResponseType.LookAt } }));
            Animator animator = character.GetComponent<Animator>();
            CharacterScene.Poi("Ball", new Vector3(0f, 1f, 8f), 1f);
            PointOfInterest toy = CharacterScene.Poi("Toy", new Vector3(0f, 1f, 5f), 1f);
            // Toy is nearer than Ball with the same weight, but it is allowed only for another
            // character, so this character must pick Ball.
            toy.AddAllowedCharacter(AddLookAt(CharacterScene.Character("Other", Vector3.zero), "Idle")); // not for this character

            // Ten frames fall inside the 0.5 s delay: no NewTarget yet, and the look position is
            // still at the origin.
            Engine.RunFrames(10);
            Assert.False(animator.GetBool("NewTarget")); // within its reaction delay
            InputScene.Near(Vector3.zero, animator.lookAtPosition, 1e-4f);

            Engine.RunFrames(10);
            Assert.True(animator.GetBool("NewTarget"));
            // After the delay the look position moves smoothly rather than jumping, so it sits
            // between the origin and Ball's z of 8.
            Assert.InRange(animator.lookAtPosition.z, 0.5f, 7.9f); // on its way

            Engine.RunFrames(60);
            Assert.True((animator.lookAtPosition - new Vector3(0f, 1f, 8f)).magnitude < 0.01f);
            Assert.True(animator.GetBool("LookAt"));
            // Ball is at distance 8, so no weight is reduced.
            Assert.Equal(new[] { 1f, 0.5f, 1f, 1f, 0.25f }, animator.lookAtWeights);
        }

        [Fact]
        public void ResponsesAreFilteredByListAndAnimatorState()
        {
            GameObject character = CharacterScene.Character("Character", Vector3.zero);
            AddLookAt(character, "Idle");
            // Only Right and Success are listed. Wrong and NewTarget are ignored even when they
            // are raised.
            var listener = (ResponseListener)Boot.Add(character, typeof(ResponseListener), ("responses", new[] { new Response { responseType = ResponseType.Right }, new Response { responseType = ResponseType.Success } }));
            Animator animator = character.GetComponent<Animator>();
            // Walk is not one of LookAt's states, so look-at stays off while it plays.
            animator.Play(Animator.StringToHash("Walk"), 0, 0f);
            CharacterScene.Poi("Ball", new Vector3(0f, 0f, 2f), 1f);

            listener.TriggerResponse(ResponseType.Right);
            listener.TriggerResponse(ResponseType.Wrong);
            Engine.RunFrames(2);

            Assert.True(animator.GetBool("Right"));
            Assert.False(animator.GetBool("Wrong"));
            Assert.False(animator.GetBool("NewTarget")); // not a listed response
            Assert.Equal(0f, animator.lookAtWeights[0]); // no look-at out of the listed states

            animator.Play(CharacterScene.Idle, 0, 0f);
            Engine.RunFrames(1);
            // At distance 2, every entry after the first is half its value at distance 8, for
            // example 0.5 becomes 0.25.
            Assert.Equal(new[] { 1f, 0.25f, 0.5f, 0.5f, 0.125f }, animator.lookAtWeights); // weights cut down closer than 4
            InputScene.Near(new Vector3(0f, 0f, 2f), animator.lookAtPosition, 1e-4f);
        }

        [Fact]
        public void CarryPicksUpFollowsHandsOverAndDrops()
        {
            GameObject character = CharacterScene.Character("Character", Vector3.zero);
            Transform left = new GameObject("Hand L").transform, right = new GameObject("Hand R").transform;
            left.parent = right.parent = character.transform;
            left.localPosition = new Vector3(-0.2f, 1f, 0.3f);
            right.localPosition = new Vector3(0.2f, 1f, 0.3f);
            var carry = (Carry)Boot.Add(character, typeof(Carry), ("animatorStates", new[] { "Carry" }), ("leftHand", left), ("rightHand", right));
            var ball = (Pickup)Boot.Add(new GameObject("Ball"), typeof(Pickup));
            var box = (Pickup)Boot.Add(new GameObject("Box"), typeof(Pickup));
            // HandAverage is the midpoint of (-0.2, 1, 0.3) and (0.2, 1, 0.3), which is (0, 1,
            // 0.3).
            InputScene.Near(new Vector3(0f, 1f, 0.3f), carry.HandAverage, 1e-4f);

            carry.ForcePickup(ball);
            InputScene.Near(new Vector3(0f, 0.4f, 0.25f), ball.transform.position, 1e-4f);
            Assert.True(ball.IsParentedTo(character.transform));

            character.transform.position = new Vector3(1f, 0f, 0f);
            Engine.RunFrames(1);
            // The character moved by (1, 0, 0), and the ball follows by the same amount.
            InputScene.Near(new Vector3(1f, 0.4f, 0.25f), ball.transform.position, 1e-4f);
            character.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            Engine.RunFrames(1);
            // A 90° turn about y maps the offset (0, 0.4, 0.25) to (0.25, 0.4, 0), so the ball
            // ends at (1.25, 0.4, 0).
            InputScene.Near(new Vector3(1.25f, 0.4f, 0f), ball.transform.position, 1e-4f); // turned with its carrier

            Animator animator = character.GetComponent<Animator>();
            animator.Play(Animator.StringToHash("Carry"), 0, 0f);
            // In the Carry state the hands' IK turns on and their midpoint is placed on the ball.
            Engine.RunFrames(5);
            Assert.True(animator.GetIKPositionWeight(AvatarIKGoal.RightHand) > 0f);
            InputScene.Near(ball.transform.position, (animator.GetIKPosition(AvatarIKGoal.LeftHand) + animator.GetIKPosition(AvatarIKGoal.RightHand)) / 2f, 1e-4f);

            // Assigning another pickup drops the held one but does not yet parent the new one.
            carry.AssignPickup(box);
            Assert.False(ball.Owned); // the held pickup is dropped for the new one
            Assert.Same(box, carry.CurrentPickup);
            character.transform.position = Vector3.zero;
            Engine.RunFrames(1);
            // The dropped ball stays where it was when the character moves back.
            InputScene.Near(new Vector3(1.25f, 0.4f, 0f), ball.transform.position, 1e-4f);

            // With no argument, ForcePickup picks up the assigned pickup.
            carry.ForcePickup();
            Assert.True(box.IsParentedTo(character.transform));
            carry.ForcePickup(ball); // forcing another pickup drops the held one
            Assert.False(box.Owned);
            carry.ForcePickup(box);
            // Dropping from the pickup's side also releases it from the carrier.
            box.Drop();
            Assert.False(box.Owned);
        }

        [Fact]
        public void LipNoiseMovesItsTargetsWithTheClipsLoudness()
        {
            var character = new GameObject("Character");
            var jaw = new GameObject("Jaw");
            jaw.transform.parent = character.transform;
            // The jaw moves along local down by up to 0.1 as the noise rises.
            Boot.Add(jaw, typeof(NoiseTarget), ("noiseType", NoiseType.Position), ("positionAxis", Vector3.down), ("maxNoise", 0.1f));
            var lipNoise = (LipNoise)Boot.Add(character, typeof(LipNoise));
            // Gathers the NoiseTarget components below the character. Without this call the jaw
            // has no driver.
            lipNoise.CollectTargets();
            // A one-second mono clip at 44100 Hz. Only the first 22050 samples are set, a sine
            // with amplitude 0.8, so the second half stays silent.
            AudioClip clip = AudioClip.Create("Speech", 44100, 1, 44100, false);
            clip.SetData(Enumerable.Range(0, 22050).Select(i => 0.8f * Mathf.Sin(i * 0.0627f)).ToArray(), 0); // half a second of voice
            var source = character.GetComponent<AudioSource>();
            source.clip = clip;
            source.Play();

            Engine.RunFrames(12);
            // Twelve frames into the voiced half, the jaw is more than 0.04 of its 0.1 range open.
            Assert.True(jaw.transform.localPosition.y < -0.04f, "the jaw opens: " + jaw.transform.localPosition);

            Engine.RunFrames(40); // silence, then the clip ends
            Assert.False(source.isPlaying);
            Assert.True(jaw.transform.localPosition.y > -0.005f, "the jaw closes: " + jaw.transform.localPosition);
        }

        [Fact]
        public void StateRandomisersVaryStartTimeSpeedAndSubState()
        {
            RuntimeAnimatorController controller = CharacterScene.Controller();
            // Both behaviours are attached to the Idle state, so they run on each entry into Idle.
            controller.AddStateMachineBehaviour<StateRandomiser>("Idle");
            var subStates = controller.AddStateMachineBehaviour<SubStateRandomiser>("Idle");
            // Three sub-states with probability 1, so every entry picks one from 1 to 3.
            Boot.Set(subStates, "subStateCount", 3);
            Boot.Set(subStates, "subStateProbability", 1f);
            var animator = new GameObject("Character").AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            animator.Play(CharacterScene.Idle, 0, 0f);
            Engine.RunFrames(3);

            Assert.InRange(animator.speed, 0.75f, 1.75f);
            Assert.InRange(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0f, 1f);
            Assert.InRange(animator.GetInteger("IdleSubState"), 1, 3);
            float start = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            Engine.RunFrames(3);
            // The start time is randomised only on entry, so later frames do not move it.
            Assert.Equal(start, animator.GetCurrentAnimatorStateInfo(0).normalizedTime); // once a state entry

            // With probability 0, the next entry into Idle sets IdleSubState to 0.
            Boot.Set(subStates, "subStateProbability", 0f);
            animator.Play(Animator.StringToHash("Walk"), 0, 0f);
            Engine.RunFrames(1);
            Assert.Equal(1f, animator.speed); // its speed back on leaving
            animator.Play(CharacterScene.Idle, 0, 0f);
            Engine.RunFrames(1);
            Assert.Equal(0, animator.GetInteger("IdleSubState"));
        }

        static CharacterManager PreparedCharacter(bool withFur)
        {
            GameObject source = CharacterScene.Source();
            // A one-pixel red mask. With it, the fur test expects every vertex to be furred.
            var furExclude = new Texture2D(1, 1);
            furExclude.SetPixel(0, 0, Color.red);
            var character = new GameObject("Character");
            // With an empty includedBones, the merged rig keeps only bones that skin a vertex, as
            // the Tail check shows.
            var manager = (CharacterManager)Boot.Add(character, typeof(CharacterManager), ("source", source), ("furExclude", furExclude),
                ("includedBones", new string[0]), ("isFurApplied", withFur), ("characterMat", new Material(Shader.Find("Character"))));
            // what the editor's prepare step does
            manager.CharacterCreate();
            if (withFur)
            {
                var fur = (CharacterFur)Boot.Add(character, typeof(CharacterFur), ("shellAmount", 3));
                fur.FurPrepare(manager);
                // The manager reaches the fur through FurRef, which is how PartToggle also updates
                // the shell mesh.
                manager.FurRef = fur;
            }
            return manager;
        }

        [Fact]
        public void CharacterManagerMergesItsPartsAndTogglesThem()
        {
            CharacterManager manager = PreparedCharacter(false);

            Mesh mesh = manager.TargetMesh;
            // Body's 4 vertices plus Hat's 3.
            Assert.Equal(7, mesh.vertexCount);
            var body = manager.Character.GetComponent<SkinnedMeshRenderer>();
            Assert.Same(mesh, body.sharedMesh);
            // Only bones that skin vertices are kept, so the root bone is Pelvis.
            Assert.Equal(new[] { "Bip001 Pelvis", "Bip001 Spine" }, body.bones.Select(b => b.name));
            Assert.Equal("Bip001 Pelvis", body.rootBone.name);
            Assert.True(body.bones[0].IsChildOf(manager.transform)); // the rig copied onto the character
            Assert.Null(manager.transform.Find("Bip001/Bip001 Pelvis/Bip001 Tail")); // a bone that skins nothing is left out
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1 }, mesh.boneWeights.Select(w => w.boneIndex0)); // Hat's bone 0 is the rig's Spine
            Assert.Equal(-2f, mesh.bindposes[1].m13); // Spine's bind pose from the last part skinned to it
            Vector2[] uv = mesh.uv;
            // Body's first two vertices differ by 1 in u, and across two slots that becomes 0.5.
            Assert.Equal(0.5f, uv[1].x - uv[0].x); // half the atlas across
            // Vertex 4 is Hat's first vertex, one slot further along, so the difference wraps to
            // 0.5.
            Assert.Equal(0.5f, Mathf.Repeat(uv[4].x - uv[0].x, 1f)); // the next slot of the repeating atlas
            Assert.Equal(manager.Source.GetComponent<Animator>().avatar, manager.GetComponent<Animator>().avatar);

            Engine.RunFrames(1);
            // The triangles are filled only after a frame. Hat's 0, 1, 2 are shifted past Body's 4
            // vertices to 4, 5, 6, and the rest of the index buffer reads 0.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6, 0 }, mesh.triangles.Take(10)); // Hat's triangle after Body's vertices

            manager.PartToggle(0);
            // Hiding Body moves Hat's triangle to the front and zeroes the rest, so the index
            // array keeps its length.
            Assert.Equal(new[] { 4, 5, 6, 0, 0, 0, 0 }, mesh.triangles.Take(7));
            manager.PartToggle(0);
            // Toggling Body again restores the full order.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6 }, mesh.triangles.Take(9));
        }

        [Fact]
        public void CharacterFurBuildsItsShellMesh()
        {
            CharacterManager manager = PreparedCharacter(true);
            Engine.RunFrames(1);

            CharacterFur fur = manager.FurRef;
            Assert.True(fur.Fur.activeSelf);
            Mesh shells = fur.FurMesh;
            Assert.Equal(7 * 3, shells.vertexCount); // every vertex furred, three shells
            // Shell k's vertices have alpha k/3: Body's four vertices in the first shell read 1/3,
            // and the next shell starts at 2/3.
            Assert.Equal(new[] { 1f / 3f, 1f / 3f, 1f / 3f, 1f / 3f, 2f / 3f }, shells.colors.Take(5).Select(c => c.a));
            // Body's triangles shell by shell (4 vertices a shell), then Hat's (from vertex 12, 3 a shell)
            Assert.Equal(new[] { 0, 1, 2, 4, 5, 6, 8, 9, 10, 0, 2, 3 }, shells.triangles.Take(12));
            // Body takes 2 triangles × 3 shells × 3 = 18 indices. Hat's triangle follows at 12, 15
            // and 18, one per shell, and then the zero padding starts.
            Assert.Equal(new[] { 12, 13, 14, 15, 16, 17, 18, 19, 20, 0 }, shells.triangles.Skip(18).Take(10));

            manager.PartToggle(0);
            // With Body hidden, Hat's shells move to the front of the shell mesh as well.
            Assert.Equal(new[] { 12, 13, 14, 15, 16, 17, 18, 19, 20, 0 }, shells.triangles.Take(10));
        }
    }
}

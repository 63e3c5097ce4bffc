/*
 * Builds a minimal effects scene and checks the effect components against it by running whole
 * engine frames. Each test calls EffectsScene.Gfx() for the shared shaders, textures and fonts,
 * and some also create the tagged main camera. Components are added through Boot.Add, which takes
 * field values paired with field names. The test then runs frames with Engine.RunFrames and finds
 * the child objects each component creates by their "__" names. Bubble, outline and sign changes
 * are asserted only after further frames, while the background's colours are read without running
 * a frame.
 */
using System;
using System.Linq;
using Effects;
using Effects.Background;
using Effects.Sign;
using UnityEngine;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>Scene set-up of the effects tests: the GfxData prefab and the main camera, as the level holds them.</summary>
    static class EffectsScene
    {
        /// <summary>
        /// Builds a GfxData holding ten shaders found as Effects/Shader0 to Effects/Shader9, four
        /// textures with the noise texture last at index 3, and two fonts. The outline test relies
        /// on shader index 7 and on fonts 0 and 1.
        /// </summary>
        public static GfxData Gfx()
        {
            // The pool test expects pixels (1,1) and (2,3) to become particles at (-1,-1) and
            // (0,1), which is each pixel less half the width 4.
            var noise = new Texture2D(4, 4) { name = "Noise" };
            noise.SetPixel(1, 1, new Color(0.5f, 0.5f, 0.5f));
            noise.SetPixel(2, 3, new Color(1f, 1f, 1f));
            noise.SetPixel(3, 0, new Color(0.1f, 0.1f, 0.1f)); // below the cutoff
            return (GfxData)Boot.Add(new GameObject("GfxData"), typeof(GfxData),
                ("shaderParticleAlpha", Shader.Find("Particles/Alpha Blended")), ("shaderText", Shader.Find("Effects/Text")),
                ("shaders", Enumerable.Range(0, 10).Select(i => Shader.Find("Effects/Shader" + i)).ToArray()),
                ("textures", new[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), noise }),
                ("fonts", new[] { new Font("Bada Regular"), new Font("Bada Bold") }));
        }

        public static Camera MainCamera()
        {
            // The MainCamera tag is what Unity uses to find Camera.main, and the tests compare
            // rotations against this camera.
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            return camera.GetComponent<Camera>();
        }
    }

    /// <summary>
    /// xUnit runs tests of one collection one after another, which keeps these tests from sharing
    /// global state such as GfxData.Instance and shader globals at the same time.
    /// </summary>
    [Collection("Engine")]
    public class EffectsTests
    {
        public EffectsTests()
        {
            // xUnit builds a new instance for every test, so Boot.Fresh runs before each one.
            Boot.Fresh();
        }

        [Fact]
        public void OutlineTextMeshKeepsItsOutlineInSync()
        {
            GfxData gfx = EffectsScene.Gfx();
            var title = new GameObject("Title");
            var text = title.AddComponent<TextMesh>();
            text.text = "Hi";
            text.fontSize = 40;
            var outline = title.AddComponent<OutlineTextMesh>();
            // After these four frames the assertions expect the "__outline" child with matching
            // text and size, each font on its mesh, and shader 7 on the text's material.
            Engine.RunFrames(4);

            Assert.Same(gfx, GfxData.Instance);
            TextMesh outlineMesh = title.transform.Find("__outline").GetComponent<TextMesh>();
            Assert.True(outlineMesh.gameObject.activeSelf);
            Assert.Equal("Hi", outlineMesh.text);
            Assert.Equal(40, outlineMesh.fontSize);
            Assert.Equal(0.01f, outlineMesh.offsetZ, 5);
            Assert.Same(gfx.Fonts[0], text.font);
            Assert.Same(gfx.Fonts[1], outlineMesh.font);
            Material origin = title.GetComponent<Renderer>().material;
            Assert.Same(gfx.Shaders[7], origin.shader);
            Assert.Null(gfx.Fonts[0].material.shader); // the font's own material is left as it was

            outline.TextMeshText = "Hello";
            outline.TextMeshColorSet(Color.red, Color.black);
            // One frame is expected to carry the new text to the outline and the colours to the
            // materials, red on the original and black on the outline.
            Engine.RunFrames(1);

            Assert.Equal("Hello", outlineMesh.text);
            Assert.Equal(Color.red, origin.GetColor("_Color"));
            Assert.Equal(Color.black, outlineMesh.GetComponent<Renderer>().material.GetColor("_Color"));

            // Destroying the GfxData object is expected to clear GfxData.Instance.
            UnityEngine.Object.DestroyImmediate(gfx.gameObject);
            Assert.Null(GfxData.Instance);
        }

        [Fact]
        public void BubbleMessageBuildsItsBubbleAndFacesTheCamera()
        {
            EffectsScene.Gfx();
            Camera camera = EffectsScene.MainCamera();
            camera.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
            var map = new Texture2D(64, 64);
            map.SetPixel(32, 32, new Color(1f, 1f, 1f));
            map.SetPixel(34, 30, new Color32(102, 102, 102, 255));
            map.SetPixel(10, 10, new Color(0.1f, 0.1f, 0.1f)); // below the cutoff
            var bubble = new GameObject("Bubble");
            // The bubbleType value is parsed by name against the field's own type, found through
            // Boot.Fields, so the test never names that enum type.
            Boot.Add(bubble, typeof(BubbleMessage), ("particleMaps", new[] { map, map }), ("particles", new[] { new Texture2D(2, 2), new Texture2D(2, 2) }),
                ("bubbleType", Enum.Parse(typeof(BubbleMessage).GetField("bubbleType", Boot.Fields).FieldType, "Thought")));
            Engine.RunFrames(3);

            Assert.Equal("Hello", bubble.transform.Find("__text").GetComponent<TextMesh>().text);
            Vector3[] cluster = bubble.transform.Find("__cluster").GetComponent<MeshFilter>().sharedMesh.vertices;
            // the map's pixels row by row: (34,30) at offset (2,-2) * spacing 0.5, scale 0.4 (its red); then (32,32)
            InputScene.Near(new Vector3(1f - 0.2f, -1f - 0.2f, 0f), cluster[0], 1e-4f);
            // Worked: the map centre is 32, so (34,30) gives offset (2,-2) and times 0.5 gives
            // (1,-1). Red 102/255 = 0.4 gives a half size of 0.2, so vertices 0 and 2 land at
            // (0.8,-1.2) and (1.2,-0.8).
            InputScene.Near(new Vector3(1f + 0.2f, -1f + 0.2f, 0f), cluster[2], 1e-4f);
            // Pixel (32,32) lies at offset 0 with red 1, so its half size is 0.5.
            InputScene.Near(new Vector3(-0.5f, -0.5f, 0f), cluster[4], 1e-4f);
            // Reading vertex 8 expects the mesh to keep vertex slots past the second particle,
            // left at zero.
            InputScene.Near(new Vector3(0f, 0f, 0f), cluster[8], 1e-4f); // only two particles
            Assert.Equal(camera.transform.rotation, bubble.transform.rotation);
            Assert.False(bubble.transform.Find("__image").gameObject.activeSelf);

            var image = new Texture2D(2, 2);
            // The first colour is expected on the text material, and passing an image turns the
            // "__image" child on with that texture.
            bubble.GetComponent<BubbleMessage>().BubbleUpdateSettings(Color.red, Color.black, Color.white, Color.white, 50, 0.1f, "Bye", image);
            Engine.RunFrames(1);

            TextMesh text = bubble.transform.Find("__text").GetComponent<TextMesh>();
            Assert.Equal("Bye", text.text);
            Assert.Equal(Color.red, text.GetComponent<Renderer>().material.GetColor("_Color"));
            Assert.True(bubble.transform.Find("__image").gameObject.activeSelf);
            Assert.Same(image, bubble.transform.Find("__image").GetComponent<Renderer>().material.mainTexture);
        }

        [Fact]
        public void BubblesKeeperPoolsBubblesUnderTheCamera()
        {
            EffectsScene.Gfx();
            Camera camera = EffectsScene.MainCamera();
            Boot.Add(new GameObject("Bubbles"), typeof(BubblesKeeper), ("poolSize", 3));
            Engine.RunFrames(10);

            // The pool of 3 is expected to appear as inactive "__bubble" children of the camera.
            Transform[] bubbles = camera.transform.Cast<Transform>().Where(t => t.name == "__bubble").ToArray();
            Assert.Equal(3, bubbles.Length);
            Assert.All(bubbles, b => Assert.False(b.gameObject.activeSelf));
            BubblesCloud cloud = bubbles[0].Find("__cloud").GetComponent<BubblesCloud>();
            Assert.Equal(new[] { new Vector3(-1f, -1f, 0f), new Vector3(0f, 1f, 0f) }, cloud.ParticlesPos); // noise pixels (1,1) and (2,3), less half the width
            // The global _timeOffset is expected to grow by FrameTime times 0.015 per frame, over
            // the 10 frames run.
            Assert.Equal(10 * Engine.FrameTime * 0.015f, Shader.GetGlobalFloat("_timeOffset"), 4);

            bubbles[0].GetComponent<TextMesh>().text = "Hello there";
            bubbles[0].gameObject.SetActive(true);
            Engine.RunFrames(30);

            Vector3 size = cloud.GetComponent<BoxCollider>().size;
            // The width must exceed 0.6 + 0.2 = 0.8.
            Assert.True(size.x > 0.6f + 0.2f && size.y > 0.6f, "the cloud's collider grows around the text: " + size);
        }

        [Fact]
        public void SignFitsItsBoardToTheTextAndFacesTheCamera()
        {
            EffectsScene.Gfx();
            Camera camera = EffectsScene.MainCamera();
            var sign = (Sign)Boot.Add(new GameObject("Sign"), typeof(Sign));
            sign.SettingsUpdateText("Hello");
            Engine.RunFrames(2);

            // text 5 * 0.0675 by 0.135 (character size 0.015 * font size 90 / 10), padded by 0.1, in pieces of 0.15
            Transform board = sign.transform.Find("__board");
            // Worked: 5 * 0.0675 = 0.3375, plus 0.1 on each side is 0.5375, rounded up to 4 pieces
            // of 0.15 gives 0.6. The height 0.135 + 0.2 = 0.335 takes 3 pieces, which gives 0.45.
            Assert.Equal(0.6f, board.localScale.x, 4);
            Assert.Equal(0.45f, board.localScale.y, 4);
            Assert.Equal(camera.transform.rotation, sign.transform.rotation);
            Assert.False(sign.transform.Find("__image").gameObject.activeSelf);

            // The padding and piece size stay 0.1 and 0.15, so only the new minimum width of 1 and
            // the pivot at y -0.5 change the board.
            sign.SettingsUpdate(new Vector2(0f, -0.5f), new Vector2(1f, 0f), 0.1f, 0.15f, 90, 0.015f);
            sign.SettingsUpdateColors(Color.red, Color.black);
            sign.SignImageMaterial.SetTexture("_MainTex", new Texture2D(2, 2));
            // With IsLookingAtCamera off, turning the camera to 45 degrees is expected to leave
            // the sign at the identity rotation.
            sign.IsLookingAtCamera = false;
            camera.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
            Engine.RunFrames(1);

            Assert.Equal(1f, board.localScale.x, 4); // the minimum space
            // Half of the height 0.45 is 0.225.
            Assert.Equal(0.225f, board.localPosition.y, 4); // standing on its bottom centre
            Assert.Equal(Color.red, sign.transform.Find("__text").GetComponent<Renderer>().material.GetColor("_Color"));
            Assert.Equal(Color.black, sign.transform.Find("__textOutline").GetComponent<TextMesh>().color);
            Assert.True(sign.transform.Find("__image").gameObject.activeSelf);
            Assert.Equal(Quaternion.identity, sign.transform.rotation);
        }

        [Fact]
        public void BackgroundGradientColoursItsQuad()
        {
            EffectsScene.Gfx();
            var background = (BackgroundGradient)Boot.Add(new GameObject("Background"), typeof(BackgroundGradient));
            Engine.RunFrames(1);
            Mesh mesh = background.transform.Find("__gradient").GetComponent<MeshFilter>().sharedMesh;
            // Vertex 0 is expected to carry the default background's colour.
            Assert.Equal((Color)new Color32(64, 164, 255, 255), mesh.colors[0]);

            background.Background = BackgroundGradient.BackgroundEnum.Night;

            // No frame runs after setting Background, so the setter is expected to recolour the
            // mesh at once.
            Color[] colors = mesh.colors;
            Assert.Equal((Color)new Color32(7, 18, 48, 255), colors[1]);
            Assert.Equal((Color)new Color32(26, 88, 151, 255), colors[2]);
        }
    }
}

/*
 * Tests the exercise components in the engine: paint buckets and paintable parts clicked through
 * the input scene, the screenshot of a painting, dot to dot numbering, trace point quads, and
 * script nodes that react to paint events. The class subscribes itself to the colour selector as
 * an IPaintEventSubscriber and records each paint in order, so a test can compare the painted
 * objects and their percentages. The constructor resets the input scene and clears the label
 * records before every test, because both are static and would otherwise carry clicks and recorded
 * values from one test into the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalmScript;
using Exercise;
using Exercise.Dot;
using Exercise.Dot.Text;
using Exercise.Paint;
using Exercise.ScriptingNodes;
using InputModule;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class ExerciseTests : IPaintEventSubscriber
    {
        /// <summary>
        /// Paint events in the order they arrive, each holding the painted part and the percentage
        /// of parts painted at that moment.
        /// </summary>
        readonly List<(GameObject painted, int percent)> paints = new List<(GameObject, int)>();

        public ExerciseTests()
        {
            InputScene.Reset();
            LabelRecordAction.Records.Clear();
        }

        /// <summary>
        /// The selector calls this only while the instance is subscribed; after Unsubscribe no more
        /// entries arrive, as the first test checks.
        /// </summary>
        void IPaintEventSubscriber.OnPaint(GameObject paintedObject, int paintPercentageData) { paints.Add((paintedObject, paintPercentageData)); }

        // A paint bucket or a paintable part: a box with a renderer, in front of the other objects of the scene.
        static GameObject Part<T>(string name, float x, float y, Transform parent = null, Color? color = null) where T : Component
        {
            GameObject go = InputScene.Box(name, new Vector3(x, y, -3f), Vector3.one, parent);
            // A bucket's colour and a part's painted colour are both read from this material
            // colour, and parts start white.
            go.AddComponent<MeshRenderer>().material.color = color ?? Color.white;
            // The added component sets the role: MouseObject makes a paintable part and StoreColor
            // makes a bucket.
            go.AddComponent<T>();
            return go;
        }

        /// <summary>
        /// A press followed by a release at the same point, at the parts' depth, counts as one
        /// click on what lies there.
        /// </summary>
        static void Click(float x, float y) { InputScene.Down(new Vector3(x, y, -3f)); InputScene.Up(new Vector3(x, y, -3f)); }

        /// <summary>
        /// Reads the shared material, where the tests expect both painting and resetting to leave
        /// their colour.
        /// </summary>
        static Color ColourOf(GameObject go) { return go.GetComponent<Renderer>().sharedMaterial.color; }

        [Fact]
        public void PaintBucketsGiveTheColourThatTouchedPartsArePaintedWithCountingThePercentagePainted()
        {
            var selector = new GameObject("ColorSelector").AddComponent<ColorSelector>();
            Transform paintable = new GameObject("Paintable").transform;
            // Four parts sit under Paintable and the two buckets sit outside it, so each painted
            // part adds 25 to the percentage.
            GameObject roof = Part<MouseObject>("Roof", -2f, 0f, paintable), wall = Part<MouseObject>("Wall", 0f, 0f, paintable);
            GameObject door = Part<MouseObject>("Door", -2f, -2f, paintable);
            Part<MouseObject>("Window", 0f, -2f, paintable);
            Part<StoreColor>("Red", 3f, 2f, color: Color.red);
            Part<StoreColor>("Blue", 3f, -2f, color: Color.blue);
            Assert.True(selector.Subscribe(this));
            // Subscribing twice returns false, so the instance hears each paint only once.
            Assert.False(selector.Subscribe(this));
            Assert.Equal(0, selector.GetPercentagePainted());

            // Clicking the red bucket selects red; the roof clicked next takes red and is marked
            // painted.
            Click(3f, 2f);
            Assert.Equal(Color.red, selector.ColorValue);
            Click(-2f, 0f);
            Assert.Equal(Color.red, ColourOf(roof));
            Assert.True(roof.GetComponent<MouseObject>().PaintStatus);
            // Choosing blue before clicking the wall and the door paints both of them blue.
            Click(3f, -2f);
            Click(0f, 0f);
            Click(-2f, -2f);
            Assert.Equal(Color.blue, ColourOf(wall));
            // Three of the four parts painted: 1/4, 2/4 and 3/4 give 25, 50 and 75.
            Assert.Equal(new[] { (roof, 25), (wall, 50), (door, 75) }, paints);

            // A reset greys the parts and counts them unpainted again.
            selector.PaintReset();
            // The reset colour is a grey of 0.96 in each channel, which differs from the parts'
            // starting white.
            Assert.Equal(new Color(0.96f, 0.96f, 0.96f), ColourOf(roof));
            Assert.Equal(new Color(0.96f, 0.96f, 0.96f), ColourOf(wall));
            Assert.Equal(0, selector.GetPercentagePainted());
            Assert.True(selector.Unsubscribe(this));
            // After Unsubscribe, a click still paints the roof with the last chosen blue and
            // counts it (1 of 4 parts, so 25), but the list keeps only its three entries.
            Click(-2f, 0f);
            Assert.Equal(3, paints.Count);
            Assert.Equal(25, selector.GetPercentagePainted());
            Assert.Equal(Color.blue, ColourOf(roof));
        }

        [Fact]
        public void TheScreenshotOfThePaintingIsSavedToThePicturesFolderAndFlashedOnTheScreen()
        {
            string pictures = Path.Combine(ResourceScene.TempFolder("paint"), "Pictures");
            // The capture finds the pictures folder through this variable, pointed here at a
            // temporary folder; the finally block clears the variable again.
            Environment.SetEnvironmentVariable("ANDROID_PICTURES_PATH", pictures);
            try
            {
                var painting = new GameObject("Painting");
                new GameObject("House").transform.SetParent(painting.transform);
                var canvas = new GameObject("Screenshot Canvas", typeof(RectTransform), typeof(Canvas));
                // The canvas and the flash start inactive, so the checks after the capture show
                // what CaptureScreen turned on and off.
                canvas.SetActive(false);
                var flash = new GameObject("Flash Background");
                flash.SetActive(false);
                var buckets = new GameObject("Buckets");
                var shown = new GameObject("Flash", typeof(RawImage)).GetComponent<RawImage>();
                var camera = new GameObject("Capture Camera", typeof(Camera)).GetComponent<Camera>();
                // Fills Util's fields from the name and value pairs, as the scene's references
                // would.
                var util = InputScene.Add<Util>(new GameObject("Util"), ("captureCamera", camera), ("paintingObject", painting), ("screenShotCanvas", canvas.GetComponent<Canvas>()),
                    ("screenShotAnimationBackground", flash), ("paintBuckets", buckets), ("screenShotAnimation", shown));

                util.CaptureScreen();
                // After the capture, the flash background and the buckets are shown, the
                // screenshot canvas is hidden, and the camera's target texture is set back to
                // null.
                Assert.True(flash.activeSelf && buckets.activeSelf && !canvas.activeSelf);
                Assert.Null(camera.targetTexture);
                // The file name starts with the painting's child, House, followed by at least six
                // digits; Single fails unless exactly one file matches.
                string saved = Directory.GetFiles(Path.Combine(pictures, "Screenshots"), "House_*.png").Single();
                Assert.Matches(@"House_\d{6,}\.png$", saved);
                byte[] png = File.ReadAllBytes(saved);
                // A PNG stores its width and height as big-endian ints at bytes 16 and 20, inside
                // IHDR after the 8-byte signature and the chunk's length and type, so the picture
                // is 1920 by 1080.
                Assert.Equal((1920, 1080), (System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)))); // the PNG's size
                Assert.True(File.Exists(Path.Combine(pictures, Path.GetFileName(saved)))); // in the camera roll too
                // The flashed image carries a texture of the same size as the saved picture.
                Assert.Equal((1920, 1080), (shown.texture.width, shown.texture.height));
                AudioScene.Seconds(0.4f);
                // After 0.4 seconds the flash background is off again.
                Assert.False(flash.activeSelf);
                Assert.InRange(shown.rectTransform.localScale.x, 0.95f, 1.05f); // shrunk and grown back
            }
            finally
            {
                Environment.SetEnvironmentVariable("ANDROID_PICTURES_PATH", null);
            }
        }

        [Fact]
        public void DotToDotNumbersItsDotsAndTurnsTracePointsIntoQuads()
        {
            var dots = new GameObject("Dots");
            // Only the children named with TXTNR are numbered dots; Corner sits between them and
            // is skipped.
            foreach (var (name, x) in new[] { ("Dot TXTNR a", 1f), ("Corner", 2f), ("Dot TXTNR b", 3f) })
            {
                var dot = new GameObject(name);
                dot.transform.SetParent(dots.transform);
                dot.transform.localPosition = new Vector3(x, 1f, 0f);
            }
            var board = new GameObject("Board");
            var counters = InputScene.Add<DotToDotCounters>(new GameObject("Counters"), ("prefab", dots), ("parentObject", board));
            // Returns how many counters were made: two, numbered 1 and 2 in child order and placed
            // at the dots' x of 1 and 3.
            Assert.Equal(2, counters.CreateTextCounters());
            // The counters go under a MainDotCounters child of the parent object, not under the
            // dots.
            Transform numbers = board.transform.Find("MainDotCounters");
            TextMesh[] texts = numbers.GetComponentsInChildren<TextMesh>();
            Assert.Equal(new[] { ("TXTNR1", "1"), ("TXTNR2", "2") }, texts.Select(t => (t.name, t.text)));
            Assert.Equal(new[] { 1f, 3f }, texts.Select(t => t.transform.localPosition.x));
            Assert.True(texts.All(t => t.fontSize == 42 && t.color == Color.blue && t.anchor == TextAnchor.MiddleCenter));
            // Each number is turned 180 degrees about y, checked to three decimal places.
            Assert.Equal(180f, texts[0].transform.eulerAngles.y, 3);

            // Two points in the first array and one in the second; all three come back from
            // GetTracePoints.
            PathTraceable letter = InputTests.Letter<PathTraceable>(new[] { new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f) }, new[] { new Vector3(0f, 2f, 0f) });
            var chalk = new Material(Shader.Find("Standard")) { name = "Chalk" };
            DotHelpers.CreateTracePointQuads(letter, chalk);
            GameObject[] points = letter.GetTracePoints();
            Assert.Equal(3, points.Length);
            Mesh quad = points[0].GetComponent<MeshFilter>().sharedMesh;
            // All trace points share one mesh named TracePointQuad: 4 vertices and two triangles,
            // that is 6 indices.
            Assert.Equal(("TracePointQuad", 4, 6), (quad.name, quad.vertexCount, quad.triangles.Length));
            Assert.True(points.All(p => p.GetComponent<MeshFilter>().sharedMesh == quad && p.GetComponent<MeshRenderer>().sharedMaterial == chalk));
            // A null letter or a null material throws ArgumentNullException naming that parameter.
            Assert.Equal("traceable", Assert.Throws<ArgumentNullException>(() => DotHelpers.CreateTracePointQuads(null, chalk)).ParamName);
            Assert.Equal("material", Assert.Throws<ArgumentNullException>(() => DotHelpers.CreateTracePointQuads(letter, null)).ParamName);
        }

        [Fact]
        public void ScriptsHearOfPaintingThroughThePaintEventAndMakeTracePointQuads()
        {
            const string Record = LabelRecords.Record;
            var chalk = new Material(Shader.Find("Standard")) { name = "Chalk" };
            GiveAction.Objects["material"] = chalk; // as the script asset's reference would
            // The script records the painted object under Paint and the percentage under Percent,
            // then fetches the material through GiveAction and hands it, with the letter, to the
            // node that makes the quads; the Flow calls fix the order in which these nodes run
            // after the paint event.
            ScriptComponent host = CalmScene.Host(new ScriptDefinition()
                .Recorded("Paint", "Exercise.ScriptingNodes.ObjectPaintEvent", "paintedObject")
                .Node("Percent", Record, ScriptDefinition.Ports("label", "Percent")).Flow("rPaint", "Percent").Data("Paint", "Percent", "value", "paintPercentageData")
                .Node("material", typeof(GiveAction).FullName, ScriptDefinition.Ports("key", "material")).Flow("Percent", "material")
                .Node("quads", "Exercise.ScriptingNodes.Actions.CreateTracePointQuadsScriptAction", ScriptDefinition.Ports("traceable", "Letter")).Flow("material", "quads")
                .Data("material", "quads", "material", "value")
                .ToString());
            PathTraceable letter = InputTests.Letter<PathTraceable>(new[] { new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f) });
            var selector = new GameObject("ColorSelector").AddComponent<ColorSelector>();
            // The trigger on the selector's object gets the script host as its only receiver,
            // which is how a paint reaches the script.
            InputScene.Add<PaintScriptEventTrigger>(selector.gameObject, ("EventReceivers", new List<ScriptComponent> { host }));
            Transform paintable = new GameObject("Paintable").transform;
            GameObject roof = Part<MouseObject>("Roof", -2f, 3f, paintable);
            // Two parts, so painting one of them gives 50.
            Part<MouseObject>("Wall", 0f, 3f, paintable);
            // One frame before the click lets the new components start.
            Engine.Frame();

            Click(-2f, 3f);
            // Two frames after the click the script has run: Paint holds the roof, Percent holds
            // 50, and every trace point uses the chalk material.
            Engine.RunFrames(2);
            Assert.Same(roof, LabelRecordAction.Value("Paint"));
            Assert.Equal(50, LabelRecordAction.Value("Percent"));
            Assert.True(letter.GetTracePoints().All(p => p.GetComponent<MeshRenderer>().sharedMaterial == chalk));
        }
    }
}

/*
 * These tests build CalmScript scripts with ScriptDefinition, host them on a simulated scene and
 * activate screen_A. The chain of nodes that follows the screen-activated event then runs in
 * order. LabelRecords nodes store chosen outputs under labels, and the asserts read those labels
 * afterwards. GiveAction feeds test objects into a script from a static dictionary keyed by name.
 * The tests cover the Json nodes, the storage nodes over LocalFileStorage, shuffled collections,
 * spacing objects evenly across the camera's view, and the hex, CRC, SHA and zlib nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using CalmScript;
using UnityEngine;
using Utils;
using Utils.Collections;
using Utils.IO;
using Utils.Loggers;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>Test-only node: outputs, from the time the script is loaded, the object the test put under its key.</summary>
    [ScriptNode("Actions/Tests/Give", "Outputs an object of the test.")]
    sealed class GiveAction : ScriptAction
    {
        /// <summary>
        /// This is static and shared by every script. The test constructor clears it so one test's
        /// keys can't reach another.
        /// </summary>
        public static readonly Dictionary<string, object> Objects = new Dictionary<string, object>();

        [ScriptPort("key", "The key of the object.")]
        readonly InputPort<string> key = new InputPort<string>("");

        [ScriptPort("value", "The object.")]
        readonly DynamicOutputPort value = new DynamicOutputPort();

        /// <summary>
        /// The object is looked up as soon as the node is set up, so it must be in Objects before
        /// the script is hosted. A missing key throws KeyNotFoundException and a null object fails
        /// at GetType. The output port takes the object's runtime type rather than staying untyped.
        /// </summary>
        protected override void OnModified()
        {
            base.OnModified();
            value.Value = Objects[key.GetValue()];
            value.ChangeType(value.Value.GetType());
        }

        protected override void OnExecuted()
        {
            // The node has nothing to do when run; its output was already set when it was
            // modified.
            SetAsDone();
        }
    }

    /// <summary>A class of the app's kind that the Json and storage nodes read and write.</summary>
    public sealed class UtilsNodesPet
    {
        public string name;
        public int legs;
    }

    [Collection("Engine")]
    public class UtilsNodesTests : IDisposable
    {
        /// <summary>
        /// This is the event node that starts each flow chain when screen_A activates.
        /// </summary>
        const string Activated = "Screens.ScriptingNodes.ScreenActivatedEvent";
        /// <summary>
        /// This prefix is shared by the type names of the utility script nodes.
        /// </summary>
        const string U = "Utils.ScriptingNodes.";
        const string Fox = "The quick brown fox jumps over the lazy dog";
        /// <summary>
        /// This counter makes recorder ids unique within one test. xUnit builds a new instance for
        /// each test, so it starts at 0 every time.
        /// </summary>
        int records;

        public UtilsNodesTests()
        {
            // Each test gets a fresh scene with one screen, no records left from earlier tests and
            // no given objects.
            CalmScene.Reset();
            CalmScene.AddScreen("screen_A");
            LabelRecordAction.Records.Clear();
            GiveAction.Objects.Clear();
        }

        public void Dispose()
        {
            // The engine is reset after each test, so GameObjects created by one test don't stay
            // in the static scene.
            Engine.Reset();
        }

        static Dictionary<string, object> Ports(params object[] namesAndValues) { return ScriptDefinition.Ports(namesAndValues); }

        static object Value(string label) { return LabelRecordAction.Value(label); }

        /// <summary>
        /// Values returns every value recorded under a label, in record order. Value is used where
        /// only one is expected.
        /// </summary>
        static object[] Values(string label) { return LabelRecordAction.Records.Where(r => r.label == label).Select(r => r.value).ToArray(); }

        /// <summary>Next in the flow, records an output of a node under the label.</summary>
        ScriptDefinition Record(ScriptDefinition script, string label, string from, string output = "result")
        {
            // Then chains the recorder after the current last node in the flow. Data links the
            // source node's output port to the recorder's "value" input. The returned script goes
            // on chaining after the recorder.
            string id = "record" + records++;
            return script.Then(id, LabelRecords.Record, Ports("label", label)).Data(from, id, "value", output);
        }

        /// <summary>
        /// Files go into a temp folder from ResourceScene, so tests write nothing next to the
        /// project.
        /// </summary>
        static string Temp(string name) { return Path.Combine(ResourceScene.TempFolder("utils-nodes"), name); }

        [Fact]
        public void JsonNodesSerializeAndDeserializeAndABrokenTextTakesTheFailurePath()
        {
            var into = new UtilsNodesPet { name = "Tom", legs = 4 };
            GiveAction.Objects["into"] = into;
            string log = Temp("json.log");
            ILogger previous = Logging.Logger;
            Logging.Logger = new FileLogger(log);
            // Node, unlike Then, keeps the giver out of the flow, so it only supplies data.
            var script = new ScriptDefinition()
                .Node("into", typeof(GiveAction).FullName, Ports("key", "into"))
                .Then("activated", Activated)
                .Then("logging", U + "JsonSetEnableLogging", Ports("enableLogging", true))
                .Then("isLogging", U + "JsonGetEnableLogging");
            // The fourth argument of Then names the flow output to continue from: "true" after the
            // good read here, "false" after the broken one below.
            script = Record(script, "logging", "isLogging")
                .Then("read", U + "JsonCallDeserialize", Ports("json", "{ \"name\": \"Rex\", \"legs\": 3 }", "type", typeof(UtilsNodesPet).FullName), "true");
            script = Record(script, "pet", "read", "obj")
                .Then("write", U + "JsonCallSerialize", Ports("optimized", true)).Data("read", "write", "obj", "obj");
            // JsonCallDeserialize2 fills the given object rather than making a new one. into keeps
            // name "Tom" and only its legs change to 3.
            script = Record(script, "json", "write")
                .Then("readInto", U + "JsonCallDeserialize2", Ports("json", "{ \"legs\": 3 }")).Data("into", "readInto", "obj", "value")
                .Then("broken", U + "JsonCallDeserialize", Ports("json", "{ \"name\": \"Rex\", \"legs\": tr", "type", typeof(UtilsNodesPet).FullName), "false");
            // The failure branch still runs the recorder, whose obj value is null.
            script = Record(script, "broken", "broken", "obj");

            try
            {
                CalmScene.Host(script.ToString());
                CalmScene.Activate("screen_A");
            }
            finally
            {
                // The script turned the static Json.EnableLogging on, so it is switched back off
                // along with restoring the logger.
                Logging.Logger.Dispose();
                Logging.Logger = previous;
                Json.EnableLogging = false;
            }

            Assert.Equal(true, Value("logging"));
            var pet = Assert.IsType<UtilsNodesPet>(Value("pet"));
            Assert.Equal(("Rex", 3), (pet.name, pet.legs));
            // optimized gives compact text with no spaces.
            Assert.Equal("{\"name\":\"Rex\",\"legs\":3}", Value("json"));
            Assert.Equal(("Tom", 3), (into.name, into.legs));
            Assert.Null(Value("broken"));
            Assert.Contains("[EXCEPTION]", File.ReadAllText(log));
        }

        [Fact]
        public void StorageNodesSetGetRemoveClearSaveAndMergeALocalFileStorage()
        {
            // Two storage files are used. other holds one plain and one secure entry, for the
            // merge into storage.
            string path = Temp("storage.json"), otherPath = Temp("other.json");
            var storage = new LocalFileStorage(path);
            var other = new LocalFileStorage(otherPath);
            other.SetStringData("greeting", false, "hi from the other");
            other.SetStringData("pin", true, "4711");
            GiveAction.Objects["storage"] = storage;
            GiveAction.Objects["other"] = other;
            GiveAction.Objects["pet"] = new UtilsNodesPet { name = "Rex", legs = 3 };
            // The three givers are set up with Node, outside the flow. They only feed the storage,
            // source and pet inputs.
            var script = new ScriptDefinition()
                .Node("storage", typeof(GiveAction).FullName, Ports("key", "storage"))
                .Node("other", typeof(GiveAction).FullName, Ports("key", "other"))
                .Node("pet", typeof(GiveAction).FullName, Ports("key", "pet"))
                .Then("activated", Activated)
                .Then("setText", U + "IStorageCallSetStringData", Ports("key", "greeting", "text", "hello"))
                .Then("setSecret", U + "IStorageCallSetStringData", Ports("key", "secret", "secure", true, "text", "s3cret"))
                .Then("setBytes", U + "IStorageCallSetByteData0", Ports("key", "bytes", "data", new[] { 1, 2, 3, 4 }))
                .Then("setPart", U + "IStorageCallSetByteData1", Ports("key", "part", "data", new[] { 9, 8, 7, 6, 5 }, "offset", 1, "count", 3))
                .Then("setPet", U + "IStorageCallSetData", Ports("key", "pet")).Data("pet", "setPet", "data", "value")
                .Then("tryText", U + "IStorageCallTryGetStringData", Ports("key", "greeting"), "true");
            // The chain continues from tryText's "true" output, and its data output is recorded.
            script = Record(script, "greeting", "tryText", "data")
                .Then("getSecret", U + "IStorageCallGetStringData", Ports("key", "secret"));
            script = Record(script, "secret", "getSecret")
                .Then("tryPart", U + "IStorageCallTryGetByteData", Ports("key", "part"), "true");
            // The part entry holds 8, 7, 6: offset 1 and count 3 taken from 9, 8, 7, 6, 5.
            script = Record(script, "part", "tryPart", "data")
                .Then("getBytes", U + "IStorageCallGetByteData", Ports("key", "bytes"));
            script = Record(script, "bytes", "getBytes")
                .Then("tryMissing", U + "IStorageCallTryGetStringData", Ports("key", "missing"), "false")
                .Then("entry", U + "IStorageCallGetEntry", Ports("key", "secret"), "true")
                .Then("entryKey", U + "IStorageEntryGetKey").Data("entry", "entryKey", "entry", "entry");
            // The entry found for "secret" is passed on through the entry port to the key, size,
            // CRC and secured nodes.
            script = Record(script, "key", "entryKey")
                .Then("entrySize", U + "IStorageEntryGetSize").Data("entry", "entrySize", "entry", "entry");
            // The size is 6, the UTF-8 byte count of "s3cret", even though that entry is secure.
            script = Record(script, "size", "entrySize")
                .Then("entryCrc", U + "IStorageEntryGetCRC").Data("entry", "entryCrc", "entry", "entry");
            script = Record(script, "crc", "entryCrc")
                .Then("secured", U + "IStorageEntryGetIsSecured", null, "true").Data("entry", "secured", "entry", "entry")
                .Then("count", U + "IStorageGetCount");
            // The count is 5: greeting, secret, bytes, part and pet.
            script = Record(script, "count", "count")
                .Then("total", U + "IStorageGetTotalSize");
            // The total adds each entry's size: 5 for "hello", 6 for "s3cret", 4 and 3 for the two
            // byte entries, and the pet's length as compact JSON, computed below as petJson.
            script = Record(script, "total", "total")
                .Then("modified", U + "IStorageGetIsModified", null, "true")
                .Then("save", U + "IStorageCallSave", null, "true")
                .Then("saved", U + "IStorageGetIsModified", null, "false")
                .Then("merge", U + "StorageHelperCallMergeStorages", Ports("saveDestination", true))
                .Data("other", "merge", "source", "value")
                .Then("remove", U + "IStorageCallRemoveKey", Ports("key", "bytes"), "true")
                .Then("removeAgain", U + "IStorageCallRemoveKey", Ports("key", "bytes"), "false")
                .Then("contains", U + "IStorageCallContainsKey", Ports("key", "bytes"), "false")
                .Then("clear", U + "IStorageCallClear")
                .Then("countCleared", U + "IStorageGetCount");
            script = Record(script, "cleared", "countCleared");
            // Every storage node takes the same LocalFileStorage as its storage input. These links
            // are added in a loop rather than in the chain. The merge node takes it as destination
            // instead.
            foreach (string node in new[] { "setText", "setSecret", "setBytes", "setPart", "setPet", "tryText", "getSecret", "tryPart", "getBytes",
                "tryMissing", "entry", "count", "total", "modified", "save", "saved", "remove", "removeAgain", "contains", "clear", "countCleared" })
            {
                script.Data("storage", node, "storage", "value");
            }
            script.Data("storage", "merge", "destination", "value");

            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A");

            // This is the compact JSON of the stored pet, needed for the expected total size.
            string petJson = Json.Serialize(new UtilsNodesPet { name = "Rex", legs = 3 }, true);
            Assert.Equal("hello", Value("greeting"));
            Assert.Equal("s3cret", Value("secret"));
            Assert.Equal(new byte[] { 8, 7, 6 }, Value("part"));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, Value("bytes"));
            Assert.Equal("secret", Value("key"));
            Assert.Equal(6, Value("size"));
            Assert.Equal(CRC.ComputeCRC32(Encoding.UTF8.GetBytes("s3cret")), Value("crc"));
            Assert.Equal(5, Value("count"));
            Assert.Equal(5L + 6 + 4 + 3 + petJson.Length, Value("total"));
            Assert.Equal(0, Value("cleared"));
            Assert.Equal(0, storage.Count);
            // The remove and clear after the merge's save changed the storage again without saving
            // it.
            Assert.True(storage.IsModified);

            // The file holds what the merge saved: the source's values over the destination's, the destination's
            // other keys, secure data kept secure.
            var reloaded = new LocalFileStorage(path);
            // A storage just loaded from its file counts as unmodified.
            Assert.False(reloaded.IsModified);
            // The six keys are the destination's five at merge time plus pin from the source. The
            // later remove and clear were never saved.
            Assert.Equal(new[] { "bytes", "greeting", "part", "pet", "pin", "secret" }, reloaded.Select(e => e.Key).OrderBy(k => k));
            // The source's greeting replaced the destination's "hello".
            Assert.Equal("hi from the other", reloaded.GetStringData("greeting"));
            Assert.Equal("4711", reloaded.GetStringData("pin"));
            Assert.True(reloaded.GetEntry("pin").IsSecured);
            Assert.Equal("s3cret", reloaded.GetStringData("secret"));
            Assert.True(reloaded.TryGetData("pet", out UtilsNodesPet pet));
            Assert.Equal(("Rex", 3), (pet.name, pet.legs));
            string file = File.ReadAllText(path);
            // Neither secure value appears in the file as the Base64 of its plain text.
            Assert.DoesNotContain(Convert.ToBase64String(Encoding.UTF8.GetBytes("4711")), file);
            Assert.DoesNotContain(Convert.ToBase64String(Encoding.UTF8.GetBytes("s3cret")), file);
        }

        [Fact]
        public void ShuffleNodesCreateFromValuesAndFromARangeDrawAndReset()
        {
            GameObject first = new GameObject("First"), second = new GameObject("Second");
            // Given objects are arrays, so the shuffle nodes get GameObject and Vector3
            // collections through a data link.
            GiveAction.Objects["objects"] = new[] { first, second };
            GiveAction.Objects["points"] = new[] { Vector3.up };
            var script = new ScriptDefinition()
                .Node("objects", typeof(GiveAction).FullName, Ports("key", "objects"))
                .Node("points", typeof(GiveAction).FullName, Ports("key", "points"))
                .Then("activated", Activated)
                .Then("range", U + "CreateShuffledIntCollectionScriptAction", Ports("rangeMinimum", 3, "rangeMaximum", 7))
                .Then("single", U + "CreateShuffledIntCollectionScriptAction", Ports("rangeMinimum", 5, "rangeMaximum", 5))
                .Then("createNames", U + "CreateShuffledCollectionScriptAction", Ports("array", new[] { "ann", "bo", "cy", "bo" })) // a constant array of its values
                .Then("createObjects", U + "CreateShuffledCollectionScriptAction").Data("objects", "createObjects", "array", "value")
                .Then("createPoints", U + "CreateShuffledCollectionScriptAction").Data("points", "createPoints", "array", "value");
            // Each draw gives the label, the collection node to draw from and the number of
            // GetNext calls.
            var draws = new (string label, string collection, int count)[] { ("int", "range", 4), ("single", "single", 2), ("name", "createNames", 3), ("object", "createObjects", 2), ("point", "createPoints", 1) };
            foreach (var draw in draws)
            {
                for (int i = 0; i < draw.count; i++)
                {
                    // The id uses records before Record increments it, so each GetNext node gets a
                    // distinct id.
                    string id = "next" + records;
                    script = Record(script.Then(id, U + "ShuffledCollectionGetNext").Data(draw.collection, id, "collection", "collection"), draw.label, id, "next");
                }
            }
            // The range collection is reset, then drawn once more.
            script = Record(script.Then("reset", U + "ResetShuffledCollection").Data("range", "reset", "collection", "collection")
                .Then("afterReset", U + "ShuffledCollectionGetNext").Data("range", "afterReset", "collection", "collection"), "after reset", "afterReset", "next");

            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A");

            object[] ints = Values("int");
            // Four draws over 3 to 7 give 3, 4, 5 and 6 once each, so the maximum itself is never
            // drawn.
            Assert.Equal(new object[] { 3, 4, 5, 6 }, ints.OrderBy(v => v));
            // With minimum and maximum both 5, every draw gives 5.
            Assert.Equal(new object[] { 5, 5 }, Values("single"));
            Assert.Equal(new object[] { "ann", "bo", "cy" }, Values("name").OrderBy(v => v)); // duplicates are not allowed
            // Both objects are drawn, in either order; they are sorted by name to compare.
            Assert.Equal(new object[] { first, second }, Values("object").OrderBy(v => ((GameObject)v).name));
            Assert.Equal(new object[] { Vector3.up }, Values("point"));
            // After the reset, the draw comes from the whole range again.
            Assert.Contains(Value("after reset"), ints);
            Assert.NotEqual(ints[3], Value("after reset")); // never the same value twice in a row
        }

        [Fact]
        public void ScreenDistributionNodesSpaceTransformsAndCollidersEvenlyOnScreen()
        {
            // The Main Camera tag is set here, as the transform distribution node is given no
            // camera.
            var camera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
            camera.tag = "MainCamera";
            // All four start at one point. Bare gets no collider, to be named in the collider
            // node.
            foreach (string name in new[] { "A", "B", "C", "Bare" })
            {
                new GameObject(name).transform.position = new Vector3(-3f, 1f, 10f);
            }
            var wide = new GameObject("Wide").AddComponent<BoxCollider>();
            wide.size = new Vector3(4f, 1f, 0f); // flat boxes facing the camera: their width on screen is their front's
            var narrow = new GameObject("Parent");
            var narrowBox = new GameObject("Narrow").AddComponent<BoxCollider>();
            narrowBox.size = new Vector3(1f, 1f, 0f);
            // Parent, the object named to the node, has no collider of its own; its box is on the
            // child Narrow.
            narrowBox.transform.SetParent(narrow.transform, false);
            wide.transform.position = narrow.transform.position = new Vector3(2f, 0f, 10f);

            CalmScene.Host(new ScriptDefinition()
                .Then("activated", Activated)
                .Then("transforms", U + "DistributeTransformsEvenlyScriptAction", Ports("objects", new[] { "A", "B", "C" }))
                .Then("colliders", U + "DistributeCollidersEvenlyScriptAction", Ports("objects", new[] { "Wide", "Bare", "Parent" }, "camera", "Main Camera"))
                .ToString());
            // Activation runs while LogCapture collects logged errors. Bare's error doesn't stop
            // Wide and Parent from being placed.
            string[] errors = LogCapture.Errors(() => CalmScene.Activate("screen_A"));

            // Three transforms land at viewport x 0.25, 0.5 and 0.75: the i-th of n at (i + 1) /
            // (n + 1).
            Assert.Equal(new[] { 0.25f, 0.5f, 0.75f }, new[] { "A", "B", "C" }.Select(n => (float)Math.Round(camera.WorldToViewportPoint(GameObject.Find(n).transform.position).x, 4)));
            // Only the horizontal place changes: B keeps its height of 1.
            Assert.Equal(1f, GameObject.Find("B").transform.position.y, 4);
            Assert.Contains(errors, e => e.Contains("object Bare has no collider"));

            // Equal gaps at the screen's edges and between the objects, whatever their widths.
            float Edge(Collider c, float side) { return camera.WorldToViewportPoint(c.bounds.center + Vector3.right * side * c.bounds.extents.x).x; }
            // The first gap is the space from the screen's left edge, at 0, to Wide's left edge.
            float gap = Edge(wide, -1f);
            Assert.True(gap > 0f);
            // Wide is 4 wide and Narrow 1, yet the space between them and the right margin up to 1
            // both match the left margin.
            Assert.Equal(gap, Edge(narrowBox, -1f) - Edge(wide, 1f), 4);
            Assert.Equal(gap, 1f - Edge(narrowBox, 1f), 4);
        }

        [Fact]
        public void CompressionCrcHashAndHexNodesGiveTheKnownValues()
        {
            byte[] fox = Encoding.UTF8.GetBytes(Fox);
            string foxHex = Convert.ToHexString(fox);
            // Two bytes before and two after the fox bytes mean offset 2 and count fox.Length
            // select exactly the sentence.
            string paddedHex = "AABB" + foxHex + "CCDD";
            string file = Temp("fox.txt");
            File.WriteAllText(file, Fox);
            var zlib = new MemoryStream();
            // leaveOpen keeps the MemoryStream usable after the ZLibStream is disposed, which
            // writes out the rest of the compressed data.
            using (var stream = new ZLibStream(zlib, System.IO.Compression.CompressionLevel.Optimal, true)) stream.Write(fox, 0, fox.Length);
            // Here one byte comes first and one last: 1 and 2 before, 3 after. Offset 2 and count
            // Length - 3 select exactly the zlib data. Constant byte data goes to ports as int
            // arrays, as with the storage bytes.
            int[] paddedZlib = new byte[] { 1, 2 }.Concat(zlib.ToArray()).Concat(new byte[] { 3 }).Select(b => (int)b).ToArray();

            var script = new ScriptDefinition()
                .Then("activated", Activated)
                .Then("bytes", U + "HexUtilsCallHexToBytes", Ports("hex", foxHex))
                .Then("padded", U + "HexUtilsCallHexToBytes", Ports("hex", paddedHex.ToLowerInvariant()))
                .Then("hex", U + "HexUtilsCallBytesToHex").Data("padded", "hex", "bytes");
            script = Record(script, "hex", "hex")
                .Then("crcText", U + "CRCCallComputeCRC32_0", Ports("text", Fox))
                .Then("crcBytes", U + "CRCCallComputeCRC32_1").Data("bytes", "crcBytes", "data")
                .Then("crcPart", U + "CRCCallComputeCRC32_2", Ports("offset", 2, "count", fox.Length)).Data("padded", "crcPart", "data")
                .Then("crcFile", U + "CRCCallComputeFileCRC32", Ports("filePath", file));
            // All four CRC inputs hold the same bytes, so they share one label and one expected
            // value.
            foreach (string crc in new[] { "crcText", "crcBytes", "crcPart", "crcFile" }) script = Record(script, "crc", crc);
            foreach (string sha in new[] { "SHA1", "SHA256", "SHA512" })
            {
                // The _0, _1 and _2 nodes hash the text, the whole bytes and the fox slice of the
                // padded bytes. Their three digests are recorded under the algorithm's name.
                script.Then(sha + "text", U + "HashUtilsCallCompute" + sha + "_0", Ports("text", Fox))
                    .Then(sha + "bytes", U + "HashUtilsCallCompute" + sha + "_1").Data("bytes", sha + "bytes", "buffer")
                    .Then(sha + "part", U + "HashUtilsCallCompute" + sha + "_2", Ports("offset", 2, "count", fox.Length)).Data("padded", sha + "part", "buffer");
                foreach (string node in new[] { "text", "bytes", "part" }) script = Record(script, sha, sha + node);
            }
            // compress uses the default level and compressPart uses BestSpeed on the slice.
            // decompress inflates compress's output, and decompressPart reads the padded constant
            // with the known plain size.
            script.Then("compress", U + "CompressionCallCompress0").Data("bytes", "compress", "data")
                .Then("compressPart", U + "CompressionCallCompress1", Ports("offset", 2, "count", fox.Length, "level", "BestSpeed")).Data("padded", "compressPart", "data")
                .Then("decompress", U + "CompressionCallDecompress0").Data("compress", "decompress", "data")
                .Then("decompressPart", U + "CompressionCallDecompress1", Ports("data", paddedZlib, "offset", 2, "count", paddedZlib.Length - 3, "expectedSize", fox.Length));
            foreach (string node in new[] { "compress", "compressPart" }) script = Record(script, "compressed", node);
            foreach (string node in new[] { "decompress", "decompressPart" }) script = Record(script, "decompressed", node);

            CalmScene.Host(script.ToString());
            CalmScene.Activate("screen_A");

            Assert.Equal(paddedHex.ToLowerInvariant(), Value("hex"));
            Assert.Equal(new object[] { 0x414FA339u, 0x414FA339u, 0x414FA339u, 0x414FA339u }, Values("crc"));
            var digests = new Dictionary<string, string>
            {
                { "SHA1", "2fd4e1c67a2d28fced849ee1bb76e7391b93eb12" },
                { "SHA256", "d7a8fbb307d7809469ca9abcb0082e4f8d5651e46d3cdb762d02d0bf37c9e592" },
                { "SHA512", "07e547d9586f6a73f73fbac0435ed76951218fb7d0c8d788a309d785436bbb642e93a252a954f23912547d1e8a3b5ed6e1bfd7097821233fa0538f3db854fee6" },
            };
            foreach (var digest in digests)
            {
                // The three outputs of each algorithm are compared as lowercase hex against one
                // expected digest.
                Assert.Equal(new[] { digest.Value, digest.Value, digest.Value }, Values(digest.Key).Select(h => Convert.ToHexString((byte[])h).ToLowerInvariant()));
            }
            // The compressed outputs are checked by inflating them as zlib, not byte by byte, as
            // the two levels' outputs need not match.
            foreach (byte[] compressed in Values("compressed"))
            {
                using (var stream = new ZLibStream(new MemoryStream(compressed), CompressionMode.Decompress))
                using (var plain = new MemoryStream())
                {
                    stream.CopyTo(plain);
                    Assert.Equal(fox, plain.ToArray());
                }
            }
            // Both decompress nodes give back exactly the fox bytes.
            Assert.Equal(new object[] { fox, fox }, Values("decompressed"));
        }
    }
}

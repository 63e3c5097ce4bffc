/*
 * These tests round-trip a Sample graph through Json.Serialize and Json.Deserialize. Sample mixes
 * renamed, write-only, null-skipped and NonSerialized fields with a date, an enum, nullables, an
 * array, a list and a dictionary, and it counts its serialization callbacks. Other tests read
 * untyped text into JsonObject and JsonArray, and pin the date and enum formats. The last test
 * checks that TryDeserialize of broken text fails and, with Json.EnableLogging on, sends the
 * exception through Logging.Logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utils;
using Utils.Loggers;
using Xunit;

[Collection("Engine")]
public class UtilsJsonTests
{
    enum Mood { Calm = 1, Busy = 5 }

    [Serializable]
    class Pet { public string name; public int legs; }

    /// <summary>
    /// The callback counters are NonSerialized, so the counts stay with each instance and are never
    /// written into the text.
    /// </summary>
    class Sample : ISerializationCallbacks
    {
        private int count;
        [SerializedProperty("title")] private string label;
        /// <summary>
        /// A write-only field is written out but not read back, so the copy keeps null.
        /// </summary>
        [SerializedProperty(AllowDeserialize = false)] private string writeOnly;
        [SerializedProperty(DontSerializeWhenNull = true)] private string optional;
        [NonSerialized] public int skipped;
        [NonSerialized] public int before, after;
        private DateTime when;
        private Mood mood;
        private int? maybe, none;
        private double ratio;
        private int[] numbers;
        private List<Pet> pets;
        private Dictionary<string, int> scores;

        public static Sample Make()
        {
            return new Sample
            {
                count = 3, label = "Hello \"world\"\n", writeOnly = "w", optional = null, skipped = 9,
                when = new DateTime(2024, 5, 6, 7, 8, 9, 123, DateTimeKind.Utc), mood = Mood.Busy, maybe = 7, none = null, ratio = 0.1,
                numbers = new[] { 1, 2 }, pets = new List<Pet> { new Pet { name = "Rex", legs = 4 } },
                scores = new Dictionary<string, int> { { "a", 1 } }
            };
        }

        public void AssertReadBackFrom(Sample o)
        {
            // The tuple compares field by field: label comes back from "title", writeOnly and
            // optional stay null, and skipped falls back to 0.
            Assert.Equal((o.count, o.label, null as string, null as string, 0), (count, label, writeOnly, optional, skipped));
            // The copy's date is compared after ToUniversalTime, so the check holds even if it is
            // read back as local time.
            Assert.Equal(o.when, when.ToUniversalTime());
            Assert.Equal((o.mood, o.maybe, null as int?, o.ratio), (mood, maybe, none, ratio));
            Assert.Equal(o.numbers, numbers);
            Assert.Equal(("Rex", 4), (pets[0].name, pets[0].legs));
            Assert.Equal(o.scores, scores);
        }

        void ISerializationCallbacks.OnBeforeSerialize() { before++; }
        void ISerializationCallbacks.OnAfterDeserialize() { after++; }
    }

    [Fact]
    public void WritesAnObjectGraphAndReadsItBack()
    {
        Sample original = Sample.Make();
        string json = Json.Serialize(original);

        Assert.Contains("\"title\"", json);
        // optional is null and marked DontSerializeWhenNull, so not even its name may appear.
        Assert.DoesNotContain("optional", json);
        Assert.DoesNotContain("skipped", json);
        // Serializing calls OnBeforeSerialize once on the original. Deserializing calls
        // OnAfterDeserialize once on the copy.
        Assert.Equal(1, original.before);

        Sample copy = Json.Deserialize<Sample>(json);
        copy.AssertReadBackFrom(original);
        Assert.Equal(1, copy.after);
    }

    [Fact]
    public void ReadsUnknownJsonAsJsonObjectsAndArrays()
    {
        var root = (JsonObject)Json.Deserialize("{ \"pets\": [ { \"name\": \"Rex\", \"legs\": 4 } ], \"n\": 12, \"s\": \"x\" }");

        var pets = Assert.IsType<JsonArray>(root["pets"]);
        Assert.Equal("Rex", Assert.IsType<JsonObject>(pets[0])["name"]);
        // TryGet converts the stored value to the requested type: the JsonArray becomes Pet[] and
        // 12 becomes a long. The string "s" can't become an int, so that call returns false.
        Assert.True(root.TryGet("pets", out Pet[] typed));
        Assert.Equal(("Rex", 4), (typed[0].name, typed[0].legs));
        Assert.True(root.TryGet("n", out long n));
        Assert.Equal(12L, n);
        Assert.False(root.TryGet("s", out int _));
    }

    [Fact]
    public void WritesDatesInUtcWithMillisecondsAndReadsUnixMilliseconds()
    {
        var date = new DateTime(2024, 5, 6, 7, 8, 9, 123, DateTimeKind.Utc);

        // A date is written as a quoted UTC text with three millisecond digits and a trailing Z.
        Assert.Equal("\"2024-05-06T07:08:09.123Z\"", Json.Serialize(date));
        Assert.Equal(date, Json.Deserialize<DateTime>("\"2024-05-06T07:08:09.123Z\"").ToUniversalTime());
        // A bare number is read as Unix milliseconds for the same instant.
        Assert.Equal(date, Json.Deserialize<DateTime>("1714979289123").ToUniversalTime());
    }

    [Fact]
    public void WritesEnumsAsTheirNumbers()
    {
        // The enum is written as its number, 5, not as its name.
        Assert.Equal("5", Json.Serialize(Mood.Busy));
        Assert.Equal(Mood.Busy, Json.Deserialize<Mood>("5"));
    }

    [Fact]
    public void TryDeserializeOfBrokenJsonFailsAndLogsTheException()
    {
        string path = Path.GetTempFileName();
        ILogger previous = Logging.Logger;
        Logging.Logger = new FileLogger(path);
        Json.EnableLogging = true;
        try
        {
            // "tru" breaks the value. TryDeserialize returns false and a null result rather than
            // throwing.
            Assert.False(Json.TryDeserialize("{ \"count\": tru", false, out Sample result));
            Assert.Null(result);
        }
        finally
        {
            // Disposing the FileLogger comes before the file is read below. The previous logger
            // and the static logging flag are put back for the other tests.
            Logging.Logger.Dispose();
            Logging.Logger = previous;
            Json.EnableLogging = false;
        }
        Assert.Contains("] [EXCEPTION] Attempted to read an int32", File.ReadAllText(path));
    }
}

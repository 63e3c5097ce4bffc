/*
 * Defines UTILS_PROFILER for this file before its code, then checks that two rounds of a Parse
 * sample nested in Load summarize into a table with one row per name, the nested row indented,
 * with a count of 2 and the summed time.
 */
#define UTILS_PROFILER
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Utils.Profiling;
using Xunit;

[Collection("Engine")]
public class ProfilerTests
{
    [Fact]
    public void SamplesNestAndSummarizeWritesTheTable()
    {
        Profiler.BeginRoot();
        for (int i = 0; i < 2; i++)
        {
            Profiler.BeginSample("Load");
            Profiler.BeginSample("Parse");
            Thread.Sleep(20);
            Profiler.EndSample();
            Profiler.EndSample();
        }
        Profiler.EndRoot();

        var stream = new MemoryStream();
        Profiler.Summarize(stream);
        string[] lines = Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF').Split('\n');

        Assert.StartsWith("| Sample Name", lines[1]);
        Assert.Matches(@"^\| Load +\| .*\| +2 \|", lines[3]);
        Assert.Matches(@"^\|  Parse +\| .*\| +2 \|", lines[4]);
        Assert.StartsWith("+ ---", lines[5]);
        // Splitting on '|' leaves an empty string before the first bar, so index 5 is the row's
        // fifth column. Two 20 ms sleeps give at least 0.04 seconds.
        TimeSpan parseTime = TimeSpan.Parse(lines[4].Split('|')[5].Trim(), CultureInfo.InvariantCulture);
        Assert.InRange(parseTime.TotalSeconds, 0.04, 1.0);
    }
}

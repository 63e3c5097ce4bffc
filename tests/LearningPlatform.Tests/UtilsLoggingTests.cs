/*
 * FileLogger writes one line per call: a bracketed timestamp, the level tag, then the message, or
 * the Message of an exception. Through the static Logging facade, CombinedLoggers passes each call
 * to both a FileLogger and a ConsoleLogger. ConsoleLogger writes info to Console.Out and errors to
 * Console.Error.
 */
using System;
using System.IO;
using Utils;
using Utils.Loggers;
using Xunit;

[Collection("Engine")]
public class UtilsLoggingTests
{
    [Fact]
    public void FileLoggerWritesTimestampedLines()
    {
        string path = Path.GetTempFileName();
        using (var logger = new FileLogger(path))
        {
            logger.LogInfo("started");
            logger.LogWarning("slow");
            logger.LogError("failed");
            logger.LogException(new InvalidOperationException("broken"));
        }

        string[] lines = File.ReadAllLines(path);
        Assert.Equal(4, lines.Length);
        // The timestamp's format is not pinned. The pattern only asks for a bracketed text
        // containing a digit.
        Assert.Matches(@"^\[.*\d.*\] \[INFO\] started$", lines[0]);
        Assert.EndsWith("] [WARNING] slow", lines[1]);
        Assert.EndsWith("] [ERROR] failed", lines[2]);
        Assert.EndsWith("] [EXCEPTION] broken", lines[3]);
    }

    [Fact]
    public void LoggingSendsToTheCombinedFileAndConsoleLoggers()
    {
        string path = Path.GetTempFileName();
        ILogger previous = Logging.Logger;
        TextWriter stdout = Console.Out, stderr = Console.Error;
        var output = new StringWriter();
        var errors = new StringWriter();
        // Both console streams are swapped for StringWriters so ConsoleLogger's output can be
        // read. The originals are restored in finally.
        Console.SetOut(output);
        Console.SetError(errors);
        Logging.Logger = new CombinedLoggers(new ILogger[] { new FileLogger(path), new ConsoleLogger() });
        try
        {
            Logging.LogInfo("hello");
            Logging.LogError("oops");
        }
        finally
        {
            Logging.Logger.Dispose();
            Logging.Logger = previous;
            Console.SetOut(stdout);
            Console.SetError(stderr);
        }

        // The console gets the bare message, with no timestamp or level tag.
        Assert.Equal("hello" + Environment.NewLine, output.ToString());
        Assert.Equal("oops" + Environment.NewLine, errors.ToString());
        string[] lines = File.ReadAllLines(path);
        Assert.EndsWith("] [INFO] hello", lines[0]);
        Assert.EndsWith("] [ERROR] oops", lines[1]);
    }
}

/*
 * Builds a small content database holding one course and checks two readers of it: the exercise
 * resource downloader, through its log lines, and the tag collector, through its tag list. The
 * constructor restarts the library, writes the data container as a compressed BPack file in the
 * temporary cache and installs it as the content database, so each test starts from the same
 * course. Dispose restarts the library again after each test.
 */
using System;
using System.IO;
using System.Linq;
using Exercises.ResourceDownload;
using LibraryContent;
using LibraryContent.Database;
using UnityEngine;
using Utils;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>022's exercise resource download: the tags of a course's exercises, and the resources their rules pick out.</summary>
    [Collection("Engine")]
    public class ExerciseResourceDownloadTests : IDisposable
    {
        /// <summary>
        /// The key written into the container's course and passed to CollectTagsByCourse; any other
        /// key, such as the second test's, finds no course.
        /// </summary>
        const string Course = "learn_to_read.prek2";

        // The content database holding the course the downloader asks for: a path of two fill paint exercises (the
        // answer "apple" in both), a song and a tracing exercise.
        public ExerciseResourceDownloadTests()
        {
            Library.Restart();
            // Builds an activity on learning path 201 with its sub type cast to int; the third
            // argument is id - 2001, giving 0, 2 and 3 for the exercises 2001, 2003 and 2004, and
            // the song's hand-written 1 falls between them.
            Content Exercise(int id, string name, ActivityMediaSubType type, params ContentParameter[] parameters)
            {
                return new Content(id, 201, id - 2001, 0, name, MediaType.Activity, (int)type, 0, new int[0], parameters);
            }
            var container = new DataContainer
            {
                subjects = new[] { new Subject(2, "Reading", 0) },
                courses = new[] { new LibraryContent.Database.Course(21, Course, 2, "reading", "Learn to Read", 0) },
                learningPaths = new[] { new LibraryContent.Database.LearningPath(201, 21, "Colours") },
                contents = new[]
                {
                    Exercise(2001, "Paint the Apple", ActivityMediaSubType.FillPaint, new ContentParameter("contentanswers", new[] { "apple", "ant" }), new ContentParameter("contenttype", "painting")),
                    new Content(2002, 201, 1, 0, "Colour Song", MediaType.Song, 0, 0, new int[0], new[] { new ContentParameter("contentanswers", "red") }),
                    Exercise(2003, "Trace A", ActivityMediaSubType.Trace, new ContentParameter("contentanswers", "A")),
                    Exercise(2004, "Paint the Leaf", ActivityMediaSubType.FillPaint, new ContentParameter("contentanswers", new[] { "apple", "leaf" }))
                }
            };
            string file = Path.Combine(Application.temporaryCachePath, "exercise_course.data");
            // WriteAllBytes does not create missing folders, so the cache folder is made first.
            Directory.CreateDirectory(Application.temporaryCachePath);
            File.WriteAllBytes(file, Compression.Compress(BPack.Serialize(container)));
            // Installs the written file as the content database that both tests below read.
            ContentApplication.ReplaceContentDatabase(new ContentDatabase(file, 3, true, false, true));
        }

        public void Dispose()
        {
            // Restarts the library as the constructor does, so every test both begins and ends
            // with a restart.
            Library.Restart();
        }

        [Fact]
        public void TheDownloaderPicksOutTheResourcesOfItsCoursesExercisesByTheirRules()
        {
            Engine.Frame(); // the app's start, before the scene's downloader
            using (var log = new LogCapture())
            {
                // Once added, the downloader does its work on its own; two frames run before its
                // log is read.
                new GameObject("Downloader").AddComponent<ExercieseResourcesDownloader>();
                Engine.RunFrames(2);
                string[] colours = { "white", "gray", "orange", "brown", "yellow", "pink", "purple", "blue", "red" };
                // Apple comes once although both fill paint exercises list it, and it comes first;
                // the shared instruction and pip lines and one characterpip line per colour
                // follow, then ant and leaf. The song's answer gives no line.
                Assert.Equal(new[] { "exercise_painting    apple", "exercise_painting    instruction    characterpip", "instruction_painting_1_pip" }
                    .Concat(colours.Select(c => c + "    characterpip")).Concat(new[] { "exercise_painting    ant", "exercise_painting    leaf" }),
                    log.Texts(LogType.Log)); // the fill paint exercise's shared resources once; tracing has no rules
            }
        }

        [Fact]
        public void TagsAreAnExercisesAnswersOnceEachFromTheCoursesActivitiesOnly()
        {
            var collector = new TagCollector();
            collector.CollectTagsByCourse(Course);
            // The fill paint tags come first, apple and ant from 2001 and then leaf from 2004,
            // whose apple is not repeated, all before the tracing A, even though 2003 comes before
            // 2004; the song's red gives no tag.
            Assert.Equal(new[] { "exercise_fill_paint apple", "exercise_fill_paint ant", "exercise_fill_paint leaf", "exercise_tracing A" },
                collector.TagDatabase.Select(t => t.contentID + " " + t.answer));

            using (var log = new LogCapture())
            {
                collector.CollectTagsByCourse("learn_to_read.k1");
                // An unknown course sets the tags to null instead of keeping the previous result,
                // and logs the key it could not find.
                Assert.Null(collector.TagDatabase);
                Assert.True(log.Has("No course in content database : learn_to_read.k1"));
            }
        }
    }
}

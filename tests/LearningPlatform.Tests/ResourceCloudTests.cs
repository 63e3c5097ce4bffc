/*
 * Checks that the resource manager, pointed at a local HTTP server, reads its cloud config,
 * downloads the manifest and database, caches a bundle the server has and reports one it lacks.
 * FolderServer serves a temporary folder over HttpListener on a background task. RestartCloud
 * resets the cloud class's private static fields by reflection and reruns its setup steps while
 * UNITY_RESOURCES_PATH points at a folder holding the test's CloudConfig.json. The test changes
 * process-wide environment variables and static state, so its finally block restores them and
 * restarts the cloud with no resources folder.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using ResourceManager;
using ResourceManager.Components;
using ResourceManager.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LearningPlatform.Tests
{
    /// <summary>Test-only web server: serves the files of a folder on a free localhost port, 404 for the rest.</summary>
    sealed class FolderServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        public FolderServer(string folder)
        {
            this.folder = folder;
            // The prefix ends in a slash, as HttpListener requires.
            Url = "http://127.0.0.1:" + BackendStandIn.ClosedPort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // Runs in the background for the server's lifetime and handles requests one at a time.
            Task.Run(Serve);
        }

        public string Url { get; private set; }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener in Dispose makes the pending GetContextAsync throw, which
                // ends the loop.
                try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                // The request path without its leading slash is joined to the folder, so
                // /Standalone/manifest.json maps to folder/Standalone/manifest.json.
                string path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                if (File.Exists(path))
                {
                    byte[] body = File.ReadAllBytes(path);
                    // The length is set before the body is written.
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else context.Response.StatusCode = 404;
                // Closing sends the response; a missing file gets a 404 with an empty body.
                context.Response.Close();
            }
        }

        public void Dispose() { listener.Close(); }
    }

    [Collection("Engine")]
    public class ResourceCloudTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the resources are reset before every test.
        /// </summary>
        public ResourceCloudTests() { ResourceScene.Reset(); }

        /// <summary>Starts the resource cloud anew, as its static constructor does in a development build, with the Resources folder given.</summary>
        static void RestartCloud(string resources)
        {
            Type cloud = typeof(ResourceDatabase).Assembly.GetType("ResourceManager.Cloud.ResourceCloud");
            Type configuration = typeof(ResourceDatabase).Assembly.GetType("ResourceManager.Cloud.CloudConfiguration");
            // Puts back the default configuration and clears the manifest and its downloaded flag,
            // so the setup steps start from nothing.
            cloud.GetField("configuration", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, configuration.GetField("Default").GetValue(null));
            cloud.GetField("manifest", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            cloud.GetField("hasDownloadedManifest", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            string previous = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", resources);
            try
            {
                // The setup steps run by name, in this order, through ResourceScene.Call.
                foreach (string step in new[] { "LoadCloudConfiguration", "CreateCloudImplementation", "LoadCloudManifest", "DownloadManifestIfMissing" })
                    ResourceScene.Call(cloud, step);
            }
            finally
            {
                // Restored even if a step throws, so later tests see the environment they started
                // with.
                Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", previous);
            }
        }

        [Fact]
        public void CloudDatabaseAndBundlesDownloadFromTheLocalCloud()
        {
            string site = ResourceScene.TempFolder("cloud-site"), resources = ResourceScene.TempFolder("cloud-resources");
            string data = ResourceScene.TempFolder("cloud-data"), cache = ResourceScene.TempFolder("cloud-cache");
            Directory.CreateDirectory(Path.Combine(site, "Standalone"));
            // Two bundles: sky, whose sun asset carries the metadata time=day, and gone, holding
            // rain.
            File.WriteAllText(Path.Combine(site, "Standalone", "manifest.json"), @"{ ""bundles"": [
                { ""bundleID"": ""sky"", ""crc"": 305419896, ""resources"": [ { ""assetPath"": ""Assets/Cloud/sun.png"", ""groupPath"": ""Cloud"", ""tags"": [ ""sun"" ],
                  ""metaData"": { ""time"": ""day"" }, ""assetTypes"": ""UnityEngine.Texture2D;UnityEngine.Sprite"" } ] },
                { ""bundleID"": ""gone"", ""crc"": 1, ""resources"": [ { ""assetPath"": ""Assets/Cloud/rain.png"", ""groupPath"": ""Cloud"", ""tags"": [ ""rain"" ],
                  ""assetTypes"": ""UnityEngine.Texture2D;UnityEngine.Sprite"" } ] } ] }");
            // Only sky.bundle is on the server, so any request for gone's bundle gets a 404.
            File.WriteAllText(Path.Combine(site, "Standalone", "sky.bundle"), "asset: assets/cloud/sun.png\n");
            string previousCache = Environment.GetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH");
            Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", cache);
            var log = new ResourceEventLog();
            ResourceEventManager.Subscribe(log);
            try
            {
                using (var server = new FolderServer(site))
                {
                    // Written after the server starts because the config needs the server's URL.
                    File.WriteAllText(Path.Combine(resources, "CloudConfig.json"), @"{ ""displayName"": ""Test"", ""cloudType"": 1, ""endpoint"": """ + server.Url + @""" }");
                    ResourceScene.WithPersistentData(data, () =>
                    {
                        RestartCloud(resources); // reads the config and downloads the manifest

                        ResourceDatabase.DownloadDatabaseFromCloud();
                        Assert.True(Boot.FramesUntil(() => !ResourceDatabase.IsDownloadingDatabase));
                        Resource sun = ResourceDatabase.FindResource("Assets/Cloud/sun.png");
                        Assert.Equal("day", sun.GetMetaData("time"));
                        // The test expects the cow from the Resources folder to be absent from the
                        // database downloaded from the cloud.
                        Assert.Null(ResourceDatabase.FindResource("Assets/Resources/Animals/Farm/cow.png"));

                        ResourceImageSprite sunImage = ResourceImageSprite.SpawnSprite("sun", ResourceScene.Tags("sun"), null);
                        Assert.True(Boot.FramesUntil(() => sunImage.IsDone));
                        Assert.Equal("sun", sunImage.GetComponent<Image>().sprite.name);
                        // 305419896 is 0x12345678, so the cached file name ends in the manifest's
                        // crc as eight hex digits.
                        Assert.True(File.Exists(Path.Combine(cache, "LocalCloudBundles", "sky.bundle!12345678")));

                        ResourceImageSprite rainImage = ResourceImageSprite.SpawnSprite("rain", ResourceScene.Tags("rain"), null);
                        Assert.True(Boot.FramesUntil(() => log.Events.Contains("failed rain at rain"))); // the server has no such bundle
                        Assert.Null(rainImage.GetComponent<Image>().sprite);
                        // A failed download leaves no .temp file behind; crc 1 would appear as
                        // 00000001.
                        Assert.False(File.Exists(Path.Combine(cache, "LocalCloudBundles", "gone.bundle!00000001.temp")));
                    });
                }
            }
            finally
            {
                ResourceEventManager.Unsubscribe(log);
                Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", previousCache);
                ResourceScene.Reset();
                RestartCloud(null); // the app's own config again
                foreach (string folder in new[] { site, resources, data, cache }) Directory.Delete(folder, true);
            }
        }
    }
}

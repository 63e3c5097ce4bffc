/*
 * Checks that the version properties come from the bundled version data asset, and fall back to
 * the application version when the resources path holds no such asset.
 */
using System;
using System.IO;
using UnityEngine;
using Versioning;
using Xunit;

[Collection("Engine")]
public class VersioningTests
{
    [Fact]
    public void VersionInfoReadsTheVersionDataAsset()
    {
        VersionInfo.Refresh();

        Assert.Equal(("1.0.0.0", "1.0.0", "1.0", 1), (VersionInfo.FullBuildVersion, VersionInfo.BuildVersion, VersionInfo.ShortBuildVersion, VersionInfo.AndroidVersionCode));
    }

    [Fact]
    public void VersionInfoFallsBackToTheApplicationVersionWithoutTheAsset()
    {
        Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Directory.CreateTempSubdirectory().FullName);
        try
        {
            VersionInfo.Refresh();
            Assert.Equal((Application.version, Application.version), (VersionInfo.FullBuildVersion, VersionInfo.BuildVersion));
        }
        finally
        {
            // Clearing the path and refreshing restores the asset values for later tests in the
            // shared collection.
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
            VersionInfo.Refresh();
        }
    }
}

using System;
using System.IO;
using Xunit;

[Collection("Engine")]
public class IOUtilsTests
{
    [Fact]
    public void AnswersStorageQuestionsThroughTheAndroidImplementation()
    {
        string folder = Directory.CreateTempSubdirectory().FullName, pictures = Path.Combine(folder, "Pictures");
        Environment.SetEnvironmentVariable("ANDROID_PICTURES_PATH", pictures);
        try
        {
            ulong free = IOUtils.IOUtils.GetFreeBytes(folder), total = IOUtils.IOUtils.GetTotalBytes(folder);
            Assert.InRange(free, 1UL, total);
            Assert.Equal(pictures, IOUtils.IOUtils.GetPictureMediaDirectory());

            string drawing = Path.Combine(folder, "drawing.png");
            File.WriteAllBytes(drawing, new byte[] { 1, 2, 3 });
            IOUtils.IOUtils.SaveImageToCameraRoll(drawing);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(pictures, "drawing.png")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("ANDROID_PICTURES_PATH", null);
        }
    }
}

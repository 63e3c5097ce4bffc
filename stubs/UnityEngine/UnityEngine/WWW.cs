// Stand-in for Unity's legacy WWW: downloads a URL (file:// reads the file; http and https through System.Net.Http)
// in the background; bytes is empty when it failed. An Android build's StreamingAssets are the "!/assets/" folder of
// its archive (jar:file://<dataPath>!/assets/<path>): such a URL reads the StreamingAssets folder, as the device would.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    [Obsolete("Use UnityWebRequest, a fully featured replacement which is more efficient and has additional features")]
    public class WWW
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task<byte[]> download;

        public WWW(string url)
        {
            int assets = url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase) ? url.IndexOf("!/assets/", StringComparison.Ordinal) : -1;
            if (assets >= 0) url = "file://" + Application.streamingAssetsPath + "/" + url.Substring(assets + "!/assets/".Length);
            download = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)
                ? Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath))
                : http.GetByteArrayAsync(url);
        }

        public bool isDone { get { return download.IsCompleted; } }

        public byte[] bytes { get { return download.IsCompletedSuccessfully ? download.Result : new byte[0]; } }
    }
}

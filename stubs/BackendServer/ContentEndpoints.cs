// Stand-in for the content CDN's database index (content_db.index), served beside the backend stand-in: for each
// compatibility version in the "contentDatabases" setting, the content database's asset file, its latest version in the
// assets folder, and that file's CRC-32, SHA-256 and date, as the library content client reads them.
using System;
using System.IO;
using System.IO.Hashing;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace BackendServer
{
    public sealed partial class Server
    {
        void AddContentRoutes()
        {
            Route("GET", "content_db.index", Access.Anyone, call =>
            {
                var dbs = new JsonObject();
                foreach (var entry in State.Settings["contentDatabases"].AsObject())
                {
                    int fileId = entry.Value.GetValue<int>();
                    string folder = Path.Combine(State.AssetsFolder, fileId.ToString());
                    int version = LatestVersion(folder);
                    string file = VersionFile(folder, version, "shared");
                    byte[] data = File.ReadAllBytes(file);
                    dbs[entry.Key] = new JsonObject
                    {
                        ["c"] = new JsonObject
                        {
                            ["fid"] = fileId, ["ver"] = version, ["crc"] = Crc32.HashToUInt32(data),
                            ["hash"] = Convert.ToHexString(SHA256.HashData(data)).ToLowerInvariant(), ["date"] = Date(File.GetLastWriteTimeUtc(file))
                        }
                    };
                }
                return new JsonObject { ["dbs"] = dbs };
            });
        }
    }
}

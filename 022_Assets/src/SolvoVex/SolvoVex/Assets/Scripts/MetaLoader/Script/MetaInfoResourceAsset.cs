/*
 * Loads the resource_asset table into a static dictionary keyed by the string resource_asset_mid.
 * While loading, it turns each row's semicolon-separated dependency_list into individual entries
 * on the loaded object. The constructor must run before Load or GetInfo, since only the
 * constructor creates the shared dictionary.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
    public class meta_info_resource_asset_tmp
	{
		public meta_info_resource_asset_tmp() 
		{
         resource_asset_mid = string.Empty;
         file_id = 0;
         dependency_list = string.Empty;
 
		}
        public string resource_asset_mid { get; set; }
        public int file_id { get; set; }
        public string dependency_list { get; set; }
    }

    public class MetaTableResourceAsset
    {
        public static Dictionary<string, MetaInfoResourceAsset> metaTableResourceAsset;
        public MetaTableResourceAsset()
        {
            metaTableResourceAsset = new Dictionary<string, MetaInfoResourceAsset>();
        }

        public bool Load(SQLiteConnection dbConn)
        {
            var stmt = dbConn.CreateCommand("SELECT * FROM resource_asset");
            var querys = stmt.ExecuteQuery<meta_info_resource_asset_tmp>();

            foreach (var query in querys)
            {
                MetaInfoResourceAsset info = new MetaInfoResourceAsset();
                info.ResourceAssetMid = query.resource_asset_mid;
                info.FileId = query.file_id;
                // Skips splitting an empty list: "".Split(';') would yield one empty string, so
                // without this check every asset with no dependencies would get a single blank
                // dependency.
                if (query.dependency_list.Length > 0)
                {
                    // Empty pieces are kept, so "a;;b" adds "a", "" and "b", and a trailing
                    // separator as in "a;" adds a final empty entry.
                    string[] dependencyList = query.dependency_list.Split(';');
                    foreach (var dependency in dependencyList)
                    {
                        info.DependencyList.Add(dependency);
                    }
                }

                // Throws on a repeated resource_asset_mid; the default string comparer is
                // case-sensitive, so "a" and "A" count as different keys.
                metaTableResourceAsset.Add(info.ResourceAssetMid, info);
            }
            return true;
        }

        public static MetaInfoResourceAsset GetInfo(string resource_asset_mid)
        {
            if (metaTableResourceAsset.ContainsKey(resource_asset_mid))
            {
                return metaTableResourceAsset[resource_asset_mid];
			}
			return null;
        }

        public static Dictionary<string, MetaInfoResourceAsset> DeprecatedGetDic()
        {
            return metaTableResourceAsset;
        }
    }
}

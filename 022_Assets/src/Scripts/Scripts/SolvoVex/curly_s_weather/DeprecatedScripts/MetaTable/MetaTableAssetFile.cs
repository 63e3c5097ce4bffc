/*
 * Reads the asset_file table into a static dictionary of MetaInfoAssetFile keyed by
 * asset_file_mid. Each row's columns are copied across one by one, and the integer flag becomes a
 * bool on the way. Construct the table before calling Load or GetInfo, because the constructor
 * creates the shared dictionary and replaces any earlier one.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
	public class meta_info_asset_file_tmp
	{
		public meta_info_asset_file_tmp()
		{
			asset_file_mid = 0;
			name = string.Empty;
			is_platform_specific = 0;
			asset_type = 0;
			mime_type = string.Empty;
		}
		
		public int asset_file_mid { get; set; }
		public string name { get; set; }
		public int is_platform_specific { get; set; }
		public int asset_type { get; set; }
		public string mime_type { get; set; }
	}
	
	public class MetaTableAssetFile
	{
        public static Dictionary<int, MetaInfoAssetFile> metaTableAssetFile;
		
		public MetaTableAssetFile()
		{
            metaTableAssetFile = new Dictionary<int, MetaInfoAssetFile>();
		}
		
		public bool Load(SQLiteConnection dbConn)
		{
			SQLiteCommand dbCmd = dbConn.CreateCommand("SELECT * FROM asset_file");
			
            List<meta_info_asset_file_tmp> list = dbCmd.ExecuteQuery<meta_info_asset_file_tmp>();
			
			foreach (meta_info_asset_file_tmp value in list)
			{
				MetaInfoAssetFile metaInfo = new MetaInfoAssetFile();
				
				metaInfo.AssetFileMid = value.asset_file_mid;
				metaInfo.Name = value.name;
				// Only the value 1 maps to true; 0, 2 or any other stored integer becomes false.
				metaInfo.IsPlatformSpecific = value.is_platform_specific == 1 ? true : false;
				metaInfo.AssetType = value.asset_type;
				metaInfo.MimeType = value.mime_type;
				
				// A repeated asset_file_mid makes Add throw, which stops the loop partway and
				// leaves the rows before it loaded.
				metaTableAssetFile.Add(metaInfo.AssetFileMid, metaInfo);
			}
			return true;
		}
		
		public static MetaInfoAssetFile GetInfo(int asset_file_mid)
		{
			if (metaTableAssetFile.ContainsKey(asset_file_mid))
			{
				return metaTableAssetFile[asset_file_mid];
			}
			
			return null;
		}

        public static Dictionary<int, MetaInfoAssetFile> DeprecatedGetDic()
        {
            return metaTableAssetFile;
        }
	}
	
}

/*
 * Holds one asset_file_version row as sqlite-net reads it, with properties named after the columns
 * and defaults of zero or an empty string for any column that is not filled in.
 */
using SQLite;

namespace SolvoVex
{
	public class meta_info_asset_file_version_tmp
	{
		public meta_info_asset_file_version_tmp()
		{
			asset_file_version_mid = 0;
			asset_file_mid = 0;
			platform = string.Empty;
			version = 0;
			crc = 0;
			size = 0;
			compatibility_version = 0;
		}
		
		public int asset_file_version_mid { get; set; }
		public int asset_file_mid { get; set; }
		public string platform { get; set; }
		public int version { get; set; }
		public int crc { get; set; }
		public long size { get; set; }
		public int compatibility_version { get; set; }
	}

}

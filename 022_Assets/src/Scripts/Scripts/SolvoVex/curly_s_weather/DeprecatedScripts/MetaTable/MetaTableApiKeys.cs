/*
 * Reads the api_keys table into a static dictionary keyed by the string api_keys_mid, using the
 * same pattern as the admin_role loader: the constructor resets the dictionary, and Load copies
 * each row into a MetaInfoApiKeys. Lookups then go through GetInfo.
 */
using System.Collections.Generic;
using SQLite;

namespace SolvoVex
{
	public class meta_info_api_keys_tmp
	{
		public meta_info_api_keys_tmp()
		{
			api_keys_mid = string.Empty;
			comment = string.Empty;
		}
		
		public string api_keys_mid { get; set; }
		public string comment { get; set; }
	}
	
	public class MetaTableApiKeys
	{
        public static Dictionary<string, MetaInfoApiKeys> metaTableApiKeys;
		
		public MetaTableApiKeys()
		{
            metaTableApiKeys = new Dictionary<string, MetaInfoApiKeys>();
		}
		
		public bool Load(SQLiteConnection dbConn)
		{
			SQLiteCommand dbCmd = dbConn.CreateCommand("SELECT * FROM api_keys");
			
            List<meta_info_api_keys_tmp> list = dbCmd.ExecuteQuery<meta_info_api_keys_tmp>();
			
			foreach (meta_info_api_keys_tmp value in list)
			{
				MetaInfoApiKeys metaInfo = new MetaInfoApiKeys();
				
				metaInfo.ApiKeysMid = value.api_keys_mid;
				metaInfo.Comment = value.comment;
				
				metaTableApiKeys.Add(metaInfo.ApiKeysMid, metaInfo);
			}
			return true;
		}
		
		/// <summary>
		/// Returns null for an unknown key. A null key makes ContainsKey throw
		/// ArgumentNullException.
		/// </summary>
		public static MetaInfoApiKeys GetInfo(string api_keys_mid)
		{
			if (metaTableApiKeys.ContainsKey(api_keys_mid))
			{
				return metaTableApiKeys[api_keys_mid];
			}
			
			return null;
		}

        public static Dictionary<string, MetaInfoApiKeys> DeprecatedGetDic()
        {
            return metaTableApiKeys;
        }
	}
	
}

/*
 * Copies the bundled SQLite database out of the application archive into persistent storage, opens
 * the copy read-only and loads each meta table from it in a fixed order. Every table object is
 * constructed, then loaded from the same connection. For tables such as MetaTableAdminRole, the
 * constructor resets a static dictionary, so the loaded rows stay reachable through static lookups
 * after the local variables go out of scope. Load returns false at the first table whose Load
 * fails. It returns true once all tables have loaded and the connection is closed.
 */
using System.IO;
using SQLite;
using System.Security.Cryptography;
using UnityEngine.UI;
using UnityEngine;

namespace SolvoVex
{
    public class MetaData
    {
        public MetaData()
        {
        }

        public bool Load()
        {
            // The same name is used for the file inside the archive and for its copy.
            string fileName = "meta_data_development.db";

	        string DBPath = string.Empty;
            // The copy goes into Application.persistentDataPath, which the app can write to,
            // unlike the packaged asset.
            string tempPath = string.Format("{0}/{1}", Application.persistentDataPath, fileName);

            // Reads the file through a jar: URL into the archive at Application.dataPath, the form
            // used for files packed inside an Android APK. The empty loop after it blocks the
            // calling thread until the request reports done.
            WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + fileName);
            
            while (!www.isDone) ;

            // WriteAllBytes creates or overwrites the file, so each Load replaces the previous
            // copy.
            File.WriteAllBytes(tempPath, www.bytes);

            DBPath = tempPath;	
         
            // ReadOnly means this connection can query the copy but not change it.
            SQLiteConnection dbConn = new SQLiteConnection(DBPath, SQLiteOpenFlags.ReadOnly, false);
			
			// Because construction replaces the static dictionary before rows are added, calling
			// Load again rebuilds the table instead of hitting duplicate keys.
			MetaTableAdminRole metaTableAdminRole = new MetaTableAdminRole();
			if(!metaTableAdminRole.Load(dbConn))
			{
				return false;
			}
			MetaTableApiKeys metaTableApiKeys = new MetaTableApiKeys();
			if(!metaTableApiKeys.Load(dbConn))
			{
				return false;
			}
			MetaTableAssetFile metaTableAssetFile = new MetaTableAssetFile();
			if(!metaTableAssetFile.Load(dbConn))
			{
				return false;
			}
			MetaTableAssetFileVersion metaTableAssetFileVersion = new MetaTableAssetFileVersion();
			if(!metaTableAssetFileVersion.Load(dbConn))
			{
				return false;
			}
			MetaTableRealdataAssetsGraphicList metaTableRealdataAssetsGraphicList = new MetaTableRealdataAssetsGraphicList();
			if(!metaTableRealdataAssetsGraphicList.Load(dbConn))
			{
				return false;
			}
			MetaTableRealdataAssetsSoundList metaTableRealdataAssetsSoundList = new MetaTableRealdataAssetsSoundList();
			if(!metaTableRealdataAssetsSoundList.Load(dbConn))
			{
				return false;
			}
			MetaTableBundle metaTableBundle = new MetaTableBundle();
			if(!metaTableBundle.Load(dbConn))
			{
				return false;
			}
			MetaTableContent metaTableContent = new MetaTableContent();
			if(!metaTableContent.Load(dbConn))
			{
				return false;
			}
			MetaTableCourse metaTableCourse = new MetaTableCourse();
			if(!metaTableCourse.Load(dbConn))
			{
				return false;
			}
			MetaTableCourseCountry metaTableCourseCountry = new MetaTableCourseCountry();
			if(!metaTableCourseCountry.Load(dbConn))
			{
				return false;
			} 
			MetaTableNdRealdataAssetsGraphicList metaTableNdRealdataAssetsGraphicList = new MetaTableNdRealdataAssetsGraphicList();
			if(!metaTableNdRealdataAssetsGraphicList.Load(dbConn))
			{
				return false;
			}
			MetaTableNdRealdataAssetsSoundList metaTableNdRealdataAssetsSoundList = new MetaTableNdRealdataAssetsSoundList();
			if(!metaTableNdRealdataAssetsSoundList.Load(dbConn))
			{
				return false;
			}
			MetaTableError metaTableError = new MetaTableError();
			if(!metaTableError.Load(dbConn))
			{
				return false;
			}
			MetaTableExerciseRead metaTableExerciseRead = new MetaTableExerciseRead();
			if(!metaTableExerciseRead.Load(dbConn))
			{
				return false;
			}
			MetaTableLanguage metaTableLanguage = new MetaTableLanguage();
			if(!metaTableLanguage.Load(dbConn))
			{
				return false;
			}
			MetaTableLearningPath metaTableLearningPath = new MetaTableLearningPath();
			if(!metaTableLearningPath.Load(dbConn))
			{
				return false;
			}
			MetaTableProduct metaTableProduct = new MetaTableProduct();
			if(!metaTableProduct.Load(dbConn))
			{
				return false;
			}
			MetaTableResourceAsset metaTableResourceAsset = new MetaTableResourceAsset();
			if(!metaTableResourceAsset.Load(dbConn))
			{
				return false;
			}
			MetaTableSubject metaTableSubject = new MetaTableSubject();
			if(!metaTableSubject.Load(dbConn))
			{
				return false;
			}
			MetaTableTimezone metaTableTimezone = new MetaTableTimezone();
			if(!metaTableTimezone.Load(dbConn))
			{
				return false;
			}
            // Curly's Weather
			MetaTableWeather metaTableWeather = new MetaTableWeather();
			if(!metaTableWeather.Load(dbConn))
			{
				return false;
			}
			MetaTableEffect metaTableEffect = new MetaTableEffect();
			if(!metaTableEffect.Load(dbConn))
			{
				return false;
			}
 			MetaTableWeatherChange metaTableWeatherChange = new MetaTableWeatherChange();
			if(!metaTableWeatherChange.Load(dbConn))
			{
				return false;
			}
			MetaTableTemperatureWindChangePerWeather metaTableTemperatureWindChangePerWeather = new MetaTableTemperatureWindChangePerWeather();
			if(!metaTableTemperatureWindChangePerWeather.Load(dbConn))
			{
				return false;
			}
			
			MetaTableWeatherInformation metaTableWeatherInformation = new MetaTableWeatherInformation();
			if(!metaTableWeatherInformation.Load(dbConn))
			{
				return false;
			}

			// Reached only after every table has loaded; Close and then Dispose release the
			// database file.
			dbConn.Close();
			dbConn.Dispose();

			return true;
        }
    }
}

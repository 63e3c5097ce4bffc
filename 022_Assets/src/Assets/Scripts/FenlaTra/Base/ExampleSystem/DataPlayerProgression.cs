/*
 * Keeps play results in a static in-memory list and stores them in a binary file under the app's
 * persistent data path. The model's static constructor loads that file on first use. Each reported
 * result is appended, listeners are notified, and then the whole list is written back. Loading
 * goes through a binder that accepts only the list, result, string and date types. Clearing
 * deletes the file and empties the list.
 */
using System;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class DataPlayerProgression
{
    public static void ReportGameResult(string gameID, bool successful, float playtime,int level,string[] tags)
    {
        // The first call into the model runs its static constructor, so the saved file is loaded
        // before this result is added.
        DataPlayerProgressionModel.ReportGameResult(gameID, successful, playtime, level, tags);
    }
}

public static class DataPlayerProgressionModel
{
    public delegate void OnResultsUpdatedEvent();
    /// <summary>
    /// Subscribers are kept in the private onResultsUpdated delegate, which ReportGameResult and
    /// ClearGameResult invoke after they change results.
    /// </summary>
    public static event OnResultsUpdatedEvent OnResultsUpdated
    {
        add { onResultsUpdated += value; }
        remove { onResultsUpdated -= value; }
    }
    [Serializable]
    public struct PlayResult
    {
        public string gameID;
        public float playTime;
        public DateTime resultDate;
        public bool successful;
        public int level;
        public string[] tags;
    }

    private sealed class PlayResultBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Rebuilds the type from its assembly and type names and throws for anything outside the
        /// listed types; LoadGameResult catches that exception and logs it.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);

            if (type == typeof(List<PlayResult>) || type == typeof(PlayResult) || type == typeof(PlayResult[])
                || type == typeof(string) || type == typeof(string[]) || type == typeof(DateTime))
                return type;

            throw new System.Runtime.Serialization.SerializationException("Unexpected type in player data: " + typeName);
        }
    }

    private static List<PlayResult> results;
    private static OnResultsUpdatedEvent onResultsUpdated;

    /// <summary>
    /// <para> readonly </para>
    /// </summary>
    public static IEnumerable<PlayResult> Results { get { return results; } }

    /// <summary>
    /// Sets results to an empty list before loading, so a missing or unreadable file still leaves a
    /// usable empty list.
    /// </summary>
    static DataPlayerProgressionModel()
    {
        results = new List<PlayResult>();
        LoadGameResult();
    }

    public static void ReportGameResult(string gameID, bool successful, float playtime,int level, string[] tags)
    {
        PlayResult result = new PlayResult();

        result.gameID = gameID;
        result.successful = successful;
        result.playTime = playtime;
        // The date is taken from the local clock at the moment of reporting.
        result.resultDate = DateTime.Now; ;
        result.level = level;
        result.tags = tags; ;

        results.Add(result);

        // Listeners run before the save, so they see the new entry even if writing the file then
        // fails.
        if (onResultsUpdated != null)
        {
            onResultsUpdated();
        }
        SaveGameResult();
    }
  
    public static void SaveGameResult()
    {
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter Bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.FileStream Fs;

        if (System.IO.File.Exists(Application.persistentDataPath + "/PlayerData.dat"))
        {
            Fs = System.IO.File.Open(Application.persistentDataPath + "/PlayerData.dat", System.IO.FileMode.Open);
        }
        else
        {
            Fs = System.IO.File.Create(Application.persistentDataPath + "/PlayerData.dat");
        }
        Bf.Serialize(Fs, results);
        Fs.Close();
    }
    public static void LoadGameResult()
    {
        if (System.IO.File.Exists(Application.persistentDataPath + "/PlayerData.dat"))
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter  Bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            Bf.Binder = new PlayResultBinder();
            System.IO.FileStream Fs = System.IO.File.Open(Application.persistentDataPath + "/PlayerData.dat", System.IO.FileMode.Open);
         
            try
            {
                results = (List<PlayResult>)Bf.Deserialize(Fs);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Could not load player data: " + e.Message);
            }
            finally
            {
                Fs.Close();
            }
        }
    }

    public static void ClearGameResult()
    {
        // When no file exists, the in-memory list is not cleared and no notification is sent.
        if (System.IO.File.Exists(Application.persistentDataPath + "/PlayerData.dat"))
        {
            System.IO.File.Delete(Application.persistentDataPath + "/PlayerData.dat");
            results.Clear();

            if (onResultsUpdated != null)
                onResultsUpdated();
        }
    }
}

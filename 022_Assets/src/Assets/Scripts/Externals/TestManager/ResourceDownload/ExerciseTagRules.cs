using System.Collections.Generic;
using UnityEngine;

namespace Exercises.ResourceDownload
{
    //
    // Summary:
    //     Exercise rule per contents id.
    class ExerciseTagRules
    {
        //
        // Summary:
        //     Character types. Definition of Prefab type in the ContentsLoadler.cs
        enum CharacterTypes
        {
            characterpip,
            characterbada,
            characterjess,
            charactercurly,
            characterpunk,
            characterabby,
            characteramimi,
        }


        const string instructionTag = "instruction";

        //
        // Summary:
        //     Duplication prevention flag per contentid. true = exist false = none.
        Dictionary<string, bool> isLoadedContentsTag = new Dictionary<string, bool>();

        //
        // Summary:
        //     Return downloadable data list in exercise.
        List<DownloadData> downloadData = new List<DownloadData>();


        //
        // Summary:
        //     Pick out downloadable data from exercise tag.
        public void PickoutDownloadDataByExercise(TagData[] tagData)
        {
            //Initalize download data
            downloadData.Clear();

            //Tagdata is containing exercise contents id(ex.exerxisepainting, exercipefillpaint ...).
            for (int j = 0; j < tagData.Length; j++)
            {
                TagData tag = tagData[j];
                //Exercise id
                switch (tag.contentID)
                {
                    case "exercise_fill_paint":
                        GetFillPaintData(tag);
                        break;
                    default:
                        break;
                }
            }

            // Only entries with one to four tags are logged; longer entries are skipped silently.
            for (int i = 0; i < downloadData.Count; i++)
            {
                if (downloadData[i].Tags.Length == 1)
                {
                    Debug.Log(downloadData[i].Tags[0]);
                }
                else if (downloadData[i].Tags.Length == 2)
                {
                    Debug.Log(downloadData[i].Tags[0] + "    " + downloadData[i].Tags[1]);
                }
                else if (downloadData[i].Tags.Length == 3)
                {
                    Debug.Log(downloadData[i].Tags[0] + "    " + downloadData[i].Tags[1] + "    " + downloadData[i].Tags[2]);
                }
                else if (downloadData[i].Tags.Length == 4)
                {
                    Debug.Log(downloadData[i].Tags[0] + "    " + downloadData[i].Tags[1] + "    " + downloadData[i].Tags[2] + "    " + downloadData[i].Tags[3]);
                }
            }

            // Clearing the flags ends the pass. InitializeContentType must run again before the
            // next pass, or every content ID fails the ContainsKey check and no shared resources
            // are added.
            isLoadedContentsTag.Clear();
        }

        public void InitializeContentType(string[] contentType)
        {
            if (contentType == null)
            {
                Debug.LogWarning("No content type. it should be get");
                return;
            }

            for (int i = 0; i < contentType.Length; i++)
            {
                // Throws if contentType holds the same ID twice, so callers must pass distinct
                // IDs.
                isLoadedContentsTag.Add(contentType[i], false);
            }

        }

        /* ============================= Exercise-specific rule registrations. ============================== */
        public void GetFillPaintData(TagData tagData)
        {
            List<string> buffer = new List<string>();

            //'Painting' and 'Answer' resources are required in every exercises
            buffer.Add("exercise_painting");
            if(!string.IsNullOrEmpty(tagData.answer))
            {
                buffer.Add(tagData.answer);
                // Painting and answer are registered together as one prefab entry.
                AddData(buffer, true, ResourceType.Prefab);
                buffer.Clear();
            }
            /*Below are multiple-use resources. To minimize duplicate config, use a flag*/
            if(!isLoadedContentsTag.ContainsKey(tagData.contentID))
            {
                return;
            }

            //Multiple-use resources are registered once
            if(isLoadedContentsTag[tagData.contentID])
            {
                return;
            }
            isLoadedContentsTag[tagData.contentID] = true;

            //*Single-depth tags. It refered only painting, agreement, disagreement, retry tts, retry character dialogue, retry anim.*
            CharacterTypes type = CharacterTypes.characterpip;
            string[] colorList = { "white", "gray", "orange", "brown", "yellow", "pink", "purple", "blue", "red" };

            //"exercise_painting+instruction+type+exercise_painting"
            buffer.Add("exercise_painting");
            buffer.Add(instructionTag);
            buffer.Add(type.ToString());
            AddData(buffer, true, ResourceType.AudioClip);

            //"instruction_painting_1_pip"
            buffer.Clear();
            buffer.Add("instruction_painting_1_pip");
            // Matched by name containing the string, not by the default HasTag lookup.
            AddData(buffer, true, ResourceType.AudioClip, CallTypes.NameContains);

            //"exercise_painting+instruction+type+color"
            buffer.Clear();
            // Nine colors give nine entries, each tagged with the color and "characterpip".
            for (int i = 0; i < colorList.Length; i++)
            {
                buffer.Add(colorList[i]);
                buffer.Add(type.ToString());
                AddData(buffer, true, ResourceType.AudioClip);
                buffer.Clear();
            }
        }

        public void GetIntroduceData(TagData tagData)
        {
        }



        //
        // Summary:
        //     Add data to downloadData list.
        void AddData(List<string> buffer, bool preloaded = true, ResourceType resourceType = ResourceType.AudioClip, CallTypes callType = CallTypes.HasTag)
        {
            // ToArray copies the tags, so clearing and reusing the buffer afterwards leaves this
            // entry unchanged.
            DownloadData addData = new DownloadData(buffer.ToArray(), preloaded);
            addData.CallType = callType;
            addData.ResourceType = resourceType;
            downloadData.Add(addData);
        }


    }

}

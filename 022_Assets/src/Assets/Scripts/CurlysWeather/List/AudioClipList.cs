using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// Audio clips of the game found by their names.
    /// </summary>
    public class AudioClipList : ScriptableObject
    {
        [SerializeField]
        private List<AudioClip> clips = new List<AudioClip>();

        public AudioClip FindByName(string name)
        {
            return clips.Find(clip => clip != null && clip.name == name);
        }
    }
}

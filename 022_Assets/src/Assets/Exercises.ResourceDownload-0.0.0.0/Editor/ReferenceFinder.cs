/*
 * Defines editor data for resource lookup: a list of resource kinds, a record of four strings for
 * a tag, and the kinds of match a search can use.
 */
using UnityEngine;
using UnityEditor;

namespace Exercises.ResourceDownload
{
    public enum ResourceType
    {
        None,
        AudioClip,
        Prefab,
        Sprite,
        Custom
    }
    public struct TagData
    {
        public string contentID;
        public string answer;
        public string type;
        public string exception;
    }
    public enum CallTypes
    {
        HasTag,
        InGroup,
        NameContains,
        FileNameContains,
        PathContains,
    }
}

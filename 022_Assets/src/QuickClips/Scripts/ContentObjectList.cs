/*
 * Asset holding the clips' Content array, returned by reference through Contents.
 */
using UnityEngine;

namespace QuickClips
{
    public class ContentObjectList : ScriptableObject
    {
        [SerializeField] private Content[] contents;

        public Content[] Contents { get { return contents; } }
    }
}

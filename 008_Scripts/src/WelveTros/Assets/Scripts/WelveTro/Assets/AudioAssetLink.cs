using System;

using UnityEngine;


namespace WelveTro.Assets
{
    /// <summary>
    /// A link to an audio asset.
    /// </summary>
    [Serializable]
    public sealed class AudioAssetLink : AssetLink<AudioClip>
    {
        /*
         * Constructor(s)
         */

        /// <summary>
        /// Constructor for an audio asset.
        /// </summary>
        /// 
        /// <param name="path">
        /// The asset path.
        /// </param>
        /// 
        /// <param name="guid">
        /// The asset GUID.
        /// </param>
        public AudioAssetLink(string path, string guid)
            : base(path, guid)
        {

        }
    }
}

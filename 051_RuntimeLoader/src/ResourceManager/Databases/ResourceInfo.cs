/*
 * Serializable description of one asset: its path, its types stored as a string, its tags and its
 * metadata. Register turns the string back into types, then gets or creates a matching resource in
 * the given bundle and remembers it. Unregister removes that remembered resource from the bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace ResourceManager.Databases
{
    /// <summary>
    /// The resource information struct.
    /// </summary>
    [Serializable]
    public struct ResourceInfo
    {
        #region Fields

        private string assetPath;

        /// <summary>
        /// Holds the string form from TypeHelper.GetTypesString, and TypeHelper.FindTypes turns it
        /// back into types whenever they are needed.
        /// </summary>
        private string assetTypes;

        private string[] tags;

        private Dictionary<string, string> metaData;

        [NonSerialized]
        private Resource resource;

        #endregion Fields


        #region Properties

        public string AssetPath
        {
            get { return assetPath; }
        }


        /// <summary>
        /// Resolves the stored string on every read and does not cache the result.
        /// </summary>
        public Type[] AssetTypes
        {
            get { return TypeHelper.FindTypes(assetTypes); }
        }


        public string[] Tags
        {
            get { return tags; }
        }


        public Dictionary<string, string> MetaData
        {
            get { return metaData; }
        }

        #endregion Properties


        #region Methods

        public ResourceInfo(string assetPath, Type[] assetTypes, string[] tags, Dictionary<string, string> metaData)
        {
            if (assetPath == null)
                throw new ArgumentNullException("assetPath");

            if (assetTypes == null)
                throw new ArgumentNullException("assetTypes");

            this.assetPath = assetPath;
            this.assetTypes = TypeHelper.GetTypesString(assetTypes);
            this.tags = tags;
            this.metaData = metaData;

            resource = null;
        }


        internal void Register(ResourceBundle resourceBundle)
        {
            bool createResource;
            Type[] types = TypeHelper.FindTypes(assetTypes);
            resource = resourceBundle.GetOrCreateResource(assetPath, tags, metaData, types, out createResource);

            // When the bundle already had a resource at this path, that existing resource is still
            // stored here and only a warning is logged.
            if (!createResource)
            {
                Debug.LogWarningFormat("Two resources have the same asset path: {0} ({1})", assetPath, resourceBundle.AssetBundleID);
            }
        }


        internal void Unregister(ResourceBundle resourceBundle)
        {
            // The field stays null until Register runs on this stored value.
            if (resource != null)
            {
                resourceBundle.RemoveResource(resource);
                resource = null;
            }
        }

        #endregion Methods
    }
}

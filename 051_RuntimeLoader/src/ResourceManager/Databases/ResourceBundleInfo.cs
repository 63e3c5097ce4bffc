/*
 * Serializable record of one bundle ID and its resources, which registers them into the resource
 * database and unregisters them again. Register gets or creates the bundle by ID and registers
 * each resource with it. Unregister undoes this only if Register ran first, because the bundle
 * reference is not serialized.
 */
using System;
using UnityEngine;


namespace ResourceManager.Databases
{
    /// <summary>
    /// The resource bundle information struct.
    /// </summary>
    [Serializable]
    public struct ResourceBundleInfo
    {
        #region Fields

        private string bundleID;

        private ResourceInfo[] resources;

        [NonSerialized]
        private ResourceBundle resourceBundle;

        #endregion Fields


        #region Properties

        public string BundleID
        {
            get { return bundleID; }
        }


        public ResourceInfo[] Resources
        {
            get { return resources; }
        }

        #endregion Properties


        #region Methods

        public ResourceBundleInfo(string bundleID, ResourceInfo[] resources)
        {
            if (bundleID == null)
                throw new ArgumentNullException("bundleID");

            if (resources == null)
                throw new ArgumentNullException("resources");

            this.bundleID = bundleID;
            this.resources = resources;

            resourceBundle = null;
        }


        /// <summary>
        /// As this is a struct, the call must be made on a stored value such as an array element;
        /// on a copy, Unregister would never see the saved bundle reference.
        /// </summary>
        internal void Register()
        {
            resourceBundle = ResourceDatabase.GetOrCreateBundle(bundleID);

            // The null check covers default or deserialized values, which skip the constructor's
            // checks.
            if (resources != null)
            {
                for (int index = 0; index < resources.Length; ++index)
                {
                    resources[index].Register(resourceBundle);
                }
            }
        }


        internal void Unregister()
        {
            if (resourceBundle != null)
            {
                if (resources != null)
                {
                    for (int index = 0; index < resources.Length; ++index)
                    {
                        resources[index].Unregister(resourceBundle);
                    }
                }

                resourceBundle = null;
            }
        }

        #endregion Methods
    }
}

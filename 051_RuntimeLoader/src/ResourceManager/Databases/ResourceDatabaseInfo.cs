/*
 * Serializable list of bundle infos that registers or unregisters every bundle in array order.
 */
using System;
using UnityEngine;


namespace ResourceManager.Databases
{
    /// <summary>
    /// The resource database information struct.
    /// </summary>
    [Serializable]
    public struct ResourceDatabaseInfo
    {
        #region Fields

        private ResourceBundleInfo[] bundles;

        #endregion Fields


        #region Properties

        public ResourceBundleInfo[] Bundles
        {
            get { return bundles; }
        }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Unlike the bundle and resource constructors, this one accepts null; Register and
        /// Unregister then do nothing.
        /// </summary>
        public ResourceDatabaseInfo(ResourceBundleInfo[] bundles)
        {
            this.bundles = bundles;
        }


        internal void Register()
        {
            if (bundles != null)
            {
                for (int index = 0; index < bundles.Length; ++index)
                {
                    // A call made through the array element changes the stored struct in place, so
                    // each bundle keeps the reference that its Unregister needs later.
                    bundles[index].Register();
                }
            }
        }


        internal void Unregister()
        {
            if (bundles != null)
            {
                for (int index = 0; index < bundles.Length; ++index)
                {
                    bundles[index].Unregister();
                }
            }
        }

        #endregion Methods
    }
}

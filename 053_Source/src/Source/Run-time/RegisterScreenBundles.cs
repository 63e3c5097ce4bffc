/*
 * On Start, maps screen IDs to asset bundle paths in the global ScreenManager register. Each
 * inspector entry pairs a screen ID with a bundle path relative to the streaming assets folder.
 * RegisterBundles joins that path onto the folder and passes the pair to RegisterBundleForScreen.
 */
using System;
using UnityEngine;

namespace Screens
{
    /// <summary>
    /// Register asset bundle paths to screen IDs.
    /// </summary>
    [AddComponentMenu("Screens/Register Screen Bundles")]
    public class RegisterScreenBundles : MonoBehaviour
    {
#pragma warning disable 0649

        /// <summary>
        /// List of screens to associate with bundles.
        /// </summary>
        [SerializeField, Tooltip("List of screens to associate with bundles.")]
        private ScreenBundle[] registerBundles;

#pragma warning restore 0649

        /// <summary>
        /// Serializable so that Unity shows each pair in the inspector; both fields default to
        /// empty strings rather than null.
        /// </summary>
        [Serializable]
        private class ScreenBundle
        {
            /// <summary>
            /// The screen ID to register.
            /// </summary>
            [SerializeField, Tooltip("The screen ID to register.")]
            private string screenID = string.Empty;

            /// <summary>
            /// The bundle path to register.
            /// </summary>
            [SerializeField, Tooltip("The bundle path to register.")]
            private string bundlePath = string.Empty;

            public string ScreenID
            {
                get
                {
                    return screenID;
                }

                set
                {
                    screenID = value;
                }
            }

            public string BundlePath
            {
                get
                {
                    return bundlePath;
                }

                set
                {
                    bundlePath = value;
                }
            }
        }

        /// <summary>
        /// Unity calls Start only after Awake, once the component is enabled, so registration
        /// happens then.
        /// </summary>
        void Start()
        {
            RegisterBundles();
        }

        private void RegisterBundles()
        {
            ScreenRegister register = ScreenManager.Global.Register;

            // A null or empty array registers nothing.
            int count = (registerBundles != null) ? registerBundles.Length : 0;
            for (int i = 0; i < count; i++)
            {
                ScreenBundle bundle = registerBundles[i];
                // Example: a BundlePath of "ui/menu" becomes the streaming assets folder joined
                // with "ui/menu", so the entry must not hold an absolute path.
                string path = System.IO.Path.Combine(Application.streamingAssetsPath, bundle.BundlePath);

                // Entries are registered in array order, one call per entry, including any
                // repeated screen ID.
                register.RegisterBundleForScreen(bundle.ScreenID, path);
            }
        }
    }
}

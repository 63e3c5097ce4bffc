/*
 * Holds the settings for one cloud connection: a display name, the cloud type, optional
 * credentials, an endpoint and an optional region. Every constructor rejects a null display name,
 * and any field a constructor does not take is left null.
 */
using System;
using Utils;

namespace ResourceManager.Cloud
{
    [Serializable]
    internal struct CloudConfiguration
    {
        /// <summary>
        /// Fallback entry named "Default" with CloudType.None and no credentials or endpoint.
        /// </summary>
        public static readonly CloudConfiguration Default = new CloudConfiguration("Default", CloudType.None, null, null, null);

        public string displayName;

        public CloudType cloudType;

        /// <summary>
        /// username, password and region are marked DontSerializeWhenNull; displayName, cloudType
        /// and endpoint have no such marking.
        /// </summary>
        [SerializedProperty(DontSerializeWhenNull = true)]
        public string username;

        [SerializedProperty(DontSerializeWhenNull = true)]
        public string password;

        public string endpoint;

        [SerializedProperty(DontSerializeWhenNull = true)]
        public string region;

        /// <summary>
        /// Endpoint-only form: username, password and region are all set to null.
        /// </summary>
        public CloudConfiguration(string displayName, CloudType cloudType, string endpoint)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }

            this.displayName = displayName;
            this.cloudType = cloudType;
            this.username = null;
            this.password = null;
            this.endpoint = endpoint;
            this.region = null;
        }

        public CloudConfiguration(string displayName, CloudType cloudType, string username, string password, string endpoint)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }

            this.displayName = displayName;
            this.cloudType = cloudType;
            this.username = username;
            this.password = password;
            this.endpoint = endpoint;
            this.region = null;
        }

        /// <summary>
        /// Only this overload sets region; the other two always leave it null.
        /// </summary>
        public CloudConfiguration(string displayName, CloudType cloudType, string username, string password, string endpoint, string region)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }

            this.displayName = displayName;
            this.cloudType = cloudType;
            this.username = username;
            this.password = password;
            this.endpoint = endpoint;
            this.region = region;
        }
    }
}

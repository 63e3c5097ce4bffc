/*
 * Holds the settings of one download request: an optional tag list, a resource type, a call type
 * and a preloaded flag. Values come in through one of the constructor overloads and can be changed
 * afterwards through the properties. Nothing here acts on them.
 */
namespace Exercises.ResourceDownload
{
    public class DownloadData
    {
        /// <summary>
        /// Null until set by a constructor or the Tags setter. The setter replaces it with a fresh
        /// copy of the given array.
        /// </summary>
        string[] tags;
        ResourceType resourceType;
        CallTypes callType;
        /// <summary>
        /// Every constructor assigns preloaded explicitly, so this initializer never decides the
        /// final value.
        /// </summary>
        bool preloaded = true;

        /// <summary>
        /// Parameterless form: no tags, CallTypes.HasTag and preloaded false, unlike the true
        /// default of the other overloads. resourceType keeps the zero value of its enum.
        /// </summary>
        public DownloadData()
        {
            tags = null;
            callType = CallTypes.HasTag;
            preloaded = false;
        }

        /// <summary>
        /// Only tags and the flag are set here. resourceType and callType keep the zero value of
        /// their enums.
        /// </summary>
        public DownloadData(string[] tags = null, bool preloaded = true)
        {
            this.tags = tags;
            this.preloaded = preloaded;
        }

        /// <summary>
        /// callType is left at the zero value of CallTypes.
        /// </summary>
        public DownloadData(string[] tags = null, ResourceType resourceType = ResourceType.AudioClip, bool preloaded = true)
        {
            this.tags       = tags;
            this.resourceType    = resourceType;
            this.preloaded      = preloaded;
        }
        /// <summary>
        /// resourceType is left at the zero value of ResourceType.
        /// </summary>
        public DownloadData(string[] tags = null, CallTypes callType = CallTypes.HasTag, bool preloaded = true)
        {
            this.tags = tags;
            this.callType = callType;
            this.preloaded = preloaded;
        }
        public DownloadData(string[] tags = null, ResourceType resourceType = ResourceType.AudioClip , CallTypes callType = CallTypes.HasTag, bool preloaded = true)
        {
            this.tags = tags;
            this.resourceType = resourceType;
            this.callType = callType;
            this.preloaded = preloaded;
        }

        public string[] Tags
        {
            set
            {
                if(tags != null)
                {
                    tags = null;
                }
                // Copies element by element, so later edits to the caller's array do not reach
                // this object. A null value throws at value.Length.
                tags = new string[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    tags[i] = value[i];
                }
            }
            get
            {
                // Returns the stored array itself, so edits made through the result change this
                // object.
                return tags;
            }
        }

        public ResourceType ResourceType
        {
            set
            {
                resourceType = value;
            }
            get
            {
                return resourceType;
            }
        }

        public CallTypes CallType
        {
            set
            {
                callType = value;
            }
            get
            {
                return callType;
            }
        }

        public bool Preloaded
        {
            set
            {
                preloaded = value;
            }
            get
            {
                return preloaded;
            }
        }

    }
}

/*
 * Holds the user options that PersistentSettings serializes to and from JSON. Each property reads
 * or writes its backing field directly, with no validation. A fresh object has sound, sleep mode
 * and HD video off, a cache limit of 1 and cellular data on.
 */
namespace Settings
{
    /**
     * Class for Settings
     */
    public class SettingsOption
    {
        private bool sound;
        private bool hdvideo;
        private bool sleep;
        private long cacheStorageLimitBytes;
        private bool cellularData;
        public  SettingsOption()
        {
            sound = false;
            sleep = false;
            hdvideo = false;
            // The default limit is 1; the setter accepts any long, including zero or negative
            // values.
            cacheStorageLimitBytes = 1;
            cellularData = true;
        }

        #region getter and setter
        public bool Sound
        {
            get
            {
                return sound;
            }

            set
            {
                sound = value;
            }
        }
        public bool HDVideo
        {
            get
            {
                return hdvideo;
            }

            set
            {
                hdvideo = value;
            }
        }

        /// <summary>
        /// PersistentSettings broadcasts a timeout of 0 when this is true and 1 when it is false.
        /// </summary>
        public bool SleepMode
        {
            get
            {
                return sleep;
            }

            set
            {
                sleep = value;
            }
        }
        
        public long CacheStorageLimitBytes
        {
            get
            {
                return cacheStorageLimitBytes;
            }

            set
            {
                cacheStorageLimitBytes = value;
            }
        }
        
        public bool CellularData
        {
            get
            {
                return cellularData;
            }
    
            set
            {
                cellularData = value;
            }

        }
        #endregion
    }
}

using System;

namespace LibraryContent
{
    /// <summary>
    /// A startup parameter of content: a key with a value of any type.
    /// </summary>
    public abstract class CommonStartupParameter
    {
        private readonly string key;

        /// <summary>
        /// The key of the parameter.
        /// </summary>
        public string Key { get { return key; } }

        protected CommonStartupParameter(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// Gets the value of the parameter as an object.
        /// </summary>
        public abstract object GetRawValue();

        /// <summary>
        /// Gets the type of the value of the parameter.
        /// </summary>
        public abstract Type GetValueType();

        public bool GetBoolValue()
        {
            return (bool)GetRawValue();
        }

        public float GetFloatValue()
        {
            return (float)GetRawValue();
        }

        public int GetIntValue()
        {
            return (int)GetRawValue();
        }

        public string GetStringValue()
        {
            return (string)GetRawValue();
        }

        public int[] GetIntArrayValue()
        {
            return (int[])GetRawValue();
        }

        public string[] GetStringArrayValue()
        {
            return (string[])GetRawValue();
        }
    }
}

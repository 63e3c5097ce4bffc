/*
 * Exposes the reflected data members of one owner object by name, so callers can read and write
 * them without knowing the owner's type. The constructor builds a name-to-DataInfo map once, and
 * every later call goes through it. SetValue writes through the matching DataInfo and then raises
 * DataChanged, unless the current value can be read back and equals the new one.
 */
using System;
using System.Collections.Generic;

namespace FenlaTra.MVVM.Data
{
    /// <summary>
    /// data context class
    /// </summary>
    public class DataContext : IDataContext
    {
        object dataOwner;
        DataChangedEventHandler onPropertyChanged;

        /// <summary>
        /// Built only in the constructor, so any name not listed at that point fails every later
        /// lookup.
        /// </summary>
        Dictionary<string, DataInfo> data = new Dictionary<string, DataInfo>();

        /// <summary>
        /// Construct data context object
        /// </summary>
        /// <param name="dataOwner">data owner</param>
        public DataContext(object dataOwner)
        {
            this.dataOwner = dataOwner;

            foreach (var item in ReflectionUtility.ListAvailableData(dataOwner))
            {
                var key = item.PropertyName;
                // Assigning through the indexer means a repeated name replaces the earlier entry
                // instead of throwing, as Add would.
                data[key] = item;
            }
        }

        /// <summary>
        /// Data changed event
        /// </summary>
        public event DataChangedEventHandler DataChanged
        {
            add { onPropertyChanged += value; }
            remove { onPropertyChanged -= value; }
        }

        public bool HasValue(string propertyName)
        {
            return data.ContainsKey(propertyName);
        }

        /// <summary>
        /// Set data value
        /// </summary>
        /// <typeparam name="T">data type</typeparam>
        /// <param name="propertyName">property name</param>
        /// <param name="value">New value of the attribute</param>
        public void SetValue<T>(string propertyName, T value)
        {
            // An unknown name is ignored silently, with no write and no event.
            if (data.TryGetValue(propertyName, out DataInfo dataInfo))
            {
                bool different = true;
                // If the old value cannot be read as T, different stays true, so the value is
                // written and the event is raised.
                if (dataInfo.TryGetValue(dataOwner, out T oldValue))
                {
                    // For example, an old value of 5 and a new value of 5 compare equal, so
                    // nothing is written and no event fires.
                    different = IsDifferent(oldValue, value);
                }

                if (different)
                {
                    dataInfo.SetValue(dataOwner, value);

                    if (onPropertyChanged != null)
                        onPropertyChanged(this, propertyName);
                }
            }
        }

        /// <summary>
        /// Get data value
        /// </summary>
        /// <typeparam name="T">Data type</typeparam>
        /// <param name="propertyName">property name</param>
        /// <returns>Attribute value</returns>
        public T GetValue<T>(string propertyName)
        {
            // The indexer throws KeyNotFoundException for an unknown name, unlike TryGetValue
            // below.
            var dataInfo = data[propertyName];
            return dataInfo.GetValue<T>(dataOwner);
        }

        public bool TryGetValue<T>(string propertyName, out T result)
        {
            if (data.TryGetValue(propertyName, out DataInfo dataInfo))
                return dataInfo.TryGetValue<T>(dataOwner, out result);

            result = default(T);
            return false;
        }

        private static bool IsDifferent<T>(T a, T b)
        {
            return !EqualityComparer<T>.Default.Equals(a, b);
        }
    }

}

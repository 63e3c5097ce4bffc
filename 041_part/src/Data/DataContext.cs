using System.Collections.Generic;

namespace MVVM.Data
{
    /// <summary>
    /// The data of a view model: its [Data] properties keyed by property name. Setting a value that differs from the
    /// current one writes the property and raises <see cref="DataChanged"/>.
    /// </summary>
    public class DataContext : IDataContext
    {
        private object dataOwner;
        private Dictionary<string, DataBindingRuntime> data = new Dictionary<string, DataBindingRuntime>();
        private DataBindingRuntime[] dataInfo;

        /// <summary>
        /// Construct data context object
        /// </summary>
        /// <param name="dataOwner">data owner</param>
        public DataContext(object dataOwner)
        {
            this.dataOwner = dataOwner;
            dataInfo = ReflectionUtility.ListAvailableRuntimeData(dataOwner.GetType());

            foreach (var item in dataInfo)
            {
                data[item.StaticData.BindingName] = item;
            }
        }

        /// <summary>
        /// Data changed event
        /// </summary>
        public event DataChangedEventHandler DataChanged;

        public DataBindingRuntime[] DataInfo { get { return dataInfo; } }

        public bool HasValue(string propertyName)
        {
            return data.ContainsKey(propertyName);
        }

        /// <summary>
        /// Set data value; an unknown property name is ignored.
        /// </summary>
        /// <typeparam name="T">data type</typeparam>
        /// <param name="propertyName">property name</param>
        /// <param name="value">New value of the attribute</param>
        public void SetValue<T>(string propertyName, T value)
        {
            DataBindingRuntime dataBinding;
            if (data.TryGetValue(propertyName, out dataBinding))
            {
                object oldValue = dataBinding.GetValue(dataOwner);
                if (!Equals(oldValue, value))
                {
                    dataBinding.SetValue(dataOwner, value);

                    if (DataChanged != null)
                    {
                        DataChanged(this, propertyName);
                    }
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
            return (T)data[propertyName].GetValue(dataOwner);
        }

        public bool TryGetValue<T>(string propertyName, out T result)
        {
            DataBindingRuntime dataBinding;
            if (data.TryGetValue(propertyName, out dataBinding))
            {
                object value = dataBinding.GetValue(dataOwner);
                if (value is T || (value == null && default(T) == null))
                {
                    result = (T)value;
                    return true;
                }
            }

            result = default(T);
            return false;
        }
    }
}

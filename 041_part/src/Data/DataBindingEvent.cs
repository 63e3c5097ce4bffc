using System;

namespace MVVM.Data
{
    /// <summary>
    /// Binds a callback to view model data: each update of the data calls it with the data's serialized binding
    /// string (see <see cref="DataBindingStatic.SerializeToString"/>), type and new value.
    /// </summary>
    public class DataBindingEvent : IDataBinding
    {
        private DataBindingStatic staticData;
        private Action<string, Type, object> callback;

        /// <summary>
        /// Construct a binding that calls back on data updates.
        /// </summary>
        /// <param name="staticData">The bound data</param>
        /// <param name="callback">Called with the data's name, type and value</param>
        public DataBindingEvent(DataBindingStatic staticData, Action<string, Type, object> callback)
        {
            this.staticData = staticData;
            this.callback = callback;
        }

        public DataBindingStatic StaticData { get { return staticData; } }

        public void UpdateBoundData(object updatedData)
        {
            callback(staticData.SerializeToString(), staticData.DataType, updatedData);
        }
    }
}

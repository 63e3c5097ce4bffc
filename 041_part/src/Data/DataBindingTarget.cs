using System.Reflection;

namespace MVVM.Data
{
    /// <summary>
    /// Binds a view property to view model data: each update of the data writes the property of the view object.
    /// </summary>
    public class DataBindingTarget : IDataBinding
    {
        private DataBindingStatic staticData;
        private UnityEngine.Object target;
        private PropertyInfo viewProperty;

        /// <summary>
        /// Construct a binding of a view property.
        /// </summary>
        /// <param name="staticData">The bound data</param>
        /// <param name="target">The view object owning the property</param>
        /// <param name="viewProperty">The view property the data is written to</param>
        public DataBindingTarget(DataBindingStatic staticData, UnityEngine.Object target, PropertyInfo viewProperty)
        {
            this.staticData = staticData;
            this.target = target;
            this.viewProperty = viewProperty;
        }

        public DataBindingStatic StaticData { get { return staticData; } }

        public void UpdateBoundData(object updatedData)
        {
            viewProperty.SetValue(target, updatedData, null);
        }
    }
}

using System.Reflection;

namespace MVVM.Data
{
    /// <summary>
    /// A data item as its context reads and writes it: the data's property, written through its setter even when
    /// that is not public.
    /// </summary>
    public class DataBindingRuntime
    {
        private DataBindingStatic staticData;
        private MethodInfo getMethod;
        private MethodInfo setMethod;

        /// <summary>
        /// Construct data information object
        /// </summary>
        /// <param name="property">Data property</param>
        /// <param name="attribute">Corresponding data description attribute</param>
        public DataBindingRuntime(PropertyInfo property, DataAttribute attribute)
        {
            staticData = new DataBindingStatic(property.Name, property.PropertyType, attribute);
            // A PropertyInfo reached through a derived type may not give the base type's private
            // accessors, so the property is looked up again on its declaring type. The given one
            // is used if that lookup finds nothing.
            PropertyInfo declared = property.DeclaringType.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) ?? property;
            // true includes non-public accessors. Either accessor may be null when the property
            // lacks it, and GetValue or SetValue then throws.
            getMethod = declared.GetGetMethod(true);
            setMethod = declared.GetSetMethod(true);
        }

        /// <summary>
        /// The binding information of the data.
        /// </summary>
        public DataBindingStatic StaticData { get { return staticData; } }

        /// <summary>
        /// Gets the data's value on its owner.
        /// </summary>
        public object GetValue(object owner)
        {
            return getMethod.Invoke(owner, null);
        }

        /// <summary>
        /// Sets the data's value on its owner.
        /// </summary>
        public void SetValue(object owner, object value)
        {
            // value must fit the property's type; Invoke throws otherwise.
            setMethod.Invoke(owner, new object[] { value });
        }
    }
}

using System;
using System.Reflection;

namespace FenlaTra.MVVM.Data
{
    /// <summary>
    /// Data information class
    /// </summary>
    public class DataInfo
    {
        string dataName;
        string description;
        bool isDeprecated;

        PropertyInfo property;

        MethodInfo getMethod;
        MethodInfo setMethod;

        /// <summary>
        /// Construct data information object
        /// </summary>
        /// <param name="property">Corresponding attribute</param>
        /// <param name="attribute">Corresponding data description attribute</param>
        public DataInfo(PropertyInfo property, DataAttribute attribute)
        {
            this.property = property;
            dataName = attribute.Name;
            description = attribute.Description;
            isDeprecated = attribute.Deprecated;

            // Looks the property up again on its declaring type only, and falls back to the given
            // one if that finds nothing.
            PropertyInfo declared = property.DeclaringType.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) ?? property;
            // Only a public getter is taken; otherwise getMethod is null and GetValue throws.
            getMethod = declared.GetGetMethod(false);
            // The setter may be non-public.
            setMethod = declared.GetSetMethod(true);
        }

        /// <summary>
        /// property name
        /// </summary>
        public string PropertyName { get { return property.Name; } }

        /// <summary>
        /// data name
        /// </summary>
        public string DataName { get { return dataName; } }
        /// <summary>
        /// data description
        /// </summary>
        public string Description { get { return description; } }

        /// <summary>
        /// Is it deprecated?
        /// </summary>
        public bool IsDeprecated { get { return isDeprecated; } }

        /// <summary>
        /// Set property value for specified object
        /// </summary>
        /// <typeparam name="T">Attribute value type</typeparam>
        /// <param name="obj">Corresponding object</param>
        /// <param name="value">Attribute value</param>
        public void SetValue<T>(object obj, T value)
        {
            try
            {
                // An exception from the setter arrives wrapped in TargetInvocationException; it is
                // logged and then passed on.
                setMethod.Invoke(obj, new object[] { value });
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                throw (e);
            }
        }

        /// <summary>
        /// Gets the property value of the specified object
        /// </summary>
        /// <typeparam name="T">Attribute value type</typeparam>
        /// <param name="obj">Corresponding object</param>
        /// <returns>Attribute value</returns>
        public T GetValue<T>(object obj)
        {
            // Throws InvalidCastException when T does not match the property type; value types
            // must match exactly to unbox.
            return (T)getMethod.Invoke(obj, null);
        }

        public bool TryGetValue<T>(object obj, out T result)
        {
            bool success = true;

            try
            {
                // Every failure, including a null getter or a cast mismatch, gives default(T) and
                // false.
                result = (T)getMethod.Invoke(obj, null);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                result = default(T);
                success = false;
            }

            return success;
        }
    }
}

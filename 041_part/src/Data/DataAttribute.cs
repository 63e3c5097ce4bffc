using System;

namespace MVVM.Data
{
    /// <summary>
    /// Marks a view model property as data that views can bind to. The data is keyed by the property's name; the
    /// view model writes it through <see cref="MVVM.IDataContext.SetValue{T}"/>, which may use a non-public setter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataAttribute : Attribute
    {
        private string name;
        private string description;

        /// <summary>
        /// Construct a data attribute object
        /// </summary>
        /// <param name="name">Data name, as the editor shows it</param>
        /// <param name="description">data description</param>
        public DataAttribute(string name, string description)
        {
            this.name = name;
            this.description = description;
        }

        /// <summary>
        /// data name
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// data description
        /// </summary>
        public string Description { get { return description; } }
    }
}

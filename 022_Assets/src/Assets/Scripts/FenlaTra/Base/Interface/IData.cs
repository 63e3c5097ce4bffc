using System;
using System.Reflection.Emit;
namespace FenlaTra.MVVM.Data {
    /// <summary>
    /// Data attribute class
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class DataAttribute : Attribute {
        private string name;
        private string description;
        private bool deprecated;

        /// <summary>
        /// Construct a data attribute object
        /// </summary>
        /// <param name="name">Data name</param>
        /// <param name="description">data description</param>
        /// <param name="deprecated">Is it deprecated?</param>
        public DataAttribute(string name, string description, bool deprecated = false) {
            // Arguments must be compile-time constants. Deprecated defaults to false, so
            // two-argument usages are not deprecated. Values are fixed here because the properties
            // have no setters.
            this.name = name;
            this.description = description;
            this.deprecated = deprecated;
        }

        /// <summary>
        /// data name
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// data description
        /// </summary>
        public string Description { get { return description; } }

        /// <summary>
        /// Is it deprecated?
        /// </summary>
        public bool Deprecated { get { return deprecated; } }
    }
}

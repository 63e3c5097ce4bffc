using System;

namespace MVVM.Data
{
    /// <summary>
    /// What a view model type tells about one of its data items, without an instance: the property it is bound by,
    /// its name and description as the editor shows them, and its type. Script nodes keep a binding as the string of
    /// <see cref="SerializeToString"/>, the data's type and property name.
    /// </summary>
    public class DataBindingStatic
    {
        private string bindingName;
        private string friendlyName;
        private string description;
        private Type dataType;

        /// <summary>
        /// Construct the binding information of a data item.
        /// </summary>
        /// <param name="bindingName">Name of the data property</param>
        /// <param name="dataType">Type of the data property</param>
        /// <param name="attribute">Data attribute of the property</param>
        public DataBindingStatic(string bindingName, Type dataType, DataAttribute attribute)
        {
            this.bindingName = bindingName;
            this.dataType = dataType;
            friendlyName = attribute.Name;
            description = attribute.Description;
        }

        /// <summary>
        /// Name of the data property; the key of the data in its context.
        /// </summary>
        public string BindingName { get { return bindingName; } }

        /// <summary>
        /// Data name, as the editor shows it.
        /// </summary>
        public string FriendlyName { get { return friendlyName; } }

        /// <summary>
        /// Data description.
        /// </summary>
        public string Description { get { return description; } }

        /// <summary>
        /// Type of the data.
        /// </summary>
        public Type DataType { get { return dataType; } }

        /// <summary>
        /// The binding as a string: the data's type and property name, e.g. "System.Boolean IsPlaying".
        /// </summary>
        public string SerializeToString()
        {
            return string.Format("{0} {1}", dataType, bindingName);
        }

        /// <summary>
        /// Finds the data whose serialized string is the given one.
        /// </summary>
        /// <returns>The matching data, or null.</returns>
        /// <param name="dataString">Serialized data binding string.</param>
        /// <param name="availableData">Data to look in.</param>
        public static DataBindingStatic GetDataMatchingString(string dataString, DataBindingStatic[] availableData)
        {
            if (string.IsNullOrEmpty(dataString) || availableData == null)
            {
                return null;
            }

            for (int i = 0; i < availableData.Length; i++)
            {
                if (string.Equals(dataString, availableData[i].SerializeToString()))
                {
                    return availableData[i];
                }
            }

            return null;
        }
    }
}

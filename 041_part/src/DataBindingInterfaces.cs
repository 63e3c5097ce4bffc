using MVVM.View;

namespace MVVM.Data
{
    /// <summary>
    /// Signature for an event callback that gets fired when a value in a context has changed
    /// </summary>
    public delegate void DataChangedEventHandler(IDataContext context, string property);

    /// <summary>
    /// Generic data binding interface that is used by the MVVM view to actually perform some sort of
    /// ding on the UI based on the argument binding attached to it.
    /// </summary>
    public interface IDataBinding
    {
        /// <summary>
        /// Gets the static argument binding data, which gives runtime information
        /// about this data binding (name of corresponding field in context, etc...)
        /// </summary>
        /// <value>The static data.</value>
        DataBindingStatic StaticData { get; }

        /// <summary>
        /// Performs an update action on the dataBinding with the updated data changed from
        /// a model / runtime context. May call into methods on the view such as setting
        /// a label's text or setting data on a Grid / List or whatever is appropriate for the
        /// dataBinding type.
        /// </summary>
        /// <param name="updatedData">Updated data.</param>
        void UpdateBoundData(object updatedData);
    }
}

namespace MVVM
{
/*
 * DataContext
 * This is a thing that provides data TO binding implementations.
 * This can also be extended to create arbitrarily nested providers
 * with deep access to sub / properties from views.
 */
    public interface IDataContext
    {
        /// <summary>
        /// When this is set, the context can hook to property changes that occur "behind" the MVVM interface
        /// by handling change event notification and calling the view's bindings.
        /// </summary>
        event MVVM.Data.DataChangedEventHandler DataChanged;

        /// <summary>
        /// Returns a list of record metdata. This can be used to obtain structure information about the contents of the context.
        /// </summary>
        /// <value>The data info.</value>
        MVVM.Data.DataBindingRuntime[] DataInfo { get; }

        /// <summary>
        /// Determines whether this instance has a value for the specified prop name.
        /// </summary>
        /// <returns><c>true</c> if this instance has value for the specified prop name; otherwise, <c>false</c>.</returns>
        /// <param name="propertyName">Prop name.</param>
        bool HasValue(string propertyName);

        /// <summary>
        /// Sets a value for a fields
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        /// <param name="propertyName">Prop name.</param>
        /// <param name="value">Value.</param>
        void SetValue<T>(string propertyName, T value);

        /// <summary>
        /// Gets the value. Tries to find the field name specified.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="propertyName">Prop name.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        T GetValue<T>(string propertyName);

        /// <summary>
        /// Tries to get a field with the specified name value from the context.
        /// </summary>
        /// <returns><c>true</c>, if get value was gotten, <c>false</c> otherwise.</returns>
        /// <param name="propertyName">Prop name.</param>
        /// <param name="result">Result.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        bool TryGetValue<T>(string propertyName, out T result);
    }
}

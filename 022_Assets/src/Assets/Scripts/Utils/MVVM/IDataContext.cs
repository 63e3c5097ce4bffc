/*
 * Declares a data context that offers typed reads by property name and raises change events.
 */
namespace FenlaTra.MVVM
{
    public interface IDataContext
    {
        event Data.DataChangedEventHandler DataChanged;
        bool HasValue(string propertyName);
        T GetValue<T>(string propertyName);
        bool TryGetValue<T>(string propertyName, out T result);
    }
}

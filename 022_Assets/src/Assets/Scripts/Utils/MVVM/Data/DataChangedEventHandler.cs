/*
 * Callback signature for a data context reporting the name of a changed property.
 */
namespace FenlaTra.MVVM.Data
{
    public delegate void DataChangedEventHandler(IDataContext context, string property);
}

// The inspector of the MVVM script nodes: editor code that lists a view model's data and actions and a view's
// properties and events for the binding ports (see MVVM.ScriptNodes.Attributes). It is editor-only and not part of a
// player build; the nodes name its namespace.
namespace MVVM.Inspector
{
}

// Stand-in for Ookii.Dialogs, which no registry here serves: LoadImage imports the namespace and calls nothing in it.
namespace Ookii.Dialogs
{
    internal static class NamespaceMarker { }
}

// Stand-in for Prism.Services and Prism.Services.Dialogs: the app only names these namespaces in using directives.
namespace Prism.Services
{
    internal static class NamespaceMarker
    {
    }
}

namespace Prism.Services.Dialogs
{
    internal static class NamespaceMarker
    {
    }
}

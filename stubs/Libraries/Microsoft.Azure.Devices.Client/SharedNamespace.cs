// Stand-in for the namespace Microsoft.Azure.Devices.Shared: the app only names it in a using (ACOperationSettingsPage.xaml.cs), so it holds nothing public.
namespace Microsoft.Azure.Devices.Shared
{
    /// <summary>Makes the namespace exist for that using; used by nothing.</summary>
    internal static class SharedNamespace
    {
    }
}

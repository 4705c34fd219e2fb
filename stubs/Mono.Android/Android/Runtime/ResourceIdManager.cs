// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager, the one member the Android head's generated Resource
// class calls. On a device it gives the ids of the app's Android libraries their final values; this build has no Android
// library, so there is no id to update.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

// Stand-in for Prism's IApplicationLifecycleAware: the current page and its view model hear the app sleep and resume.
namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}

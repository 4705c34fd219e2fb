// Stand-in for Prism's IContainerRegistry: the registrations an app makes in RegisterTypes.
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        // The name defaults to the page type's name.
        void RegisterForNavigation<TView>(string name = null) where TView : Page;
        void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page;
        void Register<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
        void RegisterSingleton<T>();
        void RegisterInstance<T>(T instance);
    }
}

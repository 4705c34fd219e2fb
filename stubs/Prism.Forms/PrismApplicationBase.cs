// Stand-in for Prism's PrismApplicationBase: builds the container, lets the app register and navigate, forwards sleep/resume.
using Prism.AppModel;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using Unity;
using Xamarin.Forms;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        private protected PrismApplicationBase(UnityContainerRegistry registry)
        {
            Registry = registry;
            NavigationService = new PageNavigationService(this, null);
            registry.Container.RegisterInstance<INavigationService>(NavigationService);
            // NavigationPage is registered for every app here; in Prism the app registers it
            // itself in RegisterTypes.
            registry.RegisterForNavigation<NavigationPage>();
            RegisterTypes(registry);
            OnInitialized();
        }

        // Application-level navigation, meant for absolute names ("/A/B").
        public INavigationService NavigationService { get; }

        internal UnityContainerRegistry Registry { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected override void OnSleep()
        {
            base.OnSleep();
            PageNavigationService.ForViewAndViewModel<IApplicationLifecycleAware>(PageNavigationService.CurrentPage(this), a => a.OnSleep());
        }

        protected override void OnResume()
        {
            base.OnResume();
            PageNavigationService.ForViewAndViewModel<IApplicationLifecycleAware>(PageNavigationService.CurrentPage(this), a => a.OnResume());
        }
    }
}

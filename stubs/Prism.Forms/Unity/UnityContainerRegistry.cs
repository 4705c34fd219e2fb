// Stand-in for Prism.Unity's container wrapper: Unity registrations plus the page names and view-model mappings.
using System;
using System.Collections.Generic;
using Prism.Ioc;
using Unity;
using Xamarin.Forms;

namespace Prism.Unity
{
    internal sealed class UnityContainerRegistry : IContainerRegistry
    {
        readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();
        readonly Dictionary<Type, Type> _viewModels = new Dictionary<Type, Type>();

        internal UnityContainerRegistry(IUnityContainer container)
        {
            Container = container;
        }

        internal IUnityContainer Container { get; }

        public void RegisterForNavigation<TView>(string name = null) where TView : Page
        {
            _pages[name ?? typeof(TView).Name] = typeof(TView);
        }

        public void RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page
        {
            RegisterForNavigation<TView>(name);
            _viewModels[typeof(TView)] = typeof(TViewModel);
        }

        public void Register<TFrom, TTo>() where TTo : TFrom
        {
            Container.RegisterType<TFrom, TTo>();
        }

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            Container.RegisterSingleton<TFrom, TTo>();
        }

        public void RegisterSingleton<T>()
        {
            Container.RegisterSingleton<T>();
        }

        public void RegisterInstance<T>(T instance)
        {
            Container.RegisterInstance(instance);
        }

        internal Type GetPageType(string name)
        {
            return _pages.TryGetValue(name, out var type) ? type : null;
        }

        // An explicit mapping, else SmartAC.Views.X -> SmartAC.ViewModels.XViewModel in the view's assembly.
        internal Type GetViewModelType(Type viewType)
        {
            if (_viewModels.TryGetValue(viewType, out var type))
            {
                return type;
            }
            // This always appends ViewModel, so Views.LoginView looks for
            // ViewModels.LoginViewViewModel. Prism's default locator appends only Model to a name
            // that ends in View, which would give LoginViewModel.
            var name = viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel";
            return viewType.Assembly.GetType(name);
        }
    }
}

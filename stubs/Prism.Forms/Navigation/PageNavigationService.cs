// Stand-in for Prism's page navigation service (with Prism.Plugin.Popups-like popups): one instance per page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Navigation
{
    internal sealed class PageNavigationService : INavigationService
    {
        const string UseModalNavigation = "useModalNavigation";

        readonly PrismApplicationBase _app;
        readonly Page _page;

        internal PageNavigationService(PrismApplicationBase app, Page page)
        {
            _app = app;
            _page = page;
        }

        public Task NavigateAsync(string name)
        {
            return NavigateAsync(name, null);
        }

        /// <summary>
        /// Failures throw from this stub: an unregistered name gives InvalidOperationException and
        /// an empty name gives ArgumentException. Prism's NavigateAsync instead returns an
        /// INavigationResult carrying the exception. It also adds the navigation mode to the
        /// parameters it hands out, which this stub never does.
        /// </summary>
        public async Task NavigateAsync(string name, INavigationParameters parameters)
        {
            var segments = Parse(name, out var absolute);
            var created = new List<(Page Page, INavigationParameters Parameters)>();
            foreach (var (segmentName, query) in segments)
            {
                var segmentParameters = Merge(query, parameters);
                created.Add((CreatePage(segmentName, segmentParameters), segmentParameters));
            }

            FlyoutPage flyout = null;
            NavigationPage navigation = null;
            if (!absolute)
            {
                var source = _page == null || _page is PopupPage ? VisibleTopPage(_app) : _page;
                flyout = source as FlyoutPage;
                navigation = source as NavigationPage ?? source?.Parent as NavigationPage;
            }

            var first = created[0];
            Page previous;
            if (first.Page is PopupPage)
            {
                previous = CurrentPage(_app);
            }
            else if (!absolute && flyout != null)
            {
                previous = Chain(flyout.Detail).LastOrDefault();
            }
            else if (!absolute && navigation != null && !IsModalRequested(first.Parameters) && !(first.Page is NavigationPage))
            {
                previous = navigation.CurrentPage;
            }
            else
            {
                previous = VisibleTopPage(_app);
            }

            var before = Chain(VisibleRootPage(_app));
            ForViewAndViewModel<INavigatedAware>(previous, a => a.OnNavigatedFrom(parameters ?? new NavigationParameters()));

            // As the popup plugin does: a page pushed from under open popups closes them first.
            if (!(first.Page is PopupPage) && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }
            var rootPlaced = !absolute && _app.MainPage != null;
            for (var i = 0; i < created.Count; i++)
            {
                var page = created[i].Page;
                var modal = IsModalRequested(created[i].Parameters);
                if (page is PopupPage popup)
                {
                    await PopupNavigation.Instance.PushAsync(popup);
                    continue;
                }
                var outer = page;
                while (i + 1 < created.Count && !(created[i + 1].Page is PopupPage))
                {
                    if (page is FlyoutPage newFlyout)
                    {
                        page = created[++i].Page;
                        newFlyout.Detail = page;
                    }
                    else if (page is NavigationPage newNavigation && newNavigation.CurrentPage == null)
                    {
                        page = created[++i].Page;
                        await newNavigation.PushAsync(page, false);
                    }
                    else
                    {
                        break;
                    }
                }

                if (!rootPlaced)
                {
                    await PopAllModals(_app);
                    // The old root, and the modal pages popped just before it, are dropped without
                    // IDestructible.Destroy. Prism's absolute navigation destroys them, modal
                    // stack included.
                    _app.MainPage = outer;
                    rootPlaced = true;
                }
                else if (flyout != null)
                {
                    flyout.Detail = outer;
                    flyout.IsPresented = false;
                }
                else if (navigation != null && !modal && !(outer is NavigationPage))
                {
                    await navigation.PushAsync(outer, false);
                }
                else
                {
                    await _app.MainPage.Navigation.PushModalAsync(outer, false);
                }

                flyout = page as FlyoutPage;
                navigation = page as NavigationPage ?? page.Parent as NavigationPage;
            }

            SendAppearingChanges(before, Chain(VisibleRootPage(_app)));
            foreach (var (page, segmentParameters) in created)
            {
                ForViewAndViewModel<INavigatedAware>(page, a => a.OnNavigatedTo(segmentParameters));
            }
        }

        public Task GoBackAsync()
        {
            return GoBackAsync(null);
        }

        /// <summary>
        /// When there is nothing to go back to, this stub returns with no error and no callbacks;
        /// Prism reports that as an unsuccessful navigation result.
        /// </summary>
        public async Task GoBackAsync(INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            var page = _page ?? CurrentPage(_app);
            if (page == null)
            {
                return;
            }
            var before = Chain(VisibleRootPage(_app));
            var root = RootOf(page);
            var modalStack = _app.MainPage?.Navigation.ModalStack;

            if (page is PopupPage popup && PopupNavigation.Instance.PopupStack.Contains(popup))
            {
                await PopupNavigation.Instance.RemovePageAsync(popup);
            }
            else if (page.Parent is NavigationPage navigation && navigation.Navigation.NavigationStack.Count > 1)
            {
                if (navigation.CurrentPage == page)
                {
                    _goingBack = true;
                    try
                    {
                        await navigation.PopAsync(false);
                    }
                    finally
                    {
                        _goingBack = false;
                    }
                }
                else
                {
                    navigation.Navigation.RemovePage(page);
                }
            }
            else if (modalStack != null && modalStack.Count > 0 && modalStack[modalStack.Count - 1] == root)
            {
                await _app.MainPage.Navigation.PopModalAsync(false);
            }
            else
            {
                return;
            }

            SendAppearingChanges(before, Chain(VisibleRootPage(_app)));
            ForViewAndViewModel<INavigatedAware>(page, a => a.OnNavigatedFrom(parameters));
            ForViewAndViewModel<IDestructible>(page, a => a.Destroy());
            ForViewAndViewModel<INavigatedAware>(CurrentPage(_app), a => a.OnNavigatedTo(parameters));
        }

        public async Task GoBackToRootAsync()
        {
            var parameters = new NavigationParameters();
            var source = _page == null || _page is PopupPage ? VisibleTopPage(_app) : _page;
            var navigation = source as NavigationPage ?? source?.Parent as NavigationPage;
            if (navigation == null)
            {
                return;
            }
            var leaving = CurrentPage(_app);
            var before = Chain(VisibleRootPage(_app));
            if (Chain(VisibleRootPage(_app)).Contains(navigation) && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAllAsync(false);
            }
            if (navigation.Navigation.NavigationStack.Count > 1)
            {
                await navigation.PopToRootAsync(false);
            }
            var arrived = CurrentPage(_app);
            if (arrived == leaving)
            {
                return;
            }
            SendAppearingChanges(before, Chain(VisibleRootPage(_app)));
            // Only the page left gets OnNavigatedFrom, and no page removed by PopToRootAsync is
            // destroyed here. Prism calls OnNavigatedFrom and Destroy on each page it pops.
            ForViewAndViewModel<INavigatedAware>(leaving, a => a.OnNavigatedFrom(parameters));
            ForViewAndViewModel<INavigatedAware>(arrived, a => a.OnNavigatedTo(parameters));
        }

        internal static void AutowireViewModel(Page page)
        {
            if (!(Application.Current is PrismApplicationBase app))
            {
                return;
            }
            var viewModelType = app.Registry.GetViewModelType(page.GetType());
            if (viewModelType == null)
            {
                return;
            }
            var navigationService = new PageNavigationService(app, page);
            page.BindingContext = app.Registry.Container.Resolve(viewModelType,
                new DependencyOverride(typeof(INavigationService), navigationService));
        }

        // The innermost page the user sees: the top popup, else the top modal page or MainPage, followed down
        // through NavigationPage.CurrentPage and FlyoutPage.Detail.
        internal static Page CurrentPage(Application app)
        {
            return PopupNavigation.Instance.PopupStack.LastOrDefault() ?? VisibleTopPage(app);
        }

        internal static void ForViewAndViewModel<T>(Page page, Action<T> action) where T : class
        {
            if (page == null)
            {
                return;
            }
            if (ViewModelOf(page) is T viewModel)
            {
                action(viewModel);
            }
            if (page is T view)
            {
                action(view);
            }
        }

        static object ViewModelOf(Page page)
        {
            if (page is NavigationPage)
            {
                return null;
            }
            var viewModel = page.BindingContext;
            if (viewModel == null || ReferenceEquals(viewModel, page))
            {
                return null;
            }
            if (page.Parent is BindableObject parent && ReferenceEquals(parent.BindingContext, viewModel))
            {
                return null;
            }
            return viewModel;
        }

        static bool _goingBack;

        /// <summary>
        /// The back button popped a page (not GoBackAsync): the pages and view models hear of it as they do of
        /// GoBackAsync.
        /// </summary>
        static void OnSystemBack(object sender, NavigationEventArgs e)
        {
            if (_goingBack)
            {
                return;
            }
            var parameters = new NavigationParameters();
            ((IPageController)e.Page).SendDisappearing();
            ForViewAndViewModel<INavigatedAware>(e.Page, a => a.OnNavigatedFrom(parameters));
            ForViewAndViewModel<IDestructible>(e.Page, a => a.Destroy());
            var current = ((NavigationPage)sender).CurrentPage;
            ((IPageController)current).SendAppearing();
            ForViewAndViewModel<INavigatedAware>(current, a => a.OnNavigatedTo(parameters));
        }

        Page CreatePage(string name, INavigationParameters parameters)
        {
            var type = _app.Registry.GetPageType(name)
                ?? throw new InvalidOperationException($"No page is registered for navigation with the name '{name}'.");
            Page page;
            try
            {
                // A page with a parameterless constructor is created without the container; Prism
                // resolves every page from the container by its registered name.
                page = (Page)(type.GetConstructor(Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type)
                    : _app.Registry.Container.Resolve(type));
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Popped += OnSystemBack;
            }
            if (!(page is NavigationPage) && ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                AutowireViewModel(page);
            }
            ForViewAndViewModel<IInitialize>(page, a => a.Initialize(parameters));
            return page;
        }

        static List<(string Name, string Query)> Parse(string uri, out bool absolute)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentException("Navigation needs a page name.", nameof(uri));
            }
            absolute = uri.StartsWith("/", StringComparison.Ordinal);
            var segments = new List<(string, string)>();
            foreach (var segment in uri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var mark = segment.IndexOf('?');
                segments.Add(mark < 0 ? (segment, null) : (segment.Substring(0, mark), segment.Substring(mark + 1)));
            }
            if (segments.Count == 0)
            {
                throw new ArgumentException($"Navigation needs a page name: '{uri}'.", nameof(uri));
            }
            return segments;
        }

        static INavigationParameters Merge(string query, INavigationParameters parameters)
        {
            var merged = new NavigationParameters(query);
            if (parameters != null)
            {
                foreach (var entry in parameters)
                {
                    merged.Add(entry.Key, entry.Value);
                }
            }
            return merged;
        }

        static bool IsModalRequested(INavigationParameters parameters)
        {
            var value = parameters[UseModalNavigation];
            return value is bool flag ? flag : string.Equals(value as string, "true", StringComparison.OrdinalIgnoreCase);
        }

        static async Task PopAllModals(Application app)
        {
            var navigation = app.MainPage?.Navigation;
            while (navigation != null && navigation.ModalStack.Count > 0)
            {
                await navigation.PopModalAsync(false);
            }
        }

        static Page VisibleRootPage(Application app)
        {
            return app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
        }

        static Page VisibleTopPage(Application app)
        {
            return Chain(VisibleRootPage(app)).LastOrDefault();
        }

        static Page RootOf(Page page)
        {
            while (page.Parent is Page parent)
            {
                page = parent;
            }
            return page;
        }

        static List<Page> Chain(Page root)
        {
            var chain = new List<Page>();
            for (var page = root; page != null; page = (page as NavigationPage)?.CurrentPage ?? (page as FlyoutPage)?.Detail)
            {
                chain.Add(page);
            }
            return chain;
        }

        // Headless there is no renderer to raise Appearing/Disappearing, so navigation does it.
        static void SendAppearingChanges(List<Page> before, List<Page> after)
        {
            for (var i = before.Count - 1; i >= 0; i--)
            {
                if (!after.Contains(before[i]))
                {
                    ((IPageController)before[i]).SendDisappearing();
                }
            }
            foreach (var page in after)
            {
                if (!before.Contains(page))
                {
                    ((IPageController)page).SendAppearing();
                }
            }
        }
    }
}

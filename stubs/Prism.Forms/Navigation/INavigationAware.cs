// Stand-in for Prism's navigation callbacks on views and view models: INavigatedAware, INavigationAware, IInitialize, IDestructible.
namespace Prism.Navigation
{
    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }
}

// Stand-in for Prism's INavigationService: the navigation calls the app's view models make.
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task NavigateAsync(string name);
        Task NavigateAsync(string name, INavigationParameters parameters);
        Task GoBackAsync();
        Task GoBackAsync(INavigationParameters parameters);
        Task GoBackToRootAsync();
    }
}

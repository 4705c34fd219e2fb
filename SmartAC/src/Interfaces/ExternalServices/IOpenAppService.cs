/*
 * Launch takes a URI string and an app identifier and reports success through a Task of bool.
 */
using System;
using System.Threading.Tasks;

namespace SmartAC.Interfaces.ExternalServices
{
    /// <summary>
    /// OpenAppService is a dependency service that allows us to open external apps from within Xamarin.Forms code.
    /// </summary>
    public interface IOpenAppService
    {
        Task<bool> Launch(String stringUri, String appId);
    }
}

/*
 * Returns the app version and build numbers as separate strings.
 */
namespace SmartAC.Interfaces.LocalizationService
{
    public interface IAppVersionAndBuild
    {
        string GetVersionNumber();
        string GetBuildNumber();
    }
}

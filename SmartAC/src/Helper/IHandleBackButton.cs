/*
 * Declares one parameterless CloseApp call for implementers to supply.
 */
namespace SmartAC.Helper
{
    public interface IHandleBackButton
    {
        void CloseApp();
    }
}

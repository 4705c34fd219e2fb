// Stand-in for Rg.Plugins.Popup's popup animation contract: what PopupPage.Animation holds.
namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupAnimation
    {
    }
}

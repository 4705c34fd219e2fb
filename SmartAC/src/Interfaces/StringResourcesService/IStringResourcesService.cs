/*
 * Exposes six fixed display strings as get-only properties, so callers can read them but not set
 * them.
 */
namespace SmartAC.Interfaces.StringResourcesService
{
    public interface IStringResourcesService
    {
        string Step1Message { get; }
        string SolvimexHomeACControl { get; }
        string CopyRightsReserved { get; }
        string ACRegistraionFlow { get; }
        string SolvimexACspecialfeature { get; }
        string Solvimex { get; }
    }
}

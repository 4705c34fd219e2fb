/*
 * Enums for the energy, messages and AC-type tabs, for energy months and for service link type.
 */
namespace SmartAC.ViewModels
{
    public enum EnergyTabEnum
    {
        Day,
        Week,
        Month,
        Year
    }

    /// <summary>
    /// Numbering starts at 1, so Jan to Dec match calendar month numbers 1 to 12.
    /// </summary>
    public enum EnergyMonthEnum
    {
        Jan = 1,
        Feb = 2,
        Mar = 3,
        Apr = 4,
        May = 5,
        Jun = 6,
        Jul = 7,
        Aug = 8,
        Sep = 9,
        Oct = 10,
        Nov = 11,
        Dec = 12
    }

    /// <summary>
    /// This enum and ServiceLinkType have no access modifier, so they are internal to the assembly.
    /// </summary>
    enum MessagesTabEnum
    {
        All,
        News,
        Promotion
    }

    enum ServiceLinkType : int
    {
        App,
        Web
    }

    public enum ACTypeTabEnum :int
    {
        AIR_CONDITIONER,
        ESTIA
    }
}

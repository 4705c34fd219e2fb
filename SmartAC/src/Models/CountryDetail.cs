/*
 * Declares two enums whose only member, CategoryA, has the value 0.
 */
namespace SmartAC.Models
{
    public enum RadioCategory
    {
        CategoryA
    }

    public enum CountryCategory
    {
        CategoryA
    }
}

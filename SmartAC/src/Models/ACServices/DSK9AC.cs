namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Adds nothing to SolvimexAC; exists only as a distinct type.
    /// </summary>
    public class DSK9AC : SolvimexAC
    {

    }
}

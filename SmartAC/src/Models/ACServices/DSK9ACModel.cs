namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Adds nothing to SolvimexACModel; exists only as a distinct type.
    /// </summary>
    public class DSK9ACModel : SolvimexACModel
    {

    }
}

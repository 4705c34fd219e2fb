namespace SmartAC.ViewModels
{
    /// <summary>
    /// Key of one floor group in the dashboard's room list.
    /// </summary>
    public class SelectFloorViewModel
    {
    }
}

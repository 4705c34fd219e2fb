/*
 * Abstract base holding an AC's identity, display names, power flag, set and inside temperatures
 * and mode. It can only be created through subclasses such as DSK9ACModel.
 */
namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Same members as SolvimexAC, without the interface.
    /// </summary>
    public abstract class SolvimexACModel 
    {

        public string UniqueID { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsACOn { get; set; }

        public int Temperature { get; set; }

        public Mode ACMode { get; set; }

        public int InsideTemperature { get; set; }
    }
}

namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Holds the same members as SolvimexACModel but also implements ISolvimexAC.
    /// </summary>
    public abstract class SolvimexAC : ISolvimexAC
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

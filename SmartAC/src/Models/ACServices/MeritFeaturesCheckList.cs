/*
 * A flat bag of per-feature values with no logic: string members hold text and double members hold
 * numbers. Several members are paired by name, such as Fan/FanspeedOpacity and
 * Silent/SilentOpacity. Unset members stay null or 0.
 */
namespace SmartAC.Models.ACServices
{
    public class MeritFeaturesCheckList
    {
        public string Fan { get; set; }
        public double FanspeedOpacity { get; set; }
        public double AutoFan { get; set; }
        public double QuietFan { get; set; }
        public string Swing { get; set; }
        public string Powersel { get; set; }
        public double Eco { get; set; }
        public double HiPower { get; set; }
        public string Silent { get; set; }
        public double Pure { get; set; }
        public string FirePlace { get; set; }
        public double FirePlaceOpacity  { get; set; }
        public double Floor { get; set; }
        public double EightDegree { get; set; }
        public double PowerselOpacity { get; set; }
        public double SilentOpacity { get; set; }

    }
}

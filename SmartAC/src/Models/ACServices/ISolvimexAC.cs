/*
 * Contract for an air conditioner that exposes its identity, names, power state, set and inside
 * temperatures and mode, together with enums for feature availability, operating modes and merit
 * features.
 */
using System.ComponentModel;

using Newtonsoft.Json;

namespace SmartAC.Models.ACServices
{
    public enum FeatureState
    {
        NotSupported,
        Enabled,
        Disable
    }

    public interface ISolvimexAC
    {
        string UniqueID { get; set; }

        string Name { get; set; }

        string DisplayName { get; set; }

        bool IsACOn { get; set; }

        int Temperature { get; set; }

        Mode ACMode { get; set; }

        int InsideTemperature { get; set; }

    }

    /// <summary>
    /// Implicitly numbered from Auto = 0, unlike the MQTT command Mode of the same name, which runs
    /// from 41 to 46.
    /// </summary>
    public enum Mode
    {
        Auto,
        Heat,
        Cool,
        Dry,
        Fan,
        Off
    }

    public enum MeritFeature
    {
        PowerSel,
        Eco,
        HighPower,
        EightC,
        FirePlace,
        Pure,
        Silent,
        Floor,
        LRLouver,
        Energy,
        LouverFixedPos,
        None
    }
}

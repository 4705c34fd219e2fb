namespace SmartAC.Demo
{
    /// <summary>
    /// Names of the heat-pump sensors, as keyed in EstiaServiceManager.EstiaSensorDictionary.
    /// </summary>
    public static class EstiaSensors
    {
        public const string TWI_Temp = "TWI_Temp";
        public const string TWO_Temp = "TWO_Temp";
        public const string THO_Temp = "THO_Temp";
        public const string TO_Temp = "TO_Temp";
        public const string TFI_Temp = "TFI_Temp";
    }
}

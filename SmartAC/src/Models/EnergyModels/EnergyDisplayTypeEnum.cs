/*
 * Energy chart display styles and energy setting categories, both implicitly numbered from zero.
 */
namespace SmartAC.Models.EnergyModels
{
    public enum EnergyDisplayTypeEnum
    {
        STACK,
        CLUSTER,
        LINE
    }

    public enum EnergySettingEnum
    {
        ENERGY_EXPORT_TYPE,
        ENERGY_COST_CALC_TYPE,
        ENERGY_CLEAR_DATA_TYPE,
        ENERGY_DISPLAY_TYPE
    }
}

/*
 * Status values for Estia functions, mode menus and auto switches, all implicitly numbered from
 * zero. DISABLE is 0 in each, but ON and OFF swap places in the mode menu enum.
 */
namespace SmartAC.Models.EstiaModels
{
    public enum EstiaFunctionStatusEnum
    {
        DISABLE,
        ON,
        OFF,
        PROHIBIT
    }

    public enum EstiaModeMenuStatusEnum
    {
        DISABLE,
        OFF,
        ON,
        HEAT_HYDRO,
        HEAT_TANK,
        HEAT_FULL, 
        PUMP_1,
        PUMP_2,
        PUMP_FULL
    }

    public enum EstiaSwitchAutoStatusEnum
    {
        DISABLE,
        ON,
        OFF,
        PROHIBIT_ON,
        PROHIBIT_OFF,
        GRAYOUT
    }

}

/*
 * Declares the numeric codes used for AC programs, days, command results, louvers, swing,
 * features, modes, fan speeds and connection state. Many values are not contiguous, and ranges
 * overlap between enums. Casting an int to the wrong enum therefore gives an unrelated name or an
 * unnamed value.
 */
namespace SmartAC.Helper
{
    public enum ProgramNum
    {
        One = 0,
        Two = 1,
        Three = 2,
        Four = 3
    }

    /// <summary>
    /// Starts the week on Monday, unlike RepeatScheduleDays, which starts on Sunday; converting a
    /// WeekDays value w to RepeatScheduleDays is (w + 1) % 7, so Sunday 6 becomes 0.
    /// </summary>
    public enum WeekDays
    {
        Monday = 0,
        Tuesday = 1,
        Wednesday = 2,
        Thursday = 3,
        Friday = 4,
        Saturday = 5,
        Sunday = 6
    }

    public enum RepeatScheduleDays
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6
    }

    public enum MqttSendCommandStatus
    {
        Success = 0,
        Failed = 1,
        Offline = 2
    }

    public enum LouverPos
    {
        LouverPos1 = 0,
        LouverPos2 = 1,
        LouverPos3 = 2,
        LouverPos4 = 3,
        LouverPos5 = 4,
        Disabled = 5
    }

    public enum SwingDir
    {
        Unused = 0,
        Vertical = 1,
        Horizontal = 2,
        VerticalAndHorizontal = 3,
        Disabled = 4
    }

    public enum MeritfeatureStringCompare
    {
        Eco = 0,
        Hipower = 1,
        Fire = 2,
        Floor = 3,
        Silent = 4,
        Eightc = 5
    }

    public enum AcMode
    {
        Invalid = 0,
        Auto = 41,
        Cool = 42,
        Heat = 43,
        Dry = 44,
        Fan = 45
    }

    public enum AcStatus
    {
        Invalid = 0,
        On = 30,
        Off = 31
    }

    /// <summary>
    /// On and Vertical share 41, so ToString of 41 may give either name, and a switch cannot list
    /// both as cases.
    /// </summary>
    public enum AcSwingMode
    {
        Invalid = 0,
        NotUsed = 31,
        On = 41,
        Vertical = 41,
        Horizontal = 42,
        VerticalAndHorizontal = 43,
        LouverPos1 = 50,
        LouverPos2 = 51,
        LouverPos3 = 52,
        LouverPos4 = 53,
        LouverPos5 = 54
    }

    public enum MeritAFeatureMode
    {
        NoneA = 0,
        HighPower = 1,
        Silent1 = 2,
        Sleep = 3,
        Save = 4,
        SleepCare = 5,
        Floor = 6,
        Comfort = 7,
        Silent2 = 10
    }

    /// <summary>
    /// There is no member for 1, so a cast of 1 yields an unnamed value.
    /// </summary>
    public enum MeritBFeatureMode
    {
        NoneB = 0,
        FirePlace1 = 2,
        FirePlace2 = 3
    }

    /// <summary>
    /// IsEnabled is declared first, but default(FeatureStatus) is IsDisabled because its value is
    /// 0.
    /// </summary>
    public enum FeatureStatus
    {
        IsEnabled = 1,
        IsDisabled = 0
    }

    public enum AcFanMode
    {
        Invalid = 0,
        Auto = 41,
        Quite = 31,
        FanSpeed1 = 32,
        FanSpeed2 = 33,
        FanSpeed3 = 34,
        FanSpeed4 = 35,
        FanSpeed5 = 36
    }

    public enum AcDeviceState
    {
        Invalid=0,
        Connected = 1,
        Disconnected =2
    }

    /// <summary>
    /// Weekly schedule switch of a heat pump, sent as two hex digits ("01" on, "02" off).
    /// </summary>
    public enum SchedulerStatus
    {
        On = 1,
        Off = 2
    }
}

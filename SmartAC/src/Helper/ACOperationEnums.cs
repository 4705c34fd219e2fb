namespace SmartAC.Helper
{
    /// <summary>
    /// Timer type sent in the timer field of a command ("01" off-timer, "03" on-timer); CleanOn is
    /// the self-clean field's value while the unit cleans.
    /// </summary>
    public enum TimerEnum
    {
        OffRelative = 1,
        OnRelative = 3,
        CleanOn = 18
    }

    /// <summary>
    /// Weekly schedule switch of an air conditioner, sent as two hex digits ("01" on, "02" off).
    /// </summary>
    public enum SchedulerStatusEnum
    {
        On = 1,
        Off = 2
    }

    /// <summary>
    /// Pure (ion) field of a command, sent as its decimal text ("18" on, "10" off).
    /// </summary>
    public enum PureSelection
    {
        On = 18,
        Off = 10
    }

    /// <summary>
    /// Connection state of a unit as the cloud reports it by name.
    /// </summary>
    public enum ConnectionState
    {
        Connected,
        Disconnected
    }
}

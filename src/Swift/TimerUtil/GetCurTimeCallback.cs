namespace Swift.TimerUtil
{
    /// <summary>
    /// The clock a TimerGenerator reads, in milliseconds.
    /// </summary>
    public delegate long GetCurTimeCallback();
}

namespace Communication.RemoteOperator.Enums
{
    /// <summary>
    /// Command codes (BinaryRequest.CommandCode, no sub-command) that fetch the data of the alarm
    /// screens; each reply starts with a Utils.AlarmDataHeader.
    /// </summary>
    public enum Func
    {
        REFRESH_ALARM_GROUP_LIST = 0x19,
        REFRESH_ALARM_LIST = 0x1A,
        REFRESH_ALARM_INFO = 0x1B,
        REFRESH_ALARM_HISTORY = 0x1C
    }
}

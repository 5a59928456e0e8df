namespace SwitchApp.Class
{
    /// <summary>
    /// Holds shared device id constants only; being static, it is never instantiated.
    /// </summary>
    public static class DeviceId
    {
        /// <summary>
        /// The "all lamps" group
        /// </summary>
        public const int OFF_COMMAND_GROUP = 10;
    }
}

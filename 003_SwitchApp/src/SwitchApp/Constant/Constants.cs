namespace SwitchApp.Constant
{
    public static class Constants
    {
        public const string ProfileFileName = "profile.json";

        /// <summary>
        /// Number of 100 ms waits for a lamp's answer before a timeout (30 s, as PeriodPage and LightingPage)
        /// </summary>
        public const int MaxSendNumber = 300;

        /// <summary>
        /// First firmware (2.0) that knows the operating period
        /// </summary>
        public const int Major_version = 2;
        public const int Minor_version = 0;

        /// <summary>
        /// Day bitmasks, the encoding of SwitchApp.Bluetooth.DAYINTVALUE (Monday = 1 ... Sunday = 64)
        /// </summary>
        public enum DateValue
        {
            Friday = 16,
            Saturday = 32,
            Sunday = 64,
            From_Monday_To_Thursday = 15,
            From_Monday_To_Friday = 31,
            Saturday_Sunday = 96,
            Daily = 127,
            // A range that starts and ends the evening before: Sunday to Thursday, Friday and Saturday
            Monday_From_Tuesday_To_Friday = 79,
            From_Saturday_To_Sunday = 48
        }

        public enum TypeProgrammation
        {
            Semaine,
            WeekEnd
        }
    }
}

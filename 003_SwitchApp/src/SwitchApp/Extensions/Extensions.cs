using System;
namespace SwitchApp.Bluetooth
{
    /// <summary>
    /// Extensions used for bluetooth.
    /// </summary>
    public static class Extensions
    {
        const string IdFormat = "{0}{1}-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// Creates bluetooth GUID from string.
        /// </summary>
        /// <returns>Bluetooth GUID.</returns>
        /// <param name="uuid">Uuid.</param>
        public static Guid ToGuid(this string uuid)
        {
            // A 4-character id such as "180d" fills the second slot after "0000"; an 8-character
            // id fills the first group. Other lengths must already be full form, or ParseExact
            // throws FormatException.
            if (uuid.Length == 4)
                uuid = string.Format(IdFormat, "0000", uuid);
            else if (uuid.Length == 8)
                uuid = string.Format(IdFormat, uuid, "");
            return Guid.ParseExact(uuid, "d");
        }
    }
}

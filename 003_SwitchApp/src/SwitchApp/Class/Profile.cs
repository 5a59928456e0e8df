using System;

namespace SwitchApp.Class
{
    /// <summary>
    /// Saved in Constants.ProfileFileName (JSON) after the QR code scan
    /// </summary>
    public class Profile
    {
        public bool IsAdmin { get; set; }

        public string Network { get; set; }

        public DateTime LastDateTime { get; set; }
    }
}

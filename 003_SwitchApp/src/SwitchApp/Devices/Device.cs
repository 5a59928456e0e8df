namespace SwitchApp.Devices
{
    public abstract class Device
    {
        // Two states; the callers spell them On/Off, ON/OFF and On_, so those names are aliases
        public enum PowerMode { Off, On, OFF = Off, ON = On, On_ = On }

        public int DeviceId { get; set; }

        public string Name { get; set; }

        public PowerMode PowerState { get; set; }

        /// <summary>
        /// True only for On; ON and On_ share its value, so they count as powered too.
        /// </summary>
        public bool GetPowered()
        {
            return PowerState == PowerMode.On;
        }
    }
}

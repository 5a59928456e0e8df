/*
 * One association row bound to a lamp. Its name and associated flag are copied once and raise
 * change notifications, while the firmware label is computed from the device on every read.
 */
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.ViewModel;

namespace SwitchApp.Class
{
    /// <summary>
    /// A row of AssociationPage
    /// </summary>
    public class AssociationItem : BaseViewModel
    {
        private string name;
        private bool isAssociated;

        public AssociationItem(SingleDevice device, bool isAssociated)
        {
            UnderlyingDevice = device;
            Name = device.Name;
            IsAssociated = isAssociated;
        }

        public SingleDevice UnderlyingDevice { get; set; }

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged(); }
        }

        public bool IsAssociated
        {
            get { return isAssociated; }
            set { isAssociated = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// "firmware 2.1", empty while the lamp's version is not known (0.0)
        /// </summary>
        public string Firmware
        {
            get
            {
                // Both parts must be zero to count as unknown, so version 0.3 is still shown.
                if (UnderlyingDevice.MajorVersion == 0 && UnderlyingDevice.MinorVersion == 0)
                    return string.Empty;
                return LocalizedStrings.AssociationPage_Firmware + UnderlyingDevice.MajorVersion + "." + UnderlyingDevice.MinorVersion;
            }
        }

        public void RefreshFirmware()
        {
            // Firmware has no backing field and never notifies by itself. After the device's
            // version changes, this must be called for bound views to update.
            RaisePropertyChanged(nameof(Firmware));
        }
    }
}

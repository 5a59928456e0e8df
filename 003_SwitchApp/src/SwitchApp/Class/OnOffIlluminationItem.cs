/*
 * A lamp row of the on/off lists whose id and first name come from its device.
 */
using SwitchApp.Devices;

namespace SwitchApp.Class
{
    public class OnOffIlluminationItem : OnOffItemBase
    {
        public OnOffIlluminationItem(SingleDevice device, bool isSelected)
        {
            UnderlyingDevice = device;
            Name = device.Name;
            IsSelected = isSelected;
        }

        public SingleDevice UnderlyingDevice { get; private set; }

        public override int Id
        {
            // The lamp's device id, read live from the device.
            get { return UnderlyingDevice.DeviceId; }
        }
    }
}

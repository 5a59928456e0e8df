/*
 * Builds the row items for the on/off screen: the add-group entry, the all-groups entry, ordinary
 * group entries, and illumination entries. Illumination entries are created already marked as
 * selected or not for the group that is currently chosen.
 */
using SwitchApp.Bluetooth;
using SwitchApp.Class;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Service;
using System;
using Xamarin.Forms;

namespace SwitchApp.Tools
{
    public static class OnOffItemFactory
    {
        public static OnOffGroupItem GetAddGroupItem()
        {
            return new OnOffGroupItem(null, -2, String.Empty, false, false, false, true);
        }

        /// <summary>
        /// Wraps a group device under DeviceId.OFF_COMMAND_GROUP. Its switch flag and its power
        /// state are both read from the Bluetooth service, so the row opens with the real power
        /// state of all groups.
        /// </summary>
        public static OnOffGroupItem GetAllGroupsGroupItem()
        {
            return new OnOffGroupItem(new GroupDevice(DeviceId.OFF_COMMAND_GROUP, LocalizedStrings.OnOffPage_AllGroups), 0, null, false, false, true, false)
            {
                IsSwitchedOn = BluetoothService.GetInstance().IsAllGroupPowered(),
                UnderlyingDevice =
                {
                    PowerState = BluetoothService.GetInstance().IsAllGroupPowered() ? Devices.Device.PowerMode.On : Devices.Device.PowerMode.Off
                }
            };
        }

        public static OnOffGroupItem GetStandardGroupItem(GroupDevice group)
        {
            return new OnOffGroupItem(group, 0, null, false, false, false, false);
        }

        /// <summary>
        /// Under the all-groups item every illumination starts selected. Otherwise it is selected
        /// only when the group's single devices hold a device with the same DeviceId.
        /// </summary>
        public static OnOffIlluminationItem GetStandardIlluminationItem(SingleDevice illumination, OnOffGroupItem currentGroupItem)
        {
            if (currentGroupItem.IsAllGroups)
            {
                return new OnOffIlluminationItem(illumination, true);
            }
            else
            {
                return new OnOffIlluminationItem(illumination, currentGroupItem.UnderlyingDevice.SingleDevices().Exists((device) => (device.DeviceId == illumination.DeviceId)));
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using SwitchApp.Constant;

namespace SwitchApp.Devices
{
    public class GroupDevice : Device
    {
        private readonly List<SingleDevice> _singleDevices = new List<SingleDevice>();

        public GroupDevice(int deviceId, string name)
        {
            DeviceId = deviceId;
            Name = name;
        }

        public GroupDevice(int deviceId) : this(deviceId, string.Empty)
        {
        }

        public List<SingleDevice> SingleDevices()
        {
            return _singleDevices;
        }

        public void AddDevice(SingleDevice device)
        {
            if (!_singleDevices.Contains(device))
            {
                _singleDevices.Add(device);
            }
        }

        public void RemoveDevice(SingleDevice device)
        {
            _singleDevices.Remove(device);
        }

        public void RemoveAllDevices()
        {
            _singleDevices.Clear();
        }

        /// <summary>
        /// True when every lamp of the group and every extra lamp has a firmware that knows the operating period
        /// (the same test as AssociationPage)
        /// </summary>
        public bool IsNewestFirmware(List<SingleDevice> extraDevices)
        {
            return _singleDevices.Concat(extraDevices).All(d => d.MajorVersion >= Constants.Major_version && d.MinorVersion >= Constants.Minor_version);
        }
    }
}

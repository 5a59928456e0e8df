using System.Collections.Generic;

namespace SwitchApp.Devices
{
    public class SingleDevice : Device
    {
        // A lamp has one group slot (index 0): MainActivity only reads slot 0 at start-up and
        // writes group 10 ("all lamps", no group) into it to clear it.
        private const int GroupSlotCount = 1;

        public SingleDevice(int deviceId, string name) : this(0, deviceId, name, string.Empty, false)
        {
        }

        public SingleDevice(int uuidHash, int deviceId, string name, string macAddress, bool isAssociated)
        {
            UuidHash = uuidHash;
            DeviceId = deviceId;
            Name = name;
            MacAddress = macAddress;
            IsAssociated = isAssociated;
            Groups = new Dictionary<int, int>();
        }

        public SingleDevice(SingleDevice other) : this(other.UuidHash, other.DeviceId, other.Name, other.MacAddress, other.IsAssociated)
        {
            PowerState = other.PowerState;
            MajorVersion = other.MajorVersion;
            MinorVersion = other.MinorVersion;
            Groups = new Dictionary<int, int>(other.Groups);
        }

        public bool IsAssociated { get; set; }

        public string MacAddress { get; set; }

        public int UuidHash { get; set; }

        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }

        /// <summary>
        /// Group slot index -> group id
        /// </summary>
        public Dictionary<int, int> Groups { get; private set; }

        public void AddGroup(int groupId, int index)
        {
            Groups[index] = groupId;
        }

        public bool BelongToGroup(int groupId)
        {
            return Groups.ContainsValue(groupId);
        }

        /// <summary>
        /// Removes the group and returns the slot it freed (-1 if the lamp is not in it)
        /// </summary>
        public int RemoveGroup(int groupId)
        {
            foreach (KeyValuePair<int, int> slot in Groups)
            {
                if (slot.Value == groupId)
                {
                    Groups.Remove(slot.Key);
                    return slot.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// First free group slot, -1 if every slot is taken
        /// </summary>
        public int GetFirstGroupSlotAvailableIndex()
        {
            for (int index = 0; index < GroupSlotCount; index++)
            {
                if (!Groups.ContainsKey(index))
                {
                    return index;
                }
            }
            return -1;
        }
    }
}

using SwitchApp.Devices;

namespace SwitchApp.Class
{
    public class OnOffGroupItem : OnOffItemBase
    {
        private readonly int id;
        private bool isSwitchedOn;

        /// <param name="device">null for the "add a group" item</param>
        /// <param name="name">null: the group's own name</param>
        public OnOffGroupItem(GroupDevice device, int id, string name, bool isSelected, bool isSwitchedOn, bool isAllGroups, bool isAddGroup)
        {
            UnderlyingDevice = device;
            this.id = id;
            Name = name ?? device.Name;
            IsSelected = isSelected;
            IsSwitchedOn = isSwitchedOn || device != null && device.GetPowered();
            IsAllGroups = isAllGroups;
            IsAddGroup = isAddGroup;
        }

        public GroupDevice UnderlyingDevice { get; set; }

        /// <summary>
        /// The group id, compared with the group ids of the lamps
        /// </summary>
        public override int Id
        {
            get { return UnderlyingDevice != null ? UnderlyingDevice.DeviceId : id; }
        }

        public bool IsSwitchedOn
        {
            get { return isSwitchedOn; }
            set { isSwitchedOn = value; RaisePropertyChanged(); }
        }

        public bool IsAllGroups { get; private set; }

        public bool IsAddGroup { get; private set; }
    }
}

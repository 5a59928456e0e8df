using SwitchApp.Devices;
using SwitchApp.ViewModel;

namespace SwitchApp.Class
{
    /// <summary>
    /// A row of ListGroupsPage; Name is the name shown, which the user may change (groups.xml)
    /// </summary>
    public class GroupItem : BaseViewModel
    {
        private string name;

        public GroupItem(GroupDevice device)
        {
            UnderlyingDevice = device;
            Name = device.Name;
        }

        public GroupDevice UnderlyingDevice { get; private set; }

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged(); }
        }
    }
}

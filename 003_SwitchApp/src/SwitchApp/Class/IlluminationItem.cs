using System.Collections.Generic;
using System.Linq;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.ViewModel;

namespace SwitchApp.Class
{
    /// <summary>
    /// A row of ListIlluminationsPage
    /// </summary>
    public class IlluminationItem : BaseViewModel
    {
        private string name;
        private bool isOn;

        /// <param name="groupNames">groups.xml: group name -> name given by the user</param>
        public IlluminationItem(SingleDevice device, Dictionary<string, string> groupNames)
        {
            UnderlyingDevice = device;
            Name = device.Name;
            IsOn = device.GetPowered();
            if (device.Groups.Count > 0)
            {
                string group = string.Format(LocalizedStrings.General_GroupNameTemplate, device.Groups.First().Value);
                GroupName = groupNames.ContainsKey(group) ? groupNames[group] : group;
            }
        }

        public SingleDevice UnderlyingDevice { get; private set; }

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged(); }
        }

        public bool IsOn
        {
            get { return isOn; }
            set { isOn = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The name of the lamp's group, empty when it has none
        /// </summary>
        public string GroupName { get; private set; } = string.Empty;
    }
}

/*
 * Backs the on/off screen with two lists: group rows and illumination rows. The constructor fills
 * both from the session, picks the current group and renames groups using a local groups.xml file.
 * Discovery callbacks add new rows as devices appear. SetCurrentGroup keeps illumination selection
 * in step with group membership. The toggle methods send Bluetooth commands, but in a demo session
 * they only flip flags in the UI.
 */
using Acr.UserDialogs;
using PCLStorage;
using SwitchApp.Bluetooth;
using SwitchApp.Class;
using SwitchApp.Devices;
using SwitchApp.Localization;
using SwitchApp.Service;
using SwitchApp.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Xamarin.Forms;

namespace SwitchApp.ViewModel
{
    public class OnOffViewModel : BaseViewModel
    {
        /// <summary>
        /// The group row the screen is working on. SetCurrentGroup, the toggle commands and new
        /// illumination rows all read it.
        /// </summary>
        private OnOffGroupItem currentGroup;

        private ObservableCollection<OnOffItemBase> groupItems;
        private ObservableCollection<OnOffItemBase> illuminationItems;

        public ObservableCollection<OnOffItemBase> GroupItems
        {
            get
            {
                return groupItems;
            }
            set
            {
                groupItems = value;
                RaisePropertyChanged("GroupItems");
            }
        }

        public ObservableCollection<OnOffItemBase> IlluminationItems
        {
            get
            {
                return illuminationItems;
            }
            set
            {
                illuminationItems = value;
                RaisePropertyChanged("IlluminationItems");
            }
        }

        /// <summary>
        /// Maps a stored group name to its display name. It is filled from groups.xml and stays
        /// empty if the file is absent.
        /// </summary>
        private Dictionary<string, string> _groupName = new Dictionary<string, string>();

        public OnOffViewModel()
        {
            // Just to be safe
            SessionService.GetInstance().ScanInitMode = false;

            groupItems = new ObservableCollection<OnOffItemBase>();
            illuminationItems = new ObservableCollection<OnOffItemBase>();

            // ADD GROUP in first position
            if (SessionService.GetInstance().IsAdmin)
            {
                groupItems.Add(OnOffItemFactory.GetAddGroupItem());
            }

            // ALL GROUPS second
            groupItems.Add(OnOffItemFactory.GetAllGroupsGroupItem());

            foreach (var group in SessionService.GetInstance().GetGroups())
            {
                groupItems.Add(OnOffItemFactory.GetStandardGroupItem(group));
            }

            if (SessionService.GetInstance().IsAdmin)
            {
                groupItems.Add(OnOffItemFactory.GetAddGroupItem());
            }

            if (SessionService.GetInstance().SelectedGroup != null)
            {
                try
                {
                    // First() throws if no row's name matches. The catch then falls back to
                    // all-groups and writes that choice back to the session, so the session never
                    // keeps a group with no row.
                    currentGroup = groupItems.Where(item => (item as OnOffGroupItem).Name == SessionService.GetInstance().SelectedGroup.Name).First() as OnOffGroupItem;
                }
                catch (Exception)
                {
                    // COuld not find this group (maybe it was a single device..)
                    currentGroup = groupItems.Where(item => (item as OnOffGroupItem).IsAllGroups).First() as OnOffGroupItem;
                    SessionService.GetInstance().SelectedGroup = currentGroup.UnderlyingDevice;
                }
            }
            else
            {
                currentGroup = groupItems.Where(item => (item as OnOffGroupItem).IsAllGroups).First() as OnOffGroupItem;
            }
            if (currentGroup != null)
            {
                currentGroup.IsSelected = true;
            }

            // Only associated illuminations get a row; OnSingleDeviceDiscovered skips the others
            // in the same way.
            var devices = SessionService.GetInstance().GetIlluminations().FindAll((item)=>item.IsAssociated);

            foreach (var device in devices)
            {
                illuminationItems.Add(OnOffItemFactory.GetStandardIlluminationItem(device, currentGroup));
            }


            var localFolder = FileSystem.Current.LocalStorage;
            // The async PCLStorage calls are blocked on with .Result because a constructor cannot
            // await.
            var result = localFolder.CheckExistsAsync("groups.xml").Result;
            string txt = "";
            if (result == ExistenceCheckResult.FileExists)
            {
                var file = localFolder.GetFileAsync("groups.xml").Result;
                txt = file.ReadAllTextAsync().Result;
                XElement doc = null;

                try
                {
                    // If the text is not valid XML, the file is deleted and an empty root is used,
                    // so no rename happens and later loads start clean.
                    doc = XElement.Parse(txt);
                }
                catch (Exception e)
                {
                    file.DeleteAsync();
                    doc = new XElement("xmlItems");
                }

                // Each xmlItem's name attribute becomes a key and its value attribute the display
                // name. ToDictionary throws on a duplicate name. Example: name="A" value="B"
                // renames the row named "A" to "B".
                _groupName = (from x in doc.Descendants("xmlItem") select x).ToDictionary(x => (string)x.Attribute("name"), x => (string)x.Attribute("value"));

                foreach (var item in GroupItems)
                {
                    if (_groupName.ContainsKey(item.Name))
                    {
                        item.Name = _groupName[item.Name];
                    }
                }
            }
        }

        public void OnGroupDeviceDiscovered(GroupDevice group)
        {
            // For admins the new group goes before the last row, which keeps the add-group row at
            // the end. Example: with 5 rows it is inserted at index 4. Non-admins get it appended.
            GroupItems.Insert(SessionService.GetInstance().IsAdmin ? GroupItems.Count - 1 : GroupItems.Count, OnOffItemFactory.GetStandardGroupItem(group));
        }

        public void OnSingleDeviceDiscovered(SingleDevice device)
        {
            // We do not want the non associated device yet.
            // Show it afterwards when it is associated
            if (!device.IsAssociated)
            {
                return;
            }

            IlluminationItems.Add(OnOffItemFactory.GetStandardIlluminationItem(device, currentGroup));
        }

        /// <summary>
        /// Choosing the add-group row opens the group list page and leaves the current selection as
        /// it is.
        /// </summary>
        public void SetCurrentGroup(OnOffGroupItem newSelection)
        {
            if (newSelection.IsAddGroup)
            {
                NavigationService.GetInstance().NavigateWithinMainPage(NavigationService.NavigablePage.ListGroups);
                return;
            }

            if (currentGroup != null)
            {
                currentGroup.IsSelected = false;
            }
            currentGroup = newSelection;
            currentGroup.IsSelected = true;
            // Outside demo mode the group's switch flag is refreshed from the device. For
            // all-groups its power state is first set from the Bluetooth service.
            if (SessionService.GetInstance().Type != SessionService.SessionType.Demo)
            {
                if (currentGroup.IsAllGroups)
                {
                    currentGroup.UnderlyingDevice.PowerState = Bluetooth.BluetoothService.GetInstance().IsAllGroupPowered() ? Devices.Device.PowerMode.On : Devices.Device.PowerMode.Off;
                }
                currentGroup.IsSwitchedOn = currentGroup.UnderlyingDevice.GetPowered();
            }

            foreach (OnOffIlluminationItem illumination in IlluminationItems)
            {
                if (currentGroup.IsAllGroups)
                {
                    illumination.IsSelected = true;
                }
                else
                {
                    // A row is selected only if its Id matches the DeviceId of one of the group's
                    // single devices, the same rule the factory uses when it builds a row.
                    illumination.IsSelected = currentGroup.UnderlyingDevice.SingleDevices().Exists((device) => device.DeviceId == illumination.Id);
                }
            }
        }

        public OnOffGroupItem GetCurrentGroup()
        {
            return currentGroup;
        }

        /// <summary>
        /// Always returns true. On failure an error shows for 2000 ms and the switch flag stays as
        /// it was; on success the flag is read back from the device.
        /// </summary>
        public bool SendToggleLightCommand()
        {
            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                currentGroup.IsSwitchedOn = !currentGroup.IsSwitchedOn;
                return true;
            }
            bool success = Bluetooth.BluetoothService.GetInstance().ChangeDeviceLightPower(currentGroup.UnderlyingDevice);
            if (!success)
            {
                UserDialogs.Instance.ShowError("An Error ocurred : this group returned an error!", 2000);
            }
            else
            {
                currentGroup.IsSwitchedOn = currentGroup.UnderlyingDevice.GetPowered();
            }
            return true;
        }

        /// <summary>
        /// Selection here means membership of the current group. Demo mode only flips the flag.
        /// Otherwise the device is removed from the group if selected or added if not, and the flag
        /// flips only when the command succeeds. Always returns true.
        /// </summary>
        public bool ToggleIllumnationGroup(OnOffIlluminationItem onOffIlluminationItem)
        {
            // In demo mode, only toggle the selection
            if (SessionService.GetInstance().Type == SessionService.SessionType.Demo)
            {
                onOffIlluminationItem.IsSelected = !onOffIlluminationItem.IsSelected;
                return true;
            }

            // Cannot toggle in a different group..
            if (onOffIlluminationItem.UnderlyingDevice.Groups.Count >= 1)
            {
                // Only the first group entry is compared. If it differs from the current group, a
                // toast names that group and nothing is sent. The name is found by matching row
                // Ids and stays empty if no row matches.
                if (onOffIlluminationItem.UnderlyingDevice.Groups.First().Value != currentGroup.UnderlyingDevice.DeviceId)
                {
                    var groupName = string.Empty;
                    foreach (var group in groupItems)
                    {
                        if (group.Id == onOffIlluminationItem.UnderlyingDevice.Groups.First().Value)
                        {
                            groupName = group.Name;
                            break;
                        }
                    }

                    UserDialogs.Instance.Toast(string.Format(LocalizedStrings.OnOffPage_DeviceAlreadyInGroup, groupName), TimeSpan.FromMilliseconds(2000));
                    return true;
                }
            }
            bool success;
            if (onOffIlluminationItem.IsSelected)
            {
                success = Bluetooth.BluetoothService.GetInstance().RemoveDeviceFromGroup(onOffIlluminationItem.UnderlyingDevice, currentGroup.UnderlyingDevice);
            }
            else
            {
                success = Bluetooth.BluetoothService.GetInstance().AddDeviceToGroup(onOffIlluminationItem.UnderlyingDevice, currentGroup.UnderlyingDevice);
            }
            if (!success)
            {
                UserDialogs.Instance.ShowError("An Error ocurred : this group returned an error!", 2000);
            }
            else
            {
                onOffIlluminationItem.IsSelected = !onOffIlluminationItem.IsSelected;
            }
            return true;
        }


    }
}
